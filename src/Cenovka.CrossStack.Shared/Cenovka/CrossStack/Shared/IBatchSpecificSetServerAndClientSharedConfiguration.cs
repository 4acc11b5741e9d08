using System;

namespace Cenovka.CrossStack.Shared;

/// <summary>
/// SQL class name: BatchSpecificSetServerAndClientSharedConfiguration, interface was renamed by over-architecture: non-configs ;) 
/// </summary>
public interface IBatchSpecificSetServerAndClientSharedConfiguration
{
    /// <summary>
    /// Both ends are optional, so a fieldwork window may be open at either end.
    /// </summary>
    DateTimeOffset? FieldworkStart { get; set; }
    DateTimeOffset? FieldworkEnd { get; set; }
}
