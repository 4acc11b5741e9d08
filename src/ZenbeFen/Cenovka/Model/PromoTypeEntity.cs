/*
 * Maps a promotion type DTO into a dropdown code entity, turning its nullable flags into definite
 * values and deriving whether a price algorithm applies. FromDTO fills the promotion-specific
 * fields in an object initializer, then passes the batch id and the same DTO to ApplyDTO.
 */
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.DTO;
using System;

namespace Cenovka.Model
{
    /// <summary>
    /// Promotion type code row, with the numeric fields it needs and the price algorithm.
    /// </summary>
    public class PromoTypeEntity : DropdownCodeEntityBase
    {
        public bool? RequiresNumericField { get; set; }
        
        public bool? RequiresNumericField2 { get; set; }

        public bool? RequiresNumericField3 { get; set; }

        public bool? MandatoryRequiredNumericValues { get; set; }

        public bool IsPromoPriceAlgorithmUsed { get; set; }

        public int? PromoPriceAlgorithmValue { get; set; }
        
        public int? UploadOrderIndex { get; set; }

        public static PromoTypeEntity FromDTO(Guid batchId, PromoTypeDto promoTypeDto)
        {
            // A null flag on the DTO becomes false, never null. A null PromoPriceAlgorithm is
            // treated as None, so IsPromoPriceAlgorithmUsed is false. For that null,
            // PromoPriceAlgorithmValue is 0, since Nullable GetHashCode returns 0 without a value.
            var entity = new PromoTypeEntity
            {
                RequiresNumericField = (promoTypeDto.RequiresNumericField == true) ? true : false,
                RequiresNumericField2 = (promoTypeDto.RequiresNumericField2 == true) ? true : false,
                RequiresNumericField3 = (promoTypeDto.RequiresNumericField3 == true) ? true : false,
                MandatoryRequiredNumericValues = (promoTypeDto.MandatoryRequiredNumericValues == true) ? true : false,
                IsPromoPriceAlgorithmUsed = (promoTypeDto.PromoPriceAlgorithm ?? PromoPriceAlgorithm.None) != PromoPriceAlgorithm.None,
                IsHidden = promoTypeDto.IsHidden,
                PromoPriceAlgorithmValue = promoTypeDto.PromoPriceAlgorithm.GetHashCode(),
                UploadOrderIndex = promoTypeDto.UploadOrderIndex,
            };
            entity.ApplyDTO(batchId, promoTypeDto);
            return entity;
        }
    }
}
