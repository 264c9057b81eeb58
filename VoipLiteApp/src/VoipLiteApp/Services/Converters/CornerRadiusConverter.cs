/*
 * Binding converter that turns a boxed double into a uniform CornerRadius, so 8.0 gives 8 on all
 * four corners; converting back returns only the top-left radius, and a non-double value such as a
 * boxed int throws on the cast.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace VoipLiteApp.Services.Converters;

public class CornerRadiusConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return new CornerRadius((double)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        return ((CornerRadius)value).TopLeft;
    }
}
