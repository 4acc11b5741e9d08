/*
 * Builds the active batch page in code: InitializeComponent fills the page resources, lays out the
 * status area, search and menu bar and the task list, and registers three named elements. Event
 * handlers pass user actions to the ActiveBatchViewModel taken from BindingContext, such as
 * opening a task, navigating to the filter and developer pages, and running action sheet choices.
 * The swipe and tap handlers share TaskCollectionView.SelectionMode so that a swipe does not also
 * open the row. The page listens to the view model's WarningDialogRequested and moves that
 * subscription whenever the binding context changes.
 */
using Cenovka.Utilities;
using Cenovka.ViewModels;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using System;
using System.Linq;

namespace ZenbeFen.Views
{
    public partial class ActiveBatchPage : ContentPage
    {
        /// <summary>
        /// Assigned in InitializeComponent, which the constructor runs before any handler can fire.
        /// </summary>
        private StackLayout hereIsNoItem;
        private Entry SearchBar;
        private CollectionView TaskCollectionView;

        /// <summary>
        /// Remembers which view model holds the handler, so it can still be detached after
        /// BindingContext has already moved to a new one.
        /// </summary>
        private ActiveBatchViewModel _eventsAttachedViewModel;

        public ActiveBatchPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null when BindingContext is unset or is not an ActiveBatchViewModel.
        /// </summary>
        private ActiveBatchViewModel VM => BindingContext as ActiveBatchViewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaching before attaching keeps a replaced view model from raising dialogs on this
            // page and keeps the page from subscribing twice.
            if (_eventsAttachedViewModel != null)
                _eventsAttachedViewModel.WarningDialogRequested -= VM_WarningDialogRequested;
            _eventsAttachedViewModel = VM;
            if (_eventsAttachedViewModel != null)
                _eventsAttachedViewModel.WarningDialogRequested += VM_WarningDialogRequested;
        }

        /// <summary>
        /// The texts come as resource names; without a reject button the dialog has one button and
        /// counts as accepted.
        /// </summary>
        private async void VM_WarningDialogRequested(object sender, WarningDialogRequestedEventArgs e)
        {
            var title = Translator.GetText(e.TitleResourceName);
            var message = Translator.GetText(e.MessageResourceName);
            var completeText = Translator.GetText(e.CompleteButtonResourceName);
            var result = true;
            if (e.RejectButtonResourceName == null)
                await DisplayAlert(title, message, completeText);
            else
                result = await DisplayAlert(title, message, completeText, Translator.GetText(e.RejectButtonResourceName));
            // OnClosed is optional; it receives true for the complete button and false for the
            // reject button.
            e.OnClosed?.Invoke(result);
        }

        private async void CollectionView_SelectionChanged(object? sender, SelectionChangedEventArgs e)
        {
            // Clearing SelectedItem below raises SelectionChanged again with an empty selection,
            // and this check ends that second call.
            if (e.CurrentSelection.FirstOrDefault() is not TaskBasicInfoViewModel task)
                return;
            // Cleared so the same row can be opened again after coming back to the list.
            TaskCollectionView.SelectedItem = null;
            await VM.OpenTaskCommand.ExecuteAsync(task.Id);
        }

        /// <summary>
        /// A swipe turns row selection off so it does not open the task; on Android a tap on a row
        /// turns it on again.
        /// </summary>
        private void EnableSelectionTapGestureRecognizer_Tapped(object? sender, TappedEventArgs e)
        {
            TaskCollectionView.SelectionMode = SelectionMode.Single;
        }

        private void SwipeView_SwipeChanging(object? sender, SwipeChangingEventArgs e)
        {
            TaskCollectionView.SelectionMode = SelectionMode.None;
        }

        private void SwipeView_SwipeEnded(object? sender, SwipeEndedEventArgs e)
        {
            // Rows get the tap recognizer only on Android; elsewhere selection comes back here.
            if (DeviceInfo.Platform != DevicePlatform.Android)
                TaskCollectionView.SelectionMode = SelectionMode.Single;
        }

        private async void FilterButton_OnClicked(object? sender, EventArgs e)
        {
            // The filter page gets its own view model built around the current one, so its
            // settings act on this batch.
            await Navigation.PushAsync(new CategoryFilterSettingsPage
            {
                BindingContext = new CategoryFilterSettingsViewModel(VM)
            });
        }

        private async void Open_DevPage(object? sender, EventArgs e)
        {
            await Navigation.PushAsync(new DevelopersPage(VM));
        }

        /// <summary>
        /// The "..." menu; skipping all uncompleted tasks is offered only when the batch enables it
        /// and is confirmed first.
        /// </summary>
        private async void OnActionSheetClicked(object? sender, EventArgs e)
        {
            var forceSynchronization = Translator.GetText("ForceAllItemToBeSynchronized");
            // Only a true value offers the option; otherwise the text stays null and the Where
            // below drops it from the sheet.
            var skipAllUncompletedTasks = VM.EnableSkipAllUncompletedTasks == true
                ? Translator.GetText("SkipAllUncompletedTasksAndCompleteTheBatch")
                : null;

            // The sheet has no title and no destructive button; the result is the text of the
            // chosen button, or the Cancel text.
            var actionSheetResult = await DisplayActionSheet(null, Translator.GetText("Cancel"), null,
                new[] { forceSynchronization, skipAllUncompletedTasks }.Where(a => !string.IsNullOrWhiteSpace(a)).ToArray());

            // Choices are matched by their translated text, not by index.
            if (actionSheetResult == forceSynchronization)
            {
                await VM.ForceAllItemsToBeSynchronizedAsync();
            }

            // Without the null check, a dismissed sheet returning null would match the disabled
            // option, whose text is also null.
            if (skipAllUncompletedTasks != null && actionSheetResult == skipAllUncompletedTasks)
            {
                var confirmed = await DisplayAlert(Translator.GetText("Sure"),
                    Translator.GetText("SkipAllUncompletedTasksAndCompleteTheBatchDialog"),
                    Translator.GetText("Yes"), Translator.GetText("No"));
                if (confirmed)
                    await VM.SkipAllUncompletedTasksAndCompleteTheBatchAsync();
            }
        }

        /// <summary>
        /// Builds the page in code: styles go into page resources before any lookup, because
        /// FindResource checks page resources first and then the application's. The keyed styles
        /// must exist before controls fetch them by key.
        /// </summary>
        private void InitializeComponent()
        {
            var pageResources = new ResourceDictionary();
            Resources = pageResources;

            var enableSelectionTapGestureRecognizer = new TapGestureRecognizer();
            enableSelectionTapGestureRecognizer.Tapped += EnableSelectionTapGestureRecognizer_Tapped;
            pageResources.Add("EnableSelectionTapGestureRecognizer", enableSelectionTapGestureRecognizer);

            pageResources.Add(new Style(typeof(Button))
            {
                Triggers =
                {
                    new Trigger(typeof(Button))
                    {
                        Property = VisualElement.IsEnabledProperty,
                        Value = false,
                        Setters =
                        {
                            new Setter { Property = VisualElement.BackgroundProperty, Value = Brush.LightGray },
                            new Setter { Property = Button.TextColorProperty, Value = Colors.Gray }
                        }
                    },
                    new Trigger(typeof(Button))
                    {
                        Property = VisualElement.IsEnabledProperty,
                        Value = true,
                        Setters =
                        {
                            new Setter { Property = Button.TextColorProperty, Value = Colors.White }
                        }
                    }
                }
            });

            pageResources.Add("Filter", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromArgb("#464646") },
                    new Setter { Property = Button.TextColorProperty, Value = Color.FromArgb("#ffffff") }
                }
            });

            pageResources.Add("AdditionalItemInfoStack", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = Microsoft.Maui.Controls.Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            pageResources.Add("MainTaskInfo", new Style(typeof(StackLayout))
            {
                Setters =
                {
                    new Setter { Property = Microsoft.Maui.Controls.Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            pageResources.Add(new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = Microsoft.Maui.Controls.Layout.PaddingProperty, Value = new Thickness(5) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(3) }
                }
            });

            pageResources.Add("TopLevelGrid", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White },
                    new Setter { Property = Microsoft.Maui.Controls.Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            pageResources.Add("ItemWithBackgroundGrid", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White },
                    new Setter { Property = Microsoft.Maui.Controls.Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(5) }
                }
            });

            pageResources.Add("ItemGrid", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = Microsoft.Maui.Controls.Layout.PaddingProperty, Value = new Thickness(5) },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) }
                }
            });

            pageResources.Add("FilterGrid", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Colors.White }
                }
            });

            pageResources.Add("MainItemInfo", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
                    new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter { Property = Label.TextColorProperty, Value = FindResource("Gray900") }
                }
            });

            pageResources.Add("BarcodeImage", new Style(typeof(Image)));

            pageResources.Add("AdditionalItemInfo", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0) },
                    new Setter { Property = Label.FontSizeProperty, Value = 13.0 },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Italic },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start },
                    new Setter { Property = Label.TextColorProperty, Value = FindResource("Gray900") }
                }
            });

            var invertBooleanConverter = (IValueConverter)FindResource("InvertBooleanConverter");

            var topLevelGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0, 0),
                Style = (Style)FindResource("TopLevelGrid"),
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Star)
                }
            };

            var skippingIndicator = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            skippingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsSkippingTasks");
            var indicatorMessageLabel = new Label();
            indicatorMessageLabel.SetBinding(Label.TextProperty, "IndicatorMessage");
            skippingIndicator.Children.Add(indicatorMessageLabel);
            skippingIndicator.Children.Add(new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                Color = Colors.Grey,
                IsRunning = true
            });
            topLevelGrid.Children.Add(skippingIndicator);

            var mainStack = new StackLayout { Orientation = StackOrientation.Vertical };
            mainStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSkippingTasks", converter: invertBooleanConverter));

            hereIsNoItem = new StackLayout
            {
                BackgroundColor = Colors.White,
                Padding = new Thickness(5, 5),
                Margin = new Thickness(3, 3)
            };
            hereIsNoItem.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ThereIsNoItemToShowMessage", converter: (IValueConverter)FindResource("StringToBooleanConverter")));
            var noItemLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                TextColor = Colors.Red
            };
            noItemLabel.SetBinding(Label.TextProperty, "ThereIsNoItemToShowMessage");
            hereIsNoItem.Children.Add(noItemLabel);
            mainStack.Children.Add(hereIsNoItem);

            var searchAndMenuStack = new StackLayout();
            searchAndMenuStack.SetBinding(VisualElement.IsVisibleProperty, "ShowSearchBarAndMenu");

            SearchBar = new Entry
            {
                ReturnType = ReturnType.Search,
                ClearButtonVisibility = ClearButtonVisibility.WhileEditing,
                TextColor = Colors.Black,
                Placeholder = "Product",
                AutomationId = "SearchBar",
                VerticalOptions = LayoutOptions.Start,
                HeightRequest = 40,
                MinimumHeightRequest = 30,
                Margin = new Thickness(0, 10, 0, 0)
            };
            SearchBar.SetBinding(Entry.TextProperty, "SearchTerm");
            SearchBar.SetBinding(VisualElement.IsVisibleProperty, "IsApplicationSearchBarActive");
            searchAndMenuStack.Children.Add(SearchBar);

            var constrainingCategoryStack = new StackLayout { Orientation = StackOrientation.Horizontal };
            constrainingCategoryStack.SetBinding(VisualElement.IsVisibleProperty, "HasConstrainingCategory");
            var removeFilterButton = new Button
            {
                AutomationId = "RemoveFilter",
                Style = (Style)FindResource("Filter")
            };
            removeFilterButton.SetBinding(Button.TextProperty, new Binding("ConstrainingCategory.CategoryDisplayName", stringFormat: "{0} X"));
            removeFilterButton.SetBinding(Button.CommandProperty, "RemoveFilterCommand");
            constrainingCategoryStack.Children.Add(removeFilterButton);
            searchAndMenuStack.Children.Add(constrainingCategoryStack);

            var filterGrid = new Grid
            {
                Style = (Style)FindResource("FilterGrid"),
                Padding = new Thickness(0, 3),
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(GridLength.Star)
                },
                RowDefinitions =
                {
                    new RowDefinition(GridLength.Auto)
                }
            };

            var filterButton = CreateMenuButton(0);
            filterButton.ImageSource = ImageSource.FromFile("filter.png");
            filterButton.Clicked += FilterButton_OnClicked;
            filterButton.AutomationId = "FilterButton";
            filterGrid.Children.Add(filterButton);

            var extendedFilterButton = CreateMenuButton(1);
            extendedFilterButton.ImageSource = ImageSource.FromFile("cogs.png");
            extendedFilterButton.SetBinding(Button.CommandProperty, "ToggleExtendedFilterCommand");
            extendedFilterButton.AutomationId = "ExtendedFilter";
            filterGrid.Children.Add(extendedFilterButton);

            var addNewTaskButton = CreateMenuButton(3);
            addNewTaskButton.ImageSource = ImageSource.FromFile("plus1.png");
            addNewTaskButton.SetBinding(Button.CommandProperty, "AddNewTaskCommand");
            addNewTaskButton.AutomationId = "AddNewTask";
            addNewTaskButton.SetBinding(VisualElement.IsVisibleProperty, "EnableFreeItemCollection");
            filterGrid.Children.Add(addNewTaskButton);

            var menuButton = CreateMenuButton(2);
            menuButton.Text = "...";
            menuButton.AutomationId = "menu";
            menuButton.Clicked += OnActionSheetClicked;
            filterGrid.Children.Add(menuButton);

            var toggleSearchBarButton = CreateMenuButton(4);
            toggleSearchBarButton.ImageSource = ImageSource.FromFile("search.png");
            toggleSearchBarButton.SetBinding(Button.CommandProperty, "ToggleApplicationSearchBarCommand");
            toggleSearchBarButton.AutomationId = "ToggleApplicationSearchBar";
            toggleSearchBarButton.SetBinding(VisualElement.IsVisibleProperty, "HideApplicationSearchBar");
            filterGrid.Children.Add(toggleSearchBarButton);

            var devButton = CreateMenuButton(4);
            devButton.Text = "Dev";
            devButton.Clicked += Open_DevPage;
            devButton.AutomationId = "Developers";
            devButton.SetBinding(VisualElement.IsVisibleProperty, "DevButtonIsVisible");
            filterGrid.Children.Add(devButton);

            searchAndMenuStack.Children.Add(filterGrid);

            var extendedFilterStack = new StackLayout
            {
                BackgroundColor = Colors.AntiqueWhite,
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Fill
            };
            extendedFilterStack.SetBinding(VisualElement.IsVisibleProperty, "IsExtendedFilterActive");

            var showSkippedSwitch = new Switch
            {
                AutomationId = "ShowSkipped",
                VerticalOptions = LayoutOptions.Center
            };
            showSkippedSwitch.SetBinding(Switch.IsToggledProperty, "IsShowSkippedActive");
            extendedFilterStack.Children.Add(showSkippedSwitch);

            var skippedLabel = new Label { VerticalOptions = LayoutOptions.Center };
            SetTranslatedValue(skippedLabel, Label.TextProperty, "Skipped");
            extendedFilterStack.Children.Add(skippedLabel);

            var showCompletedSwitch = new Switch
            {
                AutomationId = "ShowCompleted",
                VerticalOptions = LayoutOptions.Center
            };
            showCompletedSwitch.SetBinding(Switch.IsToggledProperty, "IsShowCompletedActive");
            extendedFilterStack.Children.Add(showCompletedSwitch);

            var completedLabel = new Label { VerticalOptions = LayoutOptions.Center };
            SetTranslatedValue(completedLabel, Label.TextProperty, "Completed");
            extendedFilterStack.Children.Add(completedLabel);

            searchAndMenuStack.Children.Add(extendedFilterStack);
            mainStack.Children.Add(searchAndMenuStack);

            var batchStatusStack = new StackLayout();
            batchStatusStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowSearchBarAndMenu", converter: invertBooleanConverter));

            var reopenBatchLabel = new Label
            {
                Padding = new Thickness(20, 20, 20, 0),
                FontSize = 16
            };
            SetTranslatedValue(reopenBatchLabel, Label.TextProperty, "ReopenBatchText");
            batchStatusStack.Children.Add(reopenBatchLabel);

            var syncedLabel = new Label
            {
                Padding = new Thickness(20),
                FontSize = 16,
                TextColor = Colors.Green
            };
            SetTranslatedValue(syncedLabel, Label.TextProperty, "SuccessfullySynchronized");
            syncedLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowSyncedBatchTick");
            batchStatusStack.Children.Add(syncedLabel);

            var pleaseSynchronizeLabel = new Label
            {
                Padding = new Thickness(20),
                FontSize = 16,
                TextColor = Colors.Red
            };
            SetTranslatedValue(pleaseSynchronizeLabel, Label.TextProperty, "PleaseSynchronizeData");
            pleaseSynchronizeLabel.SetBinding(VisualElement.IsVisibleProperty, "WasChangedSinceLastUpload");
            batchStatusStack.Children.Add(pleaseSynchronizeLabel);

            var imageNotUploadedLabel = new Label
            {
                Padding = new Thickness(20),
                FontSize = 16,
                TextColor = Colors.Orange
            };
            SetTranslatedValue(imageNotUploadedLabel, Label.TextProperty, "ImageNotUploaded");
            imageNotUploadedLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowTickAndImagesNotUploaded");
            batchStatusStack.Children.Add(imageNotUploadedLabel);

            mainStack.Children.Add(batchStatusStack);

            var batchCompletionStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start,
                Orientation = StackOrientation.Vertical
            };
            batchCompletionStack.SetBinding(VisualElement.IsVisibleProperty, "ShowBatchCompletionUi");

            var finishButton = new Button
            {
                BackgroundColor = Colors.CadetBlue,
                Margin = new Thickness(1, 0, 1, 2),
                CornerRadius = 2,
                HorizontalOptions = LayoutOptions.Fill
            };
            finishButton.SetBinding(Button.CommandProperty, "TryMarkBatchAsCompletedCommand");
            SetTranslatedValue(finishButton, Button.TextProperty, "FinishMarkCompleted");
            finishButton.SetBinding(VisualElement.IsVisibleProperty, "ShowSearchBarAndMenu");
            finishButton.AutomationId = "FinishMarkCompleted";
            batchCompletionStack.Children.Add(finishButton);

            var reopenButton = new Button
            {
                BackgroundColor = Colors.CadetBlue,
                Margin = new Thickness(1, 0, 1, 0),
                CornerRadius = 2,
                HorizontalOptions = LayoutOptions.Fill
            };
            reopenButton.SetBinding(Button.CommandProperty, "MarkBatchAsIncompletedCommand");
            SetTranslatedValue(reopenButton, Button.TextProperty, "ReopenMarkIncomplete");
            reopenButton.AutomationId = "ReopenMarkIncomplete";
            batchCompletionStack.Children.Add(reopenButton);

            mainStack.Children.Add(batchCompletionStack);
            topLevelGrid.Children.Add(mainStack);

            var refreshView = new RefreshView();
            Grid.SetRow(refreshView, 1);
            refreshView.SetBinding(RefreshView.CommandProperty, "RefreshFilteredTasksCommand");
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshingTasks");

            TaskCollectionView = new CollectionView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                AutomationId = "TaskList",
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                SelectionMode = SelectionMode.Single,
                BackgroundColor = Colors.White,
                ItemsUpdatingScrollMode = ItemsUpdatingScrollMode.KeepScrollOffset,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 1 },
                ItemTemplate = new DataTemplate(CreateTaskItemView)
            };
            TaskCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("FilteredTasks", BindingMode.OneWay));
            TaskCollectionView.SelectionChanged += CollectionView_SelectionChanged;
            TaskCollectionView.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("FilteredTasks.Count", converter: (IValueConverter)FindResource("IntToVisibilityConverter")));

            refreshView.Content = TaskCollectionView;
            topLevelGrid.Children.Add(refreshView);

            INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            RegisterElementName(nameScope, "hereIsNoItem", hereIsNoItem);
            RegisterElementName(nameScope, "SearchBar", SearchBar);
            RegisterElementName(nameScope, "TaskCollectionView", TaskCollectionView);

            Content = topLevelGrid;
        }

        /// <summary>
        /// The caller sets the image or text, the command or click handler, and the visibility.
        /// </summary>
        private static Button CreateMenuButton(int column)
        {
            var button = new Button
            {
                BackgroundColor = Colors.CadetBlue,
                Margin = new Thickness(1, 0, 1, 0),
                CornerRadius = 2
            };
            Grid.SetColumn(button, column);
            return button;
        }

        private static void RegisterElementName(INameScope nameScope, string name, Element element)
        {
            nameScope.RegisterName(name, element);
            // Fills StyleId only when it is unset, so an id already given is kept.
            if (element.StyleId == null)
                element.StyleId = name;
        }

        private static void SetTranslatedValue(BindableObject target, BindableProperty property, string key)
        {
            // Called with a null service provider, the same way Translate does in the item
            // template.
            var value = new TranslateExtension { Text = key }.ProvideValue(null);
            // A translation may come back as a binding that follows language changes, or as a
            // plain value.
            if (value is BindingBase binding)
                target.SetBinding(property, binding);
            else
                target.SetValue(property, value);
        }

        private object FindResource(string key)
        {
            // Page resources are checked first, so a page style hides an application style with
            // the same key.
            if (Resources.TryGetValue(key, out var value))
                return value;
            // Returns null when neither dictionary has the key.
            if (Microsoft.Maui.Controls.Application.Current?.Resources.TryGetValue(key, out value) == true)
                return value;
            return null;
        }
    }
}
