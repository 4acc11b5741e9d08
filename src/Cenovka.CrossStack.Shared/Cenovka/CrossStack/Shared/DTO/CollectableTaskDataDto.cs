/*
 * Holds the values collected for one task, keyed by Id and tied to its batch through
 * AuditorBatchId. The CF_ fields are almost all nullable, so a field that was never filled stays
 * null rather than zero or false. The length attributes take effect only when DataAnnotations
 * validation is run. CollectableTaskDto derives from this class, so every field added here also
 * goes out with the task definitions, and renaming a field that IFullTaskDataDto declares breaks
 * that implementation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Cenovka.CrossStack.Shared.DTO
{
    /// <summary>
    /// Task data dto used to save client's data to server.
    /// </summary>
    /// <remarks>Keep consistent with <see cref="CollectableTaskDto"/></remarks> 
    public class CollectableTaskDataDto : IFullTaskDataDto
    {
        /// <summary>
        /// Id and AuditorBatchId are non-nullable Guids, so both always carry a value. LocalDbId is
        /// a separate string key with no length limit.
        /// </summary>
        public Guid Id { get; set; }
        public Guid AuditorBatchId { get; set; }

        public string LocalDbId { get; set; }


        /// <summary>
        /// Audit timestamps are DateTimeOffset?, but the validity dates further down are DateTime?,
        /// which carries no offset, so converting between the two groups requires choosing a time
        /// zone.
        /// </summary>
        public DateTimeOffset? CF_CompletedAt { get; set; }

        public DateTimeOffset? CF_LastUpdatedAt { get; set; }

        public DateTimeOffset? CF_CreatedAt { get; set; }

        /// <summary>
        /// MaxLength and StringLength are checked only when DataAnnotations validation runs.
        /// Assigning a longer string still succeeds, and null passes both checks. For example,
        /// CF_CompletedByApplicationVersion passes at 30 characters and fails validation at 31.
        /// </summary>
        [MaxLength(50)]
        public string CF_CompletedBy { get; set; }

        [MaxLength(50)]
        public string CF_LastUpdatedBy { get; set; }

        [MaxLength(30)]
        public string CF_CompletedByApplicationVersion { get; set; }

        [MaxLength(50)]
        public string CF_CreatedBy { get; set; }

        /// <summary>
        /// Auditor says: this task could not ("did not want to") be processed (taken) by the auditor - In auditor app the auditor sets it by pressing the 'Skip This Task' button and optionally adding a skip reason in the modal dialog.
        /// </summary>
        public bool? CF_WasSkipped { get; set; }

        /// <summary>
        /// Prices are int?, so they hold whole numbers only, and null stays distinct from a zero
        /// price.
        /// </summary>
        public int? CF_ActualPrice { get; set; }


        public bool? CF_IsPromoPrice { get; set; }

        public int? CF_RegularPrice { get; set; }

        public bool? CF_RegularPriceIsMissing { get; set; }


        [StringLength(1024)]
        public string CF_PromoNote { get; set; }

        /// <summary>
        /// Each ValidFrom and ValidTo pair is unchecked here, so a To date earlier than its From
        /// date is kept as given.
        /// </summary>
        public DateTime? CF_ActualPriceValidFrom { get; set; }

        public DateTime? CF_ActualPriceValidTo { get; set; }

        public DateTime? CF_PromoType1ValidFrom { get; set; }

        public DateTime? CF_PromoType1ValidTo { get; set; }


        public DateTime? CF_PromoType2ValidFrom { get; set; }

        public DateTime? CF_PromoType2ValidTo { get; set; }


        public DateTime? CF_PromoType3ValidFrom { get; set; }
        public DateTime? CF_PromoType3ValidTo { get; set; }

        /// <summary>
        /// The three promo slots each have an Id, a validity pair and three numeric values. Nothing
        /// in this class keeps a slot's parts consistent, so an Id may be set with no dates or
        /// values.
        /// </summary>
        public Guid? CF_PromoType1Id { get; set; }
        public Guid? CF_PromoType2Id { get; set; }
        public Guid? CF_PromoType3Id { get; set; }


        public int? CF_PromoType1NumericValue { get; set; }
        public int? CF_PromoType1NumericValue2 { get; set; }
        public int? CF_PromoType1NumericValue3 { get; set; }


        public int? CF_PromoType2NumericValue { get; set; }
        public int? CF_PromoType2NumericValue2 { get; set; }
        public int? CF_PromoType2NumericValue3 { get; set; }


        public int? CF_PromoType3NumericValue { get; set; }
        public int? CF_PromoType3NumericValue2 { get; set; }
        public int? CF_PromoType3NumericValue3 { get; set; }


        [StringLength(255)]
        public string CF_PromoTypeFreeText { get; set; }


        public bool? CF_IsCreatedByAuditorApp { get; set; }

        public Guid? CF_CreatedByAuditorAppTaskGuid { get; set; }

        public bool? CF_IsSubstitute { get; set; }


        [StringLength(1024)]
        public string CF_Description { get; set; }

        public Guid? CF_CategoryId { get; set; }

        [StringLength(255)]
        public string CF_CategoryOtherText { get; set; }


        /// <summary>
        /// The country of origin can arrive both as a code Id and as free text of up to 50
        /// characters, and both may be set at once.
        /// </summary>
        public Guid? CF_CountryOfOriginCodeId { get; set; }

        [StringLength(50)]
        public string CF_CountryOfOrigin { get; set; }

        [StringLength(50)]
        public string CF_Manufacturer { get; set; }

        /// <summary>
        /// Measurements are double? while the counts and shelf numbers are int?, so only the
        /// measurements accept fractions.
        /// </summary>
        public double? CF_NoOfLinearMetersOfShelf { get; set; }

        public int? CF_NoOfFacings { get; set; }

        public int? CF_ShelfNo { get; set; }

        public int? CF_RegalNo { get; set; }

        public double? CF_Size { get; set; }

        [StringLength(20)]
        public string CF_SizeUnit { get; set; }

        public double? CF_Volume { get; set; }

        [StringLength(20)]
        public string CF_VolumeUnit { get; set; }


        public double? CF_Width { get; set; }

        public double? CF_Height { get; set; }

        public double? CF_Length { get; set; }


        public double? CF_Calibre { get; set; }

        [StringLength(50)]
        public string CF_CalibreFreeText { get; set; }

        [StringLength(50)]
        public string CF_Colour { get; set; }

        [StringLength(50)]
        public string CF_Flavour { get; set; }

        [StringLength(50)]
        public string CF_PackageType { get; set; }

        public Guid? CF_PackageTypeCodeId { get; set; }

        public Guid? CF_VolumeUnitCodeId { get; set; }

        public Guid? CF_QualityCodeId { get; set; }

        public Guid? CF_SearchableCatalogItemId { get; set; }

        [StringLength(1024)]
        public string CF_Note { get; set; }

        [StringLength(50)]
        public string CF_EAN { get; set; }

        public bool? CF_IsPromoMaterialAvailableAtPOS { get; set; }

        public bool? CF_SmallChangesInProduct { get; set; }

        public bool? CF_IsPresent { get; set; }


        /// <summary>
        /// CF_MandatoryImageFileName sits apart from the ten numbered image slots, and every one of
        /// these names fails validation above 100 characters.
        /// </summary>
        [StringLength(100)]
        public string CF_MandatoryImageFileName { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName01 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName02 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName03 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName04 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName05 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName06 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName07 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName08 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName09 { get; set; }

        [StringLength(100)]
        public string CF_ImageFileName10 { get; set; }




        /// <summary>
        /// The five custom free-text values are capped at 255 characters each and line up by number
        /// with the labels on the batch DTO.
        /// </summary>
        [StringLength(255)]
        public string CF_CustomCollectableFreeTextField01 { get; set; }
        [StringLength(255)]
        public string CF_CustomCollectableFreeTextField02 { get; set; }
        [StringLength(255)]
        public string CF_CustomCollectableFreeTextField03 { get; set; }
        [StringLength(255)]
        public string CF_CustomCollectableFreeTextField04 { get; set; }
        [StringLength(255)]
        public string CF_CustomCollectableFreeTextField05 { get; set; }

        /// <summary>
        /// Facings is null on a new instance, so readers must allow for both null and an empty
        /// list.
        /// </summary>
        public List<CollectableTaskFacingDataDto> Facings { get; set; }

        public int? CF_PricePerUnit { get; set; }


        public int? CF_TaskCollectionNumber { get; set; }

        /// <summary>
        /// The dropdown selections are stored as nullable Guids with no length attributes, one for
        /// each of the five dropdown slots.
        /// </summary>
        public Guid? CF_CustomCollectableDropdownField01CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField02CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField03CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField04CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField05CodeId { get; set; }
    }
}
