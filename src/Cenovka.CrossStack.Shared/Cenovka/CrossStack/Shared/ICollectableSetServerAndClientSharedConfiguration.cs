/*
 * The full settings contract for a collectable set, shared by server and client. It merges
 * IRequirePictureAlways and ICollectableFieldsConfiguration and adds switches for search, free
 * items, pictures, volume and price checks, facing limits, skipped tasks, area, categories, the
 * searchable catalog and price per unit. Every member except EnableUploadImagesVia3G is nullable,
 * so an implementation can tell an unset value from false or zero. Several checks pair a double?
 * RequirePictureFor... threshold with a bool RequireOnlyConfirmationFor..., while others take a
 * ConfirmationAction value.
 */
namespace Cenovka.CrossStack.Shared;

/// <summary>
/// SQL class name: CollectableSetServerAndClientSharedConfiguration, interface was renamed by over-architecture: non-configs ;) 
/// </summary>
public interface ICollectableSetServerAndClientSharedConfiguration: IRequirePictureAlways, ICollectableFieldsConfiguration
{
    bool? EnableFreeItemCollection { get; set; }

    public bool? IsOpeningTaskFromAnotherTaskIfEanDetected { get; set; }

    public bool? SearchBarAutofocus { get; set; }

    public bool? HideApplicationSearchBar { get; set; }

    public bool? HideFreeItemDescriptionField { get; set; }

    /// <summary>
    /// Only if True in Central DB for a project = XE-12
    /// </summary>
    public bool? ShowPricesInTaskOverview { get; set; }

    public bool? CompareExpectedPriceOnlyToRegularPrice { get; set; }
    
    public bool? OpenTaskAfterEanSearch { get; set; }
    
    public bool? RequirePictureForSubstitute { get; set; }
    
    /// <summary>
    /// A nullable double, so the threshold can be fractional; null leaves it unset.
    /// </summary>
    public double? RequirePictureForPriceDifference { get; set; }
    
    public bool? RequireOnlyConfirmationForPriceDifference { get; set; }
    
    /// <summary>
    /// The only plain bool here: it defaults to false and cannot be left unspecified.
    /// </summary>
    public bool EnableUploadImagesVia3G { get; set; }
    
    public int? MaxNumberOfImagesPerTask { get; set; }
    
    public bool? RequireEanForSubstitute { get; set; }
    
    public bool? VolumeIsMandatory { get; set; }
    
    public bool? MandatoryVolumeAndUnitForSubstitute { get; set; }
    
    public bool? HideCopyCurrentTaskValuesIntoTheNextTask { get; set; }
    
    public double? RequirePictureForVolumeDifference { get; set; }

    public bool? RequireOnlyConfirmationForVolumeDifference { get; set; }

    public bool? RequirePictureForMissingVolume { get; set; }

    public bool? RequirePicturePerEachFacingTypeLocation { get; set; }

    public bool? DisableConfirmationDialogForNewFacing { get; set; }

    public bool? ShowVolumeAndUnit { get; set; }

    public bool? ShowCategoryLabel { get; set; }

    public bool? ShowSupplier { get; set; }

    public bool? ShowEanAndNote { get; set; }

    public bool? Hide00ButtonNextToTheVolumeEntryField { get; set; }

    public bool? Hide00ButtonNextToThePriceFields { get; set; }

    public bool? HidePromoNoteField { get; set; }
    
    public bool? MatchOnlyExactEAN { get; set; }

    // From TASK STORED classes - defauls for newly created:  TaskIndividualStoresConfiguration
    public double? RequirePictureForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }

    public bool? RequireOnlyConfirmationForExpectedPriceVsCalculatedPromoPriceDifference { get; set; }
    public double? RequirePictureForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }
    public bool? RequireOnlyConfirmationForNonPromotedPriceVsCalculatedPromoPriceDifference { get; set; }
    /// <summary>
    /// Uses the four-valued ConfirmationAction, so confirmation with a picture is one of the
    /// choices.
    /// </summary>
    public ConfirmationAction? ActionIfPriceIsLowerThenCalculatedPromoPrice { get; set; }

    public ConfirmationAction? ActionIfPriceIsOutOfMinimumAndMaximumPrices { get; set; }

    /// <summary>
    /// Do not apply any EQ promo price checks if the price is marked to be shown in a promotion (especially to prevent triggering false positive out of limits)
    /// </summary>
    public bool? IgnoreActionForPromotedPrice { get; set; }
    public bool? AlwaysCalculatePromoPriceBasedOnActualPrice { get; set; }
    
    public bool? SearchOtherEans { get; set; }

    public bool? EnableSkipAllUncompletedTasks { get; set; }

    #region Extra data collection for FACING TYPES
        /// <summary>
        /// Upper limits for the facing values in CollectableTaskFacingDataDto: width, height,
        /// depth, count of facings and total stock.
        /// ActionIfCollectedValueIsLargerThenMaximumFacingValue holds the ConfirmationAction for a
        /// value above them.
        /// </summary>
        int? MaximumFacingWidth { get; set; }
        int? MaximumFacingHeight { get; set; }
        int? MaximumFacingDepth { get; set; }
        int? MaximumCountOfFacings { get; set; }
        int? MaximumTotalStock { get; set; }
        ConfirmationAction? ActionIfCollectedValueIsLargerThenMaximumFacingValue { get; set; }
        /// <summary>
        /// False would enable zero decimals
        /// </summary>
        bool? EnablePriceDecimals { get; set; }
        
        #endregion // Extra data collection for FACING TYPES

        #region New Feature: Skipped Tasks And Checks When Confirmed

        bool? RequireConfirmationToSkipTheTaskWithData { get; set; }
        /// <summary>
        /// Takes ConfirmationAndNotAllowToSaveAction, which has no picture option, unlike the
        /// ConfirmationAction members above.
        /// </summary>
        ConfirmationAndNotAllowToSaveAction? ActionIfNoAtLeastOneFacing { get; set; }
        OnlyConfirmationAction? ActionIfNotNewFacingAdded { get; set; }

        #endregion // New Feature: Skipped Tasks And Checks When Confirmed

    #region FACING TYPES - Always include Facing Location for waterfall insertion
        bool? AlwaysCollectFacingLocationWithFacingType { get; set; }
    #endregion


    #region IDTROMA-308
        /// <summary>
        /// Null leaves area collection unset, while the None value switches it off explicitly.
        /// </summary>
        CollectAreaEnum? CollectArea { get; set; }
    #endregion

    #region IDTROMA-348
        bool? EnableCategoryWithL3HierarchyCollectionForAllItems { get; set; }
        bool? TurnOnCopyCategoriesByDefault { get; set; }
        /// <summary>
        /// Uses the same three-valued action type as ActionIfNoAtLeastOneFacing.
        /// </summary>
        ConfirmationAndNotAllowToSaveAction? ActionIfNoCategoriesOnSave { get; set; }
    #endregion


    #region Searchable catalog
        /// <summary>
        /// Each flag matches by name a column of SearchableCatalogItemDto: Module, ProductGroup,
        /// and Characteristic1 to Characteristic10.
        /// </summary>
        bool? UseSearchableCatalogModule { get; set; }
        bool? UseSearchableCatalogProductGroup { get; set; }
        bool? UseSearchableCatalogCharacteristic1 { get; set; }
        bool? UseSearchableCatalogCharacteristic2 { get; set; }
        bool? UseSearchableCatalogCharacteristic3 { get; set; }
        bool? UseSearchableCatalogCharacteristic4 { get; set; }
        bool? UseSearchableCatalogCharacteristic5 { get; set; }
        bool? UseSearchableCatalogCharacteristic6 { get; set; }
        bool? UseSearchableCatalogCharacteristic7 { get; set; }
        bool? UseSearchableCatalogCharacteristic8 { get; set; }
        bool? UseSearchableCatalogCharacteristic9 { get; set; }
        bool? UseSearchableCatalogCharacteristic10 { get; set; }
    #endregion // Searchable catalog

        #region Price per unit
        /// <summary>
        /// Inputs for the price-per-unit check: a rounding tolerance as a double, a base volume as
        /// an int, the scope as a PricePerUnitCheckAppliedTo value, and a ConfirmationAction for
        /// when the unit price and package price differ too much.
        /// </summary>
        public double? PricePerUnitRoundingError { get; set; }

        public int? PricePerUnitBaseVolume { get; set; }

        public PricePerUnitCheckAppliedTo? PricePerUnitCheckAppliesTo { get; set; }

        public ConfirmationAction? ActionIfPricePerUnitVsPricePerPackageToMuchDifferent { get; set; }


        public bool? PricePerUnitIsMandatory { get; set; }
        #endregion // Price per unit

    public bool? IsUsingTaskCollectionNumber { get; set; }

}
