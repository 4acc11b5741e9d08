/*
 * Builds the task-entry form by adding collectable controls to CollectablesStackLayout, each
 * chosen by a flag of the active batch view model, with the save/close row moved back to the end.
 * Whenever the binding context changes, the page detaches its handlers from the previously
 * attached TaskViewModel and subscribes to the new one, so at most one view model drives it at a
 * time. Focus and unfocus requests from that view model go to the specific controls kept in
 * fields. A scanner key press or a device scanner button event shows or hides the next-EAN panel,
 * depending on a batch setting.
 */
using System;
using Android.Views;
using ZenbeFen.Utilities;
using Cenovka.ViewModels;
using Cenovka.Views.Collectables;
using mikonboard.shared.xapps;
using Microsoft.Maui.Controls;
using Cenovka.Utilities;

namespace ZenbeFen.Views;

public partial class TaskPage: ContentPage, IOnPageKeyDown
{
	/// <summary>
	/// Stays null when the parameterless constructor is used, so attaching and detaching check it
	/// before touching ScannerButtonPressed.
	/// </summary>
	readonly IDeviceEventBus _deviceEventBus;
	/// <summary>
	/// The view model whose events this page is currently subscribed to. It is compared with
	/// BindingContext to skip redundant re-wiring and is the one detached later, even after
	/// BindingContext has moved on.
	/// </summary>
	private TaskViewModel? _eventsAttachedTaskViewModel;
	/// <summary>
	/// Never null. The parameterless constructor keeps this instance but never adds it to the
	/// layout. The main constructor replaces it with the instance placed in the form.
	/// </summary>
	readonly CollectEan _collectEan = new ();
	/// <summary>
	/// These nullable fields are set only when the matching batch flag creates the control.
	/// Handlers reach them with ?. so a disabled collectable is simply skipped.
	/// </summary>
	readonly CollectPricePanel1? _collectPricePanel1;
	readonly CollectPricePanel2? _collectPricePanel2;
	readonly CollectPromoDetails? _collectPromoDetails;
	readonly CollectProjectFacingType? _collectProjectFacingType;
	readonly CollectVolume? _collectVolume;
	readonly CollectNoOfFacings? _collectNoOfFacings;

	/// <summary>
	/// Null whenever BindingContext is missing or is not a TaskViewModel, which is why callers
	/// either check it or assert it with !.
	/// </summary>
	TaskViewModel? BindingContextTaskVM => BindingContext as TaskViewModel;

	/// <summary>
	/// Runs only the XAML setup: no collectables are added and no device event bus is available.
	/// </summary>
	public TaskPage()
	{
		Initialize();
	}

	public TaskPage(IDeviceEventBus deviceEventBus, ActiveBatchViewModel activeBatchViewModel)
	{
		_deviceEventBus = deviceEventBus;
		Initialize();

		// Remove from the stack, cause we will re-add in the needed order
		CollectablesStackLayout.Children.Remove(SaveAndCloseGrid);
		
		// The order of the following blocks is the on-screen order, because each control is
		// appended to the stack as its flag is tested.
		if (activeBatchViewModel.CollectPresence.GetValueOrDefault())
		{
			var collectPresence = new CollectPresence();
			CollectablesStackLayout.Children.Add(collectPresence);
		}

		if (activeBatchViewModel.IsPricePanelVisible)
		{
			_collectPricePanel1 = new CollectPricePanel1();
			CollectablesStackLayout.Children.Add(_collectPricePanel1);
		}

		if (activeBatchViewModel.IsPricePanel2Visible)
		{
			_collectPricePanel2 = new CollectPricePanel2();
			CollectablesStackLayout.Children.Add(_collectPricePanel2);
		}

		if (activeBatchViewModel.CollectPricePerUnit.GetValueOrDefault())
		{
			var collectPricePerUnit = new CollectPricePerUnit();
			CollectablesStackLayout.Children.Add(collectPricePerUnit);
		}

		if (activeBatchViewModel.CollectPromoDetails.GetValueOrDefault())
		{
			_collectPromoDetails = new CollectPromoDetails();
			CollectablesStackLayout.Children.Add(_collectPromoDetails);
		}
		
		if (activeBatchViewModel.CollectCustomImages)
		{
			var collectCustomImages = new CollectCustomImages(this);
			CollectablesStackLayout.Children.Add(collectCustomImages);
		}

		if (activeBatchViewModel.CollectPromoTypeFreeText.GetValueOrDefault())
		{
			var collectPromoTypeFreeText = new CollectPromoTypeFreeText();
			CollectablesStackLayout.Children.Add(collectPromoTypeFreeText);
		}

		if (activeBatchViewModel.CollectSmallChangesInProduct.GetValueOrDefault())
		{
			var collectSmallChangesInProduct = new CollectSmallChangesInProduct();
			CollectablesStackLayout.Children.Add(collectSmallChangesInProduct);
		}

		if (activeBatchViewModel.CollectProjectFacingType.GetValueOrDefault())
		{
			_collectProjectFacingType = new CollectProjectFacingType(this);
			CollectablesStackLayout.Children.Add(_collectProjectFacingType);
		}

		if(activeBatchViewModel.CollectNoOfFacings.GetValueOrDefault())
		{
			_collectNoOfFacings = new CollectNoOfFacings();
			CollectablesStackLayout.Children.Add(_collectNoOfFacings);
		}

		if (activeBatchViewModel.CollectShelfNo.GetValueOrDefault())
		{
			var collectShelfNo = new CollectShelfNo();
			CollectablesStackLayout.Children.Add(collectShelfNo);
		}

		if (activeBatchViewModel.CollectRegalNo.GetValueOrDefault())
		{
			var collectRegalNo = new CollectRegalNo();
			CollectablesStackLayout.Children.Add(collectRegalNo);
		}

		if (activeBatchViewModel.CollectNoOfLinearMetersOfShelf.GetValueOrDefault())
		{
			var collectNoOfLinearMetersOfShelf = new CollectNoOfLinearMetersOfShelf();
			CollectablesStackLayout.Children.Add(collectNoOfLinearMetersOfShelf);
		}
		
		// Either calibre flag enables the same single CollectCalibre control, so both true still
		// adds only one.
		if (activeBatchViewModel.CollectCalibre.GetValueOrDefault() || activeBatchViewModel.CollectCalibreFreeText.GetValueOrDefault())
		{
			var collectCalibre = new CollectCalibre();
			CollectablesStackLayout.Children.Add(collectCalibre);
		}

		if (activeBatchViewModel.CollectDimensions.GetValueOrDefault())
		{
			var collectDimension = new CollectDimensions();
			CollectablesStackLayout.Children.Add(collectDimension);
		}

		if (activeBatchViewModel.CollectSize.GetValueOrDefault())
		{
			var collectSize = new CollectSize();
			CollectablesStackLayout.Children.Add(collectSize);
		}

		// Any of the three volume flags creates the one CollectVolume kept in _collectVolume; the
		// volume focus and unfocus handlers depend on it.
		if (activeBatchViewModel.CollectVolume.GetValueOrDefault()
		    || activeBatchViewModel.CollectVolumeWithoutUnit.GetValueOrDefault()
		    || activeBatchViewModel.CollectVolumeWithUnitDropdown.GetValueOrDefault())
		{
			_collectVolume = new CollectVolume();
			CollectablesStackLayout.Children.Add(_collectVolume);
		}

		if (activeBatchViewModel.CollectPackageTypeDropdown.GetValueOrDefault())
		{
			var collectPackageTypeDropdown = new CollectPackageTypeDropdown();
			CollectablesStackLayout.Children.Add(collectPackageTypeDropdown);
		}

		if (activeBatchViewModel.CollectPackageTypeFreeText.GetValueOrDefault())
		{
			var collectPackageTypeFreeText = new CollectPackageTypeFreeText();
			CollectablesStackLayout.Children.Add(collectPackageTypeFreeText);
		}

		if (activeBatchViewModel.CollectFlavour.GetValueOrDefault())
		{
			var collectFlavour = new CollectFlavour();
			CollectablesStackLayout.Children.Add(collectFlavour);
		}

		if (activeBatchViewModel.CollectColour.GetValueOrDefault())
		{
			var collectColour = new CollectColour();
			CollectablesStackLayout.Children.Add(collectColour);
		}

		if (activeBatchViewModel.CollectManufacturer.GetValueOrDefault())
		{
			var collectManufacturer = new CollectManufacturer();
			CollectablesStackLayout.Children.Add(collectManufacturer);
		}

		if (activeBatchViewModel.CollectCountryOfOriginDropdown.GetValueOrDefault())
		{
			var collectCountryOfOriginDropdown = new CollectCountryOfOriginDropdown();
			CollectablesStackLayout.Children.Add(collectCountryOfOriginDropdown);
		}

		if (activeBatchViewModel.CollectCountryOfOriginFreeText.GetValueOrDefault())
		{
			var collectCountryOfOriginFreeText = new CollectCountryOfOriginFreeText();
			CollectablesStackLayout.Children.Add(collectCountryOfOriginFreeText);
		}

		// Category and the category-other-text flag share one CollectCategory control. The L3
		// hierarchy variant below is independent and can appear as well.
		if (activeBatchViewModel.CollectCategory.GetValueOrDefault() || activeBatchViewModel.CollectCategoryOtherText.GetValueOrDefault())
		{
			var collectCategory = new CollectCategory();
			CollectablesStackLayout.Children.Add(collectCategory);
		}

		if(activeBatchViewModel.CollectCategoryWithL3Hierarchy.GetValueOrDefault())
		{
			var collectCategoryWithL3Hierarchy = new CollectCategoryWithL3Hierarchy();
			CollectablesStackLayout.Children.Add(collectCategoryWithL3Hierarchy);
		}

		if (activeBatchViewModel.CollectQualityCodeDropdown.GetValueOrDefault())
		{
			var collectQualityCodeDropdown = new CollectQualityCodeDropdown();
			CollectablesStackLayout.Children.Add(collectQualityCodeDropdown);
		}

		if (activeBatchViewModel.CollectIsPromoMaterialAvailableAtPOS.GetValueOrDefault())
		{
			var condPoSAvailableTask = new CollectIsPromoMaterialAvailableAtPOS();
			CollectablesStackLayout.Children.Add(condPoSAvailableTask);
		}

		if (activeBatchViewModel.CollectSearchableCatalogItem.GetValueOrDefault())
		{
			var condSearchableCatalogItem = new CollectCharacteristics();
			CollectablesStackLayout.Children.Add(condSearchableCatalogItem);
		}

		// TaskIdIsVisible is a plain bool, unlike the nullable flags read with GetValueOrDefault,
		// where null counts as false.
		if (activeBatchViewModel.TaskIdIsVisible)
		{
			var taskId = new TaskIdPage();
			CollectablesStackLayout.Children.Add(taskId);
		}

		if (activeBatchViewModel.CollectCustomCollectableFreeTextFields.GetValueOrDefault())
		{
			var collectCustomCollectableFreeTextFields = new CollectCustomCollectableFreeTextFields();
			CollectablesStackLayout.Children.Add(collectCustomCollectableFreeTextFields);
		}
		
		if (activeBatchViewModel.CollectCustomCollectableDropdownFields.GetValueOrDefault())
		{
			var collectCustomCollectableDropdownFields = new CollectCustomCollectableDropdownFields();
			CollectablesStackLayout.Children.Add(collectCustomCollectableDropdownFields);
		}

		// The EAN control is added unconditionally, after the custom fields and before the
		// optional note. The EAN focus handler and scanner logic rely on it.
		_collectEan = new CollectEan();
		CollectablesStackLayout.Children.Add(_collectEan);

		if (activeBatchViewModel.CollectNote.GetValueOrDefault())
		{
			var collectNote = new CollectNote();
			CollectablesStackLayout.Children.Add(collectNote);
		}

		// after all collectables was loaded add last line with buttons
		CollectablesStackLayout.Children.Add(SaveAndCloseGrid);
	}

	/// <summary>
	/// Shared by both constructors: loads the XAML, then hides the navigation bar for this page.
	/// </summary>
	private void Initialize()
	{
		InitializeComponent();

		NavigationPage.SetHasNavigationBar(this, false);
	}

	/// <summary>
	/// Decides on e.ScanCode rather than keyCode. Returning true marks the scanner activation key
	/// as handled in either branch. Any other key returns false so it is handled elsewhere.
	/// </summary>
	public bool OnPageKeyDown(Keycode keyCode, KeyEvent e)
	{
		Log.Default.LogInfo($"OnPageKeyDown - {keyCode} {e.ScanCode}");

		// Example: with IsOpeningTaskFromAnotherTaskIfEanDetected false, the next-EAN panel is
		// hidden and the method still returns true.
		if (ScanCodeHelper.IsActivateEanScannerCode(e.ScanCode))
		{
			// this code is working only when Task page is opened for second time (when we opened modal dialog for EAN)
			if (BindingContextTaskVM!.ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected)
			{
				// we are showing editbox for entering EAN code and go to task by EAN - but only when EAN field is visible and we are not opening this dialog from the button
				BindingContextTaskVM!.NextEan = null;
				// NextEan is reset and the warning cleared even when the panel is not opened
				// below.
				BindingContextTaskVM.ClearWarningMessageForInvalidEanOrNotExistedItem();

				// While the form's own EAN entry has focus, the panel's visibility and focus are
				// left as they are.
				if (!_collectEan.IsCF_EAN_EntryFocused)
				{
					// The panel is made visible before Focus is called on its entry.
					NextEanPanel.IsVisible = true;
					NextEan.Focus();
				}
			}
			else
			{
				NextEanPanel.IsVisible = false;
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Mirrors the scanner branch of OnPageKeyDown for the device event bus button. It is
	/// subscribed only while a view model is attached, so both copies need the same edits.
	/// </summary>
	private void DeviceEventBus_ScannerButtonPressed(object sender, EventArgs e)
	{
		// this code is working only when Task page is opened for second time (when we opened modal dialog for EAN)
		if (BindingContextTaskVM!.ActiveBatchViewModel.IsOpeningTaskFromAnotherTaskIfEanDetected)
		{
			// we are showing editbox for entering EAN code and go to task by EAN - but only when EAN filed is visible and we are not opening this dialog from the button
			BindingContextTaskVM!.NextEan = null;
			BindingContextTaskVM.ClearWarningMessageForInvalidEanOrNotExistedItem();

			if (!_collectEan.IsCF_EAN_EntryFocused)
			{
				NextEanPanel.IsVisible = true;
				NextEan.Focus();
			}
		}
		else
		{
            NextEanPanel.IsVisible = false;
        }
	}

	protected override void OnBindingContextChanged()
	{
        XAppsServiceLocator.Log.Debug($" OnBindingContextChanged - Start");
		// The base call runs first, so BindingContextTaskVM already reflects the new context when
		// the handlers are rewired.
		base.OnBindingContextChanged();
        XAppsServiceLocator.Log.Debug($" OnBindingContextChanged - calling DetachEventsFromPreviousViewModelAndUpdateCurrentViewModel");
		DetachEventsFromPreviousViewModelAndUpdateCurrentViewModel();
	}
    
	private void DetachEventsFromPreviousViewModelAndUpdateCurrentViewModel()
	{
		XAppsServiceLocator.Log.Debug($"TaskViewModel has changed: DetachEventsFromPreviousViewModelAndUpdateCurrentViewModel - Start");
		// The same instance, or null on both sides, means the subscriptions are already correct.
		// Returning here avoids detaching and re-attaching the same view model.
		if (_eventsAttachedTaskViewModel == BindingContextTaskVM)
		{
			return;
		}

		// Detaching always precedes attaching. If the new context is not a TaskViewModel, the page
		// ends with no subscriptions, including none on the scanner button.
		DetachAllEventsFromLastAttachedTaskViewModel();

		if (BindingContextTaskVM != null)
		{
			AttachEventsToBindingContextTaskVM();
		}
		XAppsServiceLocator.Log.Debug($"TaskViewModel has changed: DetachEventsFromPreviousViewModelAndUpdateCurrentViewModel - Done");
	}

	private void AttachEventsToBindingContextTaskVM()
	{
		// Precondition: a TaskViewModel must be bound.
		// DetachEventsFromPreviousViewModelAndUpdateCurrentViewModel only calls this after
		// checking that.
		if (BindingContextTaskVM == null)
		{
			throw new ArgumentNullException(nameof(BindingContextTaskVM));
		}

		// A still-attached view model is only logged. Execution continues and the field is
		// overwritten at the end.
		if (_eventsAttachedTaskViewModel != null)
		{
			XAppsServiceLocator.Log.Error($"TaskPage.AttachEventsToBindingContextTaskVM called and '{_eventsAttachedTaskViewModel.Id}' still attached.");
		}

		// Reads the property once into a local, so every subscription below targets the same
		// instance.
		var vm = BindingContextTaskVM ?? throw new InvalidOperationException($"Unable to {nameof(AttachEventsToBindingContextTaskVM)} - {nameof(BindingContextTaskVM)}==null");
		XAppsServiceLocator.Log.Debug($"TaskPage.AttachEventsToBindingContextTaskVM '{vm.Id}' '{vm.SkuDescription}' - Start");

		if (_deviceEventBus != null)
		{
			// Removing before adding keeps exactly one subscription even if this handler is
			// already attached. The same pattern repeats for every view model event below.
			_deviceEventBus.ScannerButtonPressed -= DeviceEventBus_ScannerButtonPressed;
			_deviceEventBus.ScannerButtonPressed += DeviceEventBus_ScannerButtonPressed;
		}

		vm.RequestedPopingPageFromNavigationStack -= VM_RequestedPopingPageFromNavigationStack;
		vm.RequestedPopingPageFromNavigationStack += VM_RequestedPopingPageFromNavigationStack;

		vm.RequestedChangingButtonBorder -= VM_RequestedChangingButtonBorder;
		vm.RequestedChangingButtonBorder += VM_RequestedChangingButtonBorder;

		vm.ConfirmationDialogRequested -= VmOnConfirmationDialogRequested;
		vm.ConfirmationDialogRequested += VmOnConfirmationDialogRequested;

		vm.TakeMandatoryPictureRequested -= VmOnTakeMandatoryPictureRequested;
		vm.TakeMandatoryPictureRequested += VmOnTakeMandatoryPictureRequested;

		vm.TakeMandatoryPictureForFacingLocationRequested -= VmTakeMandatoryPictureForFacingLocationRequested;
		vm.TakeMandatoryPictureForFacingLocationRequested += VmTakeMandatoryPictureForFacingLocationRequested;

		vm.EanSuffixRecognized -= VM_EanSuffixRecognized;
		vm.EanSuffixRecognized += VM_EanSuffixRecognized;

		vm.GoBackToTheListAndLoseUnsavedChangesRequested -= VM_GoBackToTheListAndLoseUnsavedChangesRequested;
		vm.GoBackToTheListAndLoseUnsavedChangesRequested += VM_GoBackToTheListAndLoseUnsavedChangesRequested;

		vm.PromoTypeFocused -= VM_RaisePromoTypeFocused;
		vm.PromoTypeFocused += VM_RaisePromoTypeFocused;
	
		vm.EanFocusRequested -= VM_EanFocusRequested;
		vm.EanFocusRequested += VM_EanFocusRequested;
		
		
		vm.PriceFocusRequested -= VM_PriceFocusRequested;
		vm.PriceFocusRequested += VM_PriceFocusRequested;

		vm.TaskVolumeFocusRequested -= Vm_TaskVolumeFocusRequested;
		vm.TaskVolumeFocusRequested += Vm_TaskVolumeFocusRequested;
		
		vm.FacingPropertyFocusRequested -= VM_FacingPropertyFocusRequested; 
		vm.FacingPropertyFocusRequested += VM_FacingPropertyFocusRequested;

		vm.UnfocusRegularPriceRequested -= VM_UnfocusRegularPriceRequested;
		vm.UnfocusRegularPriceRequested += VM_UnfocusRegularPriceRequested;

		vm.UnfocusActualPriceRequested -= VM_UnfocusActualPriceRequested;
		vm.UnfocusActualPriceRequested += VM_UnfocusActualPriceRequested;

		vm.UnfocusVolumeRequested -= VM_UnfocusVolumeRequested;
		vm.UnfocusVolumeRequested += VM_UnfocusVolumeRequested;
		
		// Recorded only after all subscriptions succeed.
		// DetachAllEventsFromLastAttachedTaskViewModel uses this reference to unsubscribe later.
		_eventsAttachedTaskViewModel = vm;
		XAppsServiceLocator.Log.Debug($"TaskPage.AttachEventsToBindingContextTaskVM '{vm.Id}' '{vm.SkuDescription}' - Done");
	}
    
	private void VM_UnfocusVolumeRequested(object sender, EventArgs e)
	{
		// The keyboard is dismissed unconditionally. Field unfocus happens only when the view
		// model reports the volume panel visible and the control was created.
		DependencyService.Get<IForceKeyboardDismissOrOpenService>().DismissKeyboard();

		if (BindingContextTaskVM!.IsVolumePanelVisible)
		{
			_collectVolume?.UnfocusVolumeField();
		}
	}

	private void VM_UnfocusActualPriceRequested(object sender, EventArgs e)
	{
		DependencyService.Get<IForceKeyboardDismissOrOpenService>().DismissKeyboard();
        
		// Both price panels can be present, so each visible panel is unfocused in turn, the second
		// panel first.
		if (BindingContextTaskVM!.IsPricePanel2Visible)
		{
			_collectPricePanel2?.UnfocusActualPrice();
		}

		if (BindingContextTaskVM.IsPricePanelVisible)
		{
			_collectPricePanel1?.UnfocusActualPrice();
		}
	}

	private void VM_UnfocusRegularPriceRequested(object sender, EventArgs e)
	{
		DependencyService.Get<IForceKeyboardDismissOrOpenService>().DismissKeyboard();

		// if second price panel, delegate to method of second price panel
		if (BindingContextTaskVM!.IsPricePanel2Visible)
		{
			_collectPricePanel2?.UnfocusRegularPrice();
		}

		if (BindingContextTaskVM.IsPricePanelVisible)
		{
			_collectPricePanel1?.UnfocusRegularPrice();
		}
	}
	/// <summary>
	/// Must unsubscribe every event that AttachEventsToBindingContextTaskVM subscribes; currently
	/// both cover the same fifteen view model events plus the scanner button.
	/// </summary>
	private void DetachAllEventsFromLastAttachedTaskViewModel()
	{
		XAppsServiceLocator.Log.Debug($"TaskPage.DetachAllEventsFromLastAttachedTaskViewModel - Start TaskVM={_eventsAttachedTaskViewModel?.Id}");

		if (_deviceEventBus != null)
		{
			// The scanner button handler is removed even when no view model was attached.
			_deviceEventBus.ScannerButtonPressed -= DeviceEventBus_ScannerButtonPressed;
		}
		
		var vm = _eventsAttachedTaskViewModel;

		if (vm != null)
		{
			vm.RequestedPopingPageFromNavigationStack -= VM_RequestedPopingPageFromNavigationStack;
			vm.ConfirmationDialogRequested -= VmOnConfirmationDialogRequested;
			vm.TakeMandatoryPictureRequested -= VmOnTakeMandatoryPictureRequested;
			vm.EanSuffixRecognized -= VM_EanSuffixRecognized;
			vm.PromoTypeFocused -= VM_RaisePromoTypeFocused;
			vm.EanFocusRequested -= VM_EanFocusRequested;
			vm.PriceFocusRequested -= VM_PriceFocusRequested;
			vm.TaskVolumeFocusRequested -= Vm_TaskVolumeFocusRequested;
			vm.FacingPropertyFocusRequested -= VM_FacingPropertyFocusRequested;
			vm.GoBackToTheListAndLoseUnsavedChangesRequested -= VM_GoBackToTheListAndLoseUnsavedChangesRequested;
			vm.RequestedChangingButtonBorder -= VM_RequestedChangingButtonBorder;
			vm.TakeMandatoryPictureForFacingLocationRequested -= VmTakeMandatoryPictureForFacingLocationRequested;
			vm.UnfocusRegularPriceRequested -= VM_UnfocusRegularPriceRequested;
			vm.UnfocusActualPriceRequested -= VM_UnfocusActualPriceRequested;
			vm.UnfocusVolumeRequested -= VM_UnfocusVolumeRequested;
			// Clearing the field lets a later comparison with BindingContextTaskVM detect the
			// change and attach again.
			_eventsAttachedTaskViewModel = null;
		}


		// Logs the cleared field, so the Id is empty here after a successful detach.
		XAppsServiceLocator.Log.Debug($"TaskPage.DetachAllEventsFromLastAttachedTaskViewModel - Done TaskVM={_eventsAttachedTaskViewModel?.Id}");
	}
	
	private void VM_FacingPropertyFocusRequested(object sender, EventArgs e)
	{
		// Does nothing when the batch did not enable the facing type collectable.
		_collectProjectFacingType?.FocusFacingPropertyIfNeeded();
	}
    
	private void Vm_TaskVolumeFocusRequested(object sender, EventArgs e)
	{
		// We are focusing the Entry for volume
		// This has to be done here, because Focus will not work through Binding Commands
		if (BindingContextTaskVM!.IsVolumeVisible)
		{
			// The focus call runs inside DispatchIfNeededAndLogException, with the label passed as
			// the second argument.
			DispatchIfNeededAndLogException(() =>
			{
				_collectVolume?.FocusVolumeField();
			}, "EntryVolume.Focus");
		}
	}

	/// <summary>
	/// Ignores sender and arguments and delegates entirely to PriceAutoFocus.
	/// </summary>
	private void VM_PriceFocusRequested(object? sender, EventArgs e)
	{
		PriceAutoFocus();
	}

	private void VM_EanFocusRequested(object? sender, EventArgs e)
	{
		// We are focusing the Entry for EAN
		// This has to be done here, because Focus will not work through Binding Commands
		if (BindingContextTaskVM!.IsCF_EANPanelVisible)
		{
			// Runs only while the view model reports the EAN panel visible. _collectEan is never
			// null, so no null check is needed inside the lambda.
			DispatchIfNeededAndLogException(() =>
			{
				_collectEan.FocusCF_EAN_Entry();
			}, "CF_EAN_Entry.Focus");
		}
	}
}
