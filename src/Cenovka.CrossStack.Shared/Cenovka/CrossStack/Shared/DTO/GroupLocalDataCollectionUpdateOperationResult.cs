/*
 * Result sets keyed by task Guid: confirmed skipped items, items the server ignored, and one error
 * text per task. Each collection starts empty, so callers can add to it without first checking for
 * null.
 */
using System;
using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.DTO;

[Obsolete("Used in the old endpoint for skipped tasks")]
public class GroupLocalDataCollectionUpdateOperationResult
{
    public HashSet<Guid> ConfirmedSkippedItems { get; set; } = new HashSet<Guid>();

    public HashSet<Guid> ItemsIgnoredOnServer { get; set; } = new HashSet<Guid>();

    public Dictionary<Guid, string> Errors { get; set; } = new Dictionary<Guid, string>();
}
