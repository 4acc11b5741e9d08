using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    /// <summary>
    /// Only true gives true; false, null and non-bool values give false. InvertConversion swaps the
    /// result, so the inverted converter shows an element while the flag is not true.
    /// </summary>
    public class NullableBooleanConverter : IValueConverter
    {
        public bool InvertConversion { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = (value as bool?) == true;
            if (InvertConversion)
                result = !result;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value, targetType, parameter, culture);
        }
    }
}
