/*
 * Binding converter that flips a Visibility in both directions, Visible to Collapsed and anything
 * else to Visible; the value must be a boxed Visibility, because the unboxing cast throws on null
 * or on other types.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace VoipLiteApp.Services.Converters;

public class InvertVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (((Visibility)value) == Visibility.Visible)
            return Visibility.Collapsed;
        return Visibility.Visible;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        if (((Visibility)value) == Visibility.Visible)
            return Visibility.Collapsed;
        return Visibility.Visible;
    }
}
