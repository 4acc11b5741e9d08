/*
 * Builds the per-item view for a list of characteristics: a vertical stack holding a one-column
 * grid with a localized heading, the item's bound Description, and a thin gray divider.
 */
using ZenbeFen;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Graphics;
using Microsoft.Extensions.Logging;
using NLog;
using System;

namespace Cenovka.Views.Collectables;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CollectCharacteristics : StackLayout
{
	private readonly string _cultureForParse;

	private static DataTemplate CreateCharacteristicTemplate()
	{
		// The factory lambda runs for each item the list realizes, so every item gets its own new
		// set of controls.
		return new DataTemplate(() =>
		{
			var container = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				AutomationId = "CollectionView"
			};

			// One star-width column fills the available width, and the three auto-height rows
			// stack heading, description and divider.
			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			var titleLabel = new Label { VerticalOptions = LayoutOptions.Center };
			titleLabel.SetValue(Label.TextProperty, new TranslateExtension { Text = "Description" }.ProvideValue(null));
			grid.Add(titleLabel, 0, 0);

			var descriptionLabel = new Label
			{
				VerticalOptions = LayoutOptions.Center,
				AutomationId = "SelectedAreaNameLabel"
			};
			// The path is resolved against each item's BindingContext, which the list assigns per
			// item.
			descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
			grid.Add(descriptionLabel, 0, 1);

			// The 5-unit top margin and 1-unit height draw a gap, then a hairline under the
			// description.
			var separator = new BoxView
			{
				Margin = new Thickness(0, 5, 0, 0),
				HeightRequest = 1,
				BackgroundColor = Colors.Gray,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			grid.Add(separator, 0, 2);

			container.Children.Add(grid);
			return container;
		});
	}
}
