/*
 * Central table of length limits across the domain, mostly maximums with a few minimums, grouped
 * by entity prefix. The values are compile-time constants with no logic, so each bound applies
 * only where other code reads it. An assembly that references a constant keeps the value it was
 * compiled with until it is rebuilt.
 */
namespace Cenovka.CrossStack.Shared
{
    public class FieldLengthConstants
    {
        public const int ConnectionStringNameMaxLength = 50;
        /// <summary>
        /// for both Description and ImageCaption
        /// </summary>
        public const int TaskDefinition_DescriptionMaxLength = 1024;

        /// <summary>
        /// A DateTimeOffset in round-trip "o" form is 33 characters, so it fits within 50 with room
        /// to spare.
        /// </summary>
        public const int DTO_DateTimeOffsetString = 50;

        public const int VersionMaxLength = 30;

        public const int UsernameMaxLength = 50;

        public const int ProgressMessageMaxLength = 100;
        public const int ErrorMessageMaxLength = 1024;
        public const int LogMessageMaxLength = 1024;

        public const int ShortDisplayNameMaxLength = 50;

        /// <summary>
        /// Together with ShortDisplayNameMaxLength this gives an allowed range of 3 to 50
        /// characters.
        /// </summary>
        public const int ShortDisplayNameMinLength = 3;

        public const int NoteMaxLength = 1024;

        public const int ProjectOperationShortDescriptionMaxLength = 50;

        /// <summary>
        /// A Guid in its hyphenated form is 36 characters and in braced form 38, both below 50.
        /// </summary>
        public const int GuidAsStringMaxLength = 50;

        public const int AzureBlobMaxUrl = 512;

        /// <summary>
        /// With AzureBlobMaxUrl at 512, a URL built from a full-length 100-character name stays
        /// within the URL limit only if the rest of it takes at most 412 characters.
        /// </summary>
        public const int AzureBlobName = 100;

        public const int ProjectWave_CodeMaxLength = 10;

        /// <summary>
        /// Same value as UsernameMaxLength and Auditor_Username, but a separate constant, so
        /// changing one leaves the others at 50.
        /// </summary>
        public const int ProjectAuditor_UsernameMaxLength = 50;
        public const int ProjectAuditor_DisplayNameMaxLength = 255;
        public const int ProjectAuditor_UserIdMaxLength = 50;
        public const int ProjectAuditor_EmailMaxLength = 255;

        public const int Country_NameMaxLength = 50;
        public const int Country_NameMinLength = 2;
        public const int Country_CountryCodeMaxLength = 5;
        public const int Country_CountryLabelMaxLength = 50;

        public const int ClusterGlobalVendor_VendorNameMaxLength = 255;

        public const int Company_NameMaxLength = 255;
        public const int Company_NameMinLength = 2;
        public const int Company_CompanyFreeFieldMaxLength = 50;

        public const int ProjectGroup_NameMaxLength = 50;

        public const int ProjectUnit_MinLength = 1;
        public const int ProjectUnit_CodeMaxLength = 20;
        public const int ProjectUnit_LabelMaxLength = 50;

        public const int TaskCategory_LabelMaxLength = 255;
        public const int TaskCategory_LabelMinLength = 1;
        public const int TaskCategory_ShortLabelMaxLength = 50;


        public const int Project_ProjectNameMaxLength = 50;
        public const int Project_SyncCodeMaxLength = 10;
        public const int Project_SearchableCatalogCharacteristicLabelMaxLength = 50;
        public const int Project_CustomCollectableFielLabelMaxLength = 255;
        /// <summary>
        /// Has the same value as ProjectBasket_NameMaxLength, but is a separate constant that does
        /// not follow changes to it.
        /// </summary>
        public const int Project_ProjectBasketNameMaxLength = 255;

        public const int TaskGenerationAlgorithm_NameMaxLength = 50;
        public const int TaskGenerationAlgorithm_NameMinLength = 5;

        public const int BatchLabelMaxLength = 512;

        public const int PromoType_PromoPriceAlgorithmMaxLength = 50;

        public const int ProjectBasket_NameMaxLength = 255;
        public const int ProjectBasketSKUChoice_NameMaxLength = 50;

        public const int ProjectBasketType_NameMaxLength = 50;

        public const int Auditor_Username = 50;


        // MANDATORY SKUS -> SKU CATALOG ///////////////////////////////
        public const int ProjectSKU_CaltaviaSkuIdMaxLength = 50;
        public const int ProjectSKU_DescriptionMaxLength = 255;
        public const int ProjectSKU_DescriptionMinLength = 3;

        public const int ProjectSKUGroup_CaltaviaSkuIdMaxLength = 50;
        public const int ProjectSKUGroup_SKUGroupFreeFieldMaxLength = 50;
        public const int ProjectSKUGroup_CaltaviaSkuIdMinLength = 3;
        public const int ProjectSKUGroup_DescriptionMaxLength = 255;
        public const int ProjectSKUGroup_DescriptionMinLength = 3;


        // OPTIONAL SKUS -> WW SKU catalog

        public const int CaltaviaSKU_PrimaryEanMaxLength = 50;
        /// <summary>
        /// Pairs with the maximum above for a primary EAN of 5 to 50 characters, while
        /// CaltaviaSKU_MultipleEanMaxLength allows 1024 for the multiple-EAN field.
        /// </summary>
        public const int CaltaviaSKU_PrimaryEanMinLength = 5;
        public const int CaltaviaSKU_MultipleEanMaxLength = 1024;
        public const int CaltaviaSKU_UnitMaxLength = 20;
        public const int CaltaviaSKU_CalibreMaxLength = 50;
        public const int CaltaviaSKU_ManufacturerMaxLength = 50;
        public const int CaltaviaSKU_CountryOfOriginMaxLength = 50;
        public const int CaltaviaSKU_FlavourMaxLength = 50;
        public const int CaltaviaSKU_CalibreFreeTextMaxLength = 50;
        public const int CaltaviaSKU_ColorMaxLength = 50;
        public const int CaltaviaSKU_PackageTypeMaxLength = 50;
        public const int CaltaviaSKU_QualityCodeMaxLength = 50;
        public const int CaltaviaSKU_NoteMaxLength = 1024;
        public const int CaltaviaSKU_PromoNote = 1024;
        public const int CaltaviaSKU_PromoType = 255;




        public const int CaltaviaSKU_ClientReportingFreeDataMaxLength = 1024;

        public const int CustomCollectableDropdownOptionMaxLength = 50;
        /// <summary>
        /// This minimum carries the CaltaviaSKU_ prefix while the matching maximum above has none;
        /// together they span 3 to 50.
        /// </summary>
        public const int CaltaviaSKU_CustomCollectableDropdownOptionMinLength = 3;


        /// <summary>
        /// Three image-name limits exist side by side: 100 here, 512 in
        /// TaskDefinition_ImageNameXlsMaxLength and 255 in ImageNameMaxLength, so the constant a
        /// caller picks decides how long a name may be.
        /// </summary>
        public const int TaskDefinition_ImageName = 100;

        public const int TaskDefinition_ImageNameXlsMaxLength = 512;

        public const int CaltaviaSKU_SupplierNameMaxLength = 255;
        public const int CaltaviaSKU_SupplierNameMinLength = 3;

        public const int ProjectReportingSegment_NameMaxLength = 255;
        public const int ProjectReportingSegment_NameMinLength = 3;

        public const int ProjectStore_StoreIdMaxLength = 50;
        public const int ProjectStore_NameMaxLength = 255;
        public const int ProjectStore_NameMinLength = 3;
        public const int ProjectStore_RegionMaxLength = 255;
        public const int ProjectStore_CountryMaxLength = 255;
        public const int ProjectStore_AddressMaxLength = 255;
        public const int ProjectStore_AddressMinLength = 5;
        public const int ProjectStore_StoreFreeFieldMaxLength = 50;

        public const int ProjectFacingLocation_EntryLabelMinLength = 1;
        public const int ProjectFacingLocation_EntryLabelMaxLength = 50;

        public const int ProjectAreaIndex_EntryLabelMinLength = 1;
        public const int ProjectAreaIndex_EntryLabelMaxLength = 5;

        public const int BatchGenerationValueMaxLength = 100;
        public const int BatchApplicationLabelSuffixMaxLength = 100;


        public const int ProjectExportType_CodeMaxLength = 255;
        public const int ProjectExportType_NameMaxLength = 255;
        public const int ProjectExportType_NameMinLength = 3;

        public const int ProjectExport_ExportLabelMaxLength = 512;


        public const int EmailHtmlTemplateFilePath = 255;
        public const int EmailSubjectMaxLength = 255;
        public const int TargetEmailsMaxLength = 1024;
        public const int ReplyToMaxLength = 255;


        /// <summary>
        /// These pairs give 1 to 30 characters for NanKey and 1 to 255 for Description.
        /// </summary>
        public const int ProjectSearchableCatalogItem_NanKeyMinLength = 1;
        public const int ProjectSearchableCatalogItem_NanKeyMaxLength = 30;
        public const int ProjectSearchableCatalogItem_DescriptionMinLength = 1;
        public const int ProjectSearchableCatalogItem_DescriptionMaxLength = 255;
        public const int ProjectSearchableCatalogItem_ModuleMaxLength = 255;
        public const int ProjectSearchableCatalogItem_ProductGroupMaxLength = 255;
        public const int ProjectSearchableCatalogItem_CharacteristicMaxLength = 255;

        /// <summary>
        /// At 128 this is wider than the 50 of ProjectAuditor_UserIdMaxLength, so a value that fits
        /// here may not fit there.
        /// </summary>
        public const int Auth_UserIdMaxLength = 128;

        public const int DatabaseBackupNameLength = 1024;

        public const int CustomCollectableFreeTextFieldMaxLength = 255;

        public const int ImageNameMaxLength = 255;
    }
}
