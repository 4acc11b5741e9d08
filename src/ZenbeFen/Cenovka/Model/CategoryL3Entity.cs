/*
 * Maps a level-three category DTO to a SQLite row. It fills the base fields through ApplyDTO, then
 * stores the parent L2 id as text and copies the hidden flag.
 */
using System;
using Cenovka.CrossStack.Shared.DTO;
using SQLite;

namespace Cenovka.Model
{
    public class CategoryL3Entity : DropdownCodeEntityBase
    {
        [MaxLength(50)] public string L2CategoryId { get; set; } = null;

        public static CategoryL3Entity FromDTO(Guid batchId, CategoryL3Dto categoryL3Dto)
        {
            CategoryL3Entity entity = new CategoryL3Entity();

            entity.ApplyDTO(batchId, categoryL3Dto);

            entity.L2CategoryId = categoryL3Dto.L2CategoryId.ToString();

            entity.IsHidden = categoryL3Dto.IsHidden;

            return entity;
        }
    }
}
