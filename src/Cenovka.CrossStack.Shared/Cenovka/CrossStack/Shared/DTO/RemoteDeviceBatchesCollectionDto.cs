/*
 * Wraps a list of batch Guids; the list starts null and must be assigned before use.
 */
using System;
using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.DTO;

public class RemoteDeviceBatchesCollectionDto
{
    public List<Guid> Ids { get; set; } = null!;
}
