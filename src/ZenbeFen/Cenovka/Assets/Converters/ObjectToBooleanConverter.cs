using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    /// <summary>
    /// Any non-null value gives true and null gives false, swapped when InvertConversion is set.
    /// </summary>
    public class ObjectToBooleanConverter : IValueConverter
    {
        public bool InvertConversion { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = value != null;
            if (InvertConversion)
                result = !result;
            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
