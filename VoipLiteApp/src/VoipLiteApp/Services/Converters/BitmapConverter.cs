/*
 * Turns a System.Drawing bitmap into a WinUI BitmapImage by PNG-encoding it into memory and
 * decoding that stream at the requested pixel height.
 */
using System.Drawing.Imaging;
using System.IO;
using Microsoft.UI.Xaml.Media.Imaging;

namespace VoipLiteApp.Services.Converters;

public static class BitmapConverter
{
    public static BitmapImage ToBitmapImage(this System.Drawing.Bitmap bmp, int decodePixelHeight)
    {
        BitmapImage image = new BitmapImage
        {
            DecodePixelHeight = decodePixelHeight
        };
        using (var memory = new MemoryStream())
        {
            bmp.Save(memory, ImageFormat.Png);
            // Save leaves the stream position at the end, so rewinding lets SetSource read the PNG
            // from its start.
            memory.Position = 0;
            image.SetSource(memory.AsRandomAccessStream());
        }

        return image;
    }
}
