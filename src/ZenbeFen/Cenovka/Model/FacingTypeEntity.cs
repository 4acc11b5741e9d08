/*
 * A facing type dropdown row that also records which inputs a facing of this type shows or
 * collects. These are the XYZ dimensions, the location dropdown, and the share, top share, count
 * of facings and total stock values.
 */
using Cenovka.CrossStack.Shared.DTO;
using System;

namespace Cenovka.Model
{
    public class FacingTypeEntity : DropdownCodeEntityBase
    {
        public bool? AreXYZDimensionsVisible { get; set; }
        public bool? IsLocationDropdownVisible { get; set; }

        public bool? CollectFacingShare { get; set; }
        public bool? CollectFacingTopShare { get; set; }
        public bool? CollectCountOfFacings { get; set; }
        public bool? CollectTotalStock { get; set; }

        public static FacingTypeEntity FromDTO(Guid batchId, FacingTypeDto facingTypeDto)
        {
            var entity = new FacingTypeEntity
            {
                AreXYZDimensionsVisible = facingTypeDto.AreXYZDimensionsVisible,
                IsLocationDropdownVisible = facingTypeDto.IsLocationDropdownVisible,
                CollectFacingShare = facingTypeDto.CollectFacingShare,
                CollectFacingTopShare = facingTypeDto.CollectFacingTopShare,
                CollectCountOfFacings = facingTypeDto.CollectCountOfFacings,
                CollectTotalStock = facingTypeDto.CollectTotalStock,
                IsHidden = facingTypeDto.IsHidden,
            };
            // ApplyDTO runs after the initializer, so any field it also sets takes the value
            // ApplyDTO gives it.
            entity.ApplyDTO(batchId, facingTypeDto);
            return entity;
        }
    }
}
