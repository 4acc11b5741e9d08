/*
 * Holds the numeric entries of the second and third promotion slots, plus promo type selection for
 * all three slots and category properties. Each slot value exists as an int? field and as bound
 * text: text setters parse into the field and set an error text, numeric setters rebuild the text.
 * Whether a value is a price scaled by 100 depends on EnablePriceDecimals and the selected type's
 * algorithm, via PromoValueIsPriceForX and PromoValueIsPriceForY. Selecting a type copies its
 * server id and clears values it does not require. Each value change ends in the slot's
 * Raise...ValuesChanged, refreshing all nine bindings and CalculatedPromoPrice.
 */
using Cenovka.CrossStack.Shared;
using System;
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels;

public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
{
    /// <summary>
    /// Text of the first value of slot 2. The setter writes the parsed result straight into the
    /// backing field instead of through CF_PromoType2NumericValue, so the text stays as typed.
    /// Going through the property would rebuild the text from the number, so "12.50" would become
    /// "12.5" while the user is still typing.
    /// </summary>
    public string CF_PromoType2NumericValueString
    {
        get
        {
            return _cFPromoType2NumericValueString;
        }

        set
        {
            // Stops the work below when a binding writes back the same text, so the value is not
            // re-parsed or marked dirty again.
            if (_cFPromoType2NumericValueString == value)
                return;
            _cFPromoType2NumericValueString = value;

            // Evaluate into the hidden field:
            int intValue;

            // Without a decimals setting the text cannot be interpreted as scaled or unscaled, so
            // the value is dropped and the error text records the state.
            if (EnablePriceDecimals == null)
            {
                _cfPromoType2ConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
                _cFPromoType2NumericValue = null;
            }
            else if (EnablePriceDecimals.Value && PromoValueIsPriceForX(SelectedPromoType2) == true)
            {
                // The bounds are (int.MaxValue + 1) / 100 = 21474836.48 and (int.MinValue - 1) /
                // 100 = -21474836.49, both excluded, so every accepted value times 100 still fits
                // an int after truncation: 21474836.479 gives 2147483647.9 and casts to
                // 2147483647. decimal.TryParse uses the current culture, and null or empty text
                // fails.
                if (!decimal.TryParse(value, out var decimalValue) || decimalValue >= (int.MaxValue + 1m) / 100 || decimalValue <= (int.MinValue - 1m) / 100)
                {
                    _cfPromoType2ConversionError = "Invalid value - must be a decimal!";
                    _cFPromoType2NumericValue = null;
                }
                else
                {
                    _cfPromoType2ConversionError = null;
                    // Prices are stored in hundredths. For example "12.5" becomes 1250. The cast
                    // truncates, so "12.345" becomes 1234. A value beyond the int range is reported
                    // as an error above.
                    _cFPromoType2NumericValue = (int)(decimalValue * 100);
                }
            }
            else
            {
                // Used when decimals are off or the selected algorithm's first value is not a
                // price. The integer is stored unscaled, so with decimals off "1250" stays 1250.
                if (!int.TryParse(value, out intValue))
                {
                    _cfPromoType2ConversionError = "Invalid value - must be an integer!";
                    _cFPromoType2NumericValue = null;  // intValue set to 0
                }
                else
                {
                    _cfPromoType2ConversionError = null;
                    _cFPromoType2NumericValue = intValue;
                }
            }

            // Only the text setters mark the promo price dirty. Setting CF_PromoType2NumericValue
            // or CF_PromoType2NumericValue2 from code does not, but CF_PromoType2NumericValue3
            // does, because its setter writes through the text property.
            MarkPromoPriceAsDirty();
            RaisePromoType2ValuesChanged();
        }
    }

    /// <summary>
    /// Null after a successful parse or rebuild. It raises no change of its own and is refreshed by
    /// RaisePromoType2ValuesChanged.
    /// </summary>
    public string CF_PromoType2ConversionError => _cfPromoType2ConversionError;

    private string _cfPromoType2ConversionError;

    /// <summary>
    /// Entry point for code that sets the number. The text is rebuilt from it, and the promo price
    /// is not marked dirty.
    /// </summary>
    public int? CF_PromoType2NumericValue
    {
        get
        {
            return _cFPromoType2NumericValue;
        }

        set
        {
            if (_cFPromoType2NumericValue == value)
                return;

            _cFPromoType2NumericValue = value;
            RecalculateCF_PromoType2NumericValueStringAndError(notifyChanges: true);
        }
    }

    // Recalculates only 1 Value/String
    private void RecalculateCF_PromoType2NumericValueStringAndError(bool notifyChanges = true)
    {
        const int scaleOfNumericValueField = 100; // needed because an "int" field lies beneath the UI "decimal" field

        if (EnablePriceDecimals == null)
        {
            _cFPromoType2NumericValueString = "[Invalid]";
            _cfPromoType2ConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
        }
        else
        {
            // Formats with the promo type selected at this moment; selecting a type later does not
            // reformat. With decimals on and a price algorithm, 1234 becomes 12.34 in the current
            // culture's format; otherwise it stays "1234". A null value gives "" in both cases,
            // because the nullable division and ToString of null yield empty text.
            _cFPromoType2NumericValueString = (EnablePriceDecimals.Value && (PromoValueIsPriceForX(SelectedPromoType2) == true)) ? ((decimal?)_cFPromoType2NumericValue / scaleOfNumericValueField).ToString() : _cFPromoType2NumericValue.ToString();
            _cfPromoType2ConversionError = null;
        }

        // Raised on both branches, so the error text that was set or cleared above reaches the UI
        // together with the new text.
        RaisePromoType2ValuesChanged();
    }

    /// <summary>
    /// Same parsing as the first value, but the price test is PromoValueIsPriceForY and the error
    /// goes to the second error field. For CurrencyYOff only this value is scaled, while for
    /// BuyCurrencyXGetCurrencyYOff both are.
    /// </summary>
    public string CF_PromoType2NumericValue2String
    {
        get
        {
            return _cFPromoType2NumericValue2String;
        }

        set
        {
            if (_cFPromoType2NumericValue2String == value)
                return;
            _cFPromoType2NumericValue2String = value;

            // Evaluate into the hidden field:
            int intValue;

            if (EnablePriceDecimals == null)
            {
                _cfPromoType2ConversionError2 = "Invalid internal state (ActiveBatchViewModel == null)";
                _cFPromoType2NumericValue2 = null;
            }
            else if (EnablePriceDecimals.Value && PromoValueIsPriceForY(SelectedPromoType2) == true)
            {
                if (!decimal.TryParse(value, out var decimalValue) || decimalValue >= (int.MaxValue + 1m) / 100 || decimalValue <= (int.MinValue - 1m) / 100)
                {
                    _cfPromoType2ConversionError2 = "Invalid value - must be a decimal!";
                    _cFPromoType2NumericValue2 = null;
                }
                else
                {
                    _cfPromoType2ConversionError2 = null;
                    // Truncates toward zero, so "3.999" is stored as 399 and "-3.999" as -399.
                    _cFPromoType2NumericValue2 = (int)(decimalValue * 100);
                }
            }
            else
            {
                if (!int.TryParse(value, out intValue))
                {
                    _cfPromoType2ConversionError2 = "Invalid value - must be an integer!";
                    _cFPromoType2NumericValue2 = null;  // intValue set to 0
                }
                else
                {
                    _cfPromoType2ConversionError2 = null;
                    _cFPromoType2NumericValue2 = intValue;
                }
            }

            MarkPromoPriceAsDirty();
            RaisePromoType2ValuesChanged();
        }
    }

    public string CF_PromoType2ConversionError2 => _cfPromoType2ConversionError2;

    private string _cfPromoType2ConversionError2;

    public int? CF_PromoType2NumericValue2
    {
        get
        {
            return _cFPromoType2NumericValue2;
        }

        set
        {
            if (_cFPromoType2NumericValue2 == value)
                return;

            _cFPromoType2NumericValue2 = value;
            // Rebuilds the text with the Y test, mirroring the first value's rebuild.
            RecalculateCF_PromoType2NumericValue2StringAndError(notifyChanges: true);
        }
    }

    // Recalculates only 1 Value/String
    private void RecalculateCF_PromoType2NumericValue2StringAndError(bool notifyChanges = true)
    {
        const int scaleOfNumericValueField = 100; // needed because an "int" field lies beneath the UI "decimal" field

        if (EnablePriceDecimals == null)
        {
            _cFPromoType2NumericValue2String = "[Invalid]";
            _cfPromoType2ConversionError2 = "Invalid internal state (ActiveBatchViewModel == null)";
        }
        else
        {
            // Decides the scale with PromoValueIsPriceForY, matching the parse in
            // CF_PromoType2NumericValue2String. Using the X test here would show a price typed as
            // 3.50 as 350.
            _cFPromoType2NumericValue2String = (EnablePriceDecimals.Value && (PromoValueIsPriceForY(SelectedPromoType2) == true)) ? ((decimal?)_cFPromoType2NumericValue2 / scaleOfNumericValueField).ToString() : _cFPromoType2NumericValue2.ToString();
            _cfPromoType2ConversionError2 = null;
        }

        RaisePromoType2ValuesChanged();
    }

    /// <summary>
    /// The third value is always an integer, whatever the decimals setting or algorithm. Unlike the
    /// first two, this setter writes through CF_PromoType2NumericValue3, which writes normalized
    /// text back. For example "05" parses to 5, the text is rewritten to "5", the re-entered setter
    /// parses 5 again, and the property sees no change and returns.
    /// </summary>
    public string CF_PromoType2NumericValue3String
    {
        get
        {
            return _cFPromoType2NumericValue3String;
        }

        set
        {
            if (_cFPromoType2NumericValue3String == value)
                return;
            _cFPromoType2NumericValue3String = value;

            // Evaluate into the hidden field:
            if (!int.TryParse(value, out var intValue))
            {
                _cfPromoType2ConversionError3 = "Invalid value - must be an integer!";
                CF_PromoType2NumericValue3 = null;  // intValue set to 0
            }
            else
            {
                _cfPromoType2ConversionError3 = null;
                CF_PromoType2NumericValue3 = intValue;
            }

            MarkPromoPriceAsDirty();
            RaisePromoType2ValuesChanged();
        }
    }

    public string CF_PromoType2ConversionError3 => _cfPromoType2ConversionError3;

    private string _cfPromoType2ConversionError3;

    /// <summary>
    /// Writes value.ToString() into the text property; a null int? gives "". That call re-enters
    /// the text setter, so setting the number also marks the promo price dirty.
    /// </summary>
    public int? CF_PromoType2NumericValue3
    {
        get
        {
            return _cFPromoType2NumericValue3;
        }

        set
        {
            if (_cFPromoType2NumericValue3 == value)
                return;

            _cFPromoType2NumericValue3 = value;
            CF_PromoType2NumericValue3String = value.ToString();
            _cfPromoType2ConversionError3 = null;

            RaisePromoType2ValuesChanged();
        }
    }

    /// <summary>
    /// Set by SelectedPromoType3_RecalculateDependencies from the selected type's ServerId; it
    /// raises only its own change.
    /// </summary>
    public string CF_PromoType3Id
    {
        get
        {
            return _cFPromoType3Id;
        }

        set
        {
            if (_cFPromoType3Id == value)
                return;
            _cFPromoType3Id = value;
            RaisePropertyChanged(nameof(CF_PromoType3Id));
        }
    }

    /// <summary>
    /// Same scheme as the first value of slot 2, but keyed to SelectedPromoType3 and refreshed
    /// through RaisePromoType3ValuesChanged.
    /// </summary>
    public string CF_PromoType3NumericValueString
    {
        get
        {
            return _cFPromoType3NumericValueString;
        }

        set
        {
            if (_cFPromoType3NumericValueString == value)
                return;
            _cFPromoType3NumericValueString = value;

            // Evaluate into the hidden field:
            int intValue;

            if (EnablePriceDecimals == null)
            {
                _cfPromoType3ConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
                _cFPromoType3NumericValue = null;
            }
            else if (EnablePriceDecimals.Value && (PromoValueIsPriceForX(SelectedPromoType3) == true))
            {
                if (!decimal.TryParse(value, out var decimalValue) || decimalValue >= (int.MaxValue + 1m) / 100 || decimalValue <= (int.MinValue - 1m) / 100)
                {
                    _cfPromoType3ConversionError = "Invalid value - must be a decimal!";
                    _cFPromoType3NumericValue = null;
                }
                else
                {
                    _cfPromoType3ConversionError = null;
                    // Stored in hundredths with truncation, as in slot 2: "7.5" becomes 750.
                    _cFPromoType3NumericValue = (int)(decimalValue * 100);
                }
            }
            else
            {
                if (!int.TryParse(value, out intValue))
                {
                    _cfPromoType3ConversionError = "Invalid value - must be an integer!";
                    _cFPromoType3NumericValue = null;  // intValue set to 0
                }
                else
                {
                    _cfPromoType3ConversionError = null;
                    _cFPromoType3NumericValue = intValue;
                }
            }

            MarkPromoPriceAsDirty();

            RaisePromoType3ValuesChanged();
        }
    }

    public string CF_PromoType3ConversionError => _cfPromoType3ConversionError;

    private string _cfPromoType3ConversionError;

    public int? CF_PromoType3NumericValue
    {
        get
        {
            return _cFPromoType3NumericValue;
        }

        set
        {
            if (_cFPromoType3NumericValue == value)
                return;

            _cFPromoType3NumericValue = value;
            RecalculateCF_PromoType3NumericValueStringAndError(notifyChanges: true);
        }
    }

    // Recalculates only 1 Value/String
    private void RecalculateCF_PromoType3NumericValueStringAndError(bool notifyChanges = true)
    {
        const int scaleOfNumericValueField = 100; // needed because an "int" field lies beneath the UI "decimal" field

        if (EnablePriceDecimals == null)
        {
            _cFPromoType3NumericValueString = "[Invalid]";
            _cfPromoType3ConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
        }
        else
        {
            // Uses the X test and the promo type selected now, like the slot 2 rebuild, so a
            // number set before its promo type is selected keeps its unscaled text.
            _cFPromoType3NumericValueString = (EnablePriceDecimals.Value && (PromoValueIsPriceForX(SelectedPromoType3) == true)) ? ((decimal?)_cFPromoType3NumericValue / scaleOfNumericValueField).ToString() : _cFPromoType3NumericValue.ToString();
            _cfPromoType3ConversionError = null;
        }

        RaisePromoType3ValuesChanged();
    }

    /// <summary>
    /// Second value of slot 3; the price test is PromoValueIsPriceForY on SelectedPromoType3.
    /// </summary>
    public string CF_PromoType3NumericValue2String
    {
        get
        {
            return _cFPromoType3NumericValue2String;
        }

        set
        {
            if (_cFPromoType3NumericValue2String == value)
                return;
            _cFPromoType3NumericValue2String = value;

            // Evaluate into the hidden field:
            int intValue;

            if (EnablePriceDecimals == null)
            {
                _cfPromoType3ConversionError2 = "Invalid internal state (ActiveBatchViewModel == null)";
                _cFPromoType3NumericValue2 = null;
            }
            else if (EnablePriceDecimals.Value && (PromoValueIsPriceForY(SelectedPromoType3) == true))
            {
                if (!decimal.TryParse(value, out var decimalValue) || decimalValue >= (int.MaxValue + 1m) / 100 || decimalValue <= (int.MinValue - 1m) / 100)
                {
                    _cfPromoType3ConversionError2 = "Invalid value - must be a decimal!";
                    _cFPromoType3NumericValue2 = null;
                }
                else
                {
                    _cfPromoType3ConversionError2 = null;
                    _cFPromoType3NumericValue2 = (int)(decimalValue * 100);
                }
            }
            else
            {
                if (!int.TryParse(value, out intValue))
                {
                    _cfPromoType3ConversionError2 = "Invalid value - must be an integer!";
                    _cFPromoType3NumericValue2 = null;  // intValue set to 0
                }
                else
                {
                    _cfPromoType3ConversionError2 = null;
                    _cFPromoType3NumericValue2 = intValue;
                }
            }

            MarkPromoPriceAsDirty();
            RaisePromoType3ValuesChanged();
        }
    }

    public string CF_PromoType3ConversionError2 => _cfPromoType3ConversionError2;

    private string _cfPromoType3ConversionError2;

    public int? CF_PromoType3NumericValue2
    {
        get
        {
            return _cFPromoType3NumericValue2;
        }

        set
        {
            if (_cFPromoType3NumericValue2 == value)
                return;

            _cFPromoType3NumericValue2 = value;
            RecalculateCF_PromoType3NumericValue2StringAndError(notifyChanges: true);
        }
    }

    // Recalculates only 1 Value/String
    private void RecalculateCF_PromoType3NumericValue2StringAndError(bool notifyChanges = true)
    {
        const int scaleOfNumericValueField = 100; // needed because an "int" field lies beneath the UI "decimal" field

        if (EnablePriceDecimals == null)
        {
            _cFPromoType3NumericValue2String = "[Invalid]";
            _cfPromoType3ConversionError2 = "Invalid internal state (ActiveBatchViewModel == null)";
        }
        else
        {
            // The Y test keeps this text consistent with how CF_PromoType3NumericValue2String
            // parsed it.
            _cFPromoType3NumericValue2String = (EnablePriceDecimals.Value && (PromoValueIsPriceForY(SelectedPromoType3) == true)) ? ((decimal?)_cFPromoType3NumericValue2 / scaleOfNumericValueField).ToString() : _cFPromoType3NumericValue2.ToString();
            _cfPromoType3ConversionError2 = null;
        }

        RaisePromoType3ValuesChanged();
    }

    /// <summary>
    /// Always parsed as an integer, and written through CF_PromoType3NumericValue3 so the text is
    /// normalized the same way as in slot 2.
    /// </summary>
    public string CF_PromoType3NumericValue3String
    {
        get
        {
            return _cFPromoType3NumericValue3String;
        }

        set
        {
            if (_cFPromoType3NumericValue3String == value)
                return;
            _cFPromoType3NumericValue3String = value;

            // Evaluate into the hidden field:
            if (!int.TryParse(value, out var intValue))
            {
                _cfPromoType3ConversionError3 = "Invalid value - must be an integer!";
                CF_PromoType3NumericValue3 = null;  // intValue set to 0
            }
            else
            {
                _cfPromoType3ConversionError3 = null;
                CF_PromoType3NumericValue3 = intValue;
            }

            MarkPromoPriceAsDirty();
            RaisePromoType3ValuesChanged();
        }
    }

    public string CF_PromoType3ConversionError3 => _cfPromoType3ConversionError3;

    private string _cfPromoType3ConversionError3;

    public int? CF_PromoType3NumericValue3
    {
        get
        {
            return _cFPromoType3NumericValue3;
        }

        set
        {
            if (_cFPromoType3NumericValue3 == value)
                return;

            _cFPromoType3NumericValue3 = value;
            // Re-enters CF_PromoType3NumericValue3String; its equality check and this property's
            // equality check end the round trip after one pass.
            CF_PromoType3NumericValue3String = value.ToString();
            _cfPromoType3ConversionError3 = null;

            RaisePromoType3ValuesChanged();
        }
    }

    /// <summary>
    /// Each value's number, text and error change together, and CalculatedPromoPrice is raised last
    /// so that anything bound to the price sees the new values.
    /// </summary>
    protected void RaisePromoType3ValuesChanged()
    {
        RaisePropertyChangedByName(nameof(CF_PromoType3NumericValue));
        RaisePropertyChangedByName(nameof(CF_PromoType3NumericValueString));
        RaisePropertyChangedByName(nameof(CF_PromoType3ConversionError));

        RaisePropertyChangedByName(nameof(CF_PromoType3NumericValue2));
        RaisePropertyChangedByName(nameof(CF_PromoType3NumericValue2String));
        RaisePropertyChangedByName(nameof(CF_PromoType3ConversionError2));

        RaisePropertyChangedByName(nameof(CF_PromoType3NumericValue3));
        RaisePropertyChangedByName(nameof(CF_PromoType3NumericValue3String));
        RaisePropertyChangedByName(nameof(CF_PromoType3ConversionError3));

        RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
    }

    /// <summary>
    /// Called from every slot 2 setter and rebuild, and also from the Value3 text and number
    /// setters, so one edit can raise these names more than once.
    /// </summary>
    protected void RaisePromoType2ValuesChanged()
    {
        RaisePropertyChangedByName(nameof(CF_PromoType2NumericValue));
        RaisePropertyChangedByName(nameof(CF_PromoType2NumericValueString));
        RaisePropertyChangedByName(nameof(CF_PromoType2ConversionError));

        RaisePropertyChangedByName(nameof(CF_PromoType2NumericValue2));
        RaisePropertyChangedByName(nameof(CF_PromoType2NumericValue2String));
        RaisePropertyChangedByName(nameof(CF_PromoType2ConversionError2));

        RaisePropertyChangedByName(nameof(CF_PromoType2NumericValue3));
        RaisePropertyChangedByName(nameof(CF_PromoType2NumericValue3String));
        RaisePropertyChangedByName(nameof(CF_PromoType2ConversionError3));

        RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
    }

    /// <summary>
    /// Same set of names for slot 1; SelectedPromoType1_RecalculateDependencies clears those values
    /// through their numeric properties.
    /// </summary>
    protected void RaisePromoType1ValuesChanged()
    {
        RaisePropertyChangedByName(nameof(CF_PromoType1NumericValue));
        RaisePropertyChangedByName(nameof(CF_PromoType1NumericValueString));
        RaisePropertyChangedByName(nameof(CF_PromoType1ConversionError));

        RaisePropertyChangedByName(nameof(CF_PromoType1NumericValue2));
        RaisePropertyChangedByName(nameof(CF_PromoType1NumericValue2String));
        RaisePropertyChangedByName(nameof(CF_PromoType1ConversionError2));

        RaisePropertyChangedByName(nameof(CF_PromoType1NumericValue3));
        RaisePropertyChangedByName(nameof(CF_PromoType1NumericValue3String));
        RaisePropertyChangedByName(nameof(CF_PromoType1ConversionError3));

        RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
    }

    /// <summary>
    /// False when there is no batch, so the free text field stays hidden until ActiveBatchViewModel
    /// is set.
    /// </summary>
    public bool CollectPromoTypeFreeText => this.ActiveBatchViewModel?.CollectPromoTypeFreeText == true;

    public string CF_PromoTypeFreeText
    {
        get
        {
            return _cfPromoTypeFreeText;
        }

        set
        {
            if (_cfPromoTypeFreeText == value)
                return;
            _cfPromoTypeFreeText = value;
            RaisePropertyChanged(nameof(CF_PromoTypeFreeText));
        }
    }

    public string CF_PromoNote
    {
        get
        {
            return _cfPromoNote;
        }

        set
        {
            if (_cfPromoNote == value)
                return;
            _cfPromoNote = value;
            RaisePropertyChanged(nameof(CF_PromoNote));
        }
    }

    public string SkuCategoryL3
    {
        get
        {
            return _skuCategoryL3;
        }

        set
        {
            if (_skuCategoryL3 == value)
                return;
            _skuCategoryL3 = value;
            RaisePropertyChanged(nameof(SkuCategoryL3));
        }
    }

    /// <summary>
    /// Shown only when the batch enables the category label, the task has a level-3 category name,
    /// and ShowCategoriesForExistingItem is false. A missing batch counts as disabled.
    /// </summary>
    public bool ShowL3CategoryInTheDescription => this.ActiveBatchViewModel?.ShowCategoryLabel == true
        && !string.IsNullOrWhiteSpace(SkuCategoryL3)
        && ShowCategoriesForExistingItem == false;

    public string L3CategoryId
    {
        get
        {
            return _l3CategoryId;
        }

        set
        {
            if (_l3CategoryId == value)
                return;
            _l3CategoryId = value;
            RaisePropertyChanged(nameof(L3CategoryId));
        }
    }

    public string SkuCategoryL2
    {
        get
        {
            return _skuCategoryL2;
        }

        set
        {
            if (_skuCategoryL2 == value)
                return;
            _skuCategoryL2 = value;
            RaisePropertyChanged(nameof(SkuCategoryL2));
        }
    }

    public string SkuCategoryL1
    {
        get
        {
            return _skuCategoryL1;
        }

        set
        {
            if (_skuCategoryL1 == value)
                return;
            _skuCategoryL1 = value;
            RaisePropertyChanged(nameof(SkuCategoryL1));
        }
    }



    /// <summary>
    /// True for algorithms whose second value is a price. BuyCurrencyXGetCurrencyYOff appears in both
    /// this list and the X list, so both values of that algorithm are scaled.
    /// </summary>
    public bool PromoValueIsPriceForY(PromoTypeViewModel promoTypeViewModel)
    {
        // A missing promo type counts as no price, so its values are parsed and shown as plain
        // integers.
        if (promoTypeViewModel == null)
            return false;

        return promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.BuyVolXGetCurrencyYOff
            || promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.CurrencyYOff
            || promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff
            || promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.BuyVolXAtCurrencyY
            || promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.BuyX_ndItemAtCurrencyY
            ;
    }

    /// <summary>
    /// Algorithms whose first value is a currency amount. For any algorithm not listed, the first
    /// value is an unscaled integer.
    /// </summary>
    public bool PromoValueIsPriceForX(PromoTypeViewModel promoTypeViewModel)
    {
        if (promoTypeViewModel == null)
            return false;

        return promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.BuyCurrencyXGetCurrencyYOff
            || promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.GreenDotItem_BuyCurrencyXGetYPercOff
            || promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.BuyCurrencyXGetYPercOff
            || promoTypeViewModel.PromoPriceAlgorithmValue == (int)PromoPriceAlgorithm.BuyCurrencyXGet100MinusYPercOff
            ;
    }



    /// <summary>
    /// Visible only for a price field, and then when decimals are off (null counts as off) or
    /// Hide00ButtonNextToThePriceFields is false. For example, decimals on with the hide flag set
    /// hides it, and decimals off shows it regardless of the flag.
    /// </summary>
    public bool IsDoubleZeroVisibleForPromoType1X => (!EnablePriceDecimals.GetValueOrDefault(false)
        || !Hide00ButtonNextToThePriceFields)
        && PromoValueIsPriceForX(SelectedPromoType1);

    public bool IsDoubleZeroVisibleForPromoType1Y => (!EnablePriceDecimals.GetValueOrDefault(false)
        || !Hide00ButtonNextToThePriceFields)
        && PromoValueIsPriceForY(SelectedPromoType1);

    /// <summary>
    /// The third value is never a price, so it never gets the button.
    /// </summary>
    public bool IsDoubleZeroVisibleForPromoType1Z => false;

    public PromoTypeViewModel SelectedPromoType1
    {
        get
        {
            return _selectedPromoType1;
        }

        set
        {
            if (_selectedPromoType1 == value)
                return;
            _selectedPromoType1 = value;

            // Runs before the notifications below, so bindings that react to them already read the
            // cleared values and the new id.
            SelectedPromoType1_RecalculateDependencies();

            RaisePropertyChanged(nameof(SelectedPromoType1));
            RaisePropertyChangedByName(nameof(IsPromoType1NumericValueVisible));
            RaisePropertyChangedByName(nameof(IsPromoType1NumericValueVisible2));
            RaisePropertyChangedByName(nameof(IsPromoType1NumericValueVisible3));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType1X));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType1Y));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType1Z));
            RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
            RaisePropertyChangedByName(nameof(IsCollectPromoType1ValidityVisible));
        }
    }

    private void SelectedPromoType1_RecalculateDependencies()
    {
        // A null selection gives a null id. When ServerId is null, all three values are cleared.
        // Otherwise each value the type does not require is cleared, so no value from a previously
        // selected type carries over.
        CF_PromoType1Id = _selectedPromoType1?.ServerId;

        if (_selectedPromoType1?.ServerId == null)
        {
            CF_PromoType1NumericValue = null;
            CF_PromoType1NumericValue2 = null;
            CF_PromoType1NumericValue3 = null;
        }
        if (_selectedPromoType1?.RequiresNumericField != true)
        {
            CF_PromoType1NumericValue = null;
        }
        if (_selectedPromoType1?.RequiresNumericField2 != true)
        {
            CF_PromoType1NumericValue2 = null;
        }
        if (_selectedPromoType1?.RequiresNumericField3 != true)
            CF_PromoType1NumericValue3 = null;

        // The promo type ids have just changed, so both commands are asked to re-evaluate whether
        // they can run.
        AddPromoTypeCommand.RaiseCanExecuteChanged(this);
        RemovePromoTypeCommand.RaiseCanExecuteChanged(this);
    }

    public bool IsDoubleZeroVisibleForPromoType2X => (!EnablePriceDecimals.GetValueOrDefault(false)
        || !Hide00ButtonNextToThePriceFields)
        && PromoValueIsPriceForX(SelectedPromoType2);

    public bool IsDoubleZeroVisibleForPromoType2Y => (!EnablePriceDecimals.GetValueOrDefault(false)
        || !Hide00ButtonNextToThePriceFields)
        && PromoValueIsPriceForY(SelectedPromoType2);

    public bool IsDoubleZeroVisibleForPromoType2Z => false;

    public PromoTypeViewModel SelectedPromoType2
    {
        get
        {
            return _selectedPromoType2;
        }

        set
        {
            if (_selectedPromoType2 == value)
                return;
            _selectedPromoType2 = value;

            // Clears values before the visibility notifications, as in slot 1.
            SelectedPromoType2_RecalculateDependencies();

            RaisePropertyChanged(nameof(SelectedPromoType2));
            RaisePropertyChangedByName(nameof(IsPromoType2NumericValueVisible));
            RaisePropertyChangedByName(nameof(IsPromoType2NumericValueVisible2));
            RaisePropertyChangedByName(nameof(IsPromoType2NumericValueVisible3));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType2X));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType2Y));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType2Z));
            RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
            RaisePropertyChangedByName(nameof(IsCollectPromoType2ValidityVisible));
        }
    }

    /// <summary>
    /// Slot 2 clears through the text setters rather than the numeric properties used in slots 1
    /// and 3. Each cleared value therefore passes through parsing and MarkPromoPriceAsDirty.
    /// </summary>
    private void SelectedPromoType2_RecalculateDependencies()
    {
        CF_PromoType2Id = _selectedPromoType2?.ServerId;

        if (_selectedPromoType2?.ServerId == null)
        {
            CF_PromoType2NumericValueString = null;
            CF_PromoType2NumericValue2String = null;
            CF_PromoType2NumericValue3String = null;
        }
        if (_selectedPromoType2?.RequiresNumericField != true)
        {
            CF_PromoType2NumericValueString = null;
        }
        if (_selectedPromoType2?.RequiresNumericField2 != true)
        {
            CF_PromoType2NumericValue2String = null;
        }
        if (_selectedPromoType2?.RequiresNumericField3 != true)
        {
            CF_PromoType2NumericValue3String = null;
        }

        AddPromoTypeCommand.RaiseCanExecuteChanged(this);
        RemovePromoTypeCommand.RaiseCanExecuteChanged(this);
    }

    /// <summary>
    /// Plain stored flag; selecting or clearing SelectedPromoType2 does not change it.
    /// </summary>
    public bool IsPromoType2Visible
    {
        get
        {
            return _IsPromoType2Visible;
        }

        set
        {
            if (_IsPromoType2Visible == value)
                return;
            _IsPromoType2Visible = value;
            RaisePropertyChanged(nameof(IsPromoType2Visible));
        }
    }

    public bool IsDoubleZeroVisibleForPromoType3X => (!EnablePriceDecimals.GetValueOrDefault(false)
        || !Hide00ButtonNextToThePriceFields)
        && PromoValueIsPriceForX(SelectedPromoType3);

    public bool IsDoubleZeroVisibleForPromoType3Y => (!EnablePriceDecimals.GetValueOrDefault(false)
        || !Hide00ButtonNextToThePriceFields)
        && PromoValueIsPriceForY(SelectedPromoType3);

    public bool IsDoubleZeroVisibleForPromoType3Z => false;

    public PromoTypeViewModel SelectedPromoType3
    {
        get
        {
            return _selectedPromoType3;
        }

        set
        {
            if (_selectedPromoType3 == value)
                return;
            _selectedPromoType3 = value;

            SelectedPromoType3_RecalculateDependencies();

            RaisePropertyChanged(nameof(SelectedPromoType3));
            RaisePropertyChangedByName(nameof(IsPromoType3NumericValueVisible));
            RaisePropertyChangedByName(nameof(IsPromoType3NumericValueVisible2));
            RaisePropertyChangedByName(nameof(IsPromoType3NumericValueVisible3));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType3X));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType3Y));
            RaisePropertyChangedByName(nameof(IsDoubleZeroVisibleForPromoType3Z));
            RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
            RaisePropertyChangedByName(nameof(IsCollectPromoType3ValidityVisible));
        }
    }

    /// <summary>
    /// Same clearing as slot 1, through the numeric properties, so the text is rebuilt from the
    /// cleared numbers.
    /// </summary>
    private void SelectedPromoType3_RecalculateDependencies()
    {
        CF_PromoType3Id = _selectedPromoType3?.ServerId;

        if (_selectedPromoType3?.ServerId == null)
        {
            CF_PromoType3NumericValue = null;
            CF_PromoType3NumericValue2 = null;
            CF_PromoType3NumericValue3 = null;
        }
        if (_selectedPromoType3?.RequiresNumericField != true)
        {
            CF_PromoType3NumericValue = null;
        }
        if (_selectedPromoType3?.RequiresNumericField2 != true)
        {
            CF_PromoType3NumericValue2 = null;
        }
        if (_selectedPromoType3?.RequiresNumericField3 != true)
            CF_PromoType3NumericValue3 = null;

        AddPromoTypeCommand.RaiseCanExecuteChanged(this);
        RemovePromoTypeCommand.RaiseCanExecuteChanged(this);
    }

    public bool IsPromoType3Visible
    {
        get
        {
            return _isPromoType3Visible;
        }

        set
        {
            if (_isPromoType3Visible == value)
                return;
            _isPromoType3Visible = value;
            RaisePropertyChanged(nameof(IsPromoType3Visible));
        }
    }

    /// <summary>
    /// Unlike the other batch-backed properties here, this one does not use ?. on
    /// ActiveBatchViewModel, so it requires the batch to be set before it is read.
    /// </summary>
    public bool IsMinCalculatedPriceVisible => this.ActiveBatchViewModel.IsMinCalculatedPriceVisible;
    /// <summary>
    /// These visibility flags are raised by the matching SelectedPromoType setter; a null selection
    /// hides all three fields.
    /// </summary>
    public bool IsPromoType1NumericValueVisible => SelectedPromoType1?.RequiresNumericField == true;

    public bool IsPromoType1NumericValueVisible2 => SelectedPromoType1?.RequiresNumericField2 == true;

    public bool IsPromoType1NumericValueVisible3 => SelectedPromoType1?.RequiresNumericField3 == true;

    public bool IsPromoType2NumericValueVisible => SelectedPromoType2?.RequiresNumericField == true;
}
