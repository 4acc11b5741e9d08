using System;

namespace Cenovka.CrossStack.Shared.DTO;

public class SkippedTaskDto
{
    /// <summary>
    /// Skipped tasks are matched by TaskId, by the device task guid, or by the local database id
    /// echoed back, because any of these may be absent.
    /// </summary>
    public Guid? TaskId { get; set; }
    public DateTimeOffset? CF_LastUpdatedAt { get; set; }
    [System.ComponentModel.DataAnnotations.MaxLength(50)]
    public string? CF_LastUpdatedBy { get; set; }
    public DateTimeOffset? CF_CompletedAt { get; set; }
    [System.ComponentModel.DataAnnotations.MaxLength(50)]
    public string? CF_CompletedBy { get; set; }
    [System.ComponentModel.DataAnnotations.MaxLength(30)]
    public string? CF_CompletedByApplicationVersion { get; set; }
    public Guid? CF_CreatedByAuditorAppTaskGuid { get; set; } // to know what exact task in device resulted in this server task
    public string? LocalDbId { get; set; } // We'll also return back the localdb identifier which we got with the request
}
