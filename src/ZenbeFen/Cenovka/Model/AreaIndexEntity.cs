/*
 * Creates an AreaIndexEntity from its DTO by passing the batch and the DTO to the inherited
 * ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;

namespace Cenovka.Model
{
    public class AreaIndexEntity : DropdownCodeEntityBase
    {
        public static AreaIndexEntity FromDTO(Guid batchId, AreaIndexDto areaIndexDto)
        {
            var entity = new AreaIndexEntity();
            entity.ApplyDTO(batchId, areaIndexDto);
            return entity;
        }
    }
}
