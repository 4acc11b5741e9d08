/*
 * Holds the dropdown and visibility state of the task form's view model. Each selection setter
 * ignores reassignment of the same instance, copies the chosen item's ServerId into the matching
 * CF_ id property, and raises a change notification. The category selections cascade: setting L1
 * filters and re-checks L2, and the L2 setter does the same for L3, so clearing L1 clears the
 * whole chain. The add and remove promo commands reveal promo slots 2 and 3 in order and hide them
 * in reverse. Most visibility flags and labels are read live from ActiveBatchViewModel and fall
 * back to false or a default when it is null.
 */
using Cenovka.CrossStack.Shared;
using mikonboard.shared.xapps;
using mikonboard.shared.xapps.Infrastructure;
using System.Collections.Generic;
using System.Linq;

namespace Cenovka.ViewModels
{
	public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
	{
		#region IsPromoTypeReady...Visible
		/// <summary>
		/// A null SelectedPromoType2 yields false, because null compared with == true is false; the
		/// same holds for the other promo visibility flags below.
		/// </summary>
		public bool IsPromoType2NumericValueVisible2
		{
			get => SelectedPromoType2?.RequiresNumericField2 == true;
		}
		public bool IsPromoType2NumericValueVisible3
		{
			get => SelectedPromoType2?.RequiresNumericField3 == true;
		}
		public bool IsPromoType3NumericValueVisible
		{
			get => SelectedPromoType3?.RequiresNumericField == true;
		}
		public bool IsPromoType3NumericValueVisible2
		{
			get => SelectedPromoType3?.RequiresNumericField2 == true;
		}
		public bool IsPromoType3NumericValueVisible3
		{
			get => SelectedPromoType3?.RequiresNumericField3 == true;
		}
		#endregion

		#region AddPromoType
		/// <summary>
		/// Created on first read and cached in _addPromoType, so every caller and binding shares
		/// one instance and RaiseCanExecuteChanged reaches all of them.
		/// </summary>
		public SyncCommand AddPromoTypeCommand
		{
			get => _addPromoType ?? (_addPromoType =
				new SyncCommand(DoAddPromoType, CanAddPromoType));
		}

		/// <summary>
		/// Enables adding only when slot 1 is filled, slot 2 (if shown) is filled, and slot 3 is
		/// still hidden. For example, with slot 1 chosen and slot 2 hidden the result is true;
		/// after one add, slot 2 is visible but empty, so the result is false until a type is
		/// picked there.
		/// </summary>
		private bool CanAddPromoType(object parameter)
		{
			if (SelectedPromoType1 == null)
				return false;

			if (IsPromoType2Visible && SelectedPromoType2 == null)
				return false;

			if (IsPromoType3Visible)
				return false;

			return true;
		}

		/// <summary>
		/// Reveals the first hidden slot, slot 2 before slot 3. If both are already shown, only the
		/// validity and command refresh below run.
		/// </summary>
		private void DoAddPromoType(object parameter)
		{
			if (!IsPromoType2Visible)
			{
				IsPromoType2Visible = true;
				RaisePromoTypeFocused(new PromoTypeFocusedEventArgs());
			}
			else if (!IsPromoType3Visible)
			{
				IsPromoType3Visible = true;
				RaisePromoTypeFocused(new PromoTypeFocusedEventArgs());
			}

			// The set of visible slots has changed, so validity is recomputed before the command
			// state is refreshed.
			RecalculateIsValid(true);
			// Only the add command is refreshed here, because CanRemovePromoType depends on
			// SelectedPromoType1 alone, which this method does not change.
			AddPromoTypeCommand.RaiseCanExecuteChanged(this);
		}
		#endregion

		#region RemovePromoType
		public SyncCommand RemovePromoTypeCommand
		{
			get => _removePromoType ?? (_removePromoType =
				new SyncCommand(DoRemovePromoType, CanRemovePromoType));
		}

		/// <summary>
		/// Removal stays enabled whenever slot 1 has a selection, even when slots 2 or 3 are shown
		/// but still empty.
		/// </summary>
		private bool CanRemovePromoType(object parameter)
		{
			return SelectedPromoType1 != null;
		}

		/// <summary>
		/// Works like a stack: it removes slot 3 if visible, otherwise slot 2. Only when neither is
		/// shown does it clear the slot 1 selection. Each hidden slot has its selection cleared
		/// first and its validity-collection flag switched off.
		/// </summary>
		private void DoRemovePromoType(object parameter)
		{
			if (IsPromoType3Visible)
			{
				SelectedPromoType3 = null;
				IsPromoType3Visible = false;
				IsCollectPromoType3Validity = false;
			}
			else if (IsPromoType2Visible)
			{
				SelectedPromoType2 = null;
				IsPromoType2Visible = false;
				IsCollectPromoType2Validity = false;
			}
			else
			{
				SelectedPromoType1 = null;
			}

			// Both commands are refreshed afterwards: hiding a slot can re-enable adding, and
			// clearing slot 1 disables both commands.
			RecalculateIsValid(true);
			AddPromoTypeCommand.RaiseCanExecuteChanged(this);
			RemovePromoTypeCommand.RaiseCanExecuteChanged(this);
		}
		#endregion

		#region Country
		/// <summary>
		/// The guard compares references. A different instance carrying the same ServerId still
		/// counts as a change and rewrites CF_CountryOfOriginCodeId. Setting null writes a null id.
		/// </summary>
		public CountryViewModel SelectedCountryOfOrigin
		{
			get
			{
				return _SelectedCountryOfOrigin;
			}

			set
			{
				if (ReferenceEquals(_SelectedCountryOfOrigin, value))
					return;

				_SelectedCountryOfOrigin = value;
				CF_CountryOfOriginCodeId = _SelectedCountryOfOrigin?.ServerId;
				RaisePropertyChanged(nameof(SelectedCountryOfOrigin));
			}
		}
		#endregion

		#region NomenclatureL3
		/// <summary>
		/// The L3 selection feeds CF_CategoryId. L3 is reset to null by the L2 recalculation below
		/// whenever its parent no longer matches.
		/// </summary>
		public CategoryL3ViewModel SelectedCategoryL3
		{
			get
			{
				return _SelectedCategoryL3;
			}

			set
			{
				if (ReferenceEquals(_SelectedCategoryL3, value))
					return;

				_SelectedCategoryL3 = value;
				CF_CategoryId = _SelectedCategoryL3?.ServerId;
				RaisePropertyChanged(nameof(SelectedCategoryL3));
			}
		}
		#endregion

		#region NomenclatureL2
		public CategoryL2ViewModel SelectedCategoryL2
		{
			get
			{
				return _SelectedCategoryL2;
			}

			set
			{
				if (ReferenceEquals(_SelectedCategoryL2, value))
					return;

				_SelectedCategoryL2 = value;
				// The L3 list and selection are recalculated before this property's notification
				// is raised, so listeners reacting to the L2 change already see the matching L3
				// state.
				RecalculateSelectedL3CategoryAndFilteredL3Categories();
				RaisePropertyChanged(nameof(SelectedCategoryL2));
			}
		}

		/// <summary>
		/// Keeps SelectedCategoryL3 and FilteredCategoryL3ViewModels consistent with
		/// SelectedCategoryL2. With no L2 selected, both are emptied. Otherwise, any L3 whose
		/// L2CategoryId differs from the selected L2's ServerId is dropped, and the filtered list
		/// is rebuilt when needed.
		/// </summary>
		private void RecalculateSelectedL3CategoryAndFilteredL3Categories()
		{
			if (SelectedCategoryL2 == null)
			{
				SelectedCategoryL3 = null;
				FilteredCategoryL3ViewModels = new List<CategoryL3ViewModel>();
			}
			else
			{
				bool needsRefreshL3 = false;
				// With no L3 chosen, the list is rebuilt only when it is null or empty, or when
				// its first entry belongs to another L2. For example, if the list was built for L2
				// "A" and L2 "A" is selected again, it is kept as is.
				if (SelectedCategoryL3 == null)
				{
					if (FilteredCategoryL3ViewModels?.Any() != true
						|| FilteredCategoryL3ViewModels.First().L2CategoryId != SelectedCategoryL2.ServerId)
					{
						needsRefreshL3 = true;
					}
				}
				else
				{
					// The selected L3 belongs to a different parent, so it is cleared through its
					// setter, which also nulls CF_CategoryId.
					if (SelectedCategoryL3.L2CategoryId != SelectedCategoryL2.ServerId)
					{
						SelectedCategoryL3 = null;
						needsRefreshL3 = true;
					}
					else
					{
						SelectedCategoryL3 = SelectedCategoryL3;
						needsRefreshL3 = true;
					}
				}

				if (needsRefreshL3)
				{
					// Filters the batch's L3 list by each item's CategoryL2.ServerId. When the
					// batch list is null, an empty list is used, so bindings never receive null
					// from this path.
					FilteredCategoryL3ViewModels = ActiveBatchViewModel.CategoryL3ViewModels?
						.Where(a => a.CategoryL2.ServerId == SelectedCategoryL2.ServerId)
						.ToList() ?? new List<CategoryL3ViewModel>();

					// The list is assigned through the property and then announced by name, so
					// bound dropdowns pick up the new item source.
					RaisePropertyChangedByName(nameof(FilteredCategoryL3ViewModels));
				}
			}
		}
		#endregion

		#region NomenclatureL1
		public CategoryL1ViewModel SelectedCategoryL1
		{
			get
			{
				return _SelectedCategoryL1;
			}

			set
			{
				if (ReferenceEquals(_SelectedCategoryL1, value))
					return;

				_SelectedCategoryL1 = value;
				// The L2 recalculation may assign SelectedCategoryL2, and that setter in turn runs
				// the L3 recalculation. The whole chain is settled before the L1 notification is
				// raised.
				RecalculateSelectedL2CategoryAndFilteredL2Categories();
				RaisePropertyChanged(nameof(SelectedCategoryL1));
			}
		}

		/// <summary>
		/// Mirrors the L3 logic one level up, matching L2 items to the selected L1 by L1CategoryId
		/// and CategoryL1.ServerId.
		/// </summary>
		private void RecalculateSelectedL2CategoryAndFilteredL2Categories()
		{
			if (SelectedCategoryL1 == null)
			{
				// Going through the L2 setter here also runs the L3 recalculation. Clearing L1
				// therefore clears L2, L3 and CF_CategoryId, and empties both filtered lists.
				SelectedCategoryL2 = null;
				FilteredCategoryL2ViewModels = new List<CategoryL2ViewModel>();
				RaisePropertyChangedByName(nameof(FilteredCategoryL2ViewModels));
			}
			else
			{
				bool needsRefreshL2 = false;
				if (SelectedCategoryL2 == null)
				{
					// With no L2 chosen, an existing list whose first entry already belongs to the
					// selected L1 is reused instead of being rebuilt.
					if (FilteredCategoryL2ViewModels?.Any() != true
						|| FilteredCategoryL2ViewModels.First().L1CategoryId != SelectedCategoryL1.ServerId)
					{
						needsRefreshL2 = true;
					}
				}
				else
				{
					if (SelectedCategoryL2.L1CategoryId != SelectedCategoryL1.ServerId)
					{
						// Clearing a mismatched L2 through its setter also cascades to L3.
						SelectedCategoryL2 = null;
						needsRefreshL2 = true;
					}
					else
					{
						SelectedCategoryL2 = SelectedCategoryL2;
						needsRefreshL2 = true;
					}
				}

				if (needsRefreshL2)
				{
					FilteredCategoryL2ViewModels = ActiveBatchViewModel.CategoryL2ViewModels?
						.Where(a => a.CategoryL1.ServerId == SelectedCategoryL1.ServerId)
						.ToList() ?? new List<CategoryL2ViewModel>();

					RaisePropertyChangedByName(nameof(FilteredCategoryL2ViewModels));
				}
			}
		}

		/// <summary>
		/// L1 is the top level and is not filtered. This returns the batch's full list, or a new
		/// empty list on each read when no batch is set.
		/// </summary>
		public List<CategoryL1ViewModel> FilteredCategoryL1ViewModels
		{
			get => ActiveBatchViewModel?.CategoryL1ViewModels ?? new List<CategoryL1ViewModel>();
		}
		#endregion

		#region QualityCode
		public QualityCodeViewModel SelectedQualityCode
		{
			get
			{
				return _SelectedQualityCode;
			}

			set
			{
				if (ReferenceEquals(_SelectedQualityCode, value))
					return;

				_SelectedQualityCode = value;
				CF_QualityCodeId = _SelectedQualityCode?.ServerId;
				RaisePropertyChanged(nameof(SelectedQualityCode));
			}
		}
		#endregion

		#region PackageType
		public PackageTypeViewModel SelectedPackageType
		{
			get
			{
				return _SelectedPackageType;
			}

			set
			{
				if (ReferenceEquals(_SelectedPackageType, value))
					return;

				_SelectedPackageType = value;
				CF_PackageTypeCodeId = _SelectedPackageType?.ServerId;
				RaisePropertyChanged(nameof(SelectedPackageType));
			}
		}
		#endregion

		#region ProjectUnit
		public ProjectUnitViewModel SelectedProjectUnit
		{
			get
			{
				return _SelectedProjectUnit;
			}

			set
			{
				if (ReferenceEquals(_SelectedProjectUnit, value))
					return;

				_SelectedProjectUnit = value;
				CF_VolumeUnitCodeId = _SelectedProjectUnit?.ServerId;
				RaisePropertyChanged(nameof(SelectedProjectUnit));
			}
		}
		#endregion

		#region SearchableCatalogItem
		/// <summary>
		/// Compares strings by value, so assigning an equal id raises no notification.
		/// </summary>
		public string CF_SearchableCatalogItemId
		{
			get
			{
				return _CF_SearchableCatalogItemId;
			}

			set
			{
				if (_CF_SearchableCatalogItemId == value)
					return;

				_CF_SearchableCatalogItemId = value;
				RaisePropertyChanged(nameof(CF_SearchableCatalogItemId));
			}
		}

		public SearchableCatalogItemViewModel SelectedSearchableCatalogItem
		{
			get
			{
				return _SelectedSearchableCatalogItem;
			}

			set
			{
				if (ReferenceEquals(_SelectedSearchableCatalogItem, value))
					return;

				_SelectedSearchableCatalogItem = value;
				// The backing field is written directly, so unlike the other dropdowns no
				// CF_SearchableCatalogItemId notification is raised when the selected item
				// changes.
				_CF_SearchableCatalogItemId = _SelectedSearchableCatalogItem?.ServerId;
				RaisePropertyChanged("SelectedSearchableCatalogItem");
			}
		}
		#endregion

		#region CustomDropdownFields
		/// <summary>
		/// True only when the batch enables custom dropdowns, label 01 is not null or whitespace,
		/// and at least one option exists. With no batch, the first clause is false and the rest is
		/// skipped.
		/// </summary>
		public bool CollectCustomDropdownField01
		{
			get => ActiveBatchViewModel?.CollectCustomCollectableDropdownFields == true
				&& !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableDropdownField01Label)
				&& ActiveBatchViewModel?.CustomCollectableDropdown01OptionViewModels.Count > 0;
		}

		public string CF_CustomCollectableDropdownField01CodeId
		{
			get
			{
				return _CF_CustomCollectableDropdownField01CodeId;
			}

			set
			{
				if (_CF_CustomCollectableDropdownField01CodeId == value)
					return;

				_CF_CustomCollectableDropdownField01CodeId = value;
				RaisePropertyChanged(nameof(CF_CustomCollectableDropdownField01CodeId));
			}
		}

		/// <summary>
		/// The option's ServerId is routed through the CF_ property setter, so both the id and the
		/// selection raise notifications. Setting null clears the id.
		/// </summary>
		public CustomCollectableDropdownOptionViewModel SelectedCustomCollectableDropdown01Option
		{
			get
			{
				return _SelectedCustomCollectableDropdown01Option;
			}

			set
			{
				if (ReferenceEquals(_SelectedCustomCollectableDropdown01Option, value))
					return;

				_SelectedCustomCollectableDropdown01Option = value;
				CF_CustomCollectableDropdownField01CodeId = _SelectedCustomCollectableDropdown01Option?.ServerId;
				RaisePropertyChanged(nameof(SelectedCustomCollectableDropdown01Option));
			}
		}

		/// <summary>
		/// Same rule as field 01, applied to label 02 and option list 02.
		/// </summary>
		public bool CollectCustomDropdownField02
		{
			get => ActiveBatchViewModel?.CollectCustomCollectableDropdownFields == true
				&& !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableDropdownField02Label)
				&& ActiveBatchViewModel?.CustomCollectableDropdown02OptionViewModels.Count > 0;
		}

		public string CF_CustomCollectableDropdownField02CodeId
		{
			get
			{
				return _CF_CustomCollectableDropdownField02CodeId;
			}

			set
			{
				if (_CF_CustomCollectableDropdownField02CodeId == value)
					return;

				_CF_CustomCollectableDropdownField02CodeId = value;
				RaisePropertyChanged(nameof(CF_CustomCollectableDropdownField02CodeId));
			}
		}

		/// <summary>
		/// Same pattern as option 01, feeding CF_CustomCollectableDropdownField02CodeId.
		/// </summary>
		public CustomCollectableDropdownOptionViewModel SelectedCustomCollectableDropdown02Option
		{
			get
			{
				return _SelectedCustomCollectableDropdown02Option;
			}

			set
			{
				if (ReferenceEquals(_SelectedCustomCollectableDropdown02Option, value))
					return;

				_SelectedCustomCollectableDropdown02Option = value;
				CF_CustomCollectableDropdownField02CodeId = _SelectedCustomCollectableDropdown02Option?.ServerId;
				RaisePropertyChanged(nameof(SelectedCustomCollectableDropdown02Option));
			}
		}

		/// <summary>
		/// Same rule as field 01, applied to label 03 and option list 03.
		/// </summary>
		public bool CollectCustomDropdownField03
		{
			get => ActiveBatchViewModel?.CollectCustomCollectableDropdownFields == true
				&& !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableDropdownField03Label)
				&& ActiveBatchViewModel?.CustomCollectableDropdown03OptionViewModels.Count > 0;
		}

		public string CF_CustomCollectableDropdownField03CodeId
		{
			get
			{
				return _CF_CustomCollectableDropdownField03CodeId;
			}

			set
			{
				if (_CF_CustomCollectableDropdownField03CodeId == value)
					return;

				_CF_CustomCollectableDropdownField03CodeId = value;
				RaisePropertyChanged(nameof(CF_CustomCollectableDropdownField03CodeId));
			}
		}

		public CustomCollectableDropdownOptionViewModel SelectedCustomCollectableDropdown03Option
		{
			get
			{
				return _SelectedCustomCollectableDropdown03Option;
			}

			set
			{
				if (ReferenceEquals(_SelectedCustomCollectableDropdown03Option, value))
					return;

				_SelectedCustomCollectableDropdown03Option = value;
				CF_CustomCollectableDropdownField03CodeId = _SelectedCustomCollectableDropdown03Option?.ServerId;
				RaisePropertyChanged(nameof(SelectedCustomCollectableDropdown03Option));
			}
		}

		/// <summary>
		/// Same rule as field 01, applied to label 04 and option list 04.
		/// </summary>
		public bool CollectCustomDropdownField04
		{
			get => ActiveBatchViewModel?.CollectCustomCollectableDropdownFields == true
				&& !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableDropdownField04Label)
				&& ActiveBatchViewModel?.CustomCollectableDropdown04OptionViewModels.Count > 0;
		}

		public string CF_CustomCollectableDropdownField04CodeId
		{
			get
			{
				return _CF_CustomCollectableDropdownField04CodeId;
			}

			set
			{
				if (_CF_CustomCollectableDropdownField04CodeId == value)
					return;

				_CF_CustomCollectableDropdownField04CodeId = value;
				RaisePropertyChanged(nameof(CF_CustomCollectableDropdownField04CodeId));
			}
		}

		public CustomCollectableDropdownOptionViewModel SelectedCustomCollectableDropdown04Option
		{
			get
			{
				return _SelectedCustomCollectableDropdown04Option;
			}

			set
			{
				if (ReferenceEquals(_SelectedCustomCollectableDropdown04Option, value))
					return;

				_SelectedCustomCollectableDropdown04Option = value;
				CF_CustomCollectableDropdownField04CodeId = _SelectedCustomCollectableDropdown04Option?.ServerId;
				RaisePropertyChanged(nameof(SelectedCustomCollectableDropdown04Option));
			}
		}

		/// <summary>
		/// Same rule as field 01, applied to label 05 and option list 05.
		/// </summary>
		public bool CollectCustomDropdownField05
		{
			get => ActiveBatchViewModel?.CollectCustomCollectableDropdownFields == true
				&& !string.IsNullOrWhiteSpace(ActiveBatchViewModel?.CustomCollectableDropdownField05Label)
				&& ActiveBatchViewModel?.CustomCollectableDropdown05OptionViewModels.Count > 0;
		}

		public string CF_CustomCollectableDropdownField05CodeId
		{
			get
			{
				return _CF_CustomCollectableDropdownField05CodeId;
			}

			set
			{
				if (_CF_CustomCollectableDropdownField05CodeId == value)
					return;

				_CF_CustomCollectableDropdownField05CodeId = value;
				RaisePropertyChanged(nameof(CF_CustomCollectableDropdownField05CodeId));
			}
		}

		/// <summary>
		/// Same pattern as option 01, feeding CF_CustomCollectableDropdownField05CodeId.
		/// </summary>
		public CustomCollectableDropdownOptionViewModel SelectedCustomCollectableDropdown05Option
		{
			get
			{
				return _SelectedCustomCollectableDropdown05Option;
			}

			set
			{
				if (ReferenceEquals(_SelectedCustomCollectableDropdown05Option, value))
					return;

				_SelectedCustomCollectableDropdown05Option = value;
				CF_CustomCollectableDropdownField05CodeId = _SelectedCustomCollectableDropdown05Option?.ServerId;
				RaisePropertyChanged(nameof(SelectedCustomCollectableDropdown05Option));
			}
		}
		#endregion

		#region Searchable tokens
		/// <summary>
		/// True when none of the twelve UseSearchableCatalog flags is set, including when no batch
		/// exists. In that case every filter that has options may show. Once any flag is set, only
		/// the flagged filters may show. For example, if only Characteristic3 is flagged, this is
		/// false, so IsCharacteristic3Visible can be true while IsCharacteristic1Visible is false.
		/// </summary>
		private bool AllFiltersAreVisible => ActiveBatchViewModel?.UseSearchableCatalogCharacteristic1 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic2 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic3 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic4 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic5 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic6 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic7 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic8 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic9 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogCharacteristic10 != true
				&& ActiveBatchViewModel?.UseSearchableCatalogModule != true
				&& ActiveBatchViewModel?.UseSearchableCatalogProductGroup != true;

		/// <summary>
		/// With no batch, the null-conditional Count gives null, and null != 0 is true, so the
		/// first clause passes and the result rests on the later clauses. Every filter is hidden
		/// while IsCollectedSearchableItiemVisible is true.
		/// </summary>
		public bool IsCharacteristic1Visible
		{
			get => ActiveBatchViewModel?.Characteristic1ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic1 == true);
		}

		public bool IsCharacteristic2Visible
		{
			get => ActiveBatchViewModel?.Characteristic2ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic2 == true);
		}

		public bool IsCharacteristic3Visible
		{
			get => ActiveBatchViewModel?.Characteristic3ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic3 == true);
		}

		public bool IsCharacteristic4Visible
		{
			get => ActiveBatchViewModel?.Characteristic4ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic4 == true);
		}

		public bool IsCharacteristic5Visible
		{
			get => ActiveBatchViewModel?.Characteristic5ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic5 == true);
		}

		public bool IsCharacteristic6Visible
		{
			get => ActiveBatchViewModel?.Characteristic6ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic6 == true);
		}

		public bool IsCharacteristic7Visible
		{
			get => ActiveBatchViewModel?.Characteristic7ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic7 == true);
		}

		public bool IsCharacteristic8Visible
		{
			get => ActiveBatchViewModel?.Characteristic8ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic8 == true);
		}

		public bool IsCharacteristic9Visible
		{
			get => ActiveBatchViewModel?.Characteristic9ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic9 == true);
		}

		public bool IsCharacteristic10Visible
		{
			get => ActiveBatchViewModel?.Characteristic10ViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogCharacteristic10 == true);
		}

		public bool IsModuleVisible
		{
			// Unlike the other filters, this also guards the list itself, so a missing or empty
			// module list, or a missing batch, counts as not visible.
			get => ActiveBatchViewModel?.ModuleViewModels?.Count > 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogModule == true);
		}

		/// <summary>
		/// Follows the characteristic pattern rather than the module one: the list itself is not
		/// null-guarded, only the batch.
		/// </summary>
		public bool IsProductGroupVisible
		{
			get => ActiveBatchViewModel?.ProductGroupViewModels.Count != 0
				&& !IsCollectedSearchableItiemVisible
				&& (AllFiltersAreVisible || ActiveBatchViewModel?.UseSearchableCatalogProductGroup == true);
		}

		/// <summary>
		/// The ?? fallback applies only when the batch or its label is null. An empty label string
		/// is returned unchanged.
		/// </summary>
		public string SearchableCatalogCharacteristic1Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic1Label ?? "Filter 1";
		}

		public string SearchableCatalogCharacteristic2Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic2Label ?? "Filter 2";
		}

		public string SearchableCatalogCharacteristic3Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic3Label ?? "Filter 3";
		}

		public string SearchableCatalogCharacteristic4Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic4Label ?? "Filter 4";
		}

		public string SearchableCatalogCharacteristic5Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic5Label ?? "Filter 5";
		}

		public string SearchableCatalogCharacteristic6Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic6Label ?? "Filter 6";
		}

		public string SearchableCatalogCharacteristic7Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic7Label ?? "Filter 7";
		}

		public string SearchableCatalogCharacteristic8Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic8Label ?? "Filter 8";
		}

		public string SearchableCatalogCharacteristic9Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic9Label ?? "Filter 9";
		}

		public string SearchableCatalogCharacteristic10Label
		{
			get => ActiveBatchViewModel?.SearchableCatalogCharacteristic10Label ?? "Filter 10";
		}

		/// <summary>
		/// Reads straight from the batch and is false when no batch is set; HidePromoNoteField
		/// below behaves the same way.
		/// </summary>
		public bool CollectSearchableCatalogItem
		{
			get => ActiveBatchViewModel?.CollectSearchableCatalogItem == true;
		}

		public bool HidePromoNoteField
		{
			get => ActiveBatchViewModel?.HidePromoNoteField == true;
		}
		#endregion

		#region Pagination filters
		/// <summary>
		/// Assigning a different parameter instance reapplies the catalog item filters before
		/// notifying. Reassigning the same instance does nothing.
		/// </summary>
		public PaginationParameter SelectedPaginationParameter
		{
			get
			{
				return _SelectedPaginationParameter;
			}

			set
			{
				if (ReferenceEquals(_SelectedPaginationParameter, value))
					return;

				_SelectedPaginationParameter = value;
				ApplyFiltersForCatalogItems();
				RaisePropertyChanged(nameof(SelectedPaginationParameter));
			}
		}
		#endregion
	}
}
