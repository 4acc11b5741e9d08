/*
 * Creates a CategoryL1Entity from its DTO, copying the hidden flag first and then passing the
 * batch and the DTO to ApplyDTO.
 */
using Cenovka.CrossStack.Shared.DTO;

namespace Cenovka.Model
{
    public class CategoryL1Entity : DropdownCodeEntityBase
    {
        public static CategoryL1Entity FromDTO(Guid batchId, CategoryL1Dto categoryL1Dto)
        {
            var entity = new CategoryL1Entity();
            entity.IsHidden = categoryL1Dto.IsHidden;
            entity.ApplyDTO(batchId, categoryL1Dto);
            return entity;
        }
    }
}
