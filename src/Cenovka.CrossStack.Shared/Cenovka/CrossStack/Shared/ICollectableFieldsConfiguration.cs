/*
 * Switches for which fields a collection gathers: EAN, prices, promo data, note, origin,
 * manufacturer, shelf placement, size, volume and dimensions, product traits, package and quality,
 * catalog item, categories, facing type, validity, custom fields and price per unit, plus two
 * picture requirements. Each switch is a nullable bool, so null leaves a setting unspecified
 * instead of reading as false. Some data come in two forms, free text or dropdown (country of
 * origin, package type) and volume with or without a unit.
 * ICollectableSetServerAndClientSharedConfiguration inherits the whole set.
 */
namespace Cenovka.CrossStack.Shared;

/// <summary>
/// SQL class name: CollectableFieldsConfiguration, interface was renamed by over-architecture: non-configs ;) 
/// </summary>
public interface ICollectableFieldsConfiguration
{
    #region A

    bool? CollectEan { get; set; }

    bool? CollectPrice { get; set; }

    bool? CollectRegularPrice { get; set; }

    bool? CollectIsPromo { get; set; }

    bool? CollectPromoDetails { get; set; }

    bool? CollectNote { get; set; }

    bool? CollectIsPromoMaterialAvailableAtPOS { get; set; }

    bool? CollectCountryOfOriginFreeText { get; set; }

    bool? CollectCountryOfOriginDropdown { get; set; }

    bool? CollectManufacturer { get; set; }

    bool? CollectNoOfLinearMetersOfShelf { get; set; }

    bool? CollectNoOfFacings { get; set; }

    bool? CollectShelfNo { get; set; }

    bool? CollectRegalNo { get; set; }

    bool? CollectSize { get; set; }

    bool? CollectVolume { get; set; }

    bool? CollectVolumeWithoutUnit { get; set; }

    bool? CollectVolumeWithUnitDropdown { get; set; }

    bool? CollectDimensions { get; set; }
    #endregion

    #region B
    bool? CollectCalibre { get; set; }

    bool? CollectCalibreFreeText { get; set; }

    bool? CollectColour { get; set; }

    bool? CollectFlavour { get; set; }

    bool? CollectPackageTypeFreeText { get; set; }

    bool? CollectPackageTypeDropdown { get; set; }

    bool? CollectQualityCodeDropdown { get; set; }

    bool? CollectSearchableCatalogItem { get; set; }
    
    /// <summary>
    /// An explicit public modifier, which interface members already have by default, so this member
    /// behaves like the others.
    /// </summary>
    public bool? CollectPromoTypeFreeText { get; set; }
    #endregion

    #region C
    public bool? CollectCategory { get; set; }

    public bool? CollectCategoryOtherText { get; set; }


    public bool? CollectCategoryWithL3Hierarchy { get; set; }

    #endregion

    #region D
    public bool? CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing { get; set; }

    #endregion

    #region E
    public bool? CollectSmallChangesInProduct { get; set; }
    #endregion

    #region F
    public bool? CollectPresence { get; set; }
    #endregion

    #region H
    public bool? CollectProjectFacingType { get; set; }
    #endregion

    #region I
    public bool? CollectPriceValidity { get; set; }
    #endregion

    #region J

    public bool? CollectPromoTypeValidity { get; set; }

    #endregion

    public bool? CollectCustomCollectableFreeTextFields { get; set; }

    public bool? CollectCustomCollectableDropdownFields { get; set; }

    public bool? CollectPricePerUnit { get; set; }


    /// <summary>
    /// The picture requirements sit beside the collect switches, while RequirePictureAlways comes
    /// from IRequirePictureAlways.
    /// </summary>
    public bool? RequireAtLeastOnePictureForNewItem { get; set; }

    public bool? RequirePictureForMissingPrice { get; set; }
}
