/*
 * Binding converter whose methods only cast the incoming value to the Stretch or StretchType enum
 * and return it, so no value mapping occurs; a null value throws when unboxed.
 */
using System;

namespace VoipLiteApp.Services.Converters;

public class StretchTypeConverter : Microsoft.UI.Xaml.Data.IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        return ((Microsoft.UI.Xaml.Media.Stretch)value);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        return ((StretchType)value);
    }
}
