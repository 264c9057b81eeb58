/*
 * Binding converter that inverts the boolean mapping: true collapses the element, while false,
 * null or a non-bool value shows it; converting back gives false only for Visible and true for
 * everything else.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace VoipLiteApp.Services.Converters;

public class InvertBooleanToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is bool && (bool)value)
            return Visibility.Collapsed;
        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        if (value is Visibility && (Visibility)value == Visibility.Visible)
            return false;
        return true;
    }
}
