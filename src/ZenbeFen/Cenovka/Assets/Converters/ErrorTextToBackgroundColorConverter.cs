/*
 * Turns a bound error message into a background colour: text with any non-whitespace character
 * gives light pink, while null, empty, whitespace-only or non-string values give transparent;
 * ConvertBack returns null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters;

public class ErrorTextToBackgroundColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is String strValue)
        {
            return string.IsNullOrWhiteSpace(strValue) ? Colors.Transparent : ErrorBackgroundColor;
        }
        return Colors.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }

    static Color ErrorBackgroundColor = Colors.LightPink;
}
