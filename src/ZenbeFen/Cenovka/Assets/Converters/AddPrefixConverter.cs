using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    /// <summary>
    /// Puts the converter parameter in front of the value's text; a null value gives null.
    /// </summary>
    public class AddPrefixConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            return $"{parameter}{value}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
