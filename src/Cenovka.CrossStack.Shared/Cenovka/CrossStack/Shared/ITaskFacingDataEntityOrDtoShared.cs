/*
 * Combines facing values and their foreign keys with a Guid Id.
 */
using System;

namespace Cenovka.CrossStack.Shared
{
    public interface ITaskFacingDataEntityOrDtoShared : ITaskFacingData, ITaskFacingDataForRelatedEntities_NativeColumns
    {
        Guid Id { get; set; }
    }
}
