/*
 * Maps a PromoTypeViewModel to whether its RequiresNumericField is true, optionally inverted.
 * ConvertBack returns null.
 */
using Cenovka.ViewModels;
using System;
using System.Globalization;
using Microsoft.Maui.Controls;

namespace Cenovka.Assets.Converters
{
    public class PromoTypeViewModelToBooleanConverter : IValueConverter
    {
        public bool InvertConversion { get; set; } = false;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or one that is not a PromoTypeViewModel, counts as false, so with
            // InvertConversion it becomes true.
            bool requiresNumericValue = (value as PromoTypeViewModel)?.RequiresNumericField == true;
            if (InvertConversion)
                requiresNumericValue = !requiresNumericValue;
            return requiresNumericValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
