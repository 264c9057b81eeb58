/*
 * Hands video frames from a producer to a renderer through two VideoFrameBuffer objects. WriteData
 * copies a frame into the writing buffer and flags it ready, and SwapBuffer exchanges the two
 * buffers. The renderer then reads size, format and bytes from the reading buffer and calls
 * RenderDone to clear its flag. Writes and swaps share one lock, so a swap cannot land in the
 * middle of a copy; the reading accessors do not take that lock.
 */
using System;
using System.Runtime.InteropServices;
using Windows.Graphics.DirectX;
using Windows.Graphics.Imaging;

namespace VoipLiteApp.Models;

public class DoubleBuffer
{
    public DoubleBuffer()
    {
        _bufferLock = new object();

        _bufferWriting = new VideoFrameBuffer();
        _bufferReading = new VideoFrameBuffer();
    }

    ~DoubleBuffer()
    {
        _bufferWriting = null;
        _bufferReading = null;
    }

    /// <summary>
    /// Copies length bytes from unmanaged memory, so length must not exceed what the pointer holds.
    /// A null pointer is ignored and leaves the previously written frame and its ready flag as they
    /// were.
    /// </summary>
    public void WriteData(IntPtr frame, int width, int height, int length,
                          DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
    {
        lock (_bufferLock)
        {
            if (frame == IntPtr.Zero)
                return;

            _bufferWriting.ResizeBuffer(length);

            _bufferWriting.Width = width;
            _bufferWriting.Height = height;
            // Marshal.Copy fills the buffer from index 0.
            Marshal.Copy(frame, _bufferWriting.Buffer!, 0, length);
            _bufferWriting.DataLength = length;
            _bufferWriting.Format = format;
            _bufferWriting.Rotation = rotation;

            // Set last, after every field is filled; once SwapBuffer moves this buffer to the
            // reading side, this is the flag ReadyToRead reports.
            _bufferWriting.ReadyToRead = true;
        }
    }

    /// <summary>
    /// Array overload of the same write. A null array is ignored, and Array.Copy throws if length
    /// exceeds the source array's length.
    /// </summary>
    public void WriteData(byte[]? frame, int width, int height, int length,
                          DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
    {
        lock (_bufferLock)
        {
            if (frame == null)
                return;

            _bufferWriting.ResizeBuffer(length);

            _bufferWriting.Width = width;
            _bufferWriting.Height = height;
            Array.Copy(frame, _bufferWriting.Buffer!, length);
            _bufferWriting.DataLength = length;
            _bufferWriting.Format = format;
            _bufferWriting.Rotation = rotation;

            _bufferWriting.ReadyToRead = true;
        }
    }

    public bool ReadyToRender() => ReadyToRead();

    public bool ReadyToRead() => _bufferReading.ReadyToRead;

    public int Width() => _bufferReading.Width;

    public int Height() => _bufferReading.Height;

    public DirectXPixelFormat Format() => _bufferReading.Format;

    public VideoFrameBuffer ReadBuffer() => _bufferReading;

    public void RenderDone() => _bufferReading.ReadyToRead = false;

    /// <summary>
    /// Example: after WriteData sets the writing buffer's flag, a swap moves that buffer to the
    /// reading side, so ReadyToRead returns true until RenderDone clears it. The former reading
    /// buffer becomes the next write target.
    /// </summary>
    public void SwapBuffer()
    {
        lock (_bufferLock)
        {
            (_bufferWriting, _bufferReading) = (_bufferReading, _bufferWriting);
        }
    }

    private readonly object _bufferLock;
    private                VideoFrameBuffer? _bufferWriting;
    private                VideoFrameBuffer? _bufferReading;
}
