using Cenovka.CrossStack.Shared;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using NLog;

namespace ZenbeFen.Views;
public partial class ActiveBatchPage: ContentPage
{
    /// <summary>
    /// Builds the template for one task row: a SwipeView whose left swipe completes and right swipe
    /// skips the item, wrapping a six-row grid. Command paths start at "ActiveBatchViewModel."
    /// because the row's binding context is the item itself, so commands are reached through a
    /// property on the item.
    /// </summary>
    private object CreateTaskItemView()
    {
        var swipeView = new SwipeView { Threshold = 100d };
        swipeView.SwipeChanging += SwipeView_SwipeChanging;
        swipeView.SwipeEnded += SwipeView_SwipeEnded;

        // Execute mode runs the command as soon as the swipe passes the threshold, with no item
        // left open to tap.
        var skipItems = new SwipeItems { Mode = SwipeMode.Execute };
        var skipItem = new SwipeItem { BackgroundColor = Colors.DarkRed };
        skipItem.SetValue(MenuItem.TextProperty, Translate("Skip"));
        skipItem.SetBinding(MenuItem.CommandProperty, "ActiveBatchViewModel.TryToSkipItemCommand");
        // Passes the bound item itself as the command parameter, so the command knows which row
        // was swiped.
        skipItem.SetBinding(MenuItem.CommandParameterProperty, ".");
        skipItems.Add(skipItem);
        swipeView.RightItems = skipItems;

        var completeItems = new SwipeItems { Mode = SwipeMode.Execute };
        var completeItem = new SwipeItem { BackgroundColor = Colors.DarkGreen };
        completeItem.SetValue(MenuItem.TextProperty, Translate("Complete"));
        completeItem.SetBinding(MenuItem.CommandProperty, "ActiveBatchViewModel.TryToCompleteItemCommand");
        completeItem.SetBinding(MenuItem.CommandParameterProperty, ".");
        completeItems.Add(completeItem);
        swipeView.LeftItems = completeItems;

        var grid = new Grid
        {
            MinimumHeightRequest = 60d,
            Padding = new Thickness(5d, 2d),
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Style = GetStyle("ItemGrid"),
        };
        grid.SetBinding(VisualElement.BackgroundColorProperty,
            new Binding("CollectionStatus", converter: GetConverter("TaskStatusToBackgroundColorConverter")));
        // The tap recognizer is added only on Android; other platforms get no tap handling on the
        // row.
        if (DeviceInfo.Platform == DevicePlatform.Android)
        {
            grid.GestureRecognizers.Add((IGestureRecognizer)FindResource("EnableSelectionTapGestureRecognizer"));
        }
        // Six auto-height rows, one per section set below with Grid.SetRow (0 header to 5
        // collection number). Adding a section means adding a row here.
        for (int i = 0; i < 6; i++)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }

        var headerStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Horizontal,
            Style = GetStyle("MainTaskInfo"),
        };
        Grid.SetRow(headerStack, 0);

        var descriptionLabel = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Style = GetStyle("MainItemInfo"),
        };
        descriptionLabel.SetBinding(Label.TextProperty, "SkuDescriptionVolumeUnit");
        headerStack.Children.Add(descriptionLabel);

        var noBarcodeImage = new Image
        {
            Source = ImageSource.FromFile("no_barcode.png"),
            HorizontalOptions = LayoutOptions.End,
            Style = GetStyle("BarcodeImage"),
        };
        // The two barcode images are complementary: exactly one shows, depending on whether
        // SkuPrimaryEan converts to true or false. Keep both converters paired if either changes.
        noBarcodeImage.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("SkuPrimaryEan", converter: GetConverter("StringToBooleanInvertedConverter")));
        headerStack.Children.Add(noBarcodeImage);

        var barcodeImage = new Image
        {
            Source = ImageSource.FromFile("barcode.png"),
            HorizontalOptions = LayoutOptions.End,
            Style = GetStyle("BarcodeImage"),
        };
        barcodeImage.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("SkuPrimaryEan", converter: GetConverter("StringToBooleanConverter")));
        headerStack.Children.Add(barcodeImage);
        grid.Children.Add(headerStack);

        var categoryLabel = new Label { Style = GetStyle("AdditionalItemInfo") };
        Grid.SetRow(categoryLabel, 1);
        categoryLabel.SetBinding(Label.TextProperty, "SkuCategoryL3");
        // Page-wide display switches come from the view model, while IsTaskCollectionNumberVisible
        // is read from the item, so it can differ per row.
        categoryLabel.SetBinding(VisualElement.IsVisibleProperty, "ActiveBatchViewModel.ShowCategoryLabel");
        grid.Children.Add(categoryLabel);

        var pricesStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Horizontal,
            Style = GetStyle("AdditionalItemInfoStack"),
        };
        Grid.SetRow(pricesStack, 2);
        pricesStack.SetBinding(VisualElement.IsVisibleProperty, "ActiveBatchViewModel.ShowPricesInTaskOverview");

        var actualPriceCaption = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Style = GetStyle("AdditionalItemInfo"),
        };
        actualPriceCaption.SetValue(Label.TextProperty, Translate("ActualPrice"));
        pricesStack.Children.Add(actualPriceCaption);

        var actualPriceLabel = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Style = GetStyle("AdditionalItemInfo"),
        };
        actualPriceLabel.SetBinding(Label.TextProperty, "SkuActualPrice");
        // The same SkuActualPrice is shown by two labels so a promo price can use a different
        // layout and carry the blue "*" mark. Only one of the two is visible for a given
        // CF_IsPromoPrice value.
        actualPriceLabel.SetBinding(VisualElement.IsVisibleProperty,
            new Binding("CF_IsPromoPrice", converter: GetConverter("InvertBooleanConverter")));
        pricesStack.Children.Add(actualPriceLabel);

        var promoPriceLabel = new Label
        {
            HorizontalOptions = LayoutOptions.Start,
            Style = GetStyle("AdditionalItemInfo"),
        };
        promoPriceLabel.SetBinding(Label.TextProperty, "SkuActualPrice");
        promoPriceLabel.SetBinding(VisualElement.IsVisibleProperty, "CF_IsPromoPrice");
        pricesStack.Children.Add(promoPriceLabel);

        var promoMarkLabel = new Label
        {
            Text = "*",
            TextColor = Colors.Blue,
            HorizontalOptions = LayoutOptions.StartAndExpand,
        };
        promoMarkLabel.SetBinding(VisualElement.IsVisibleProperty, "CF_IsPromoPrice");
        pricesStack.Children.Add(promoMarkLabel);

        var regularPriceCaption = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Style = GetStyle("AdditionalItemInfo"),
        };
        regularPriceCaption.SetValue(Label.TextProperty, Translate("RegularPrice"));
        pricesStack.Children.Add(regularPriceCaption);

        var regularPriceLabel = new Label
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            Style = GetStyle("AdditionalItemInfo"),
        };
        regularPriceLabel.SetBinding(Label.TextProperty, "SkuRegularPrice");
        pricesStack.Children.Add(regularPriceLabel);
        grid.Children.Add(pricesStack);

        var supplierLabel = new Label { Style = GetStyle("AdditionalItemInfo") };
        Grid.SetRow(supplierLabel, 3);
        supplierLabel.SetBinding(Label.TextProperty, "SkuSupplierName");
        supplierLabel.SetBinding(VisualElement.IsVisibleProperty, "ActiveBatchViewModel.ShowSupplier");
        grid.Children.Add(supplierLabel);

        var noteAndEanLabel = new Label { Style = GetStyle("AdditionalItemInfo") };
        Grid.SetRow(noteAndEanLabel, 4);
        noteAndEanLabel.SetBinding(Label.TextProperty, "SkuNoteAndEan");
        noteAndEanLabel.SetBinding(VisualElement.IsVisibleProperty, "ActiveBatchViewModel.ShowEanAndNote");
        grid.Children.Add(noteAndEanLabel);

        var collectionNumberStack = new StackLayout
        {
            HorizontalOptions = LayoutOptions.FillAndExpand,
            Orientation = StackOrientation.Horizontal,
            Style = GetStyle("MainTaskInfo"),
        };
        Grid.SetRow(collectionNumberStack, 5);
        collectionNumberStack.SetBinding(VisualElement.IsVisibleProperty, "IsTaskCollectionNumberVisible");

        var collectionNumberCaption = new Label { Style = GetStyle("MainItemInfo") };
        collectionNumberCaption.SetValue(Label.TextProperty, Translate("TaskCollectionNumber"));
        collectionNumberStack.Children.Add(collectionNumberCaption);

        var collectionNumberLabel = new Label { Style = GetStyle("MainItemInfo") };
        collectionNumberLabel.SetBinding(Label.TextProperty, "CF_TaskCollectionNumber");
        collectionNumberStack.Children.Add(collectionNumberLabel);
        grid.Children.Add(collectionNumberStack);

        swipeView.Content = grid;
        return swipeView;
    }

    /// <summary>
    /// Resolves a localized string through the same markup extension used in XAML. It is called
    /// with a null service provider, so it must not depend on one.
    /// </summary>
    private static object Translate(string key)
    {
        return new TranslateExtension { Text = key }.ProvideValue(null);
    }

    /// <summary>
    /// The cast throws if the resource under the key is not a Style.
    /// </summary>
    private Style GetStyle(string key)
    {
        return (Style)FindResource(key);
    }

    /// <summary>
    /// The cast throws if the resource under the key is not an IValueConverter.
    /// </summary>
    private IValueConverter GetConverter(string key)
    {
        return (IValueConverter)FindResource(key);
    }
}
