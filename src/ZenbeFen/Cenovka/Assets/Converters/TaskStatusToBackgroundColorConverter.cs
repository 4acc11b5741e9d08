/*
 * Picks a background colour from a TaskCollectionStatus: light green for Completed,
 * IncompleteColor for Incomplete, light gray for Skipped, and transparent otherwise; ConvertBack
 * returns null.
 */
using System;
using System.Globalization;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls;
using Cenovka.ViewModels;

namespace Cenovka.Assets.Converters;

public class TaskStatusToBackgroundColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is TaskCollectionStatus status)
        {
            switch (status)
            {
                case TaskCollectionStatus.Completed:
                    return Colors.LightGreen;
                case TaskCollectionStatus.Incomplete:
                    return IncompleteColor;
                case TaskCollectionStatus.Skipped:
                    return Colors.LightGray;
                default:
                    // Reached by enum values other than these three, such as an undefined number
                    // cast to TaskCollectionStatus.
                    return Colors.Transparent;
            }
        }
        // A null or non-status value also gives transparent.
        return Colors.Transparent;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return null;
    }

    static Color IncompleteColor = Color.FromArgb("#FFDB9C");
}
