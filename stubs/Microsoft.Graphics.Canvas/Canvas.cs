// Stand-in for Win2D (Microsoft.Graphics.Canvas, a GPU renderer; not rebuilt): swap chains and
// bitmaps keep their sizes and formats, and nothing is drawn. Only the members the program uses.
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;
using Windows.Graphics.DirectX;
using Windows.UI;

namespace Microsoft.Graphics.Canvas
{
    public enum CanvasAlphaMode
    {
        Premultiplied,
        Ignore,
    }

    public enum CanvasImageInterpolation
    {
        Linear,
    }

    public enum CanvasSwapChainRotation
    {
        None,
        Rotate90,
        Rotate180,
        Rotate270,
    }

    public sealed class CanvasDevice
    {
        private static readonly CanvasDevice s_shared = new CanvasDevice();

        public static CanvasDevice GetSharedDevice() => s_shared;
    }

    public sealed class CanvasSwapChain : IDisposable
    {
        public CanvasSwapChain(CanvasDevice device, float width, float height, float dpi)
            : this(device, width, height, dpi, DirectXPixelFormat.B8G8R8A8UIntNormalized, 2, CanvasAlphaMode.Premultiplied)
        {
        }

        /// <summary>
        /// The device, buffer count and alpha mode are dropped here, where Win2D keeps the last two
        /// as BufferCount and AlphaMode.
        /// </summary>
        public CanvasSwapChain(CanvasDevice device, float width, float height, float dpi, DirectXPixelFormat format, int bufferCount, CanvasAlphaMode alphaMode)
        {
            Size = new Size(width, height);
            Dpi = dpi;
            Format = format;
        }

        public Size Size { get; }
        public float Dpi { get; }
        public DirectXPixelFormat Format { get; }
        public CanvasSwapChainRotation Rotation { get; set; }

        /// <summary>
        /// The session draws nothing, where Win2D clears the back buffer to clearColor and draws
        /// into it.
        /// </summary>
        public CanvasDrawingSession CreateDrawingSession(Color clearColor) => new CanvasDrawingSession();

        public void Present(int syncInterval)
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class CanvasDrawingSession : IDisposable
    {
        public void Clear(Color color)
        {
        }

        public void DrawImage(CanvasBitmap image, System.Numerics.Vector2 offset, Rect sourceRectangle, float opacity, CanvasImageInterpolation interpolation)
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class CanvasBitmap : IDisposable
    {
        private CanvasBitmap(int width, int height, DirectXPixelFormat format)
        {
            Bounds = new Rect(0, 0, width, height);
            Format = format;
        }

        /// <summary>
        /// The bytes are ignored here and in SetPixelBytes, where Win2D copies them into the
        /// bitmap.
        /// </summary>
        public static CanvasBitmap CreateFromBytes(CanvasDevice device, byte[] bytes, int widthInPixels, int heightInPixels, DirectXPixelFormat format)
        {
            return new CanvasBitmap(widthInPixels, heightInPixels, format);
        }

        public Rect Bounds { get; }
        public DirectXPixelFormat Format { get; }

        public void SetPixelBytes(byte[] bytes)
        {
        }

        public void Dispose()
        {
        }
    }
}

namespace Microsoft.Graphics.Canvas.UI.Xaml
{
    /// <summary>A XAML element that shows a swap chain; here it only holds it.</summary>
    public sealed class CanvasSwapChainPanel : Grid
    {
        public CanvasSwapChain SwapChain { get; set; }

        public void RemoveFromVisualTree()
        {
            SwapChain = null;
        }
    }
}
