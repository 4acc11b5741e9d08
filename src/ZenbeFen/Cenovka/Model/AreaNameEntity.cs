/*
 * Creates an AreaNameEntity from its DTO, copying the hidden flag first and then passing the batch
 * and the DTO to the inherited ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;

namespace Cenovka.Model
{
    public class AreaNameEntity : DropdownCodeEntityBase
    {
        public static AreaNameEntity FromDTO(Guid batchId, AreaNameDto areaNameDto)
        {
            var entity = new AreaNameEntity
            {
                IsHidden = areaNameDto.IsHidden,
            };
            entity.ApplyDTO(batchId, areaNameDto);
            return entity;
        }
    }
}
