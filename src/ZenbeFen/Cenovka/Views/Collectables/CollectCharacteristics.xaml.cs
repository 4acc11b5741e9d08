/*
 * Builds in code a vertical panel for choosing a catalogue item by its characteristics, with every
 * visibility flag, list and selection bound to the inherited BindingContext, which is expected to
 * be a TaskViewModel. The constructor stacks three sections: a detail grid for the selected item,
 * a column of filter pickers, and a paginated item list. The details show when
 * IsCollectedSearchableItiemVisible is true, and the filters and list show when it is false.
 * Focusing a filter picker recomputes its options from the view model before they open. Choosing a
 * list row fetches that item from the server, asks the user, and may copy its key and description
 * onto the row.
 */
using Plugin.Media;
using BatchSearchableCatalogItem = Cenovka.ViewModels.SearchableCatalogItemViewModel;
using CommunityToolkit.Maui.Core.Extensions;
using ZenbeFen;
using ZenbeFen.Resources.Strings;
using Cenovka.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Cenovka.Views.Collectables
{
    public partial class CollectCharacteristics : StackLayout
    {
        /// <summary>
        /// Assigned in CreateItemList; this is the white padded panel that wraps the collection
        /// view.
        /// </summary>
        private StackLayout SearchableCatalogItemList;
        /// <summary>
        /// Assigned in CreateItemList, which runs from the constructor, so it is set once
        /// construction finishes.
        /// </summary>
        private CollectionView SearchableCatalogItemsCollectionView;
        /// <summary>
        /// Null whenever BindingContext is not a TaskViewModel. The focus handlers dereference it
        /// and its ActiveBatchViewModel without a check, so both must be set before any picker can
        /// take focus.
        /// </summary>
        private TaskViewModel VM => BindingContext as TaskViewModel;

        public CollectCharacteristics()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole visual tree by hand. The order of the three Children.Add calls fixes
        /// the top-to-bottom order of the sections. Every Binding here has no Source, so it
        /// resolves against the BindingContext that the children inherit from this layout.
        /// </summary>
        private void InitializeComponent()
        {
            Orientation = StackOrientation.Vertical;
            SetBinding(IsVisibleProperty, new Binding("CollectSearchableCatalogItem"));

            Children.Add(CreateSelectedItemDetails());
            Children.Add(CreateFilters());
            Children.Add(CreateItemList());
        }

        private static StackLayout CreateSelectedItemDetails()
        {
            var details = new StackLayout();
            // The filters and the list bind this same flag through the converter named
            // InvertBooleanConverter, so the details and the filter/list sections take opposite
            // visibility from one value.
            details.SetBinding(IsVisibleProperty, new Binding("IsCollectedSearchableItiemVisible"));

            // Three equal star columns. Labels sit in column 0, values in column 1, and the edit
            // button in column 2 of row 0. Grid.Add takes the column before the row.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)
                }
            };

            grid.Add(CreateTranslatedLabel("NanKey"), 0, 0);

            var editButton = new ImageButton
            {
                Source = ImageSource.FromFile("edit.png"),
                HeightRequest = 25,
                AutomationId = "Edit",
                BackgroundColor = Colors.Transparent
            };
            // The cancel button in the filter section binds this same command, so editing is
            // entered here and left there through one command.
            editButton.SetBinding(ImageButton.CommandProperty, new Binding("EditSearchableCatalogItemCommand"));
            grid.Add(editButton, 2, 0);

            var nanKeyValue = new Label();
            // Both value labels read through SelectedSearchableCatalogItem, the property that the
            // list's SelectedItem is also bound to, so they show the row chosen below.
            nanKeyValue.SetBinding(Label.TextProperty, new Binding("SelectedSearchableCatalogItem.NanKey"));
            grid.Add(nanKeyValue, 1, 0);

            grid.Add(CreateTranslatedLabel("Description"), 0, 1);

            var descriptionValue = new Label();
            descriptionValue.SetBinding(Label.TextProperty, new Binding("SelectedSearchableCatalogItem.Description"));
            grid.Add(descriptionValue, 1, 1);

            details.Children.Add(grid);
            return details;
        }

        private StackLayout CreateFilters()
        {
            var filters = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            // FindConverter runs during construction, before this view has a parent. At that point
            // only this layout's own Resources or the application's resources can supply the
            // converter.
            filters.SetBinding(IsVisibleProperty, new Binding("IsCollectedSearchableItiemVisible", converter: FindConverter("InvertBooleanConverter")));

            // The reset and cancel buttons each have their own visibility flag, so the view model
            // decides independently which of them appear.
            var resetFiltersButton = CreateActionButton("resetFilters", "ResetFilters");
            resetFiltersButton.SetBinding(IsVisibleProperty, new Binding("IsResetFiltersVisible"));
            resetFiltersButton.SetBinding(Button.CommandProperty, new Binding("ResetFiltersCommand"));
            filters.Children.Add(resetFiltersButton);

            var cancelButton = CreateActionButton("cancel", "Cancel");
            cancelButton.SetBinding(IsVisibleProperty, new Binding("IsCancelEditingCollectedSearchableItiemVisible"));
            cancelButton.SetBinding(Button.CommandProperty, new Binding("EditSearchableCatalogItemCommand"));
            filters.Children.Add(cancelButton);

            // The two fixed filters use static translated labels, while the ten characteristic
            // filters get their label text from bindings in the loop below.
            AddFilter(filters, CreateTranslatedLabel("ProductGroup"), "IsProductGroupVisible", ProductGroup_Focused,
                "ProductGroupDropdown", "ActiveBatchViewModel.FilteredProductGroupViewModels", "SelectedProductGroup");

            AddFilter(filters, CreateTranslatedLabel("Module"), "IsModuleVisible", Module_Focused,
                "ModuleDropdown", "ActiveBatchViewModel.FilteredModuleViewModels", "SelectedModule");

            // Position matters: the loop picks the handler for characteristic i from slot i-1, so
            // reordering this array would attach each handler to the wrong picker.
            EventHandler<FocusEventArgs>[] characteristicFocusHandlers =
            {
                Characteristic1_Focused,
                Characteristic2_Focused,
                Characteristic3_Focused,
                Characteristic4_Focused,
                Characteristic5_Focused,
                Characteristic6_Focused,
                Characteristic7_Focused,
                Characteristic8_Focused,
                Characteristic9_Focused,
                Characteristic10_Focused
            };

            // For example, index 3 binds the label to SearchableCatalogCharacteristic3Label, shows
            // it by IsCharacteristic3Visible, names the picker Characteristic3Dropdown, fills it
            // from FilteredCharacteristic3ViewModels, writes SelectedCharacteristic3, and attaches
            // characteristicFocusHandlers[2], Characteristic3_Focused.
            for (var index = 1; index <= characteristicFocusHandlers.Length; index++)
            {
                var characteristicLabel = new Label();
                characteristicLabel.SetBinding(Label.TextProperty, new Binding($"SearchableCatalogCharacteristic{index}Label"));

                AddFilter(filters, characteristicLabel, $"IsCharacteristic{index}Visible", characteristicFocusHandlers[index - 1],
                    $"Characteristic{index}Dropdown", $"ActiveBatchViewModel.FilteredCharacteristic{index}ViewModels", $"SelectedCharacteristic{index}");
            }

            return filters;
        }

        private StackLayout CreateItemList()
        {
            var itemList = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                Padding = new Thickness(4, 4),
                Margin = new Thickness(0, 0)
            };
            itemList.SetBinding(IsVisibleProperty, new Binding("IsCollectedSearchableItiemVisible", converter: FindConverter("InvertBooleanConverter")));

            var itemsToShowLabel = CreateTranslatedLabel("ItemsToShow");
            itemsToShowLabel.VerticalOptions = LayoutOptions.Center;
            itemList.Children.Add(itemsToShowLabel);

            // Each pagination entry is displayed by its ItemsCount. Choosing one writes the entry
            // to SelectedPaginationParameter.
            var paginationPicker = new Picker
            {
                HorizontalOptions = LayoutOptions.Fill,
                ItemDisplayBinding = new Binding("ItemsCount")
            };
            // The title is translated once here and stored as a fixed value, not as a binding.
            paginationPicker.SetValue(Picker.TitleProperty, Translate("ItemsToShow"));
            paginationPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("ActiveBatchViewModel.PaginationParameters"));
            paginationPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedPaginationParameter"));
            itemList.Children.Add(paginationPicker);

            SearchableCatalogItemList = new StackLayout
            {
                BackgroundColor = Colors.White,
                Padding = new Thickness(5, 5)
            };

            SearchableCatalogItemsCollectionView = new CollectionView
            {
                AutomationId = "SearchableCatalogItemsCollectionView",
                SelectionMode = SelectionMode.Single
            };
            // The SelectionChanged handler is attached before the two-way SelectedItem binding. As
            // a result, a selection set from the view model through SelectedSearchableCatalogItem
            // also runs the fetch-and-confirm handler, not only a tap.
            SearchableCatalogItemsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("ActiveBatchViewModel.FilteredSearchableCatalogItems"));
            SearchableCatalogItemsCollectionView.SelectionChanged += OnCollectionViewSelectionChanged;
            SearchableCatalogItemsCollectionView.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedSearchableCatalogItem"));
            SearchableCatalogItemsCollectionView.ItemTemplate = CreateCharacteristicTemplate();

            SearchableCatalogItemList.Children.Add(SearchableCatalogItemsCollectionView);
            itemList.Children.Add(SearchableCatalogItemList);

            return itemList;
        }

        /// <summary>
        /// Adds a label and its picker to the layout. Both bind the same visibility path, so they
        /// hide and show together. Every filter option is displayed by its Label property.
        /// </summary>
        private static void AddFilter(Layout layout, Label label, string visibilityPath, EventHandler<FocusEventArgs> focused,
            string automationId, string itemsSourcePath, string selectedItemPath)
        {
            label.VerticalOptions = LayoutOptions.Center;
            label.SetBinding(IsVisibleProperty, new Binding(visibilityPath));
            layout.Children.Add(label);

            var picker = new Picker
            {
                HorizontalOptions = LayoutOptions.Fill,
                ItemDisplayBinding = new Binding("Label"),
                AutomationId = automationId
            };
            // The options are rebuilt whenever the picker gains focus, so they reflect the filters
            // chosen in other pickers since the last time it opened.
            picker.Focused += focused;
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsSourcePath));
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedItemPath));
            picker.SetBinding(IsVisibleProperty, new Binding(visibilityPath));
            layout.Children.Add(picker);
        }

        /// <summary>
        /// Builds the shared look of the filter-section buttons. Callers bind visibility and
        /// command afterwards.
        /// </summary>
        private static Button CreateActionButton(string automationId, string textKey)
        {
            var button = new Button
            {
                BackgroundColor = Colors.CadetBlue,
                Margin = new Thickness(1, 0, 1, 0),
                CornerRadius = 2,
                HorizontalOptions = LayoutOptions.Center,
                AutomationId = automationId
            };
            // The text is resolved once through Translate and stored as a fixed value.
            button.SetValue(Button.TextProperty, Translate(textKey));
            return button;
        }

        private static Label CreateTranslatedLabel(string key)
        {
            var label = new Label();
            label.SetValue(Label.TextProperty, Translate(key));
            return label;
        }

        /// <summary>
        /// Calls the markup extension directly with no service provider and returns whatever value
        /// it yields for the key.
        /// </summary>
        private static object Translate(string key) =>
            new TranslateExtension { Text = key }.ProvideValue(null);

        /// <summary>
        /// Looks in this layout's own Resources first, then in the application's. If
        /// Application.Current is null, the cast yields null and the binding is created without a
        /// converter.
        /// </summary>
        private IValueConverter FindConverter(string key) =>
            (IValueConverter)(Resources.TryGetValue(key, out var value) ? value : Application.Current?.Resources[key]);

        /// <summary>
        /// A focused dropdown gets the options left by the current filters. With no filter set,
        /// RecalculateCharacteristicFilter returns null and the batch's full list is offered.
        /// </summary>
        private void ProductGroup_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredProductGroupViewModels =
                VM.RecalculateCharacteristicFilter<ProductGroupViewModel>(nameof(SearchableCatalogItemViewModel.ProductGroup), a => a.ProductGroup)
                ?? VM.ActiveBatchViewModel.ProductGroupViewModels;

        /// <summary>
        /// Follows the same pattern as ProductGroup_Focused. The nameof string and the selector
        /// both name the Module property of the item view model.
        /// </summary>
        private void Module_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredModuleViewModels =
                VM.RecalculateCharacteristicFilter<ModuleViewModel>(nameof(SearchableCatalogItemViewModel.Module), a => a.Module)
                ?? VM.ActiveBatchViewModel.ModuleViewModels;

        /// <summary>
        /// Each characteristic handler repeats this pattern for its own number. The type argument,
        /// the nameof string, the selector and the fallback list must all refer to the same number,
        /// or the picker gets options of another characteristic.
        /// </summary>
        private void Characteristic1_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic1ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic1ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic1), a => a.Characteristic1)
                ?? VM.ActiveBatchViewModel.Characteristic1ViewModels;

        private void Characteristic2_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic2ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic2ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic2), a => a.Characteristic2)
                ?? VM.ActiveBatchViewModel.Characteristic2ViewModels;

        private void Characteristic3_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic3ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic3ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic3), a => a.Characteristic3)
                ?? VM.ActiveBatchViewModel.Characteristic3ViewModels;

        private void Characteristic4_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic4ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic4ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic4), a => a.Characteristic4)
                ?? VM.ActiveBatchViewModel.Characteristic4ViewModels;

        private void Characteristic5_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic5ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic5ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic5), a => a.Characteristic5)
                ?? VM.ActiveBatchViewModel.Characteristic5ViewModels;

        private void Characteristic6_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic6ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic6ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic6), a => a.Characteristic6)
                ?? VM.ActiveBatchViewModel.Characteristic6ViewModels;

        private void Characteristic7_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic7ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic7ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic7), a => a.Characteristic7)
                ?? VM.ActiveBatchViewModel.Characteristic7ViewModels;

        private void Characteristic8_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic8ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic8ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic8), a => a.Characteristic8)
                ?? VM.ActiveBatchViewModel.Characteristic8ViewModels;

        private void Characteristic9_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic9ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic9ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic9), a => a.Characteristic9)
                ?? VM.ActiveBatchViewModel.Characteristic9ViewModels;

        private void Characteristic10_Focused(object? sender, FocusEventArgs e) =>
            VM.ActiveBatchViewModel.FilteredCharacteristic10ViewModels =
                VM.RecalculateCharacteristicFilter<Characteristic10ViewModel>(nameof(SearchableCatalogItemViewModel.Characteristic10), a => a.Characteristic10)
                ?? VM.ActiveBatchViewModel.Characteristic10ViewModels;

        /// <summary>
        /// This handler is async void, so an exception from the fetch or the dialog is not returned
        /// to any caller.
        /// </summary>
        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var collectionView = sender as CollectionView;

            // This also covers the null selection raised when the code below clears SelectedItem,
            // so that second event returns here at once.
            if (collectionView?.SelectedItem is not BatchSearchableCatalogItem searchableCatalogItem) return;

            // The item's ServerId is used to fetch the catalogue record again, so the key and
            // description copied below come from that fetch and not from the list row.
            var selectedEanItem = await Client.GetInstance.GetSearchableCatalogItem(searchableCatalogItem.ServerId);
            // No record found for this ServerId ends the handler without a dialog, and the row
            // stays selected.
            if (selectedEanItem is null) return;

            // DisplayAlert returns true for the accept button, ConfirmAddingEnteredData, and false
            // for ConfirmResettingEnteredData. On false, nothing changes and the row stays
            // selected.
            var yesno = await Application.Current.MainPage.DisplayAlert(
                AppResources.SelectedSearchableCatalogItem,
                AppResources.ProductFoundDialog,
                AppResources.ConfirmAddingEnteredData,
                AppResources.ConfirmResettingEnteredData);

            if (yesno)
            {
                // These two values come from the fetched record, not from the row in the list, and
                // are written onto the row's view model.
                searchableCatalogItem.NanKey = selectedEanItem.NanKey;
                searchableCatalogItem.Description = selectedEanItem.Description;

                // Clearing the selection raises SelectionChanged again, and that event stops at
                // the type check. It also lets the same row be chosen again, because
                // SelectionChanged fires only when the selection changes.
                collectionView.SelectedItem = null;
            }
        }
    }
}
