using System;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    /// <summary>
    /// Used to deliver all tasks to the auditor app - used together with <see cref="CollectableAuditorBatchWithTasksDto"/>.
    /// </summary>
    /// <remarks>
    /// Derived from the CollectableTaskDataDto - as the collectable task data DTO is something that is to be filled by the auditor and transfered to server only (properties defined in CollectableTaskDataDto should be filled in only by the auditor).
    /// Keep consistent with <see cref="CollectableTaskDataDto"/>
    /// </remarks>
    public class CollectableTaskDto : CollectableTaskDataDto
    {
        /// <summary>
        /// Server-filled fields sent to the app only; the inherited CF_ members are filled by the
        /// auditor and sent back, so this subtype must not carry data the server expects to
        /// receive.
        /// </summary>
        public DateTimeOffset? ServerTimestampDataOrDefinitionLastUpdatedAt { get; set; }
        [MaxLength(50)]
        public string ServerTimestampDataOrDefinitionLastUpdatedBy { get; set; }

        [StringLength(255)]
        public string SkuDescription { get; set; }
        [StringLength(50)]
        public string SkuPrimaryEan { get; set; }
        [StringLength(1024)]
        public string SkuOtherEans { get; set; }
        [StringLength(20)]
        public string SkuUnit { get; set; }
        public double? SkuVolume { get; set; }
        [StringLength(255)]
        public string SkuSupplierName { get; set; }
        [StringLength(1024)]
        public string SkuNote { get; set; }
        /// <summary>
        /// Same integer price scale as the CF_ price fields, so comparisons need no conversion.
        /// </summary>
        public int? SkuExpectedPrice { get; set; }
        public int? SkuActualPrice { get; set; }
        public int? SkuRegularPrice { get; set; }
        [StringLength(255)]
        public string SkuCategoryL3 { get; set; }
        public Guid? L3CategoryId { get; set; }
        [StringLength(255)]
        public string SkuCategoryL2 { get; set; }
        [StringLength(255)]
        public string SkuCategoryL1 { get; set; }
        /// <summary>
        /// Plain int, so it defaults to 0 when absent; it keeps the order in which tasks were added
        /// to the batch.
        /// </summary>
        public int BatchInsertOrderIndex { get; set; }


        #region Price constraints
        /// <summary>
        /// Price every promoted item must be higher than.
        /// </summary>
        public int? MinimumPromotedPrice { get; set; }

        /// <summary>
        /// Price every promoted item must be lower than.
        /// </summary>
        public int? MaximumPromotedPrice { get; set; }

        /// <summary>
        /// Price every non-promoted item must be higher than.
        /// </summary>
        public int? MinimumNonPromotedPrice { get; set; }

        /// <summary>
        /// Price every non-promoted item must be lower than.
        /// </summary>
        public int? MaximumNonPromotedPrice { get; set; }

        /// <summary>
        /// Price every item must be higher than.
        /// </summary>
        public int? MinimumPrice { get; set; }

        /// <summary>
        /// Price every item must be lower than.
        /// </summary>
        public int? MaximumPrice { get; set; }
        #endregion Price constraints



        /// <summary>
        /// Null is treated here as no per-task instruction; the batch picture settings still apply.
        /// </summary>
        public bool? TakeMandatoryImage { get; set; }






    }
}
