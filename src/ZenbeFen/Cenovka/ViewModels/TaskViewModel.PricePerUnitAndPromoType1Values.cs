/*
 * Turns typed price, price-per-unit and promo values into stored integers and back, and recomputes
 * the promo prices shown for a task. Each numeric field pairs a string property, whose setter
 * parses the text and records a conversion error, with a nullable int property, whose setter
 * rebuilds the string. When EnablePriceDecimals is true, prices are stored in hundredths, so
 * "12.5" becomes 1250. RecalculatePrices passes the selected promo algorithms and their values to
 * the active batch and rescales the results. The add-zeros commands append "00" through the string
 * setters so that parsing runs again, and CalculateTotalFacings sums facing widths from the
 * collected facing view models.
 */
using System;
using System.Linq;
using Cenovka.CrossStack.Shared;
using Cenovka.CrossStack.Shared.Utils;
using mikonboard.shared.xapps;

namespace Cenovka.ViewModels;

public partial class TaskViewModel
{
	/// <summary>
	/// Builds up to three promo descriptors, asks ActiveBatchViewModel.CalculateBestPromo for the
	/// best result, and stores its four prices in the display fields, scaled to match the current
	/// decimal mode.
	/// </summary>
	private void RecalculatePrices()
	{
		var priceMultiplier = 100;
		var promoType2AlgorithmValue = SelectedPromoType2?.PromoPriceAlgorithmValue;
		var promoType3AlgorithmValue = SelectedPromoType3?.PromoPriceAlgorithmValue;
		var promoType1AlgorithmValue = SelectedPromoType1?.PromoPriceAlgorithmValue;

		// A slot gets a descriptor only when its selected promo type has an algorithm other than
		// None. Otherwise the slot is passed as null, so the calculator never sees a slot that has
		// X and Y set but no algorithm.
		PromoTypeValues? promoType1Values = new();
		if (promoType1AlgorithmValue.HasValue && promoType1AlgorithmValue.Value != (int)PromoPriceAlgorithm.None)
		{
			promoType1Values.PromoPriceAlgorithm = (PromoPriceAlgorithm)promoType1AlgorithmValue.Value;
			// X and Y come from the stored integers, so in decimal mode they are in hundredths.
			// Only the first two numeric values of a slot are passed on.
			promoType1Values.X = (decimal?)CF_PromoType1NumericValue;
			promoType1Values.Y = (decimal?)CF_PromoType1NumericValue2;
		}
		else
		{
			promoType1Values = null;
		}

		PromoTypeValues? promoType2Values = new();
		if (promoType2AlgorithmValue.HasValue && promoType2AlgorithmValue.Value != (int)PromoPriceAlgorithm.None)
		{
			promoType2Values.PromoPriceAlgorithm = (PromoPriceAlgorithm)promoType2AlgorithmValue.Value;
			promoType2Values.X = (decimal?)CF_PromoType2NumericValue;
			promoType2Values.Y = (decimal?)CF_PromoType2NumericValue2;
		}
		else
		{
			promoType2Values = null;
		}

		PromoTypeValues? promoType3Values = new();
		if (promoType3AlgorithmValue.HasValue && promoType3AlgorithmValue.Value != (int)PromoPriceAlgorithm.None)
		{
			promoType3Values.PromoPriceAlgorithm = (PromoPriceAlgorithm)promoType3AlgorithmValue.Value;
			promoType3Values.X = (decimal?)CF_PromoType3NumericValue;
			promoType3Values.Y = (decimal?)CF_PromoType3NumericValue2;
		}
		else
		{
			promoType3Values = null;
		}

		// The flag is cleared before the call, so a calculation that throws also leaves it
		// cleared. In that case the prices are nulled rather than left stale.
		_isDirtyCalculatedPrices = false;
		try
		{
			var priceCalculationResult = ActiveBatchViewModel!.CalculateBestPromo(this, promoType1Values, promoType2Values, promoType3Values);
			var price = priceCalculationResult.Price;
			var promotedPrice = priceCalculationResult.PromotedPrice;
			var nonPromotedPrice = priceCalculationResult.NonPromotedPrice;
			var calculatedPrice = priceCalculationResult.CalculatedPrice;
			// Null means the decimal mode is unknown, and all four outputs are cleared. True
			// divides the results by 100. False keeps them as whole units.
			if (EnablePriceDecimals == null)
			{
				_calculatedPromoPrice = _promotedPrice = _nonPromotedPrice = _calculatedPrice = null;
			}
			else if (EnablePriceDecimals==true)
			{
				// A Price of 1999 gives 1999 / 100m = 19.99, and the result is rounded to two
				// places.
				_calculatedPromoPrice = price.HasValue ? Math.Round(price.Value / 100m, 2) : null;
				_promotedPrice = promotedPrice / priceMultiplier;
				_nonPromotedPrice = nonPromotedPrice / priceMultiplier;
				_calculatedPrice = calculatedPrice / priceMultiplier;
			}
			else
			{
				_calculatedPromoPrice = price.HasValue ? Math.Round(price.Value, 2) : null;
				_promotedPrice = promotedPrice;
				_nonPromotedPrice = nonPromotedPrice;
				_calculatedPrice = calculatedPrice;
			}
		}
		catch (Exception ex)
		{
			// The failure is reported to App Center Crashes and does not propagate, so a failing
			// calculator leaves all four prices null.
			Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			_calculatedPromoPrice = _promotedPrice = _nonPromotedPrice = _calculatedPrice = null;
		}

		// These notifications run on every path, including after a failure, so the bindings always
		// pick up the new or cleared values.
		RaisePropertyChangedByName(nameof(CalculatedPromoPrice));
		RaisePropertyChangedByName(nameof(NonPromotedPrice));
		RaisePropertyChangedByName(nameof(PromotedPrice));
		RaisePropertyChangedByName(nameof(CalculatedPrice));
	}

	public string? CF_PricePerUnitConversionError
	{
		get
		{
			return _CF_PricePerUnitConversionError;
		}
		set
		{
			if (_CF_PricePerUnitConversionError == value) return;

			_CF_PricePerUnitConversionError = value;
			RaisePropertyChanged(nameof(CF_PricePerUnitConversionError));
		}
	}

	/// <summary>
	/// Parses the typed price per unit into CF_PricePerUnit (in hundredths in decimal mode, whole
	/// units otherwise) and sets the matching error. It writes both backing fields directly, so the
	/// CF_PricePerUnit setter does not run again.
	/// </summary>
	public string? CF_PricePerUnitString
	{
		get
		{
			return _cfPricePerUnitString;
		}
		set
		{
			if (_cfPricePerUnitString == value) return;

			_cfPricePerUnitString = value;

			if (EnablePriceDecimals == null)
			{
				//invalid state (PricePerUnitString should definitely be set up, otherwise DB is messed up)
				_CF_PricePerUnitConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
				_CF_PricePerUnit = null;
			}
			else if (EnablePriceDecimals==true)
			{
				// An empty entry is valid: it clears the value with no error.
				if (String.IsNullOrEmpty(value))
				{
					_CF_PricePerUnitConversionError = null;
					_CF_PricePerUnit = null;
				}
				else if (!Decimal.TryParse(value, out var result))
				{
					_CF_PricePerUnitConversionError = "Invalid value - must be a decimal!";
					_CF_PricePerUnit = null;
				}
				else if (result > Int32.MaxValue / 1000)  // /  1000  => price is without currency factor (hundreths)
				{
					_CF_PricePerUnitConversionError = "Invalid value - must be an integer!";
					_CF_PricePerUnit = null;
				}
				else if (result.Scale > 2)  // Max Two decimal places should be here
				{
					//to je lepsi to neprepister, jenom to tady reportnout, aby se vedelo, ze to neni serizeny!!!

					_CF_PricePerUnitConversionError = "Invalid value - max 2 fraction digits are allowed";
					// An entry such as "1.234" has Scale 3, so it reports an error but still
					// stores (int)(123.4) = 123. The cast truncates toward zero.
					_CF_PricePerUnit = (int)(result * 100);
				}
				else
				{
					_CF_PricePerUnitConversionError = null;
					_CF_PricePerUnit = (int)(result * 100);
				}
			}
			else
			{
				// In whole-unit mode only integers are accepted, and they are stored unchanged.
				if (String.IsNullOrEmpty(value))
				{
					_CF_PricePerUnitConversionError = null;
					_CF_PricePerUnit = null;
				}
				else if (!Int32.TryParse(value, out var result))
				{
					_CF_PricePerUnitConversionError = "Invalid value - must be an integer!";
					_CF_PricePerUnit = null;
				}
				else
				{
					_CF_PricePerUnitConversionError = null;
					_CF_PricePerUnit = result;
				}
			}

			// Notifications go out only after both fields and the error are final.
			// RecalculateIsValid then sees a consistent value and error.
			RaisePropertyChanged(nameof(CF_PricePerUnitString));
			AddZerosToPricePerUnitCommand.RaiseCanExecuteChanged(this);
			RaisePropertyChangedByName(nameof(CF_PricePerUnit));
			RaisePropertyChangedByName(nameof(CF_PricePerUnitConversionError));
			RecalculateIsValid();
		}
	}
	public bool CollectPricePerUnit => ActiveBatchViewModel?.CollectPricePerUnit ?? false;

	public int? CF_PricePerUnit
	{
		get
		{
			return _CF_PricePerUnit;
		}
		set
		{
			if (_CF_PricePerUnit == value) return;

			_CF_PricePerUnit = value;
			RecalculateCF_PricePerUnitStringAndError();
		}
	}

	/// <summary>
	/// Rebuilds the display text after CF_PricePerUnit is set from code.
	/// </summary>
	private void RecalculateCF_PricePerUnitStringAndError(bool notifyChanges = true)
	{
		var priceMultiplier = 100;

		// Zero is shown as "0000" rather than "0".
		if (_CF_PricePerUnit == 0)
		{
			_cfPricePerUnitString = "0000";
			_CF_PricePerUnitConversionError = null;
		}
		else
		{
			if (EnablePriceDecimals == null)
			{
				_cfPricePerUnitString = "[Invalid]";
				_CF_PricePerUnitConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
			}
			else
			{
				// This branch goes through the CF_PricePerUnitString setter, so the text is parsed
				// again. For example, 1250 gives "12.5", which parses back to 1250. A null value
				// becomes "", which the setter treats as empty with no error.
				CF_PricePerUnitString = EnablePriceDecimals==true ? ((decimal?)_CF_PricePerUnit/priceMultiplier).ToString() : _CF_PricePerUnit.ToString();

				_CF_PricePerUnitConversionError = null;
			}
		}
		RecalculateIsValid();

		RaisePropertyChanged(nameof(RecalculateCF_PricePerUnitStringAndError));
		RaisePropertyChangedByName(nameof(CF_PricePerUnitString));
		RaisePropertyChangedByName(nameof(CF_PricePerUnitConversionError));
	}

	public SyncCommand AddZerosToPromoTypeCommand => _addZerosToPromoType ?? (_addZerosToPromoType = new SyncCommand(DoAddZerosToPromoType, CanAddZerosToPromoType));
	private bool CanAddZerosToPromoType(Object parameter) { return true; }
	/// <summary>
	/// The command parameter names which of the nine promo string fields to extend. An empty field
	/// becomes "0000"; otherwise "00" is appended. Assigning through the string setter makes it
	/// parse the text again.
	/// </summary>
	private void DoAddZerosToPromoType(Object parameter)
	{
		var promotionType = parameter as string;

		// A parameter that is not a string, or that names no listed field, does nothing.
		switch (promotionType)
		{
			case "PromoType1NumericValue":
				if (String.IsNullOrWhiteSpace(CF_PromoType1NumericValueString))
				{
					CF_PromoType1NumericValueString = "0000";
				}
				else
				{
					CF_PromoType1NumericValueString += "00";
				}
				break;
			case "PromoType1NumericValue2":
				if (String.IsNullOrWhiteSpace(CF_PromoType1NumericValue2String))
				{
					CF_PromoType1NumericValue2String = "0000";
				}
				else
				{
					CF_PromoType1NumericValue2String += "00";
				}
				break;
			case "PromoType1NumericValue3":
				if (String.IsNullOrWhiteSpace(CF_PromoType1NumericValue3String))
				{
					CF_PromoType1NumericValue3String = "0000";
				}
				else
				{
					CF_PromoType1NumericValue3String += "00";
				}
				break;
			case "PromoType2NumericValue":
				if (String.IsNullOrWhiteSpace(CF_PromoType2NumericValueString))
				{
					CF_PromoType2NumericValueString = "0000";
				}
				else
				{
					CF_PromoType2NumericValueString += "00";
				}
				break;
			case "PromoType2NumericValue2":
				if (String.IsNullOrWhiteSpace(CF_PromoType2NumericValue2String))
				{
					CF_PromoType2NumericValue2String = "0000";
				}
				else
				{
					CF_PromoType2NumericValue2String += "00";
				}
				break;
			case "PromoType2NumericValue3":
				if (String.IsNullOrWhiteSpace(CF_PromoType2NumericValue3String))
				{
					CF_PromoType2NumericValue3String = "0000";
				}
				else
				{
					CF_PromoType2NumericValue3String += "00";
				}
				break;
			case "PromoType3NumericValue":
				if (String.IsNullOrWhiteSpace(CF_PromoType3NumericValueString))
				{
					CF_PromoType3NumericValueString = "0000";
				}
				else
				{
					CF_PromoType3NumericValueString += "00";
				}
				break;
			case "PromoType3NumericValue2":
				if (String.IsNullOrWhiteSpace(CF_PromoType3NumericValue2String))
				{
					CF_PromoType3NumericValue2String = "0000";
				}
				else
				{
					CF_PromoType3NumericValue2String += "00";
				}
				break;
			case "PromoType3NumericValue3":
				if (String.IsNullOrWhiteSpace(CF_PromoType3NumericValue3String))
				{
					CF_PromoType3NumericValue3String = "0000";
				}
				else
				{
					CF_PromoType3NumericValue3String += "00";
				}
				break;
		}
	}

	public SyncCommand AddZerosToActualPriceCommand
		=> _addZerosToActualPrice ?? (_addZerosToActualPrice = new SyncCommand(DoAddZerosToActualPrice, CanAddZerosToActualPrice));

	private bool CanAddZerosToActualPrice(Object parameter) { return true; }

	/// <summary>
	/// After appending, focus is taken off the actual price field through the unfocus event.
	/// </summary>
	private void DoAddZerosToActualPrice(Object parameter)
	{
		if (String.IsNullOrWhiteSpace(CF_ActualPriceString))
		{
			CF_ActualPriceString = "0000";
		}
		else
		{
			CF_ActualPriceString += "00";
		}

		RaiseUnfocusActualPriceRequested();
	}

	public SyncCommand AddZerosToRegularPriceCommand
		=> _addZerosToRegularPrice ?? (_addZerosToRegularPrice = new SyncCommand(DoAddZerosToRegularPrice, CanAddZerosToRegularPrice));

	/// <summary>
	/// Appending zeros to the regular price is only offered while CF_RegularPrice has a value.
	/// </summary>
	private bool CanAddZerosToRegularPrice(Object parameter) { return CF_RegularPrice != null; }

	private void DoAddZerosToRegularPrice(Object parameter)
	{
		if (String.IsNullOrWhiteSpace(CF_RegularPriceString))
		{
			CF_RegularPriceString = "0000";
		}
		else
		{
			CF_RegularPriceString += "00";
		}

		RaiseUnfocusRegularPriceRequested();
	}

	public SyncCommand AddZerosToPricePerUnitCommand
		=> _addZerosToPricePerUnit ?? (_addZerosToPricePerUnit = new SyncCommand(DoAddZerosToPricePerUnit, CanAddZerosToPricePerUnit));

	private bool CanAddZerosToPricePerUnit(Object parameter) { return true; }

	/// <summary>
	/// Unlike the actual price, regular price and volume commands, this one raises no unfocus
	/// request.
	/// </summary>
	private void DoAddZerosToPricePerUnit(Object parameter)
	{
		if (String.IsNullOrWhiteSpace(CF_PricePerUnitString))
		{
			CF_PricePerUnitString = "0000";
		}
		else
		{
			CF_PricePerUnitString += "00";
		}
	}

	public SyncCommand AddZerosToVolumeCommand => _addZerosToVolume ?? (_addZerosToVolume = new SyncCommand(DoAddZerosToVolume, CanAddZerosToVolume));
	private bool CanAddZerosToVolume(Object parameter) { return true; }

	private void DoAddZerosToVolume(Object parameter)
	{
		if (String.IsNullOrWhiteSpace(CF_VolumeString))
		{
			CF_VolumeString = "0000";
		}
		else
		{
			CF_VolumeString += "00";
		}

		RaiseUnfocusVolumeRequested();
	}

	private void RaiseUnfocusVolumeRequested()
	{
		UnfocusVolumeRequested?.Invoke(this, EventArgs.Empty);
	}

	public int? CurrentFacing
	{
		get
		{
			return _currentFacing;
		}
		set
		{
			if (_currentFacing == value) return;

			_currentFacing = value;
			RaisePropertyChanged(nameof(CurrentFacing));
		}
	}

	public int? TotalFacingFromCollection
	{
		get
		{
			return _totalFacingFromCollection;
		}
		set
		{
			if (_totalFacingFromCollection == value) return;

			_totalFacingFromCollection = value;
			RaisePropertyChanged(nameof(TotalFacingFromCollection));
		}
	}

	public int? TotalFacing
	{
		get
		{
			return _totalFacing;
		}
		set
		{
			if (_totalFacing == value) return;

			_totalFacing = value;
			RaisePropertyChanged(nameof(TotalFacing));
		}
	}

	/// <summary>
	/// Adds the single facing width (0 when that view model is absent) to the sum over the facing
	/// list.
	/// </summary>
	public void CalculateTotalFacings()
	{
		try
		{
			var sumFacing1 = CollectableFacingViewModel?.FacingWidth ?? 0;
			var sumFacing2 = CollectableFacingViewModels?.Sum(a => a.FacingWidth);
			// If CollectableFacingViewModels is null, sumFacing2 is null and the lifted addition
			// makes the total null, even when the single facing has a width.
			var total = sumFacing2 + sumFacing1;
			TotalFacing = total;
		}
		catch (Exception ex)
		{
			Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			// The field is written directly here, so no change notification goes out for the
			// cleared total.
			_totalFacing = null;
		}
	}

	public bool CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing => ActiveBatchViewModel?.CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing ?? false;

	public bool CF_RegularPriceIsMissing
	{
		get
		{
			return _CF_RegularPriceIsMissing;
		}
		set
		{
			if (_CF_RegularPriceIsMissing == value) return;

			_CF_RegularPriceIsMissing = value;
			// The dependent visibility properties are notified before this property's own change.
			RecalculateRegularPriceDependencies();
			RaisePropertyChanged(nameof(CF_RegularPriceIsMissing));
		}
	}

	public void RecalculateRegularPriceDependencies()
	{
		RaisePropertyChangedByName(nameof(IsActualPriceVisibleInPricePanel2));
		RaisePropertyChangedByName(nameof(IsRegularPriceVisibleInPricePanel2));
		RaisePropertyChangedByName(nameof(Is00VisibleNextToActualPrice2));
		RaisePropertyChangedByName(nameof(Is00VisibleNextToRegularPrice2));
	}
	#region Promos

	#region Promo calculation

	public bool CollectPromoDetails => ActiveBatchViewModel?.CollectPromoDetails ?? false;

	/// <summary>
	/// The promo note is shown only when promo details are collected and the batch does not hide
	/// the note. Without a batch the result is false.
	/// </summary>
	public bool CollectPromoNote => CollectPromoDetails && !(ActiveBatchViewModel?.HidePromoNoteField ?? false);

	public string? CF_PromoType1Id
	{
		get
		{
			return _cF_PromoType1Id;
		}
		set
		{
			if (_cF_PromoType1Id == value) return;

			_cF_PromoType1Id = value;
			RaisePropertyChanged(nameof(CF_PromoType1Id));
		}
	}

	/// <summary>
	/// Parses the first promo value. It is held in hundredths only when decimals are enabled and
	/// the selected promo type treats X as a price; otherwise it must be an integer.
	/// </summary>
	public string? CF_PromoType1NumericValueString
	{
		get
		{
			return _cFPromoType1NumericValueString;
		}
		set
		{
			if (_cFPromoType1NumericValueString == value) return;

			_cFPromoType1NumericValueString = value;

			if (EnablePriceDecimals == null)
			{
				_cfPromoType1ConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
				_cFPromoType1NumericValue = null;
			}
			else if (EnablePriceDecimals==true && PromoValueIsPriceForX(SelectedPromoType1))
			{
				// Unlike the price-per-unit setter, an empty or null entry fails parsing here and
				// reports an error.
				if (!Decimal.TryParse(value, out var result))
				{
					_cfPromoType1ConversionError = "Invalid value - must be a decimal!";
					_cFPromoType1NumericValue = null;
				}
				else if (result > Int32.MaxValue / 100m || result < Int32.MinValue / 100m)
				{
					_cfPromoType1ConversionError = "Invalid value - out of range!";
					_cFPromoType1NumericValue = null;
				}
				else
				{
					_cfPromoType1ConversionError = null;
					// Unlike the per-unit price, this has no scale check, so extra fraction digits
					// are silently truncated.
					_cFPromoType1NumericValue = (int)(result * 100);
				}
			}
			else
			{
				if (!Int32.TryParse(value, out var result))
				{
					_cfPromoType1ConversionError = "Invalid value - must be an integer!";
					_cFPromoType1NumericValue = null;
				}
				else
				{
					_cfPromoType1ConversionError = null;
					_cFPromoType1NumericValue = result;
				}
			}

		
			// Every edit marks the promo price as needing recalculation, whether or not it parsed.
			MarkPromoPriceAsDirty();
			RaisePromoType1ValuesChanged();
		}
	}

	public string? CF_PromoType1ConversionError => _cfPromoType1ConversionError;

	public int? CF_PromoType1NumericValue
	{
		get
		{
			return _cFPromoType1NumericValue;
		}
		set
		{
			if (_cFPromoType1NumericValue == value) return;

			_cFPromoType1NumericValue = value;
			RecalculateCF_PromoType1NumericValueStringAndError();
		}
	}

	/// <summary>
	/// Formats the stored promo value back into the field text, using the same X-is-price rule as
	/// the string setter. Because it writes the fields directly, it does not parse again or mark
	/// prices dirty.
	/// </summary>
	private void RecalculateCF_PromoType1NumericValueStringAndError(bool notifyChanges = true)
	{
		var priceMultiplier = 100;

		if (EnablePriceDecimals == null)
		{
			_cFPromoType1NumericValueString = "[Invalid]";
			_cfPromoType1ConversionError = "Invalid internal state (ActiveBatchViewModel == null)";
		}
		else
		{
			// In decimal mode 250 is shown as "2.5". A null value gives "" in both modes.
			_cFPromoType1NumericValueString = EnablePriceDecimals==true && PromoValueIsPriceForX(SelectedPromoType1) ? ((decimal?)_cFPromoType1NumericValue/priceMultiplier).ToString() : _cFPromoType1NumericValue.ToString();
			_cfPromoType1ConversionError = null;
		}
		RaisePromoType1ValuesChanged();
	}

	/// <summary>
	/// Works like the first promo value, but uses PromoValueIsPriceForY to decide whether the value
	/// is a price.
	/// </summary>
	public string? CF_PromoType1NumericValue2String
	{
		get
		{
			return _cFPromoType1NumericValue2String;
		}
		set
		{
			if (_cFPromoType1NumericValue2String == value) return;

			_cFPromoType1NumericValue2String = value;

			if (EnablePriceDecimals == null)
			{
				_cfPromoType1ConversionError2 = "Invalid internal state (ActiveBatchViewModel == null)";
				_cFPromoType1NumericValue2 = null;
			}
			else if (EnablePriceDecimals==true && PromoValueIsPriceForY(SelectedPromoType1))
			{
				if (!Decimal.TryParse(value, out var result))
				{
					_cfPromoType1ConversionError2 = "Invalid value - must be a decimal!";
					_cFPromoType1NumericValue2 = null;
				}
				else if (result > Int32.MaxValue / 100m || result < Int32.MinValue / 100m)
				{
					_cfPromoType1ConversionError2 = "Invalid value - out of range!";
					_cFPromoType1NumericValue2 = null;
				}
				else
				{
					_cfPromoType1ConversionError2 = null;
					_cFPromoType1NumericValue2 = (int)(result * 100);
				}
			}
			else
			{
				if (!Int32.TryParse(value, out var result))
				{
					_cfPromoType1ConversionError2 = "Invalid value - must be an integer!";
					_cFPromoType1NumericValue2 = null;
				}
				else
				{
					_cfPromoType1ConversionError2 = null;
					_cFPromoType1NumericValue2 = result;
				}
			}

			MarkPromoPriceAsDirty();
			RaisePromoType1ValuesChanged();
		}
	}

	public string? CF_PromoType1ConversionError2 => _cfPromoType1ConversionError2;

	public int? CF_PromoType1NumericValue2
	{
		get
		{
			return _cFPromoType1NumericValue2;
		}
		set
		{
			if (_cFPromoType1NumericValue2 == value) return;

			_cFPromoType1NumericValue2 = value;
			RecalculateCF_PromoType1NumericValue2StringAndError();
		}
	}

	private void RecalculateCF_PromoType1NumericValue2StringAndError(bool notifyChanges = true)
	{
		var priceMultiplier = 100;


		if (EnablePriceDecimals == null)
		{
			_cFPromoType1NumericValue2String = "[Invalid]";
			_cfPromoType1ConversionError2 = "Invalid internal state (ActiveBatchViewModel == null)";
		}
		else
		{
			_cFPromoType1NumericValue2String = EnablePriceDecimals==true && PromoValueIsPriceForY(SelectedPromoType1) ? ((decimal?)_cFPromoType1NumericValue2/priceMultiplier).ToString() : _cFPromoType1NumericValue2.ToString();
			_cfPromoType1ConversionError2 = null;
		}
		RaisePromoType1ValuesChanged();
	}

	/// <summary>
	/// The third promo value is always a plain integer, whatever the decimal mode or promo type.
	/// </summary>
	public string? CF_PromoType1NumericValue3String
	{
		get
		{
			return _cFPromoType1NumericValue3String;
		}
		set
		{
			if (_cFPromoType1NumericValue3String == value) return;

			_cFPromoType1NumericValue3String = value;

			if (!Int32.TryParse(value, out var result))
			{
				_cfPromoType1ConversionError3 = "Invalid value - must be an integer!";
				// Assigning through the property, not the field, runs its setter, which writes the
				// number back into this string.
				CF_PromoType1NumericValue3 = null;
			}
			else
			{
				_cfPromoType1ConversionError3 = null;
				CF_PromoType1NumericValue3 = result;
			}
			MarkPromoPriceAsDirty();
			RaisePromoType1ValuesChanged();
		}
	}

	public string? CF_PromoType1ConversionError3 => _cfPromoType1ConversionError3;

	public int? CF_PromoType1NumericValue3
	{
		get
		{
			return _cFPromoType1NumericValue3;
		}
		set
		{
			if (_cFPromoType1NumericValue3 == value) return;

			_cFPromoType1NumericValue3 = value;
			// Writing the text back through the string setter normalizes it. An entry such as
			// "012" is rewritten as "12", and the setter then stops because the number is
			// unchanged.
			CF_PromoType1NumericValue3String = value.ToString();
			_cfPromoType1ConversionError3 = null;
			RaisePromoType1ValuesChanged();
		}
	}

	/// <summary>
	/// Stores the identifier of the second promo type and notifies only when it changes.
	/// </summary>
	public string? CF_PromoType2Id
	{
		get
		{
			return _cF_PromoType2Id;
		}
		set
		{
			if (_cF_PromoType2Id == value) return;

			_cF_PromoType2Id = value;
			RaisePropertyChanged(nameof(CF_PromoType2Id));
		}
	}
	#endregion
	#endregion
}
