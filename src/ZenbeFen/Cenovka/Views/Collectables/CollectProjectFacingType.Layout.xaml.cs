/*
 * Builds in code a vertical form for collecting facings, in this order: a header with the bound
 * total, buttons to start a new or visited facing, area name, area index and facing type rows, a
 * details grid with delete and change buttons, and a list of collected facings. Each control binds
 * by path to the inherited binding context. Each section's visibility comes from its own
 * view-model flag. Pickers and read-only labels share a grid cell, and the static helpers place
 * views and create the repeated labels, captions and entries.
 */
using ZenbeFen;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;

namespace Cenovka.Views.Collectables;

/// <summary>
/// This class represents a UI containing facing type related controls and components.
/// </summary>
public partial class CollectProjectFacingType : StackLayout
{
    private Button AddNewFacingType, AddVisitedFacingType, DeleteFacing, ChangeFacing;
    private Label FacingTypeLabel, AreaNameLabel, AreaNameReadonly, AreaIndexLabel, AreaIndexReadonly, FacingTypeReadonly;
    private Picker AreNameDropdown, AreIndexDropdown, FacingTypeDropdown;
    private Entry XDimension, FacingShare, FacingTopShare, CountOfFacings, TotalStock;
    private CollectionView FacingTypesCollectionView;

    /// <summary>
    /// Needs Application.Current with an "InvertBooleanConverter" resource, because the
    /// ResourceDictionary indexer throws on a missing key. Children are stacked in the order they
    /// are added.
    /// </summary>
    private void InitializeComponent()
    {
        var invertBooleanConverter = (IValueConverter)Application.Current.Resources["InvertBooleanConverter"];

        Orientation = StackOrientation.Vertical;
        SetBinding(IsVisibleProperty, new Binding("CollectProjectFacingType"));

        // Header with the total of facings
        var headerGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(4, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(4, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star))
            },
            RowDefinitions = { new RowDefinition(GridLength.Auto) }
        };

        var facingsLabel = new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            FontAttributes = FontAttributes.Bold
        };
        facingsLabel.SetValue(Label.TextProperty, Translate("Facings"));
        Place(facingsLabel, 0, 0);
        headerGrid.Children.Add(facingsLabel);

        var totalLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center,
            HorizontalTextAlignment = TextAlignment.End
        };
        totalLabel.SetValue(Label.TextProperty, Translate("Total"));
        Place(totalLabel, 0, 1);
        headerGrid.Children.Add(totalLabel);

        var totalValueLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            VerticalTextAlignment = TextAlignment.Center
        };
        totalValueLabel.SetBinding(Label.TextProperty, new Binding("TotalFacing"));
        Place(totalValueLabel, 0, 2);
        headerGrid.Children.Add(totalValueLabel);

        Children.Add(headerGrid);

        // Buttons to start a new or a visited facing
        var addButtonsLayout = new StackLayout { Orientation = StackOrientation.Horizontal };

        AddNewFacingType = new Button
        {
            BackgroundColor = Colors.CadetBlue,
            AutomationId = "NewFacing",
            Margin = new Thickness(1, 0, 1, 0),
            CornerRadius = 2,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        AddNewFacingType.SetValue(Button.TextProperty, Translate("New"));
        AddNewFacingType.SetBinding(IsEnabledProperty, new Binding("IsAddingNewFacingTypeVisible", converter: invertBooleanConverter));
        AddNewFacingType.Clicked += TakeLocationPictureButton_OnClicked;
        addButtonsLayout.Children.Add(AddNewFacingType);

        AddVisitedFacingType = new Button
        {
            BackgroundColor = Colors.CadetBlue,
            AutomationId = "VisitedFacing",
            Margin = new Thickness(1, 0, 1, 0),
            CornerRadius = 2,
            HorizontalOptions = LayoutOptions.FillAndExpand
        };
        AddVisitedFacingType.SetValue(Button.TextProperty, Translate("Visited"));
        AddVisitedFacingType.SetBinding(IsEnabledProperty, new Binding("IsAddingNewFacingTypeVisible", converter: invertBooleanConverter));
        AddVisitedFacingType.Clicked += AddVisitedFacingButton_OnClicked;
        addButtonsLayout.Children.Add(AddVisitedFacingType);

        Children.Add(addButtonsLayout);

        // Area name
        var areaNameLayout = new StackLayout();
        areaNameLayout.SetBinding(IsVisibleProperty, new Binding("IsAddingNewFacingTypeVisible"));

        var areaNameGrid = CreateLabelValueGrid();
        areaNameGrid.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsCollectingAreaName"));

        AreaNameLabel = new Label { VerticalOptions = LayoutOptions.Center };
        Place(AreaNameLabel, 0, 0);
        AreaNameLabel.SetValue(Label.TextProperty, Translate("AreaName"));
        areaNameGrid.Children.Add(AreaNameLabel);

        AreNameDropdown = new Picker
        {
            HorizontalOptions = LayoutOptions.Fill,
            ItemDisplayBinding = new Binding("EntryLabel"),
            AutomationId = "AreNameDropdown"
        };
        AreNameDropdown.SetBinding(IsVisibleProperty, new Binding("IsChangingOrDeletingFacingVisible", converter: invertBooleanConverter));
        Place(AreNameDropdown, 0, 1);
        AreNameDropdown.SetBinding(Picker.ItemsSourceProperty, new Binding("CollectableFacingViewModel.AreaNameViewModels"));
        AreNameDropdown.SetBinding(Picker.SelectedItemProperty, new Binding("CollectableFacingViewModel.SelectedAreaName"));
        areaNameGrid.Children.Add(AreNameDropdown);

        AreaNameReadonly = CreateReadOnlyLabel("AreaNameDropdownReadOnly");
        AreaNameReadonly.SetBinding(IsVisibleProperty, new Binding("IsChangingOrDeletingFacingVisible"));
        Place(AreaNameReadonly, 0, 1);
        AreaNameReadonly.SetBinding(Label.TextProperty, new Binding("CollectableFacingViewModel.SelectedAreaName.EntryLabel"));
        areaNameGrid.Children.Add(AreaNameReadonly);

        areaNameLayout.Children.Add(areaNameGrid);
        Children.Add(areaNameLayout);

        // Area index
        var areaIndexLayout = new StackLayout();
        areaIndexLayout.SetBinding(IsVisibleProperty, new Binding("IsAddingNewFacingTypeVisible"));

        var areaIndexGrid = CreateLabelValueGrid();
        areaIndexGrid.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.ShowAreaIndexIfAreaNameIsSelected"));

        AreaIndexLabel = new Label { VerticalOptions = LayoutOptions.Center };
        Place(AreaIndexLabel, 0, 0);
        AreaIndexLabel.SetValue(Label.TextProperty, Translate("AreaIndex"));
        areaIndexGrid.Children.Add(AreaIndexLabel);

        var emptyAreaIndexLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "NoLocation"
        };
        Place(emptyAreaIndexLabel, 0, 1);
        emptyAreaIndexLabel.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsVisitedAreaIndexEmptyTextVisible"));
        emptyAreaIndexLabel.SetBinding(Label.TextProperty, new Binding("CollectableFacingViewModel.EmptyAreaIndexText"));
        areaIndexGrid.Children.Add(emptyAreaIndexLabel);

        AreIndexDropdown = new Picker
        {
            HorizontalOptions = LayoutOptions.Fill,
            ItemDisplayBinding = new Binding("EntryLabel"),
            AutomationId = "AreNameDropdown"
        };
        AreIndexDropdown.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsFacingAreaDropdownVisible"));
        Place(AreIndexDropdown, 0, 1);
        AreIndexDropdown.SetBinding(Picker.ItemsSourceProperty, new Binding("CollectableFacingViewModel.AreaIndexViewModels"));
        AreIndexDropdown.SetBinding(Picker.SelectedItemProperty, new Binding("CollectableFacingViewModel.SelectedAreaIndex"));
        areaIndexGrid.Children.Add(AreIndexDropdown);

        AreaIndexReadonly = CreateReadOnlyLabel("AreaIndexDropdownReadOnly");
        AreaIndexReadonly.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsFacingAreaIndexReadOnly"));
        Place(AreaIndexReadonly, 0, 1);
        AreaIndexReadonly.SetBinding(Label.TextProperty, new Binding("CollectableFacingViewModel.SelectedAreaIndex.EntryLabel"));
        areaIndexGrid.Children.Add(AreaIndexReadonly);

        areaIndexLayout.Children.Add(areaIndexGrid);
        Children.Add(areaIndexLayout);

        // Facing type
        var facingTypeLayout = new StackLayout();
        facingTypeLayout.SetBinding(IsVisibleProperty, new Binding("IsAddingNewFacingTypeVisible"));

        var facingTypeGrid = CreateLabelValueGrid();
        facingTypeGrid.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.ShowFacingTypeIfAreaIndexIsSelected"));

        FacingTypeLabel = new Label { VerticalOptions = LayoutOptions.Center };
        Place(FacingTypeLabel, 0, 0);
        FacingTypeLabel.SetValue(Label.TextProperty, Translate("FacingType"));
        facingTypeGrid.Children.Add(FacingTypeLabel);

        var emptyFacingTypeLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "NoLocation"
        };
        Place(emptyFacingTypeLabel, 0, 1);
        emptyFacingTypeLabel.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsVisitedFacingTypeEmptyTextVisible"));
        emptyFacingTypeLabel.SetBinding(Label.TextProperty, new Binding("CollectableFacingViewModel.EmptyFacingTypeText"));
        facingTypeGrid.Children.Add(emptyFacingTypeLabel);

        FacingTypeDropdown = new Picker
        {
            HorizontalOptions = LayoutOptions.Fill,
            ItemDisplayBinding = new Binding("EntryLabel"),
            AutomationId = "FacingTypeDropdown"
        };
        FacingTypeDropdown.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsFacingTypeDropdownVisible"));
        Place(FacingTypeDropdown, 0, 1);
        FacingTypeDropdown.SetBinding(Picker.ItemsSourceProperty, new Binding("CollectableFacingViewModel.FacingTypeViewModels"));
        FacingTypeDropdown.SetBinding(Picker.SelectedItemProperty, new Binding("CollectableFacingViewModel.SelectedFacingType"));
        facingTypeGrid.Children.Add(FacingTypeDropdown);

        FacingTypeReadonly = CreateReadOnlyLabel("FacingTypeDropdownReadOnly");
        FacingTypeReadonly.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsFacingTypeReadOnly"));
        Place(FacingTypeReadonly, 0, 1);
        FacingTypeReadonly.SetBinding(Label.TextProperty, new Binding("CollectableFacingViewModel.SelectedFacingType.EntryLabel"));
        facingTypeGrid.Children.Add(FacingTypeReadonly);

        facingTypeLayout.Children.Add(facingTypeGrid);
        Children.Add(facingTypeLayout);

        // Location, dimensions, shares, count and stock
        var detailsLayout = new StackLayout();
        detailsLayout.SetBinding(IsVisibleProperty, new Binding("IsAddingNewFacingTypeVisible"));

        var detailsGrid = new Grid
        {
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
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };
        detailsGrid.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.ShowWidthHeightDepthAndLocationIfFacingTypeSelected"));

        detailsGrid.Children.Add(CreateCaption("FacingLocation", "CollectableFacingViewModel.IsFacingLocationVisible", 0, 0, 2));

        var emptyLocationLabel = new Label
        {
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "NoLocation"
        };
        Place(emptyLocationLabel, 0, 2, 4);
        emptyLocationLabel.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsVisitedLocationEmptyTextVisible"));
        emptyLocationLabel.SetBinding(Label.TextProperty, new Binding("CollectableFacingViewModel.EmptyFacingLocationText"));
        detailsGrid.Children.Add(emptyLocationLabel);

        var locationDropdown = new Picker
        {
            HorizontalOptions = LayoutOptions.Fill,
            ItemDisplayBinding = new Binding("EntryLabel"),
            AutomationId = "FacingLocationDropdown"
        };
        Place(locationDropdown, 0, 2, 4);
        locationDropdown.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsVisitedLocationDropdownVisible"));
        locationDropdown.SetBinding(Picker.ItemsSourceProperty, new Binding("CollectableFacingViewModel.FacingLocationViewModels"));
        locationDropdown.SetBinding(Picker.SelectedItemProperty, new Binding("CollectableFacingViewModel.SelectedFacingLocation"));
        detailsGrid.Children.Add(locationDropdown);

        detailsGrid.Children.Add(CreateCaption("FacingLocation", "CollectableFacingViewModel.IsFacingLocationReadOnly", 1, 0, 2));

        var locationReadonly = CreateReadOnlyLabel("FacingLocationDropdownReadOnly");
        Place(locationReadonly, 1, 2, 4);
        locationReadonly.SetBinding(IsVisibleProperty, new Binding("CollectableFacingViewModel.IsFacingLocationReadOnly"));
        locationReadonly.SetBinding(Label.TextProperty, new Binding("CollectableFacingViewModel.SelectedFacingLocation.EntryLabel"));
        detailsGrid.Children.Add(locationReadonly);

        detailsGrid.Children.Add(CreateCaption("Width", "CollectableFacingViewModel.AreXYZDimensionsVisible", 2, 0));
        XDimension = CreateNumericEntry("XDimension", "CollectableFacingViewModel.AreXYZDimensionsVisible", "CollectableFacingViewModel.FacingWidthString", 2, 1);
        detailsGrid.Children.Add(XDimension);

        detailsGrid.Children.Add(CreateCaption("Height", "CollectableFacingViewModel.AreXYZDimensionsVisible", 2, 2));
        detailsGrid.Children.Add(CreateNumericEntry("YDimension", "CollectableFacingViewModel.AreXYZDimensionsVisible", "CollectableFacingViewModel.FacingHeightString", 2, 3));

        detailsGrid.Children.Add(CreateCaption("Depth", "CollectableFacingViewModel.AreXYZDimensionsVisible", 2, 4));
        detailsGrid.Children.Add(CreateNumericEntry("ZDimension", "CollectableFacingViewModel.AreXYZDimensionsVisible", "CollectableFacingViewModel.FacingDepthString", 2, 5));

        detailsGrid.Children.Add(CreateCaption("FacingShare", "CollectableFacingViewModel.IsCollectingFacingShare", 3, 0, 2));
        FacingShare = CreateNumericEntry("FacingShare", "CollectableFacingViewModel.IsCollectingFacingShare", "CollectableFacingViewModel.CF_FacingShareString", 3, 2);
        detailsGrid.Children.Add(FacingShare);

        detailsGrid.Children.Add(CreateCaption("FacingTopShare", "CollectableFacingViewModel.IsCollectingFacingTopShare", 3, 3, 2));
        FacingTopShare = CreateNumericEntry("FacingTopShare", "CollectableFacingViewModel.IsCollectingFacingTopShare", "CollectableFacingViewModel.CF_FacingTopShareString", 3, 5);
        detailsGrid.Children.Add(FacingTopShare);

        detailsGrid.Children.Add(CreateCaption("CountOfFacings", "CollectableFacingViewModel.IsCollectingCountOfFacings", 4, 0, 2));
        CountOfFacings = CreateNumericEntry("CountOfFacings", "CollectableFacingViewModel.IsCollectingCountOfFacings", "CollectableFacingViewModel.CF_CountOfFacings", 4, 2);
        detailsGrid.Children.Add(CountOfFacings);

        detailsGrid.Children.Add(CreateCaption("TotalStock", "CollectableFacingViewModel.IsCollectingTotalStock", 4, 3, 2));
        TotalStock = CreateNumericEntry("TotalStock", "CollectableFacingViewModel.IsCollectingTotalStock", "CollectableFacingViewModel.CF_TotalStock", 4, 5);
        detailsGrid.Children.Add(TotalStock);

        detailsLayout.Children.Add(detailsGrid);

        DeleteFacing = new Button
        {
            BackgroundColor = Colors.CadetBlue,
            Margin = new Thickness(1, 0, 1, 0),
            CornerRadius = 2
        };
        DeleteFacing.SetBinding(IsVisibleProperty, new Binding("IsChangingOrDeletingFacingVisible", converter: invertBooleanConverter));
        DeleteFacing.SetValue(Button.TextProperty, Translate("DeleteFacing"));
        DeleteFacing.SetBinding(Button.CommandProperty, new Binding("ClearOrChangeCollectableFacingViewModelCommand"));
        detailsLayout.Children.Add(DeleteFacing);

        ChangeFacing = new Button
        {
            BackgroundColor = Colors.CadetBlue,
            Margin = new Thickness(1, 0, 1, 0),
            CornerRadius = 2
        };
        ChangeFacing.SetBinding(IsVisibleProperty, new Binding("IsChangingOrDeletingFacingVisible"));
        ChangeFacing.SetValue(Button.TextProperty, Translate("ChangeFacing"));
        ChangeFacing.SetBinding(Button.CommandProperty, new Binding("ClearOrChangeCollectableFacingViewModelCommand"));
        detailsLayout.Children.Add(ChangeFacing);

        Children.Add(detailsLayout);

        // Collected facings
        FacingTypesCollectionView = new CollectionView { AutomationId = "FacingTypesCollectionView" };
        FacingTypesCollectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("CollectableFacingViewModels"));
        FacingTypesCollectionView.SetBinding(HeightRequestProperty, new Binding("RowHeight"));
        FacingTypesCollectionView.ItemTemplate = new DataTemplate(LoadDataTemplate);
        Children.Add(FacingTypesCollectionView);
    }

    /// <summary>
    /// One row per collected facing: its type, location and width (the width is what the total
    /// adds up), then its area name and index, and a separator line.
    /// </summary>
    private static object LoadDataTemplate()
    {
        // Uses the same 4:4:2 star columns as the header grid, so each row's width column lines up
        // under the total value.
        var rowGrid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(4, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(4, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(2, GridUnitType.Star))
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto)
            }
        };

        rowGrid.Children.Add(CreateRowLabel("SelectedFacingType.EntryLabel", 0, 0, FontAttributes.Bold));
        rowGrid.Children.Add(CreateRowLabel("SelectedFacingLocation.EntryLabel", 0, 1));
        rowGrid.Children.Add(CreateRowLabel("FacingWidth", 0, 2));
        rowGrid.Children.Add(CreateRowLabel("SelectedAreaName.EntryLabel", 1, 0));
        rowGrid.Children.Add(CreateRowLabel("SelectedAreaIndex.EntryLabel", 1, 1));

        var separator = new BoxView
        {
            Margin = new Thickness(0, 5, 0, 0),
            HeightRequest = 1,
            BackgroundColor = Colors.Gray
        };
        // Spans all three columns on the third row, so one line divides each item.
        Place(separator, 2, 0, 3);
        rowGrid.Children.Add(separator);

        return rowGrid;
    }

    /// <summary>
    /// The path is resolved against each item of the collection view, not the page's context.
    /// </summary>
    private static Label CreateRowLabel(string textPath, int row, int column, FontAttributes fontAttributes = FontAttributes.None)
    {
        var label = new Label { VerticalOptions = LayoutOptions.Center, FontAttributes = fontAttributes };
        Place(label, row, column);
        label.SetBinding(Label.TextProperty, new Binding(textPath));
        return label;
    }

    private static object Translate(string key)
    {
        // The text is resolved once with no service provider and then set as a plain value, not
        // bound.
        return new TranslateExtension { Text = key }.ProvideValue(null);
    }

    private static void Place(View view, int row, int column, int columnSpan = 1)
    {
        Grid.SetRow(view, row);
        Grid.SetColumn(view, column);
        // The default span is already 1, so a span of 1, 0 or less leaves it unchanged.
        if (columnSpan > 1)
        {
            Grid.SetColumnSpan(view, columnSpan);
        }
    }

    private static Grid CreateLabelValueGrid()
    {
        // Gives the caption 30% of the width and the value 70%.
        return new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(3, GridUnitType.Star)),
                new ColumnDefinition(new GridLength(7, GridUnitType.Star))
            },
            RowDefinitions = { new RowDefinition(GridLength.Auto) }
        };
    }

    private static Label CreateReadOnlyLabel(string automationId)
    {
        return new Label
        {
            FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
            FontAttributes = FontAttributes.Bold,
            HorizontalOptions = LayoutOptions.Fill,
            AutomationId = automationId
        };
    }

    private static Label CreateCaption(string textKey, string visibilityPath, int row, int column, int columnSpan = 1)
    {
        var label = new Label { VerticalOptions = LayoutOptions.Center };
        Place(label, row, column, columnSpan);
        label.SetBinding(IsVisibleProperty, new Binding(visibilityPath));
        label.SetValue(Label.TextProperty, Translate(textKey));
        return label;
    }

    /// <summary>
    /// Entry.Text binds two-way by default, so typed digits flow back into the view model's string
    /// property.
    /// </summary>
    private static Entry CreateNumericEntry(string automationId, string visibilityPath, string textPath, int row, int column)
    {
        var entry = new Entry
        {
            Keyboard = Keyboard.Numeric,
            WidthRequest = 50,
            HeightRequest = 50,
            AutomationId = automationId
        };
        Place(entry, row, column);
        entry.SetBinding(IsVisibleProperty, new Binding(visibilityPath));
        entry.SetBinding(Entry.TextProperty, new Binding(textPath));
        return entry;
    }
}
