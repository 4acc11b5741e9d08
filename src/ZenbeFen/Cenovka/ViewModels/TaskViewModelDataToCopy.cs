/*
 * Plain mutable carrier of a task's collected field values, exposing one set of properties through
 * five interfaces so each interface can present its own slice of them. It holds no logic: every
 * property is an auto-property with no checks, string lengths included. Nullable value types keep
 * a value that was never entered (null) apart from false or zero.
 */
using System;
using Cenovka.CrossStack.Shared;

namespace Cenovka.ViewModels;
public class TaskViewModelDataToCopy : ITaskViewModelDataToCopy, ITaskCF_ScalarData, ITaskCF_PromoValuesData, ITaskDataBase_NativeColumns, ITaskDataForRelatedEntities_NativeColumns
{
       /// <summary>
       /// Null means the flag was never set, which is different from false.
       /// </summary>
       public bool? CF_WasSkipped { get; set; }
        /// <summary>
        /// Prices, like CF_PricePerUnit below, are nullable ints and so hold whole numbers only.
        /// </summary>
        public int? CF_ActualPrice { get; set; }
        public int? CF_RegularPrice { get; set; }
        public bool? CF_RegularPriceIsMissing { get; set; }
        public string CF_PromoNote { get; set; }
        /// <summary>
        /// The actual-price validity window comes first, then one From/To pair for each promo type
        /// 1 to 3. Each promo type also has an id and up to three numeric values further down.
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
        /// Marks auditor-app origin, together with CF_CreatedByAuditorAppTaskGuid further down.
        /// </summary>
        public bool? CF_IsCreatedByAuditorApp { get; set; }
        public bool? CF_IsSubstitute { get; set; }
        public string CF_Description { get; set; }
        public string CF_CountryOfOrigin { get; set; }
        public string CF_Manufacturer { get; set; }
        /// <summary>
        /// Shelf placement and physical measures. Size and volume each pair a number with a
        /// free-text unit, and volume also has a unit code id.
        /// </summary>
        public double? CF_NoOfLinearMetersOfShelf { get; set; }
        public int? CF_NoOfFacings { get; set; }
        public int? CF_ShelfNo { get; set; }
        public int? CF_RegalNo { get; set; }
        public double? CF_Size { get; set; }
        public string CF_SizeUnit { get; set; }
        public double? CF_Volume { get; set; }
        public string CF_VolumeUnit { get; set; }
        public double? CF_Width { get; set; }
        public double? CF_Height { get; set; }
        public double? CF_Length { get; set; }
        public double? CF_Calibre { get; set; }
        public string CF_CalibreFreeText { get; set; }
        public string CF_Colour { get; set; }
        public string CF_Flavour { get; set; }
        public string CF_PackageType { get; set; }
        public string CF_Note { get; set; }
        public string CF_EAN { get; set; }
        public bool? CF_IsPromoMaterialAvailableAtPOS { get; set; }
        public bool? CF_IsPromoPrice { get; set; }
        public bool? CF_SmallChangesInProduct { get; set; }
        public string CF_CategoryOtherText { get; set; }
        public string CF_PromoTypeFreeText { get; set; }
        public bool? CF_IsPresent { get; set; }
        /// <summary>
        /// One mandatory image plus ten numbered slots, each held as a file name rather than image
        /// data.
        /// </summary>
        public string CF_MandatoryImageFileName { get; set; }
        public string CF_ImageFileName01 { get; set; }
        public string CF_ImageFileName02 { get; set; }
        public string CF_ImageFileName03 { get; set; }
        public string CF_ImageFileName04 { get; set; }
        public string CF_ImageFileName05 { get; set; }
        public string CF_ImageFileName06 { get; set; }
        public string CF_ImageFileName07 { get; set; }
        public string CF_ImageFileName08 { get; set; }
        public string CF_ImageFileName09 { get; set; }
        public string CF_ImageFileName10 { get; set; }
        /// <summary>
        /// Up to three numeric values per promo type, with suffixes none, 2 and 3.
        /// </summary>
        public int? CF_PromoType1NumericValue { get; set; }
        public int? CF_PromoType1NumericValue2 { get; set; }
        public int? CF_PromoType1NumericValue3 { get; set; }
        public int? CF_PromoType2NumericValue { get; set; }
        public int? CF_PromoType2NumericValue2 { get; set; }
        public int? CF_PromoType2NumericValue3 { get; set; }
        public int? CF_PromoType3NumericValue { get; set; }
        public int? CF_PromoType3NumericValue2 { get; set; }
        public int? CF_PromoType3NumericValue3 { get; set; }
        public Guid? CF_CreatedByAuditorAppTaskGuid { get; set; }
        /// <summary>
        /// Code-list references are Guid ids, while L3CategoryId is a string and has no CF_ prefix.
        /// </summary>
        public Guid? CF_PromoType1Id { get; set; }
        public Guid? CF_PromoType2Id { get; set; }
        public Guid? CF_PromoType3Id { get; set; }
        public Guid? CF_QualityCodeId { get; set; }
        public Guid? CF_PackageTypeCodeId { get; set; }
        public Guid? CF_CountryOfOriginCodeId { get; set; }
        public Guid? CF_VolumeUnitCodeId { get; set; }
        public Guid? CF_CategoryId { get; set; }
        public string L3CategoryId { get; set; }
        public Guid? CF_SearchableCatalogItemId { get; set; }
        /// <summary>
        /// Five free-text and five dropdown custom fields; the dropdown choices are stored as code
        /// ids.
        /// </summary>
        public string CF_CustomCollectableFreeTextField01 { get; set; }
        public string CF_CustomCollectableFreeTextField02 { get; set; }
        public string CF_CustomCollectableFreeTextField03 { get; set; }
        public string CF_CustomCollectableFreeTextField04 { get; set; }
        public string CF_CustomCollectableFreeTextField05 { get; set; }
        public int? CF_PricePerUnit { get; set; }
        public Guid? CF_CustomCollectableDropdownField01CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField02CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField03CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField04CodeId { get; set; }
        public Guid? CF_CustomCollectableDropdownField05CodeId { get; set; }
        public int? CF_TaskCollectionNumber { get; set; }
}
