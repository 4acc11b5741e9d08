/*
 * Creates a CategoryL2Entity from its DTO: ApplyDTO runs first, then the DTO's L1CategoryId is
 * stored as text and the hidden flag is copied.
 */
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class CategoryL2Entity : DropdownCodeEntityBase
    {
        public static CategoryL2Entity FromDTO(Guid batchId, CategoryL2Dto categoryL2Dto)
        {
            var entity = new CategoryL2Entity();
            entity.ApplyDTO(batchId, categoryL2Dto);
            entity.L1CategoryId = categoryL2Dto.L1CategoryId.ToString();
            entity.IsHidden = categoryL2Dto.IsHidden;
            return entity;
        }

        /// <summary>
        /// Holds the DTO's L1CategoryId as given by ToString, with a limit of 50 characters.
        /// </summary>
        [MaxLength(50)]
        public string L1CategoryId { get; set; } = null;
    }
}
