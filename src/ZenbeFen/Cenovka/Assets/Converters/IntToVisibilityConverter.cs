/*
 * Turns an int into a show or hide boolean: true when the count is greater than Threshold, then
 * flipped if InvertConversion is set.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    public class IntToVisibilityConverter : IValueConverter
    {
        public int Threshold { get; set; } = 0;
        public bool InvertConversion { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not an int, null included, returns true even when InvertConversion
            // is set.
            if (!(value is int count)) return true;

            // With the default Threshold of 0, a count of 0 gives false and a count of 3 gives
            // true.
            var shouldShow = count > Threshold;
            if (InvertConversion)
                shouldShow = !shouldShow;
            return shouldShow;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo languaculturege)
        {
            throw new System.NotSupportedException();
        }
    }
}
