/*
 * Property contract for the scalar values recorded on a task. It covers actual and regular prices
 * with their validity dates, a validity window for each of promo types 1 to 3, and product
 * description, shelf placement, size, volume and physical dimensions. It also holds catalog
 * attributes, image file names and custom free-text fields. Value-typed members are nullable, so
 * each can be left unset.
 */
using System;

namespace Cenovka.CrossStack.Shared
{
    public interface ITaskCF_ScalarData
    {
        #region Price Values
		bool? CF_WasSkipped { get; set; }
        /// <summary>
        /// Prices are held as int?, while sizes, volumes and dimensions below are double?.
        /// </summary>
        int? CF_ActualPrice { get; set; }
        int? CF_RegularPrice { get; set; }
        bool? CF_RegularPriceIsMissing { get; set; }
        string CF_PromoNote { get; set; }

        // Price validity
        DateTime? CF_ActualPriceValidFrom { get; set; }
        DateTime? CF_ActualPriceValidTo { get; set; }

        // Promo type validity
        DateTime? CF_PromoType1ValidFrom { get; set; }
        DateTime? CF_PromoType1ValidTo { get; set; }

        DateTime? CF_PromoType2ValidFrom { get; set; }
        DateTime? CF_PromoType2ValidTo { get; set; }

        DateTime? CF_PromoType3ValidFrom { get; set; }
        DateTime? CF_PromoType3ValidTo { get; set; }
        #endregion

        bool? CF_IsCreatedByAuditorApp { get; set; }
        bool? CF_IsSubstitute { get; set; }

        string CF_Description { get; set; }
        /// <summary>
        /// Kept as text here; the related-entity interfaces carry a separate
        /// CF_CountryOfOriginCodeId.
        /// </summary>
        string CF_CountryOfOrigin { get; set; }
        string CF_Manufacturer { get; set; }

        double? CF_NoOfLinearMetersOfShelf { get; set; }

        int? CF_NoOfFacings { get; set; }

        int? CF_ShelfNo { get; set; }
        int? CF_RegalNo { get; set; }

        double? CF_Size { get; set; }

        #region SizeUnit
        /// <summary>
        /// Held as text only; the shown related-entity interfaces have no size unit code Id.
        /// </summary>
        string CF_SizeUnit { get; set; }
        #endregion

        double? CF_Volume { get; set; }

        #region Unit
        /// <summary>
        /// Held as text, alongside CF_VolumeUnitCodeId in the related-entity interfaces.
        /// </summary>
        string CF_VolumeUnit { get; set; }
        #endregion

        #region Physical
        double? CF_Width { get; set; }
        double? CF_Height { get; set; }
        double? CF_Length { get; set; }

        double? CF_Calibre { get; set; }
        string CF_CalibreFreeText { get; set; }
        #endregion

        #region Generic Catalog Fields
        string CF_Colour { get; set; }
        string CF_Flavour { get; set; }

        #region PackageType
        /// <summary>
        /// Held as text, alongside CF_PackageTypeCodeId in the related-entity interfaces.
        /// </summary>
        string CF_PackageType { get; set; }
        #endregion

        string CF_Note { get; set; }

        #region GenericCatalogFields
        string CF_EAN { get; set; }

        bool? CF_IsPromoMaterialAvailableAtPOS { get; set; }
        bool? CF_IsPromoPrice { get; set; }
        bool? CF_SmallChangesInProduct { get; set; }
        string CF_CategoryOtherText { get; set; }
        string CF_PromoTypeFreeText { get; set; }
        bool? CF_IsPresent{ get; set; }
        #endregion
        #endregion

        /// <summary>
        /// One mandatory image name plus ten numbered slots, 01 to 10. The slot count is fixed by
        /// these members, so more images would need new properties.
        /// </summary>
        string CF_MandatoryImageFileName { get; set; }

        string CF_ImageFileName01 { get; set; }
        string CF_ImageFileName02 { get; set; }
        string CF_ImageFileName03 { get; set; }
        string CF_ImageFileName04 { get; set; }
        string CF_ImageFileName05 { get; set; }
        string CF_ImageFileName06 { get; set; }
        string CF_ImageFileName07 { get; set; }
        string CF_ImageFileName08 { get; set; }
        string CF_ImageFileName09 { get; set; }
        string CF_ImageFileName10 { get; set; }

        /// <summary>
        /// Five free-text custom fields, numbered 01 to 05 like the custom dropdown code Id fields
        /// in the related-entity interfaces.
        /// </summary>
        string CF_CustomCollectableFreeTextField01 { get; set; }
        string CF_CustomCollectableFreeTextField02 { get; set; }
        string CF_CustomCollectableFreeTextField03 { get; set; }
        string CF_CustomCollectableFreeTextField04 { get; set; }
        string CF_CustomCollectableFreeTextField05 { get; set; }

        int? CF_PricePerUnit { get; set; }

        int? CF_TaskCollectionNumber { get; set; }
    }
}
