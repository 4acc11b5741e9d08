/*
 * Maps a bound boolean to a text colour: true gives gray and anything else gives dark goldenrod,
 * with InvertConversion swapping the two outcomes.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    public class TaskCategoryViewModelToColorConverter : IValueConverter
    {
        public bool InvertConversion
        {
            get;set;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value counts as false here.
            bool result = (value as bool?) == true;
            // Inversion also applies to null and non-bool input, which then gives gray.
            if (InvertConversion) result = !result;
            return result ? Colors.Gray : Colors.DarkGoldenrod; 
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
