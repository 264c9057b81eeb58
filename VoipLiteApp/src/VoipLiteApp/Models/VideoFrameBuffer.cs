using Windows.Graphics.DirectX;

namespace VoipLiteApp.Models;

/// <summary>One frame's pixels and layout, as DoubleBuffer writes and the renderer reads it.</summary>
public class VideoFrameBuffer
{
    public byte[]? Buffer { get; private set; }
    public int Width { get; set; }
    public int Height { get; set; }
    public int DataLength { get; set; }
    public DirectXPixelFormat Format { get; set; } = DirectXPixelFormat.R8G8B8A8UIntNormalized;
    public int Rotation { get; set; }
    public bool ReadyToRead { get; set; }

    /// <summary>Makes room for at least length bytes; a buffer large enough is kept.</summary>
    public void ResizeBuffer(int length)
    {
        if (Buffer == null || Buffer.Length < length)
            Buffer = new byte[length];
    }
}
