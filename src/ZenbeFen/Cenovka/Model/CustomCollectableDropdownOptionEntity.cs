/*
 * A dropdown option row that also stores which custom dropdown it belongs to, in DropdownIndex.
 * FromDTO sets that index first and then fills the shared id, label and batch fields.
 */
using Cenovka.CrossStack.Shared.DTO;
using System;

namespace Cenovka.Model
{
    public class CustomCollectableDropdownOptionEntity : DropdownCodeEntityBase
    {
        public int DropdownIndex { get; set; }

        public static CustomCollectableDropdownOptionEntity FromDTO(Guid batchId, CustomCollectableDropdownOptionDto dropdownLabelDto)
        {
            var entity = new CustomCollectableDropdownOptionEntity
            {
                DropdownIndex = dropdownLabelDto.DropdownIndex,
            };
            entity.ApplyDTO(batchId, dropdownLabelDto);
            return entity;
        }
    }
}
