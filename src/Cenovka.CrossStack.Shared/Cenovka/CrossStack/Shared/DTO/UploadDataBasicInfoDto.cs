/*
 * Basic upload data: the server's current time, the batches that have no associated claim,
 * optional minimum major, minor and build version numbers, and an optional SAS URI for the upload
 * log.
 */
using System;
using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.DTO;

public class UploadDataBasicInfoDto
{
    public DateTimeOffset CurrentServerTime { get; set; }

    public List<string> AssignedBatchesWithoutAssociatedClaim { get; set; } = null!;

    public int? AppRequiredMajorVersion { get; set; } = null!;
    public int? AppRequiredMinorVersion { get; set; } = null!;
    public int? AppRequiredBuildVersion { get; set; } = null!;

    public string? UploadLogSasUri { get; set; } = null!;
}
