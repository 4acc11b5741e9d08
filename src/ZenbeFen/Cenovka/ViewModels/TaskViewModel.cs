/*
 * Holds one task of a price-collection batch: its SKU data, the actual and regular prices, promo
 * validity dates, the calculated promoted and non-promoted prices, facings, the next-EAN entry and
 * the state of one save run. Most properties share one pattern: return when the value is
 * unchanged, store it, raise the change notification, and sometimes also notify properties that
 * depend on it. Each price is kept both as a number and as typed text. Typing parses the text into
 * the number and records an error; setting the number rebuilds the text; either way the calculated
 * prices are marked dirty and worked out again on their next read. A save run is a chain of
 * confirmation dialogs whose callbacks combine each answer into wereAllDialogsCompleted and any
 * picture need into takeMandatoryPicture, then either start the next check or move focus back to
 * the field at fault.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using Cenovka.CrossStack.Shared;
using Cenovka.Utilities;
using ZenbeFen.Services;

namespace Cenovka.ViewModels;

/// <summary>
/// The task being collected: its identity and SKU, the price fields, the facings and the state of
/// one save run. The other pieces hold the collectables and the save-time checks.
/// </summary>
public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
{
    public TaskViewModel()
    {
        // The dialog handlers get this instance so they read and write the same run fields as the
        // rest of the class; one DialogState is created per view model and kept for its whole
        // life.
        _dialogState = new DialogState(this);
    }

    #region Backing fields
    /// <summary>
    /// Backing field only; the setter below does not raise notifications for CollectPrice,
    /// CollectRegularPrice or IsDevMode, which read through it.
    /// </summary>
    private ActiveBatchViewModel _activeBatchViewModel;
    private string _id;
    private string _skuDescription;
    private string _skuPrimaryEan;
    private string _skuOtherEans;
    private string _skuSupplierName;
    private string _skuUnit;
    private double? _skuVolume;
    private int? _skuExpectedPrice;

    /// <summary>
    /// Actual and regular price each keep three fields: the number, the text as typed or formatted,
    /// and the error from the last parse or format. The setters below write all three together so
    /// they stay in step.
    /// </summary>
    private int? _cfActualPrice;
    private string _cfActualPriceString;
    private string _cfActualPriceConversionError;
    private int? _cfRegularPrice;
    private string _cfRegularPriceString;
    private string _cfRegularPriceConversionError;
    private DateTime? _cfActualPriceValidFrom;
    private DateTime? _cfActualPriceValidTo;
    private DateTime? _cfPromoType1ValidFrom;
    private DateTime? _cfPromoType1ValidTo;
    private DateTime? _cfPromoType2ValidFrom;
    private DateTime? _cfPromoType2ValidTo;
    private DateTime? _cfPromoType3ValidFrom;
    private DateTime? _cfPromoType3ValidTo;
    private bool? _cfWasSkipped;
    private DateTimeOffset? _cfCompletedAt;
    private string _cfCompletedBy;

    /// <summary>
    /// Starts true, so the first read of any calculated price runs RecalculatePrices even when no
    /// price has been set yet.
    /// </summary>
    private bool _isDirtyCalculatedPrices = true;
    private decimal? _calculatedPrice;
    private decimal? _calculatedPromoPrice;
    private decimal? _promotedPrice;
    private decimal? _nonPromotedPrice;

    private CollectableFacingViewModel _collectableFacingViewModel;
    private bool _isAddingNewFacingTypeVisible;
    private bool _isChangingOrDeletingFacingVisible;

    private string _nextEan;
    /// <summary>
    /// On by default; changing it also updates NextEanButtonIsVisible.
    /// </summary>
    private bool _nextEanAutoValidationEnabled = true;
    private string _warningMessageForInvalidEanOrNotExistedItem;
    private bool _closingTaskReentrantLock;

    /// <summary>
    /// The dimension, facing count, shelf and regal values follow the same number, text and
    /// conversion-error layout as the prices.
    /// </summary>
    private double? _CF_Calibre;
    private string _CF_CalibreConversionError;
    private string _CF_CalibreString;
    private string _CF_CategoryId;
    private string _CF_CategoryOtherText;
    private string _CF_CountryOfOriginCodeId;
    private string _CF_CustomCollectableDropdownField01CodeId;
    private string _CF_CustomCollectableDropdownField02CodeId;
    private string _CF_CustomCollectableDropdownField03CodeId;
    private string _CF_CustomCollectableDropdownField04CodeId;
    private string _CF_CustomCollectableDropdownField05CodeId;
    private double? _CF_Height;
    private string _CF_HeightConversionError;
    private string _CF_HeightString;
    private double? _CF_Length;
    private string _CF_LengthConversionError;
    private string _CF_LengthString;
    private int? _CF_NoOfFacings;
    private string _CF_NoOfFacingsConversionError;
    private string _CF_NoOfFacingsString;
    private double? _CF_NoOfLinearMetersOfShelf;
    private string _CF_NoOfLinearMetersOfShelfConversionError;
    private string _CF_NoOfLinearMetersOfShelfString;
    private string _CF_PackageTypeCodeId;
    private int? _CF_PricePerUnit;
    private string? _CF_PricePerUnitConversionError;
    private string _CF_QualityCodeId;
    private int? _CF_RegalNo;
    private string _CF_RegalNoConversionError;
    private string _CF_RegalNoString;
    private bool _CF_RegularPriceIsMissing;
    private string _CF_SearchableCatalogItemId;
    private int? _CF_ShelfNo;
    private string _CF_ShelfNoConversionError;
    private string _CF_ShelfNoString;
    private double? _CF_Size;
    private string _CF_SizeConversionError;
    private string _CF_SizeString;
    private double? _CF_Volume;
    private string _CF_VolumeConversionError;
    private string _CF_VolumeString;
    private string _CF_VolumeUnitCodeId;
    private double? _CF_Width;
    private string _CF_WidthConversionError;
    private string _CF_WidthString;

    private bool _IsPromoType2Visible;
    private bool _isPromoType3Visible;
    private PromoTypeViewModel _selectedPromoType1;
    private PromoTypeViewModel _selectedPromoType2;
    private PromoTypeViewModel _selectedPromoType3;
    private string? _cF_PromoType1Id;
    private string? _cF_PromoType2Id;
    private string _cFPromoType3Id;
    /// <summary>
    /// Each promo type can carry up to three numeric values, each with its own text; the first
    /// promo type also keeps a conversion error for each value.
    /// </summary>
    private int? _cFPromoType1NumericValue;
    private int? _cFPromoType1NumericValue2;
    private int? _cFPromoType1NumericValue3;
    private string? _cFPromoType1NumericValueString;
    private string? _cFPromoType1NumericValue2String;
    private string? _cFPromoType1NumericValue3String;
    private string? _cfPromoType1ConversionError;
    private string? _cfPromoType1ConversionError2;
    private string? _cfPromoType1ConversionError3;
    private int? _cFPromoType2NumericValue;
    private int? _cFPromoType2NumericValue2;
    private int? _cFPromoType2NumericValue3;
    private string _cFPromoType2NumericValueString;
    private string _cFPromoType2NumericValue2String;
    private string _cFPromoType2NumericValue3String;
    private int? _cFPromoType3NumericValue;
    private int? _cFPromoType3NumericValue2;
    private int? _cFPromoType3NumericValue3;
    private string _cFPromoType3NumericValueString;
    private string _cFPromoType3NumericValue2String;
    private string _cFPromoType3NumericValue3String;

    private CategoryL1ViewModel _SelectedCategoryL1;
    private CategoryL2ViewModel _SelectedCategoryL2;
    private CategoryL3ViewModel _SelectedCategoryL3;
    private Characteristic1ViewModel _SelectedCharacteristic1;
    private Characteristic2ViewModel _SelectedCharacteristic2;
    private Characteristic3ViewModel _SelectedCharacteristic3;
    private Characteristic4ViewModel _SelectedCharacteristic4;
    private Characteristic5ViewModel _SelectedCharacteristic5;
    private Characteristic6ViewModel _SelectedCharacteristic6;
    private Characteristic7ViewModel _SelectedCharacteristic7;
    private Characteristic8ViewModel _SelectedCharacteristic8;
    private Characteristic9ViewModel _SelectedCharacteristic9;
    private Characteristic10ViewModel _SelectedCharacteristic10;
    private CountryViewModel _SelectedCountryOfOrigin;
    private CustomCollectableDropdownOptionViewModel _SelectedCustomCollectableDropdown01Option;
    private CustomCollectableDropdownOptionViewModel _SelectedCustomCollectableDropdown02Option;
    private CustomCollectableDropdownOptionViewModel _SelectedCustomCollectableDropdown03Option;
    private CustomCollectableDropdownOptionViewModel _SelectedCustomCollectableDropdown04Option;
    private CustomCollectableDropdownOptionViewModel _SelectedCustomCollectableDropdown05Option;
    private ModuleViewModel _SelectedModule;
    private PackageTypeViewModel _SelectedPackageType;
    private PaginationParameter _SelectedPaginationParameter;
    private ProductGroupViewModel _SelectedProductGroup;
    private ProjectUnitViewModel _SelectedProjectUnit;
    private QualityCodeViewModel _SelectedQualityCode;
    private SearchableCatalogItemViewModel _SelectedSearchableCatalogItem;

    private string _cfCalibreFreeText;
    private string _cfColour;
    private string _cfCountryOfOrigin;
    private string _cfCustomCollectableFreeTextField01;
    private string _cfCustomCollectableFreeTextField02;
    private string _cfCustomCollectableFreeTextField03;
    private string _cfCustomCollectableFreeTextField04;
    private string _cfCustomCollectableFreeTextField05;
    private string _cfDescription;
    private string _cfEAN;
    private string _cfFlavour;
    private bool _cfIsPresent;
    private bool? _cfIsPromoMaterialAvailableAtPOS;
    private bool _cfIsPromoPrice;
    private bool? _cfIsSubstitute;
    private string _cfManufacturer;
    private string _cfNote;
    private string _cfPackageType;
    private string? _cfPricePerUnitString;
    private string _cfPromoNote;
    private string _cfPromoTypeFreeText;
    private string _cfSizeUnit;
    private bool _cfSmallChangesInProduct;
    private string _cfVolumeUnit;
    private int _cF_TaskCollectionNumber;
    private int? _currentFacing;
    private int? _totalFacing;
    private int? _totalFacingFromCollection;
    private string _l3CategoryId;
    private string _skuCategoryL1;
    private string _skuCategoryL2;
    private string _skuCategoryL3;

    private bool _isActualBiggerThanRegularPriceConfirmed;
    private bool _isAddingVisitedFacingLocations;
    private bool _isChangingEanOrDescription;
    private bool _isEditingSelectedSearchableItem;
    private bool _isExpectedPriceVsCalculatedPromoPriceDifferenceConfirmed;
    private bool _isNonPromotedPriceVsCalculatedPromoPriceDifferenceConfirmed;
    private bool _isPriceDifferenceConfirmed;
    private bool _isRequireAllCategoriesConfirmed;
    private bool _isRequireAtLeastOnePictureForNewItemConfirmed;
    private bool _isRequirePromoValuesConfirmed;
    private bool _isValid;
    private bool _isVolumeDifferenceConfirmed;
    private bool _showCategoriesForExistingItem;
    private string _mandatoryPhotoFilePath;
    private int _pictureCount;

    private SyncCommand _addFacingType;
    private SyncCommand _addPromoType;
    private SyncCommand _removePromoType;
    private SyncCommand _addZerosToActualPrice;
    private SyncCommand _addZerosToPricePerUnit;
    private SyncCommand _addZerosToPromoType;
    private SyncCommand _addZerosToRegularPrice;
    private SyncCommand _addZerosToVolume;
    private SyncCommand _change;
    private SyncCommand _changeFacingCommand;
    private SyncCommand _clearOrChangeCollectableFacingViewModel;
    private SyncCommand _copyDescriptionCommand;
    private SyncCommand _editSearchableCatalogItem;
    private SyncCommand _resetCommand;
    private SyncCommand _resetFiltersCommand;
    private SyncCommand _toggleSubstitute;
    private AsyncCommand _goBackToTheList;
    private AsyncCommand _save;
    private AsyncCommand _saveAndMoveNext;
    private AsyncCommand _skip;
    private AsyncCommand _takePicture;
    private AsyncCommand _DeleteLastPicture;
    #endregion

    /// <summary>
    /// Doubles closer than this count as equal, so a re-parsed value does not rewrite the text.
    /// </summary>
    public double DoubleComparisonEpsilon => 0.000001;

    /// <summary>
    /// Created once with the view model and never replaced, so bindings to it stay valid for the
    /// life of the task.
    /// </summary>
    public TaskViewModelValidation Validation { get; } = new TaskViewModelValidation();

    /// <summary>
    /// Set by the repository after the task is loaded; the batch settings and lookup lists come from it.
    /// </summary>
    public ActiveBatchViewModel ActiveBatchViewModel
    {
        get => _activeBatchViewModel;
        set
        {
            // The equality guard stops a notification loop when a binding writes back the value it
            // just read; the other simple setters in this class use the same guard.
            if (_activeBatchViewModel == value) return;
            _activeBatchViewModel = value;
            RaisePropertyChanged();
        }
    }

    #region Task and SKU
    public string Id
    {
        get => _id;
        set
        {
            if (_id == value) return;
            _id = value;
            RaisePropertyChanged();
        }
    }

    public string SkuDescription
    {
        get => _skuDescription;
        set
        {
            if (_skuDescription == value) return;
            _skuDescription = value;
            RaisePropertyChanged();
        }
    }

    public string SkuPrimaryEan
    {
        get => _skuPrimaryEan;
        set
        {
            if (_skuPrimaryEan == value) return;
            _skuPrimaryEan = value;
            RaisePropertyChanged();
        }
    }

    public string SkuOtherEans
    {
        get => _skuOtherEans;
        set
        {
            if (_skuOtherEans == value) return;
            _skuOtherEans = value;
            RaisePropertyChanged();
        }
    }

    public string SkuSupplierName
    {
        get => _skuSupplierName;
        set
        {
            if (_skuSupplierName == value) return;
            _skuSupplierName = value;
            RaisePropertyChanged();
        }
    }

    public string SkuUnit
    {
        get => _skuUnit;
        set
        {
            if (_skuUnit == value) return;
            _skuUnit = value;
            RaisePropertyChanged();
        }
    }

    public double? SkuVolume
    {
        get => _skuVolume;
        set
        {
            if (_skuVolume == value) return;
            _skuVolume = value;
            RaisePropertyChanged();
        }
    }

    public int? SkuExpectedPrice
    {
        get => _skuExpectedPrice;
        set
        {
            if (_skuExpectedPrice == value) return;
            _skuExpectedPrice = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Price limits of the task, in the stored price unit (hundredths when decimals are on).
    /// </summary>
    public int? MinimumPromotedPrice { get; set; }
    /// <summary>
    /// These limits are plain auto-properties and raise no change notification, so set them before
    /// the view reads them.
    /// </summary>
    public int? MaximumPromotedPrice { get; set; }
    public int? MinimumNonPromotedPrice { get; set; }
    public int? MaximumNonPromotedPrice { get; set; }
    public int? MinimumPrice { get; set; }
    public int? MaximumPrice { get; set; }
    #endregion

    #region Completion
    public bool? CF_WasSkipped
    {
        get => _cfWasSkipped;
        set
        {
            if (_cfWasSkipped == value) return;
            _cfWasSkipped = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Set when the task is saved or skipped; the collected catalogue item is shown read-only from then on.
    /// </summary>
    public DateTimeOffset? CF_CompletedAt
    {
        get => _cfCompletedAt;
        set
        {
            if (_cfCompletedAt == value) return;
            _cfCompletedAt = value;
            RaisePropertyChanged();
            // Both visibility properties are computed from the completion time, so they are raised
            // here; without this the page would keep showing the editable catalogue item after
            // completion.
            RaisePropertyChangedByName(nameof(IsCollectedSearchableItiemVisible));
            RaisePropertyChangedByName(nameof(IsCancelEditingCollectedSearchableItiemVisible));
        }
    }

    public string CF_CompletedBy
    {
        get => _cfCompletedBy;
        set
        {
            if (_cfCompletedBy == value) return;
            _cfCompletedBy = value;
            RaisePropertyChanged();
            // The skip button for a new item depends on who completed the task, so its visibility
            // is refreshed with it.
            RaisePropertyChangedByName(nameof(IsSkipButtonVisibleForNewItem));
        }
    }

    public string CF_CompletedByApplicationVersion { get; set; }

    public DateTimeOffset? CF_CreatedAt { get; set; }

    public string CF_CreatedBy { get; set; }
    #endregion

    #region Actual and regular price
    /// <summary>
    /// False when no batch is attached, so price entry stays hidden until the repository sets
    /// ActiveBatchViewModel.
    /// </summary>
    public bool CollectPrice => ActiveBatchViewModel?.CollectPrice ?? false;

    public bool CollectRegularPrice => ActiveBatchViewModel?.CollectRegularPrice ?? false;

    /// <summary>
    /// Stored like the price per unit: hundredths when price decimals are on, whole units otherwise.
    /// Setting the number rebuilds the text.
    /// </summary>
    public int? CF_ActualPrice
    {
        get => _cfActualPrice;
        set
        {
            if (_cfActualPrice == value) return;
            _cfActualPrice = value;
            // The text is rebuilt before the price is marked dirty, so whatever reads the
            // calculated prices next sees the new number and the new text together.
            RecalculateCF_ActualPriceStringAndError();
            MarkPromoPriceAsDirty();
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// The text typed by the auditor, parsed with the price per unit rules into CF_ActualPrice.
    /// </summary>
    public string CF_ActualPriceString
    {
        get => _cfActualPriceString;
        set
        {
            if (_cfActualPriceString == value) return;
            _cfActualPriceString = value;
            // The parse writes the backing field through the out parameter rather than the
            // CF_ActualPrice setter. Going through the setter would reformat the text and replace
            // what the auditor is still typing, for example turning "12.50" into "12.5".
            _cfActualPriceConversionError = ParsePriceString(value, out _cfActualPrice);

            RaisePropertyChanged();
            // The number changed without going through its setter, so its notification and the
            // error's notification are raised here by hand.
            RaisePropertyChangedByName(nameof(CF_ActualPrice));
            RaisePropertyChangedByName(nameof(CF_ActualPriceConversionError));
            MarkPromoPriceAsDirty();
            RecalculateIsValid();
        }
    }

    public string CF_ActualPriceConversionError => _cfActualPriceConversionError;

    public int? CF_RegularPrice
    {
        get => _cfRegularPrice;
        set
        {
            if (_cfRegularPrice == value) return;
            _cfRegularPrice = value;
            RecalculateCF_RegularPriceStringAndError();
            MarkPromoPriceAsDirty();
            RaisePropertyChanged();
        }
    }

    public string CF_RegularPriceString
    {
        get => _cfRegularPriceString;
        set
        {
            if (_cfRegularPriceString == value) return;
            _cfRegularPriceString = value;
            _cfRegularPriceConversionError = ParsePriceString(value, out _cfRegularPrice);

            RaisePropertyChanged();
            RaisePropertyChangedByName(nameof(CF_RegularPrice));
            RaisePropertyChangedByName(nameof(CF_RegularPriceConversionError));
            // The add-zeros command for the regular price depends on the current text, so its
            // can-execute state is refreshed on every edit.
            AddZerosToRegularPriceCommand.RaiseCanExecuteChanged(this);
            MarkPromoPriceAsDirty();
            RecalculateIsValid();
        }
    }

    public string CF_RegularPriceConversionError => _cfRegularPriceConversionError;

    /// <summary>
    /// Parses a price text as CF_PricePerUnitString does and returns the conversion error, or null.
    /// An empty text is valid and gives no price.
    /// </summary>
    private string ParsePriceString(string value, out int? price)
    {
        price = null;
        // This check comes first, so even an empty text reports the internal-state error while no
        // batch decides the price scale.
        if (EnablePriceDecimals == null)
            return "Invalid internal state (ActiveBatchViewModel == null)";
        if (string.IsNullOrEmpty(value))
            return null;

        if (EnablePriceDecimals == true)
        {
            // decimal.TryParse uses the current culture, so the decimal separator the auditor
            // types must match the device culture.
            if (!decimal.TryParse(value, out var result))
                return "Invalid value - must be a decimal!";
            // The bound is int.MaxValue / 1000, which is 2147483 with integer division. Multiplied
            // by 100 this stays inside int, so the cast below cannot overflow.
            if (result > int.MaxValue / 1000)
                return "Invalid value - must be an integer!";

            // The price is stored before the scale check, so a text with too many decimals still
            // sets a price but also gets an error. For example, "12.345" gives 1234 with the
            // error, while "12.5" gives 1250 and no error.
            price = (int)(result * 100);
            return result.Scale > 2 ? "Invalid value - max 2 fraction digits are allowed" : null;
        }

        // Without decimals only whole numbers parse, so "12.5" is rejected and the price stays
        // null.
        if (!int.TryParse(value, out var intResult))
            return "Invalid value - must be an integer!";

        price = intResult;
        return null;
    }

    /// <summary>
    /// Zero is shown as "0000", as for the price per unit; other prices in the scale of EnablePriceDecimals.
    /// </summary>
    private string FormatPrice(int? price, out string conversionError)
    {
        conversionError = null;
        // Zero is checked before the batch, so a zero price formats as "0000" even without a
        // batch. Parsed back, "0000" gives 0 in both modes, so the value survives the round trip.
        if (price == 0)
            return "0000";
        if (EnablePriceDecimals == null)
        {
            conversionError = "Invalid internal state (ActiveBatchViewModel == null)";
            return "[Invalid]";
        }

        // With decimals the stored hundredths are divided back, so 1250 shows as 12.5. A null
        // price gives an empty text in both modes, because a nullable without a value formats as
        // empty.
        return EnablePriceDecimals == true ? ((decimal?)price / 100).ToString() : price.ToString();
    }

    private void RecalculateCF_ActualPriceStringAndError(bool notifyChanges = true)
    {
        // Formatting replaces the conversion error as well, so an error left by earlier typing is
        // cleared when the number is set from code.
        _cfActualPriceString = FormatPrice(_cfActualPrice, out _cfActualPriceConversionError);
        // notifyChanges lets a caller refresh several fields quietly and raise the notifications
        // itself afterwards; validity is recalculated either way.
        RecalculateIsValid(notifyChanges);

        if (notifyChanges)
        {
            RaisePropertyChangedByName(nameof(CF_ActualPriceString));
            RaisePropertyChangedByName(nameof(CF_ActualPriceConversionError));
        }
    }

    private void RecalculateCF_RegularPriceStringAndError(bool notifyChanges = true)
    {
        // Same steps as for the actual price, and the add-zeros command is refreshed as well
        // because its state follows the regular price text.
        _cfRegularPriceString = FormatPrice(_cfRegularPrice, out _cfRegularPriceConversionError);
        RecalculateIsValid(notifyChanges);

        if (notifyChanges)
        {
            RaisePropertyChangedByName(nameof(CF_RegularPriceString));
            RaisePropertyChangedByName(nameof(CF_RegularPriceConversionError));
            AddZerosToRegularPriceCommand.RaiseCanExecuteChanged(this);
        }
    }
    #endregion

    #region Validities
    /// <summary>
    /// Validity dates only store and notify; they do not mark the calculated prices dirty.
    /// </summary>
    public DateTime? CF_ActualPriceValidFrom
    {
        get => _cfActualPriceValidFrom;
        set
        {
            if (_cfActualPriceValidFrom == value) return;
            _cfActualPriceValidFrom = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? CF_ActualPriceValidTo
    {
        get => _cfActualPriceValidTo;
        set
        {
            if (_cfActualPriceValidTo == value) return;
            _cfActualPriceValidTo = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? CF_PromoType1ValidFrom
    {
        get => _cfPromoType1ValidFrom;
        set
        {
            if (_cfPromoType1ValidFrom == value) return;
            _cfPromoType1ValidFrom = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? CF_PromoType1ValidTo
    {
        get => _cfPromoType1ValidTo;
        set
        {
            if (_cfPromoType1ValidTo == value) return;
            _cfPromoType1ValidTo = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? CF_PromoType2ValidFrom
    {
        get => _cfPromoType2ValidFrom;
        set
        {
            if (_cfPromoType2ValidFrom == value) return;
            _cfPromoType2ValidFrom = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? CF_PromoType2ValidTo
    {
        get => _cfPromoType2ValidTo;
        set
        {
            if (_cfPromoType2ValidTo == value) return;
            _cfPromoType2ValidTo = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? CF_PromoType3ValidFrom
    {
        get => _cfPromoType3ValidFrom;
        set
        {
            if (_cfPromoType3ValidFrom == value) return;
            _cfPromoType3ValidFrom = value;
            RaisePropertyChanged();
        }
    }

    public DateTime? CF_PromoType3ValidTo
    {
        get => _cfPromoType3ValidTo;
        set
        {
            if (_cfPromoType3ValidTo == value) return;
            _cfPromoType3ValidTo = value;
            RaisePropertyChanged();
        }
    }
    #endregion

    #region Calculated prices
    /// <summary>
    /// The four calculated prices are worked out together by RecalculatePrices on the first read
    /// after any price or promo value changed.
    /// </summary>
    public decimal? CalculatedPromoPrice
    {
        get
        {
            // Each of the four getters checks the same flag, so reading any one of them brings all
            // four up to date.
            if (_isDirtyCalculatedPrices) RecalculatePrices();
            return _calculatedPromoPrice;
        }
    }

    public decimal? PromotedPrice
    {
        get
        {
            if (_isDirtyCalculatedPrices) RecalculatePrices();
            return _promotedPrice;
        }
    }

    public decimal? NonPromotedPrice
    {
        get
        {
            if (_isDirtyCalculatedPrices) RecalculatePrices();
            return _nonPromotedPrice;
        }
    }

    public decimal? CalculatedPrice
    {
        get
        {
            if (_isDirtyCalculatedPrices) RecalculatePrices();
            return _calculatedPrice;
        }
    }

    private void MarkPromoPriceAsDirty()
    {
        // The flag is set before the notifications go out, because each notification makes
        // bindings read the getter, and the getter must see the prices as dirty to recalculate
        // them.
        _isDirtyCalculatedPrices = true;
        RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
        RaisePropertyChangedByName(nameof(PromotedPrice));
        RaisePropertyChangedByName(nameof(NonPromotedPrice));
        RaisePropertyChangedByName(nameof(CalculatedPrice));
    }
    #endregion

    #region Facings
    /// <summary>
    /// The facing being added or changed; it joins CollectableFacingViewModels when the task is saved.
    /// </summary>
    public CollectableFacingViewModel CollectableFacingViewModel
    {
        get => _collectableFacingViewModel;
        set
        {
            if (_collectableFacingViewModel == value) return;
            _collectableFacingViewModel = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Read-only reference: the collection is cleared or changed in place, never replaced, so
    /// bindings to it stay attached.
    /// </summary>
    public ObservableCollection<CollectableFacingViewModel> CollectableFacingViewModels { get; } = new ObservableCollection<CollectableFacingViewModel>();

    public bool IsAddingNewFacingTypeVisible
    {
        get => _isAddingNewFacingTypeVisible;
        set
        {
            if (_isAddingNewFacingTypeVisible == value) return;
            _isAddingNewFacingTypeVisible = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// True while the current facing is shown read-only with the change button; false while its
    /// area and type can be picked.
    /// </summary>
    public bool IsChangingOrDeletingFacingVisible
    {
        get => _isChangingOrDeletingFacingVisible;
        set
        {
            if (_isChangingOrDeletingFacingVisible == value) return;
            _isChangingOrDeletingFacingVisible = value;
            RaisePropertyChanged();
            // The current facing is told to refresh its read-only properties, because whether it
            // can be edited follows this flag. The null-conditional skips this when no facing is
            // current.
            CollectableFacingViewModel?.RaiseReadOnlyStateChanged();
        }
    }

    private void FacingVM_DeleteFacingTypeRequested(object sender, EventArgs e)
    {
        // Events from any sender other than a facing are ignored.
        var facingToDelete = sender as CollectableFacingViewModel;
        if (facingToDelete == null) return;

        RaiseConfirmationDialogRequested(new ConfirmationDialogRequestedEventArgs("Warning", "ConfirmDeletion", result =>
        {
            if (result)
            {
                // Removal happens only after the auditor confirms; on cancel nothing changes.
                CollectableFacingViewModels.Remove(facingToDelete);
                // If the deleted facing is the one being edited, the editor is cleared and the add
                // panel hidden so no removed facing stays on screen.
                if (CollectableFacingViewModel == facingToDelete)
                {
                    CollectableFacingViewModel = null;
                    IsAddingNewFacingTypeVisible = false;
                }
                // Totals are recalculated after removal so the facing count shown no longer
                // includes the deleted facing.
                CalculateTotalFacings();
            }
            return Task.CompletedTask;
        }, "Delete", "Cancel"));
    }

    /// <summary>
    /// Names each value out of its limits, with the limit for a maximum, then focuses the facing values again.
    /// </summary>
    private void FacingVM_CheckFacingTypeMaximumOrMinimumValuesRequested(object sender, CheckFacingTypeMaximumOrMinimumValuesEventArgs e)
    {
        // Any value other than CheckMaximum is treated as a minimum check, and then the limit is
        // left out of each line.
        var isMaximum = e.CheckMinimumOrMaximum == CollectableFacingViewModel.CheckMaximum;
        var lines = new List<string>();
        void AddLine(string invalidValue, string invalidKey, int? maximum, string maximumKey)
        {
            // Only values reported as invalid get a line, so a check that flags just the width
            // gives a one-line message.
            if (invalidValue == null) return;
            var line = $"{ActiveBatchViewModel?.GetText(invalidKey)}: {invalidValue}";
            // For a maximum check the line also shows the limit; a width of 120 against a maximum
            // of 100 reads as the width label and 120, followed by the maximum label and 100.
            // Without a batch the labels are empty.
            lines.Add(isMaximum ? $"{line} ({ActiveBatchViewModel?.GetText(maximumKey)}: {maximum})" : line);
        }

        AddLine(e.InvalidWidth, "InvalidFacingWidth", e.MaxWidth, "MaxFacingWidth");
        AddLine(e.InvalidHeight, "InvalidFacingHeight", e.MaxHeight, "MaxFacingHeight");
        AddLine(e.InvalidDepth, "InvalidFacingDepth", e.MaxDepth, "MaxFacingDepth");
        AddLine(e.InvalidCountOfFacings, "InvalidCountOfFacings", e.MaxCountOfFacings, "MaxCountOfFacings");
        AddLine(e.InvalidTotalStock, "InvalidTotalStock", e.MaxTotalStock, "MaxTotalStock");

        RaiseConfirmationDialogRequested(new ConfirmationDialogRequestedEventArgs("Warning", string.Join(Environment.NewLine, lines), result =>
        {
            // The answer does not matter: focus always goes back to the facing values so they can
            // be corrected.
            RaiseFacingPropertyFocusRequested(EventArgs.Empty);
            return Task.CompletedTask;
        }));
    }

    /// <summary>
    /// Records the facing's area, index, type and location as visited in this batch, with its
    /// location picture, so later facings can pick them from the visited lists.
    /// </summary>
    private void RecalculateVisitedAndNewFacingLocations(CollectableFacingViewModel collectableFacingViewModel)
    {
        // Nothing is recorded without a batch, a facing type or a location, because the
        // dictionaries need the type and the location as keys.
        if (ActiveBatchViewModel == null || collectableFacingViewModel?.SelectedFacingType == null || collectableFacingViewModel.SelectedFacingLocation == null)
            return;

        // A missing area name or index is replaced with its Empty value, so facings without an
        // area are still recorded under one consistent key.
        var areaName = collectableFacingViewModel.SelectedAreaName ?? AreaNameViewModel.Empty;
        var areaIndex = collectableFacingViewModel.SelectedAreaIndex ?? AreaIndexViewModel.Empty;
        FacingEx.AddToVisitedLocationDictionary(ActiveBatchViewModel.VisitedFacingLocations, areaName, areaIndex,
            collectableFacingViewModel.SelectedFacingType, collectableFacingViewModel.SelectedFacingLocation);
        FacingEx.AddToFacingLocationInformationDictionary(ActiveBatchViewModel.FacingLocationInformationDictionary, areaName, areaIndex,
            collectableFacingViewModel.SelectedFacingType, collectableFacingViewModel.SelectedFacingLocation,
            collectableFacingViewModel.CF_LocationMandatoryImageFileName, true);
    }
    #endregion

    #region Categories
    /// <summary>
    /// Plain properties with no change notification; whoever changes these lists must refresh the
    /// view themselves.
    /// </summary>
    public List<CategoryL2ViewModel> FilteredCategoryL2ViewModels { get; set; }

    public List<CategoryL3ViewModel> FilteredCategoryL3ViewModels { get; set; }
    #endregion

    #region Next EAN
    /// <summary>
    /// Raised only with a trimmed EAN that passed the EAN/GTIN check.
    /// </summary>
    public event EventHandler<EanSuffixRecognizedEventArgs> EanSuffixRecognized;

    protected virtual void RaiseEanSuffixRecognized(EanSuffixRecognizedEventArgs e) => EanSuffixRecognized?.Invoke(this, e);

    /// <summary>
    /// The batch's developer mode: it shows the button that types the next EAN by hand.
    /// </summary>
    public bool IsDevMode => ActiveBatchViewModel?.DevButtonIsVisible == true;

    /// <summary>
    /// The EAN scanned or typed in the next-EAN panel of the task page.
    /// </summary>
    public string NextEan
    {
        get => _nextEan;
        set
        {
            if (_nextEan == value) return;
            _nextEan = value;
            RaisePropertyChanged();
        }
    }

    public bool NextEanAutoValidationEnabled
    {
        get => _nextEanAutoValidationEnabled;
        set
        {
            if (_nextEanAutoValidationEnabled == value) return;
            _nextEanAutoValidationEnabled = value;
            RaisePropertyChanged();
            RaisePropertyChangedByName(nameof(NextEanButtonIsVisible));
        }
    }

    /// <summary>
    /// Shown in the next-EAN panel when the entered EAN is not valid.
    /// </summary>
    public string WarningMessageForInvalidEanOrNotExistedItem
    {
        get => _warningMessageForInvalidEanOrNotExistedItem;
        private set
        {
            if (_warningMessageForInvalidEanOrNotExistedItem == value) return;
            _warningMessageForInvalidEanOrNotExistedItem = value;
            RaisePropertyChanged();
        }
    }

    /// <summary>
    /// Called at the start of every validation so a warning left from the last attempt does not
    /// stay under a new entry.
    /// </summary>
    public void ClearWarningMessageForInvalidEanOrNotExistedItem()
    {
        WarningMessageForInvalidEanOrNotExistedItem = null;
    }

    /// <summary>
    /// A valid EAN is announced with EanSuffixRecognized, and the page saves this task and opens the
    /// task of that EAN (a new free item when the batch has none); an invalid one shows the warning.
    /// </summary>
    public Task ValidateAndOpenNewTaskIfValidOrExistingEANDetectedIfEANStaysTheSame(string nextEan)
    {
        ClearWarningMessageForInvalidEanOrNotExistedItem();
        // Surrounding spaces from the scanner or keyboard are trimmed, so " 123 " is checked as
        // "123"; an entry that is null or only spaces does nothing.
        var ean = nextEan?.Trim();
        if (string.IsNullOrEmpty(ean))
            return Task.CompletedTask;

        // The EAN checker is resolved from the service locator on every call.
        if (!XAppsServiceLocator.Resolve<IEanUtilities>().IsValidEanOrGtin(ean))
        {
            // Without a batch the warning text is null, so nothing is shown even though the EAN is
            // invalid.
            WarningMessageForInvalidEanOrNotExistedItem = ActiveBatchViewModel?.GetText("InvalidEanMessage");
            return Task.CompletedTask;
        }

        RaiseEanSuffixRecognized(new EanSuffixRecognizedEventArgs(ean));
        // All the work is synchronous; the Task return only lets the caller await it like the
        // other page actions.
        return Task.CompletedTask;
    }
    #endregion

    #region One save run
    // State of the save run started by ClearInvalidDataAndRaiseConfirmationDialogsAndAskForMandatoryPicture;
    // the CheckAndConfirm_ stages and the dialog callbacks read and update it.
    private bool moveNext;
    /// <summary>
    /// Kept for the length of one save run, separate from the method parameter of the same name in
    /// the next-EAN validation.
    /// </summary>
    private string nextEan;
    private Stopwatch sw;
    /// <summary>
    /// Starts true; each dialog answer is combined into it with AND, so a single no or a cancelled
    /// run keeps it false for the rest of that run.
    /// </summary>
    private bool wereAllDialogsCompleted = true;
    /// <summary>
    /// Combined with OR across the run, so once a confirmed check needs a picture the need stays
    /// set for that run.
    /// </summary>
    private bool takeMandatoryPicture;
    private ConfirmationDialogRequestedEventArgs confirmationDialogRequestedEventArgs;
    private bool priceViaScannerConfirmed;
    private readonly DialogState _dialogState;

    /// <summary>
    /// Handlers of the save-run dialogs; the run state they update is the task view model's.
    /// </summary>
    private sealed partial class DialogState
    {
        private readonly TaskViewModel _taskViewModel;

        internal DialogState(TaskViewModel taskViewModel)
        {
            _taskViewModel = taskViewModel;
        }

        /// <summary>
        /// A nested class may read the outer class's private fields. These forwarding properties
        /// let the dialog handlers use the same names as the outer class while changing the view
        /// model's own state.
        /// </summary>
        private bool wereAllDialogsCompleted
        {
            get => _taskViewModel.wereAllDialogsCompleted;
            set => _taskViewModel.wereAllDialogsCompleted = value;
        }

        private bool takeMandatoryPicture
        {
            get => _taskViewModel.takeMandatoryPicture;
            set => _taskViewModel.takeMandatoryPicture = value;
        }
    }

    /// <summary>
    /// For dialogs that only report a problem: the answer is recorded and the run stops, so the
    /// auditor corrects the task and saves again.
    /// </summary>
    private Task OkButtonAction(bool result)
    {
        // Combining with AND means a later yes cannot undo an earlier no; no next check is started
        // here.
        wereAllDialogsCompleted &= result;
        return Task.CompletedTask;
    }

    /// <summary>
    /// For the questions whose yes lets the task be saved as it is: yes continues with the next check.
    /// </summary>
    private Func<bool, Task> OkButtonWithConfirmationAction(Func<Task> continueWithNextCheck)
    {
        // The returned callback captures the next stage, so each stage can pass on where the chain
        // goes after a yes.
        return async result =>
        {
            // A no is recorded, and because the next stage is then never started, the rest of the
            // chain does not run.
            wereAllDialogsCompleted &= result;
            if (result)
            {
                await continueWithNextCheck();
            }
        };
    }

    async Task betweenDialogsAction_PromotedAndNonPromotedCalculatedPriceLowerCheck(bool result)
    {
        wereAllDialogsCompleted = wereAllDialogsCompleted && result;
        // The check is evaluated again only after a yes (the AND short-circuits), to learn whether
        // the price just accepted also needs a picture.
        takeMandatoryPicture |= result && CheckIfPromotedOrNonPromotedPriceIsLowerThanCalculatedPrice().takePicture;
        if (result)
        {
            // Order of the price checks: lower than calculated, then this stage, then the promoted
            // and non-promoted difference dialog.
            await CheckAndConfirm_PromotedAndNonPromotedBiggerThanZeroCheckStage();
        }
        else
        {
            // On no, focus goes back to the price so the auditor can correct it before saving
            // again.
            RaisePriceFocusRequested();
        }
    }

    async Task betweenDialogsAction_PromotedAndNonPromotedBiggerThanZeroCheck(bool result)
    {
        wereAllDialogsCompleted = wereAllDialogsCompleted && result;
        // After a yes the min/max range check is evaluated again; if the accepted price needs a
        // picture, the run will ask for one.
        takeMandatoryPicture |= result && CheckIfPromotedOrNonPromotedPriceIsInRangeOfMinMaxPrice().takePicture;
        if (result)
        {
            await CheckAndConfirm_PromotedAndNonPromotedPricesDifferenceStandardDialogStage();
        }
        else
        {
            RaisePriceFocusRequested();
        }
    }

    async Task betweenDialogsAction_FacingValuesBiggerThanMaximumCheck(bool result)
    {
        wereAllDialogsCompleted = wereAllDialogsCompleted && result;
        takeMandatoryPicture |= result && CheckIfFacingValuesAreBiggerThanMaximumValues().takePicture;
        if (result)
        {
            // After facing values over their maximum are accepted, the run goes on with the check
            // for facings without a type.
            await CheckAndConfirm_EmptyFacingTypesCheckStage();
        }
        else
        {
            // On no, focus goes back to the facing values, as in the maximum warning handler.
            RaiseFacingPropertyFocusRequested(EventArgs.Empty);
        }
    }

    /// <summary>
    /// Asks the page for the picture a confirmed price per unit needs, unless one is taken already;
    /// with the picture the checks go on with the price difference, without one the save ends.
    /// </summary>
    private async Task RequestCapturingOfThePicture()
    {
        // A picture already taken in this task satisfies the request, so the run goes straight on
        // without asking again.
        if (!string.IsNullOrWhiteSpace(MandatoryPhotoFilePath))
        {
            await GetContinueWithOtherValidationAboutPriceDifferenceAgainstStatedOldPrice();
            return;
        }

        RaiseTakeMandatoryPictureRequested(new TakeMandatoryPictureRequestedEventArgs(async unableToTakePicture =>
        {
            // The page passes true when no picture could be taken; the run is cancelled and the
            // task is not saved.
            if (unableToTakePicture)
            {
                CancelSaveRun();
                return;
            }

            await GetContinueWithOtherValidationAboutPriceDifferenceAgainstStatedOldPrice();
        }));
    }

    /// <summary>
    /// Ends the save run: nothing left in it may complete the task.
    /// </summary>
    private void CancelSaveRun()
    {
        // Because every later handler combines its answer with AND, no later yes in this run can
        // set the flag back to true.
        wereAllDialogsCompleted = false;
    }

    /// <summary>
    /// Callback of a location picture asked for during saving: with the picture the location checks
    /// run again and saving goes on; without one the save ends.
    /// </summary>
    private async void SpecialLogicFor_ForcedPictureRequest_OfMandatoryTypeOrLocation(bool unableToTakePicture)
    {
        // A missing picture cancels the run, just as in RequestCapturingOfThePicture.
        if (unableToTakePicture)
        {
            CancelSaveRun();
            return;
        }

        // The method is async void so it can be passed where a void callback is expected; the
        // caller cannot await it, and the location checks run again after it returns.
        await CheckAndConfirm_TakeMandatoryPictureForEditedLocationsStage();
    }
    #endregion
}
