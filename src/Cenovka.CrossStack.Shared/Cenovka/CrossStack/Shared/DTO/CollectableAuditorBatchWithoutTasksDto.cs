/*
 * Carries one auditor batch's identity, store and timing fields, its lookup lists and its
 * per-batch collection settings, but none of its tasks. Almost every setting is nullable, so null
 * stays distinct from false, zero or any enum member, and the class remarks treat null as leaving
 * the choice to the application default. The class implements four shared configuration interfaces
 * at once, so a single instance can be handed to code that expects any one of those settings
 * groups. CollectableAuditorBatchWithTasksDto derives from it, so every property declared here
 * also travels in that task-carrying form.
 */
using System;
using System.Collections.Generic;

namespace Cenovka.CrossStack.Shared.DTO
{
    /// <summary>
    /// The CollectableAuditorBatchWithoutTasksDto is only to send those basic properties without the tasks to save HTTP request on client/desktop.
    /// </summary>
    /// <remarks>
    /// A lot of those properties should be nullable - so the admin/auditor chooses and the "default" application configuration (in app.json) is just FALLBACK.
    /// </remarks>
    public class CollectableAuditorBatchWithoutTasksDto : ICollectableSetServerAndClientSharedConfiguration,
                                                          IRequirePictureAlways,
                                                          ICollectableFieldsConfiguration,
                                                          IBatchSpecificSetServerAndClientSharedConfiguration
    {
        /// <summary>
        /// Id and ProjectId are the only non-nullable Guids in the class, so every instance carries
        /// a value for both even when nothing assigned them.
        /// </summary>
        public Guid Id { get; set; }
        public Guid ProjectId { get; set; }

        /// <summary>
        /// CF_CompletedAt and CF_CompletedBy share the CF_ prefix with the task-level fields in
        /// CollectableTaskDataDto, while the Server-prefixed timestamps below form a separate set.
        /// </summary>
        public DateTimeOffset? CF_CompletedAt { get; set; }

        public string CF_CompletedBy { get; set; }

        /// <summary>
        /// ProjectName, BasketName and the store fields are plain strings with no length
        /// attributes, unlike the task DTOs, so nothing in this class limits their size.
        /// </summary>
        public string ProjectName { get; set; }

        public string BasketName { get; set; }

        public string StoreName { get; set; }

        public string StoreAddress { get; set; }

        public string StoreRegion { get; set; }


        /// <summary>
        /// Every timestamp in this class is DateTimeOffset?, so the offset travels with each value
        /// and null stays distinct from any real point in time.
        /// </summary>
        public DateTimeOffset? StartTime { get; set; }

        public DateTimeOffset? RequestedEndTime { get; set; }

        public DateTimeOffset? ServerClosedAt { get; set; }

        public DateTimeOffset? ServerLastGeneratedOrUpdatedAt { get; set; }

        public string ServerLastGeneratedOrUpdatedBy { get; set; }

        public DateTimeOffset? ServerFirstDownloadedByAuditorAt { get; set; }

        public DateTimeOffset? ServerCreatedAt { get; set; }

        public DateTimeOffset? ServerActivatedAt { get; set; }

        public DateTimeOffset? ServerCompletedAt { get; set; }


        public string AssignedAuditorUsername { get; set; }

        public string Note { get; set; }

        /// <summary>
        /// Each lookup list is null on a new instance, so code that reads them must allow for null
        /// as well as for an empty list.
        /// </summary>
        public List<PromoTypeDto> PromoTypeDtos { get; set; }
        /// <summary>
        /// CategoryL1Dtos, CategoryL2Dtos and CategoryL3Dtos are three separate flat lists; this
        /// class holds no link between levels.
        /// </summary>
        public List<CategoryL1Dto> CategoryL1Dtos { get; set; }
        public List<CategoryL2Dto> CategoryL2Dtos { get; set; }
        public List<CategoryL3Dto> CategoryL3Dtos { get; set; }
        public List<CountryDto> CountryDtos { get; set; }
        /// <summary>
        /// QualityItemDtos is typed as a list of QualityCodeDto, so the property name and the
        /// element type differ when tracing it.
        /// </summary>
        public List<QualityCodeDto> QualityItemDtos { get; set; }
        public List<PackageTypeDto> PackageTypeDtos { get; set; }
        public List<ProjectUnitDto> ProjectUnitDtos { get; set; }
        public List<FacingTypeDto> FacingTypeDtos { get; set; }

        public List<FacingLocationDto> FacingLocationDtos { get; set; }


        public List<AreaNameDto> AreaNameDtos { get; set; }

        public List<AreaIndexDto> AreaIndexDtos { get; set; }


        public List<SearchableCatalogItemDto> SearchableCatalogItemDtos { get; set; }

        public List<CustomCollectableDropdownOptionDto> CustomCollectableDropdownOptionDtos { get; set; }

        /// <summary>
        /// Each Collect flag is bool?, so true, false and null are three distinct states that every
        /// consumer has to handle.
        /// </summary>
        public bool? CollectManufacturer { get; set; }

        public bool? CollectNoOfLinearMetersOfShelf { get; set; }

        public bool? CollectNoOfFacings { get; set; }

        public bool? CollectShelfNo { get; set; }

        public bool? CollectRegalNo { get; set; }

        public bool? CollectSize { get; set; }

        public bool? CollectVolume { get; set; }

        public bool? CollectVolumeWithoutUnit { get; set; }

        public bool? CollectVolumeWithUnitDropdown { get; set; }

        public bool? CollectDimensions { get; set; }

        public bool? CollectCalibre { get; set; }

        public bool? CollectCalibreFreeText { get; set; }

        public bool? CollectColour { get; set; }

        public bool? CollectFlavour { get; set; }

        public bool? CollectPackageTypeFreeText { get; set; }

        public bool? CollectPackageTypeDropdown { get; set; }

        public bool? CollectQualityCodeDropdown { get; set; }

        public bool? CollectSearchableCatalogItem { get; set; }

        public bool? CollectEan { get; set; }

        public bool? CollectPrice { get; set; }

        public bool? CollectRegularPrice { get; set; }

        public bool? CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing { get; set; }

        public bool? CollectSmallChangesInProduct { get; set; }

        public bool? CollectPresence { get; set; }

        public bool? CollectProjectFacingType { get; set; }

        public bool? CollectIsPromo { get; set; }

        public bool? CollectPromoDetails { get; set; }

        public bool? CollectNote { get; set; }

        public bool? CollectIsPromoMaterialAvailableAtPOS { get; set; }

        public bool? CollectCountryOfOriginFreeText { get; set; }

        public bool? CollectCountryOfOriginDropdown { get; set; }

        public bool? CollectPromoTypeFreeText { get; set; }

        public bool? CollectCategory { get; set; }

        public bool? CollectCategoryOtherText { get; set; }

        public bool? CollectCategoryWithL3Hierarchy { get; set; }


        public bool? CollectPriceValidity { get; set; }

        public bool? CollectPromoTypeValidity { get; set; }


        public bool? RequirePictureForSubstitute { get; set; }

        public bool? RequirePictureAlways { get; set; }

        /// <summary>
        /// RequirePictureForPriceDifference is double? while its neighbours are bool?, so it
        /// carries a number rather than an on/off switch, and the other
        /// RequirePictureFor...Difference doubles below follow the same pattern.
        /// </summary>
        public double? RequirePictureForPriceDifference { get; set; }

        public bool? RequireAtLeastOnePictureForNewItem { get; set; }

        public bool? RequireOnlyConfirmationForPriceDifference { get; set; }

        public bool? EnableFreeItemCollection { get; set; }

        public bool? IsOpeningTaskFromAnotherTaskIfEanDetected { get; set; }

        /// <summary>
        /// EnableUploadImagesVia3G is the only plain bool among the settings, so it has no null
        /// state to defer with: an instance that never assigns it carries false.
        /// </summary>
        public bool EnableUploadImagesVia3G { get; set; }

        /// <summary>
        /// MaxNumberOfImagesPerTask has no range check in this class, so zero or negative values
        /// pass through unchanged.
        /// </summary>
        public int? MaxNumberOfImagesPerTask { get; set; }


        public bool? RequireEanForSubstitute { get; set; }


        public bool? RequirePictureForMissingPrice { get; set; }

        public double? RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }

        public bool? RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }

        public double? RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }

        public bool? RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }

        /// <summary>
        /// Nullable enum settings such as this one keep null apart from every member, including the
        /// member whose value is zero, so an unset action differs from the enum's default value.
        /// </summary>
        public ConfirmationAction? ActionIfPriceIsLowerThenCalculatedPromoPrice { get; set; }

        public ConfirmationAction? ActionIfPriceIsOutOfMinimumAndMaximumPrices { get; set; }

        public bool? IgnoreActionForPromotedPrice { get; set; }

        public bool? AlwaysCalculatePromoPriceBasedOnActualPrice { get; set; }


        public bool? SearchOtherEans { get; set; }


        public bool? Hide00ButtonNextToTheVolumeEntryField { get; set; }

        public bool? Hide00ButtonNextToThePriceFields { get; set; }

        public bool? HidePromoNoteField { get; set; }

        public bool? MatchOnlyExactEAN { get; set; }

        public bool? ShowVolumeAndUnit { get; set; }

        public bool? ShowCategoryLabel { get; set; }

        public bool? ShowSupplier { get; set; }

        public bool? ShowEanAndNote { get; set; }

        public bool? SearchBarAutofocus { get; set; }

        public bool? HideApplicationSearchBar { get; set; }

        public bool? HideFreeItemDescriptionField { get; set; }

        public bool? ShowPricesInTaskOverview { get; set; }

        public bool? CompareExpectedPriceOnlyToRegularPrice { get; set; }

        public bool? OpenTaskAfterEanSearch { get; set; }

        public bool? VolumeIsMandatory { get; set; }

        public bool? MandatoryVolumeAndUnitForSubstitute { get; set; }

        public bool? HideCopyCurrentTaskValuesIntoTheNextTask { get; set; }

        /// <summary>
        /// RequirePictureForVolumeDifference and RequireOnlyConfirmationForVolumeDifference mirror
        /// the double and bool pair used for the price difference.
        /// </summary>
        public double? RequirePictureForVolumeDifference { get; set; }

        public bool? RequireOnlyConfirmationForVolumeDifference { get; set; }

        public bool? RequirePictureForMissingVolume { get; set; }

        public bool? RequirePicturePerEachFacingTypeLocation { get; set; }

        public bool? DisableConfirmationDialogForNewFacing { get; set; }

        public bool? EnableSkipAllUncompletedTasks { get; set; }

        /// <summary>
        /// The Maximum facing and stock values are int? with no bounds check in this class, so any
        /// integer, including zero or a negative one, is accepted.
        /// </summary>
        public int? MaximumFacingWidth { get; set; }

        public int? MaximumFacingHeight { get; set; }

        public int? MaximumFacingDepth { get; set; }

        public int? MaximumCountOfFacings { get; set; }

        public int? MaximumTotalStock { get; set; }

        public ConfirmationAction? ActionIfCollectedValueIsLargerThenMaximumFacingValue { get; set; }

        public bool? EnablePriceDecimals { get; set; }

        public bool? RequireConfirmationToSkipTheTaskWithData { get; set; }

        public string ApplicationLabelSuffix { get; set; }


        /// <summary>
        /// FieldworkStart and FieldworkEnd are not checked against each other here, so an end
        /// earlier than the start is stored as given.
        /// </summary>
        public DateTimeOffset? FieldworkStart { get; set; }

        public DateTimeOffset? FieldworkEnd { get; set; }

        /// <summary>
        /// Three different nullable enum types are used for the actions, so each property accepts
        /// only the members its own type defines.
        /// </summary>
        public ConfirmationAndNotAllowToSaveAction? ActionIfNoAtLeastOneFacing { get; set; }

        public OnlyConfirmationAction? ActionIfNotNewFacingAdded { get; set; }

        public bool? AlwaysCollectFacingLocationWithFacingType { get; set; }


        public CollectAreaEnum? CollectArea { get; set; }


        public bool? EnableCategoryWithL3HierarchyCollectionForAllItems { get; set; }

        public bool? TurnOnCopyCategoriesByDefault { get; set; }

        public ConfirmationAndNotAllowToSaveAction? ActionIfNoCategoriesOnSave { get; set; }

        /// <summary>
        /// The ten SearchableCatalogCharacteristicNLabel strings match the ten
        /// UseSearchableCatalogCharacteristicN flags further down by number. Nothing in this class
        /// ties a label to its flag, so a new slot needs both added by hand.
        /// </summary>
        public string SearchableCatalogCharacteristic1Label { get; set; }

        public string SearchableCatalogCharacteristic2Label { get; set; }

        public string SearchableCatalogCharacteristic3Label { get; set; }

        public string SearchableCatalogCharacteristic4Label { get; set; }

        public string SearchableCatalogCharacteristic5Label { get; set; }

        public string SearchableCatalogCharacteristic6Label { get; set; }

        public string SearchableCatalogCharacteristic7Label { get; set; }

        public string SearchableCatalogCharacteristic8Label { get; set; }

        public string SearchableCatalogCharacteristic9Label { get; set; }

        public string SearchableCatalogCharacteristic10Label { get; set; }


        /// <summary>
        /// One flag governs five label slots, which line up by number with
        /// CF_CustomCollectableFreeTextField01 to 05 in CollectableTaskDataDto.
        /// </summary>
        public bool? CollectCustomCollectableFreeTextFields { get; set; }

        public string CustomCollectableFreeTextField01Label { get; set; }

        public string CustomCollectableFreeTextField02Label { get; set; }

        public string CustomCollectableFreeTextField03Label { get; set; }

        public string CustomCollectableFreeTextField04Label { get; set; }

        public string CustomCollectableFreeTextField05Label { get; set; }


        /// <summary>
        /// The dropdown flag and its five labels line up with the five
        /// CF_CustomCollectableDropdownFieldNNCodeId Guids on the task data, and the selectable
        /// options travel in CustomCollectableDropdownOptionDtos.
        /// </summary>
        public bool? CollectCustomCollectableDropdownFields { get; set; }

        public string CustomCollectableDropdownField01Label { get; set; }

        public string CustomCollectableDropdownField02Label { get; set; }

        public string CustomCollectableDropdownField03Label { get; set; }

        public string CustomCollectableDropdownField04Label { get; set; }

        public string CustomCollectableDropdownField05Label { get; set; }

        public bool? UseSearchableCatalogModule { get; set; }

        public bool? UseSearchableCatalogProductGroup { get; set; }

        public bool? UseSearchableCatalogCharacteristic1 { get; set; }

        public bool? UseSearchableCatalogCharacteristic2 { get; set; }

        public bool? UseSearchableCatalogCharacteristic3 { get; set; }

        public bool? UseSearchableCatalogCharacteristic4 { get; set; }

        public bool? UseSearchableCatalogCharacteristic5 { get; set; }

        public bool? UseSearchableCatalogCharacteristic6 { get; set; }

        public bool? UseSearchableCatalogCharacteristic7 { get; set; }

        public bool? UseSearchableCatalogCharacteristic8 { get; set; }

        public bool? UseSearchableCatalogCharacteristic9 { get; set; }

        public bool? UseSearchableCatalogCharacteristic10 { get; set; }
    
        /// <summary>
        /// The price-per-unit settings mix a flag, a double, an int and two nullable enums, while
        /// CollectableTaskDataDto stores the collected figure as the int? CF_PricePerUnit.
        /// </summary>
        public bool? CollectPricePerUnit { get; set; }

        public double? PricePerUnitRoundingError { get; set; }

        public int? PricePerUnitBaseVolume { get; set; }

        public PricePerUnitCheckAppliedTo? PricePerUnitCheckAppliesTo { get; set; }

        public ConfirmationAction? ActionIfPricePerUnitVsPricePerPackageToMuchDifferent { get; set; }

        public bool? PricePerUnitIsMandatory { get; set; }

        /// <summary>
        /// IsUsingTaskCollectionNumber pairs by name with CF_TaskCollectionNumber on the task data
        /// DTO.
        /// </summary>
        public bool? IsUsingTaskCollectionNumber { get; set; }
    }
}
