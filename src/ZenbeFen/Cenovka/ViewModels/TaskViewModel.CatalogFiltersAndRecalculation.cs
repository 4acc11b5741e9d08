/*
 * Drives the catalog-item filter panel and the validation state of a task view model. Choosing any
 * of ten characteristics, a module or a product group stores the choice and at once re-runs the
 * active batch's FilterByCharacteristics with every current label. RecalculateCharacteristicFilter
 * then builds distinct choices from the already-filtered items. After loading,
 * RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated rebuilds tokens, dropdown
 * selections, promo types and price texts, passing false to the helpers that take a notify flag,
 * and then seeds pagination. Field setters and commands feed RecalculateIsValid, whose result
 * gates SaveAndMoveNextCommand through CanSaveAndMoveNext.
 */
using AutoMapper;
using Cenovka.CrossStack.Shared;
using Cenovka.Utilities;
using dalvetec.shared.xapps;
using Microsoft.Maui.Graphics;

namespace Cenovka.ViewModels
{
    public partial class TaskViewModel : ViewModelWithSearchableTokensBase, ICF_Price
    {
        /// <summary>
        /// Builds the option list for one characteristic dropdown from the items that pass the
        /// current filters. The named property is read by reflection and must hold a string,
        /// because its value is cast to string. An item whose property is missing, null or blank is
        /// skipped. The remaining items are projected through expression and deduplicated with
        /// ordinary case-sensitive string equality, so "Red" and "red" give two options. Each
        /// surviving value becomes the Label of a new TCharacteristicViewModel.
        /// </summary>
        public List<TCharacteristicViewModel> RecalculateCharacteristicFilter<TCharacteristicViewModel>(string property, Func<SearchableCatalogItemViewModel, string> expression) where TCharacteristicViewModel : CharacteristicBaseViewModel, new()
        {
            // With no module, product group or characteristic selected, the method returns null
            // rather than an empty list, so callers must handle null.
            if (SelectedModule == null && SelectedProductGroup == null &&
                SelectedCharacteristic1 == null && SelectedCharacteristic2 == null && SelectedCharacteristic3 == null && SelectedCharacteristic4 == null && SelectedCharacteristic5 == null &&
                SelectedCharacteristic6 == null && SelectedCharacteristic7 == null && SelectedCharacteristic8 == null && SelectedCharacteristic9 == null && SelectedCharacteristic10 == null) return null;

            // The filtered collection is copied first, so the query below runs over a snapshot.
            var filteringAndOrdering = ActiveBatchViewModel.FiltersAppliedSearchableCatalogItemViewModels.ToList();

            var result = filteringAndOrdering.Where(a => !string.IsNullOrWhiteSpace((string)a?.GetType()?.GetProperty(property)?.GetValue(a)))
                .Select(expression)
                .Distinct()
                .Select(a => new TCharacteristicViewModel { Label = a })
                .ToList();
            return result;
        }

        /// <summary>
        /// Passes all twelve selections as labels, with null for any that is unset, plus the page
        /// size. The page size falls back to the string "20" when no pagination parameter is
        /// chosen.
        /// </summary>
        private void ApplyFiltersForCatalogItems()
        {
            ActiveBatchViewModel?.FilterByCharacteristics(
                SelectedCharacteristic1?.Label,
                SelectedCharacteristic2?.Label,
                SelectedCharacteristic3?.Label,
                SelectedCharacteristic4?.Label,
                SelectedCharacteristic5?.Label,
                SelectedCharacteristic6?.Label,
                SelectedCharacteristic7?.Label,
                SelectedCharacteristic8?.Label,
                SelectedCharacteristic9?.Label,
                SelectedCharacteristic10?.Label,
                SelectedModule?.Label,
                SelectedProductGroup?.Label,
                SelectedPaginationParameter?.ItemsCount ?? "20"
            );
        }

        /// <summary>
        /// Every selection setter below follows the same order. It returns early on the same value,
        /// stores the new one, re-filters, then notifies. The catalog items are therefore refreshed
        /// before bindings re-read the selection and IsResetFiltersVisible.
        /// </summary>
        public Characteristic1ViewModel SelectedCharacteristic1
        {
            get => _SelectedCharacteristic1;
            set
            {
                // The guard keeps a repeated assignment from running another filter pass over the
                // batch.
                if (_SelectedCharacteristic1 == value) return;
                _SelectedCharacteristic1 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic2ViewModel SelectedCharacteristic2
        {
            get => _SelectedCharacteristic2;
            set
            {
                if (_SelectedCharacteristic2 == value) return;
                _SelectedCharacteristic2 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic3ViewModel SelectedCharacteristic3
        {
            get => _SelectedCharacteristic3;
            set
            {
                if (_SelectedCharacteristic3 == value) return;
                _SelectedCharacteristic3 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic4ViewModel SelectedCharacteristic4
        {
            get => _SelectedCharacteristic4;
            set
            {
                if (_SelectedCharacteristic4 == value) return;
                _SelectedCharacteristic4 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic5ViewModel SelectedCharacteristic5
        {
            get => _SelectedCharacteristic5;
            set
            {
                if (_SelectedCharacteristic5 == value) return;
                _SelectedCharacteristic5 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic6ViewModel SelectedCharacteristic6
        {
            get => _SelectedCharacteristic6;
            set
            {
                if (_SelectedCharacteristic6 == value) return;
                _SelectedCharacteristic6 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic7ViewModel SelectedCharacteristic7
        {
            get => _SelectedCharacteristic7;
            set
            {
                if (_SelectedCharacteristic7 == value) return;
                _SelectedCharacteristic7 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic8ViewModel SelectedCharacteristic8
        {
            get => _SelectedCharacteristic8;
            set
            {
                if (_SelectedCharacteristic8 == value) return;
                _SelectedCharacteristic8 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic9ViewModel SelectedCharacteristic9
        {
            get => _SelectedCharacteristic9;
            set
            {
                if (_SelectedCharacteristic9 == value) return;
                _SelectedCharacteristic9 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public Characteristic10ViewModel SelectedCharacteristic10
        {
            get => _SelectedCharacteristic10;
            set
            {
                if (_SelectedCharacteristic10 == value) return;
                _SelectedCharacteristic10 = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public ModuleViewModel SelectedModule
        {
            get => _SelectedModule;
            set
            {
                if (_SelectedModule == value) return;
                _SelectedModule = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        public ProductGroupViewModel SelectedProductGroup
        {
            get => _SelectedProductGroup;
            set
            {
                if (_SelectedProductGroup == value) return;
                _SelectedProductGroup = value;
                ApplyFiltersForCatalogItems();
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsResetFiltersVisible));
            }
        }

        /// <summary>
        /// The command is created lazily on first access and reused afterwards.
        /// </summary>
        public SyncCommand ResetFiltersCommand => _resetFiltersCommand ?? (_resetFiltersCommand = new SyncCommand(DoResetFilters, CanResetFilters));

        private bool CanResetFilters()
        {
            return true;
        }

        /// <summary>
        /// Each assignment goes through its setter, so every selection that was non-null triggers
        /// its own filter pass. Clearing a module and two characteristics runs
        /// FilterByCharacteristics three times. Selections that are already null hit the equality
        /// guard and cost nothing.
        /// </summary>
        private void DoResetFilters()
        {
            SelectedModule = null;
            SelectedProductGroup = null;
            SelectedCharacteristic1 = null;
            SelectedCharacteristic2 = null;
            SelectedCharacteristic3 = null;
            SelectedCharacteristic4 = null;
            SelectedCharacteristic5 = null;
            SelectedCharacteristic6 = null;
            SelectedCharacteristic7 = null;
            SelectedCharacteristic8 = null;
            SelectedCharacteristic9 = null;
            SelectedCharacteristic10 = null;
        }


        public SyncCommand EditSearchableCatalogItemCommand => _editSearchableCatalogItem ?? (_editSearchableCatalogItem = new SyncCommand(DoEditSearchableCatalogItem, CanCancelEditSearchableCatalogItem));

        /// <summary>
        /// Flips edit mode on each execution, so one command serves both entering and leaving
        /// editing.
        /// </summary>
        private void DoEditSearchableCatalogItem(object parameter)
        {
            IsEditingSelectedSearchableItem = !IsEditingSelectedSearchableItem;
            RaisePropertyChangedByName(nameof(IsCollectedSearchableItiemVisible));
            RaisePropertyChangedByName(nameof(IsCancelEditingCollectedSearchableItiemVisible));

        }

        private bool CanCancelEditSearchableCatalogItem(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Both flags need CF_CompletedAt to be set. When it is set, exactly one of them is true,
        /// depending on IsEditingSelectedSearchableItem. When it is null, both are false.
        /// </summary>
        public bool IsCollectedSearchableItiemVisible => CF_CompletedAt != null && !IsEditingSelectedSearchableItem;
        public bool IsCancelEditingCollectedSearchableItiemVisible => CF_CompletedAt != null && IsEditingSelectedSearchableItem;

        /// <summary>
        /// Switching edit mode raises change notices for the characteristic, module and product
        /// group visibility properties, so bound controls re-evaluate them whenever the mode flips.
        /// </summary>
        public bool IsEditingSelectedSearchableItem
        {
            get => _isEditingSelectedSearchableItem;
            set
            {
                if (_isEditingSelectedSearchableItem == value) return;
                _isEditingSelectedSearchableItem = value;
                RaisePropertyChanged();
                RaisePropertyChangedByName(nameof(IsCollectedSearchableItiemVisible));
                RaisePropertyChangedByName(nameof(IsCancelEditingCollectedSearchableItiemVisible));
                RaisePropertyChangedByName(nameof(IsCharacteristic1Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic2Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic3Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic4Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic5Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic6Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic7Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic8Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic9Visible));
                RaisePropertyChangedByName(nameof(IsCharacteristic10Visible));
                RaisePropertyChangedByName(nameof(IsModuleVisible));
                RaisePropertyChangedByName(nameof(IsProductGroupVisible));
            }
        }

        public bool IsChangingEanOrDescription
        {
            get => _isChangingEanOrDescription;
            set
            {
                if (_isChangingEanOrDescription == value) return;
                _isChangingEanOrDescription = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Validity is recomputed before the change notice, because the description alone can
        /// satisfy the rules for auditor-created items and is required for substitutes.
        /// </summary>
        public string CF_Description
        {
            get => _cfDescription;
            set
            {
                if (_cfDescription == value) return;
                _cfDescription = value;
                RecalculateIsValid();
                RaisePropertyChanged();
            }
        }

        public SyncCommand CopyDescriptionCommand => _copyDescriptionCommand ?? (_copyDescriptionCommand = new SyncCommand(DoCopyDescription, CanCopyDescription));

        private bool CanCopyDescription(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Assigning through the setter means copying the SKU description also re-runs validation.
        /// </summary>
        private void DoCopyDescription(object parameter)
        {
            CF_Description = SkuDescription;
            RaisePropertyChangedByName(CF_Description);
        }

        public SyncCommand ToggleSubstituteCommand => _toggleSubstitute ?? (_toggleSubstitute = new SyncCommand(DoToggleSubstitute, CanToggleSubstitute));

        /// <summary>
        /// Only an item whose CF_IsCreatedByAuditorApp is exactly true disables the toggle. Null
        /// and false both allow it.
        /// </summary>
        private bool CanToggleSubstitute(object parameter)
        {
            return CF_IsCreatedByAuditorApp != true;
        }

        /// <summary>
        /// Validation runs after the toggle because a substitute must carry a non-blank
        /// description.
        /// </summary>
        private void DoToggleSubstitute(object parameter)
        {
            CF_IsSubstitute = !CF_IsSubstitute;
            RecalculateIsValid();
        }

        /// <summary>
        /// Toggling the promo flag revalidates and refreshes the regular-price visibility
        /// properties. It then marks the promo price dirty before notifying the flag itself.
        /// </summary>
        public bool CF_IsPromoPrice
        {
            get => _cfIsPromoPrice;
            set
            {
                if (_cfIsPromoPrice == value) return;
                _cfIsPromoPrice = value;
                RecalculateIsValid();
                RaisePropertyChangedByName(nameof(IsRegularPriceVisible));
                RaisePropertyChangedByName(nameof(Is00VisibleNextToTheRegularPrice));
                MarkPromoPriceAsDirty();
                RaisePropertyChanged();
            }
        }

        public bool CF_IsPresent
        {
            get => _cfIsPresent;
            set
            {
                if (_cfIsPresent == value) return;
                _cfIsPresent = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Read-only mirror of the batch setting. It reads false when there is no active batch.
        /// </summary>
        public bool CollectSmallChangesInProduct
        {
            get => ActiveBatchViewModel?.CollectSmallChangesInProduct == true;
        }

        public bool CF_SmallChangesInProduct
        {
            get => _cfSmallChangesInProduct;
            set
            {
                if (_cfSmallChangesInProduct == value) return;
                _cfSmallChangesInProduct = value;
                RaisePropertyChanged();
            }
        }



        /// <summary>
        /// Called once an item is loaded or created. The helpers that accept a flag get false, so
        /// no per-property notices fire during the rebuild. Search parameters are set last, after
        /// the dependent values are in place.
        /// </summary>
        public virtual void RecalculateAllDependentAndCalculatedPropertiesAfterLoadedOrCreated()
        {
            RecalculateSearchableTokens(false);
            RecalculatePictureCountFromFileNames(false);
            RecalculatePromoTypesFromSelectedIds(false);
            RecalculateCF_Dropdowns(false);
            RecalculateValuesBasedOnEnableDecimals(false);
            RecalculatePriceValidity();
            CalculateTotalFacings();

            SetCatalogItemSearchParameters();
        }

        /// <summary>
        /// Runs only when searchable catalog items are collected. It then needs an active batch
        /// with at least one pagination parameter, because First() throws on an empty sequence. It
        /// also needs ItemsCount to parse as an integer; a null ItemsCount falls back to "20".
        /// </summary>
        private void SetCatalogItemSearchParameters()
        {
            if (!CollectSearchableCatalogItem) return;

            SelectedPaginationParameter = ActiveBatchViewModel.PaginationParameters.First();
            ActiveBatchViewModel.SetDefaultSearchableCatalogItems(int.Parse(SelectedPaginationParameter?.ItemsCount ?? "20"));
        }

        /// <summary>
        /// A validity switch turns on only when at least one of its two dates is set and its
        /// section is visible. A ValidFrom set with ValidTo null and the section visible gives
        /// true. With no dates the switch is false whatever the visibility.
        /// </summary>
        private void RecalculatePriceValidity()
        {
            IsCollectPriceValidity = (CF_ActualPriceValidFrom != null || CF_ActualPriceValidTo != null) ? IsCollectPriceValidityVisible : false;
            IsCollectPromoType1Validity = (CF_PromoType1ValidFrom != null || CF_PromoType1ValidTo != null) ? IsCollectPromoTypeValidityVisible : false;
            IsCollectPromoType2Validity = (CF_PromoType2ValidFrom != null || CF_PromoType2ValidTo != null) ? IsCollectPromoType2ValidityVisible : false;
            IsCollectPromoType3Validity = (CF_PromoType3ValidFrom != null || CF_PromoType3ValidTo != null) ? IsCollectPromoType3ValidityVisible : false;
        }

        /// <summary>
        /// Rebuilds the display string and conversion error of every price and promo numeric value,
        /// so they reflect the current decimal setting.
        /// </summary>
        private void RecalculateValuesBasedOnEnableDecimals(bool notifyChanges = true)
        {
            RecalculateCF_ActualPriceStringAndError(notifyChanges);
            RecalculateCF_RegularPriceStringAndError(notifyChanges);
            RecalculateCF_PricePerUnitStringAndError(notifyChanges);
            RecalculateCF_PromoType1NumericValue2StringAndError(notifyChanges);
            RecalculateCF_PromoType1NumericValueStringAndError(notifyChanges);
            RecalculateCF_PromoType2NumericValue2StringAndError(notifyChanges);
            RecalculateCF_PromoType2NumericValueStringAndError(notifyChanges);
            RecalculateCF_PromoType3NumericValue2StringAndError(notifyChanges);
            RecalculateCF_PromoType3NumericValueStringAndError(notifyChanges);
        }

        /// <summary>
        /// Resolves the stored promo type ids to view models from the batch list. A blank id, or an
        /// id with no match, leaves the selection null. Slots 2 and 3 are shown only when their
        /// selection resolved. The backing fields are written directly, and change notices and
        /// command CanExecute refreshes follow in one batch only when notifyChanged is true.
        /// Without an active batch nothing changes.
        /// </summary>
        private void RecalculatePromoTypesFromSelectedIds(bool notifyChanged = true)
        {
            if (ActiveBatchViewModel != null)
            {
                _selectedPromoType1 = !string.IsNullOrWhiteSpace(CF_PromoType1Id) ? ActiveBatchViewModel?.PromoTypeViewModels?.Find(a => a.ServerId == CF_PromoType1Id) : null;
                _selectedPromoType2 = !string.IsNullOrWhiteSpace(CF_PromoType2Id) ? ActiveBatchViewModel?.PromoTypeViewModels?.Find(a => a.ServerId == CF_PromoType2Id) : null;
                _selectedPromoType3 = !string.IsNullOrWhiteSpace(CF_PromoType3Id) ? ActiveBatchViewModel?.PromoTypeViewModels?.Find(a => a.ServerId == CF_PromoType3Id) : null;
                _IsPromoType2Visible = _selectedPromoType2 != null;
                _isPromoType3Visible = _selectedPromoType3 != null;

                if (notifyChanged)
                {
                    RaisePropertyChangedByName(nameof(SelectedPromoType1));
                    RaisePropertyChangedByName(nameof(SelectedPromoType2));
                    RaisePropertyChangedByName(nameof(SelectedPromoType3));
                    RaisePropertyChangedByName(nameof(IsPromoType2Visible));
                    RaisePropertyChangedByName(nameof(IsPromoType3Visible));
                    RaisePropertyChangedByName(nameof(IsPromoType1NumericValueVisible));
                    RaisePropertyChangedByName(nameof(IsPromoType2NumericValueVisible));
                    RaisePropertyChangedByName(nameof(IsPromoType3NumericValueVisible));
                    RaisePropertyChangedByName(nameof(IsPromoType1NumericValueVisible2));
                    RaisePropertyChangedByName(nameof(IsPromoType2NumericValueVisible2));
                    RaisePropertyChangedByName(nameof(IsPromoType3NumericValueVisible2));
                    RaisePropertyChangedByName(nameof(IsPromoType1NumericValueVisible3));
                    RaisePropertyChangedByName(nameof(IsPromoType2NumericValueVisible3));
                    RaisePropertyChangedByName(nameof(IsPromoType3NumericValueVisible3));
                    AddPromoTypeCommand.RaiseCanExecuteChanged(this);
                    RemovePromoTypeCommand.RaiseCanExecuteChanged(this);
                }
            }
        }

        /// <summary>
        /// Restores every dropdown selection from its stored code id. A blank or unmatched id gives
        /// null.
        /// </summary>
        private void RecalculateCF_Dropdowns(bool notifyChanged = true)
        {
            if (ActiveBatchViewModel != null)
            {
                // Only the level-3 category id is looked up. Levels 2 and 1 are taken from its
                // parent chain, so an unresolved L3 also clears L2 and L1.
                _SelectedCategoryL3 = !string.IsNullOrWhiteSpace(_CF_CategoryId) ? ActiveBatchViewModel?.CategoryL3ViewModels?.Find(a => a.ServerId == _CF_CategoryId) : null;
                _SelectedCategoryL2 = _SelectedCategoryL3?.CategoryL2;
                _SelectedCategoryL1 = _SelectedCategoryL2?.CategoryL1;
                // The filtered L2 and L3 lists are recomputed after the chain is set, since they
                // depend on the selected parents.
                RecalculateSelectedL2CategoryAndFilteredL2Categories();
                RecalculateSelectedL3CategoryAndFilteredL3Categories();
                _SelectedCountryOfOrigin = !string.IsNullOrWhiteSpace(_CF_CountryOfOriginCodeId) ? ActiveBatchViewModel?.CountryViewModels?.Find(a => a.ServerId == _CF_CountryOfOriginCodeId) : null;
                _SelectedPackageType = !string.IsNullOrWhiteSpace(_CF_PackageTypeCodeId) ? ActiveBatchViewModel?.PackageTypeViewModels?.Find(a => a.ServerId == _CF_PackageTypeCodeId) : null;
                _SelectedQualityCode = !string.IsNullOrWhiteSpace(_CF_QualityCodeId) ? ActiveBatchViewModel?.QualityCodeViewModels?.Find(a => a.ServerId == _CF_QualityCodeId) : null;
                _SelectedProjectUnit = !string.IsNullOrWhiteSpace(CF_VolumeUnitCodeId) ? ActiveBatchViewModel?.ProjectUnitViewModels?.Find(a => a.ServerId == _CF_VolumeUnitCodeId) : null;
                _SelectedSearchableCatalogItem = !string.IsNullOrWhiteSpace(CF_SearchableCatalogItemId) ? ActiveBatchViewModel?.SearchableCatalogItemViewModels?.Find(a => a.ServerId == _CF_SearchableCatalogItemId) : null;

                _SelectedCustomCollectableDropdown01Option = !string.IsNullOrWhiteSpace(CF_CustomCollectableDropdownField01CodeId) ? ActiveBatchViewModel?.CustomCollectableDropdown01OptionViewModels?.Find(a => a.ServerId == _CF_CustomCollectableDropdownField01CodeId) : null;
                _SelectedCustomCollectableDropdown02Option = !string.IsNullOrWhiteSpace(CF_CustomCollectableDropdownField02CodeId) ? ActiveBatchViewModel?.CustomCollectableDropdown02OptionViewModels?.Find(a => a.ServerId == _CF_CustomCollectableDropdownField02CodeId) : null;
                _SelectedCustomCollectableDropdown03Option = !string.IsNullOrWhiteSpace(CF_CustomCollectableDropdownField03CodeId) ? ActiveBatchViewModel?.CustomCollectableDropdown03OptionViewModels?.Find(a => a.ServerId == _CF_CustomCollectableDropdownField03CodeId) : null;
                _SelectedCustomCollectableDropdown04Option = !string.IsNullOrWhiteSpace(CF_CustomCollectableDropdownField04CodeId) ? ActiveBatchViewModel?.CustomCollectableDropdown04OptionViewModels?.Find(a => a.ServerId == _CF_CustomCollectableDropdownField04CodeId) : null;
                _SelectedCustomCollectableDropdown05Option = !string.IsNullOrWhiteSpace(CF_CustomCollectableDropdownField05CodeId) ? ActiveBatchViewModel?.CustomCollectableDropdown05OptionViewModels?.Find(a => a.ServerId == _CF_CustomCollectableDropdownField05CodeId) : null;

                if (notifyChanged)
                {
                    RaisePropertyChangedByName(nameof(SelectedCountryOfOrigin));
                    RaisePropertyChangedByName(nameof(SelectedCategoryL3));
                    RaisePropertyChangedByName(nameof(SelectedCategoryL2));
                    RaisePropertyChangedByName(nameof(SelectedCategoryL1));
                    RaisePropertyChangedByName(nameof(SelectedPackageType));
                    RaisePropertyChangedByName(nameof(SelectedQualityCode));
                    RaisePropertyChangedByName(nameof(SelectedProjectUnit));
                    RaisePropertyChangedByName(nameof(SelectedSearchableCatalogItem));
                    RaisePropertyChangedByName(nameof(SelectedCustomCollectableDropdown01Option));
                    RaisePropertyChangedByName(nameof(SelectedCustomCollectableDropdown02Option));
                    RaisePropertyChangedByName(nameof(SelectedCustomCollectableDropdown03Option));
                    RaisePropertyChangedByName(nameof(SelectedCustomCollectableDropdown04Option));
                    RaisePropertyChangedByName(nameof(SelectedCustomCollectableDropdown05Option));
                }
            }
        }


        /// <summary>
        /// Description and EAN tokens are upper-cased, and EAN tokens lose their leading zeros, so
        /// "00590123" is stored as "590123" and matches a search for either form. Other EANs join
        /// the EAN tokens only when SearchOtherEans is exactly true.
        /// </summary>
        protected override void RecalculateSearchableTokens(bool notifyChanged = true)
        {
            List<string> tokensSkuDescription = SkuDescription.TokenizeStringToUpperCaseOrEmptyDefault().ToList();
            List<string> tokensSkuEan = SkuPrimaryEan.TokenizeStringToUpperCaseOrEmptyDefault().Select(a => a.TrimStart('0')).ToList();

            if (SearchOtherEans == true)
            {
                tokensSkuEan.AddRange(SkuOtherEans.TokenizeStringToUpperCaseOrEmptyDefault().Select(a => a.TrimStart('0')));
            }
            SetSearchableTokens(tokensSkuDescription, tokensSkuEan, notifyChanged, MatchOnlyExactEAN);
        }

        public bool IsValid => _isValid;


        /// <summary>
        /// Starts from true and ANDs in each enabled rule, so any rule can only turn the result
        /// false. Prices count only when positive. A zero price counts only when its text trims to
        /// exactly "0000": "0000" passes while "0" fails.
        /// </summary>
        private void RecalculateIsValid(bool notifyChanges = true)
        {
            bool isValid = true;

            if (CollectPrice)
            {
                isValid &= string.IsNullOrWhiteSpace(CF_ActualPriceConversionError);
                isValid &= CF_ActualPrice != null && (CF_ActualPrice.Value > 0 || CF_ActualPriceString?.Trim() == "0000");
            }

            // The regular price may be empty here. If present it must be zero or more, and its
            // text must have converted without error.
            if (CollectRegularPrice)
            {
                isValid &= string.IsNullOrWhiteSpace(CF_RegularPriceConversionError);
                if (CF_RegularPrice != null)
                {
                    isValid &= CF_RegularPrice.Value >= 0;
                }
            }

            // In this mode a missing or non-positive regular price is acceptable only when it is
            // flagged as missing and a usable actual price exists. Regular null, missing flag true
            // and actual 1990 is valid. The same with the missing flag false is invalid. A
            // positive regular price passes this rule outright.
            if (CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing)
            {
                isValid &= string.IsNullOrWhiteSpace(CF_RegularPriceConversionError);
                isValid &= (CF_RegularPrice == null || CF_RegularPrice.Value <= 0) ? CF_RegularPriceIsMissing && (CF_ActualPrice != null && (CF_ActualPrice.Value > 0 || CF_ActualPriceString?.Trim() == "0000")) : true;
            }

            // Price per unit is enforced when it is collected and either no other price mode is on
            // or it is explicitly mandatory.
            if (CollectPricePerUnit && (!(CollectPrice || CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing || CollectRegularPrice) || PricePerUnitIsMandatory))
            {
                isValid &= string.IsNullOrWhiteSpace(CF_PricePerUnitConversionError);
                isValid &= CF_PricePerUnit != null && (CF_PricePerUnit.Value > 0 || CF_PricePerUnitString?.Trim() == "0000");
            }

            // Auditor-created items need at least an EAN or a description.
            if (CF_IsCreatedByAuditorApp == true)
            {
                isValid &= !string.IsNullOrWhiteSpace(CF_EAN) || !string.IsNullOrWhiteSpace(CF_Description);
            }

            if (CF_IsSubstitute == true)
            {
                isValid &= !string.IsNullOrWhiteSpace(CF_Description);
            }

            if (IsVolumeVisible && VolumeIsMandatory)
            {
                isValid &= CF_Volume != null && (CF_Volume.Value > 0 || CF_VolumeString?.Trim() == "0000");
            }

            // When validity is unchanged the method returns before any notice, so command
            // CanExecute is not re-queried.
            if (_isValid == isValid) return;

            _isValid = isValid;

            if (notifyChanges)
            {
                RaisePropertyChangedByName(nameof(IsValid));
                // Both save commands are re-queried because their enablement follows IsValid.
                SaveAndMoveNextCommand.RaiseCanExecuteChanged(null);
                SaveCommand.RaiseCanExecuteChanged(null);
            }
        }

        /// <summary>
        /// Public entry point that revalidates with notifications on.
        /// </summary>
        public void RecalculateState()
        {
            RecalculateIsValid();
        }

        public SyncCommand ChangeCommand => _change ?? (_change = new SyncCommand(DoChange, CanChange));

        private bool CanChange(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be a string or null, because it is hard-cast. "Ean" shows the EAN
        /// field and hides the description only if one is already filled. Any other value, null
        /// included, shows the description and hides the EAN only if one is filled.
        /// </summary>
        private void DoChange(object parameter)
        {
            if ((string)parameter == "Ean")
            {
                IsCF_EANHidden = false;
                IsCF_DescriptionHidden = !string.IsNullOrWhiteSpace(CF_Description);
                IsChangingEanOrDescription = true;
            }
            else
            {
                IsCF_DescriptionHidden = false;
                IsCF_EANHidden = !string.IsNullOrWhiteSpace(CF_EAN);
                IsChangingEanOrDescription = false;
            }

        }

        public SyncCommand ResetCommand => _resetCommand ?? (_resetCommand = new SyncCommand(DoResetAsync, CanReset));

        private bool CanReset()
        {
            return true;
        }

        /// <summary>
        /// Clears the category selections from the top level down.
        /// </summary>
        private void DoResetAsync()
        {
            SelectedCategoryL1 = null;
            SelectedCategoryL2 = null;
            SelectedCategoryL3 = null;
        }

        public AsyncCommand SaveAndMoveNextCommand => _saveAndMoveNext ?? (_saveAndMoveNext = new AsyncCommand(DoSaveAndMoveNextAsync, CanSaveAndMoveNext, true));

        private bool CanSaveAndMoveNext(object parameter)
        {
            return IsValid;
        }

        /// <summary>
        /// A non-string parameter becomes null. Clean-up, confirmations and the mandatory-picture
        /// prompt are all handled by the called method.
        /// </summary>
        private async Task DoSaveAndMoveNextAsync(object parameter, CancellationToken cancellationToken)
        {
            var parameterString = parameter as string;

            await ClearInvalidDataAndRaiseConfirmationDialogsAndAskForMandatoryPicture(true, parameterString);
        }


        /// <summary>
        /// Returns false only when both prices exist, actual exceeds regular, and the difference is
        /// not confirmed as exactly true. Actual 2490 with regular 1990 and a null confirmation
        /// gives false. Equal prices, or either price missing, give true.
        /// </summary>
        public bool CheckIfActualPriceLessThanRegularPriceOrDifferenceWasConfirmed()
        {
            if (CF_ActualPrice == null) return true;

            if (CF_RegularPrice == null) return true;

            if (CF_ActualPrice.Value > CF_RegularPrice.Value)
            {
                if (IsActualBiggerThanRegularPriceConfirmed == true)
                {
                    return true;
                }
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The first matching mode wins. The regular-if-missing mode returns the regular price,
        /// which may be null. The price and regular-price modes return the actual price unless it
        /// is a promo price, in which case they return the regular one. Any other configuration
        /// returns null. With CollectPrice on, the promo flag set and a regular price of 1990, the
        /// result is 1990.
        /// </summary>
        public int? GetNonPromotedPrice()
        {
            if (CollectRegularPriceAndActualPriceOnlyIfRegularIsMissing)
            {
                return CF_RegularPrice;
            }
            if (CollectPrice || CollectRegularPrice)
            {
                return !CF_IsPromoPrice ? CF_ActualPrice : CF_RegularPrice;
            }
            return null;
        }
    }
}
