/*
 * Defines scaling modes with the same names and numbers as the XAML Stretch enumeration.
 */
namespace VoipLiteApp.Services.Converters
{
    public enum StretchType
    {
        None = 0,
        Fill = 1,
        Uniform = 2,
        UniformToFill = 3,
    }
}
