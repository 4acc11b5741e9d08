/*
 * Nullable last-update stamp for a task: the time of the change and who made it.
 */
using System;

namespace Cenovka.CrossStack.Shared;

public interface ITaskCF_LastUpdateData
{
    DateTimeOffset? CF_LastUpdatedAt { get; set; }
    string? CF_LastUpdatedBy { get; set; }
}
