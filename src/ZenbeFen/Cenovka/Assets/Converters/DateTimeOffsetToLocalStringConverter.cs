/*
 * Formats a bound DateTimeOffset as text in the device's local time zone, for one-way display. A
 * non-blank string parameter replaces the default "f" format, and ConvertBack always returns null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    public class DateTimeOffsetToLocalStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = "f";
            if (parameter is string customFormat && !string.IsNullOrWhiteSpace(customFormat))
                format = customFormat;
            
            // Any value that is not a DateTimeOffset, null included, gives null rather than an
            // empty string.
            var dt = value as DateTimeOffset?;
            if(!dt.HasValue) return null;
            var local = dt.Value.ToLocalTime();
            return local.ToString(format);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
