/*
 * Nullable creation stamp for a task: the time it was created and the creator's name.
 */
using System;

namespace Cenovka.CrossStack.Shared;

public interface ITaskCF_CreationData
{
    DateTimeOffset? CF_CreatedAt { get; set; }
    string? CF_CreatedBy { get; set; }
}
