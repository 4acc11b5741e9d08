/*
 * A facing location dropdown row, created by FromDTO using the shared dropdown fields of the base
 * class.
 */
using Cenovka.CrossStack.Shared.DTO;
using System;

namespace Cenovka.Model
{
    public class FacingLocationEntity : DropdownCodeEntityBase
    {
        public static FacingLocationEntity FromDTO(Guid batchId, FacingLocationDto facingLocationDto)
        {
            var entity = new FacingLocationEntity();
            entity.ApplyDTO(batchId, facingLocationDto);
            return entity;
        }
    }
}
