/*
 * Binding converter that maps true to Visible and anything else, including null or a non-bool
 * value, to Collapsed; converting back yields true only for Visible.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace VoipLiteApp.Services.Converters;

public class BooleanToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is bool && (bool) value)
            return Visibility.Visible;
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        if(value is Visibility && (Visibility)value == Visibility.Visible)
            return true;
        return false;
    }
}
