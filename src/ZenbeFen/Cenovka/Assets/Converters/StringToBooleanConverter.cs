using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    /// <summary>
    /// Text with at least one non-whitespace character gives true; null, empty, whitespace-only
    /// and non-string values give false. InvertConversion swaps the result.
    /// </summary>
    public class StringToBooleanConverter : IValueConverter
    {
        public bool InvertConversion { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var hasText = !string.IsNullOrWhiteSpace(value as string);
            if (InvertConversion)
                hasText = !hasText;
            return hasText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
