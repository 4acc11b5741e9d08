/*
 * Nullable completion stamp for a task: when it was completed, who completed it, and with which
 * application version.
 */
using System;

namespace Cenovka.CrossStack.Shared;

public interface ITaskCF_CompletionData
{
    DateTimeOffset? CF_CompletedAt { get; set; }
    string? CF_CompletedByApplicationVersion { get; set; }
    string? CF_CompletedBy { get; set; }
}
