/*
 * Renders raw video frames into a Win2D swap chain on a dedicated background thread. Producers
 * store frames in a DoubleBuffer through SaveVideoFrame and call Update, which queues one render
 * pass. The thread then runs RenderFrame: it swaps buffers and compares the frame with the swap
 * chain. On a match it draws; on a size, format or rotation mismatch it posts a callback to the UI
 * thread that raises OnFrameSizeChanged and then draws. _renderLock serialises access to the swap
 * chain and bitmap between the render thread, that callback, GetSwapChain, ClearRenderFrame and
 * Release, and Release stops the thread and disposes the GPU resources.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Graphics.Canvas;
using Microsoft.UI.Dispatching;
using VoipLiteApp.ViewModels;
using Windows.Graphics.DirectX;
using Windows.UI;
using VoipLiteApp.Models;
using VoipLiteUtilities.LogUtil;
using DispatcherQueueHandler = Microsoft.UI.Dispatching.DispatcherQueueHandler;

namespace VoipLiteApp.Services.Render;

public class VideoRender
{
    /// <summary>
    /// Raised from the dispatcher callback with width, height, pixel format and rotation in degrees
    /// when a frame no longer matches the swap chain; it is skipped for frames that are one pixel
    /// or less in either direction.
    /// </summary>
    public event Action<int, int, DirectXPixelFormat, int> OnFrameSizeChanged;
    private readonly DoubleBuffer _frameBuffer;
    /// <summary>
    /// Guards _swapChain and bitmap; Monitor is reentrant, so GetRotationAngle can take the lock
    /// again while GetSwapChain or RenderFrame already holds it.
    /// </summary>
    private readonly object _renderLock = new();
    private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
    private readonly Thread _renderThread;
    private readonly BlockingCollection<Action> _renderQueue;
    private readonly CancellationTokenSource _cancel;
    
    /// <summary>
    /// True from the moment RenderFrame detects a mismatch until the posted callback has drawn;
    /// while it is set, the render thread skips drawing and Draw rebuilds the bitmap.
    /// </summary>
    private bool _isResizing;
    /// <summary>
    /// One delegate instance reused for every queued render pass.
    /// </summary>
    private readonly Action _renderAction;
    private CanvasSwapChain _swapChain;
    /// <summary>
    /// GPU bitmap that is refilled with SetPixelBytes while the frame size and format stay the
    /// same.
    /// </summary>
    private CanvasBitmap bitmap;

    public VideoRender()
    {
        _frameBuffer = new DoubleBuffer();
        _renderAction = VideoFrameRender;
        _renderQueue = new BlockingCollection<Action>();
        _cancel = new CancellationTokenSource();
        // Background thread, so it does not keep the process alive; it receives the cancellation
        // token as its start argument.
        _renderThread = new Thread((o) => { RenderingThread(o); }) { IsBackground = true };
        StartRenderThread();
    }
    public CanvasSwapChain GetSwapChain(int width, int height, float dpi,
        DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
    {
        // A zero dimension cannot back a swap chain, so the current chain, possibly null, is
        // returned unchanged.
        if (width == 0 || height == 0)
            return _swapChain;
        
        lock (_renderLock)
        {
            try
            {
                // Sizes are rounded before comparing because the chain size is a float, so a
                // requested 1280 matches a size of 1279.6; rotation is compared through
                // GetRotationAngle, which reads the angle back from the chain.
                if (_swapChain == null || ((int) Math.Round(_swapChain.Size.Width) != width || (int) Math.Round(_swapChain.Size.Height) != height ||
                                           _swapChain.Dpi != dpi || _swapChain.Format != format || 
                                           rotation != GetRotationAngle()))
                {
                    _swapChain?.Dispose();
                    // Two buffers with alpha ignored; the old chain is disposed first, so only one
                    // chain is alive at a time.
                    _swapChain = new CanvasSwapChain(CanvasDevice.GetSharedDevice(), width, height, dpi, format, 2, CanvasAlphaMode.Ignore);
                    SetSwapChainRotation(rotation);
                }

                return _swapChain; 
            }
            catch (Exception e)
            {
                // Failures are logged and reported as a null result rather than thrown.
                Logger.Write(LogLevel.ERROR,$"GetSwapChain error: {e.Message}");
                return null;
            }
        }
    }

    public void ClearRenderFrame(Color color)
    {
        lock (_renderLock)
        {
            // Creating the session with a color already clears to that color; if the chain is
            // null, the whole method does nothing.
            using (var ds = _swapChain?.CreateDrawingSession(color))
            {
                ds?.Clear(color);
            }
            // A sync interval of 0 presents without waiting for a vertical blank.
            _swapChain?.Present(0);
        }
    }

    public void Release()
    {
        // The thread is signalled, not joined; taking the lock afterwards makes disposal wait for
        // a draw that already holds the lock.
        StopRenderThread();
        lock (_renderLock)
        {
            if (_swapChain != null)
            {
                _swapChain.Dispose();
                GC.SuppressFinalize(_swapChain);
                _swapChain = null;
            }
            if (bitmap != null)
            {
                bitmap.Dispose();
                GC.SuppressFinalize(bitmap);
                bitmap = null;
            }
        }
    }
    
    private void SetSwapChainRotation(int rotation)
    {
        // The chain is turned the opposite way from the frame's angle, so 90 maps to Rotate270 and
        // 270 to Rotate90; any angle other than 90, 180 or 270 maps to None.
        if (rotation == 90)
            _swapChain.Rotation = CanvasSwapChainRotation.Rotate270;
        else if (rotation == 180)
            _swapChain.Rotation = CanvasSwapChainRotation.Rotate180;
        else if (rotation == 270)
            _swapChain.Rotation = CanvasSwapChainRotation.Rotate90;
        else 
            _swapChain.Rotation = CanvasSwapChainRotation.None;
    }

    private void StartRenderThread()
    {
        _renderThread.Start(_cancel.Token);
    }

    private void StopRenderThread()
    {
        // Cancelling wakes the thread out of TryTake; after CompleteAdding, any later Update
        // throws InvalidOperationException, so Update must not run after Release.
        _cancel.Cancel();
        _renderQueue?.CompleteAdding();
        
    }

    public void SaveVideoFrame(IntPtr frame, int width, int height, int length, 
        DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
    {
        _frameBuffer.WriteData(frame, width, height, length, format, rotation);
    }
    
    public void SaveVideoFrame(byte[] frame, int width, int height, int length, 
        DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
    {
        _frameBuffer.WriteData(frame, width, height, length, format, rotation);
    }

    public void Update()
    {
        // The queue was created without a capacity limit, so each call adds one render pass
        // without waiting.
        if (!_renderQueue.TryAdd(_renderAction, 1000))
        {
            Logger.Write(LogLevel.DEBUG, "Video render update fail when add action into queue");
        }
    }

    private void VideoFrameRender()
    {
        RenderFrame();
    }

    private bool SwapBuffer()
    {
        // A swap happens only when ReadyToRead reports false; otherwise the pass ends without
        // rendering.
        if (!_frameBuffer.ReadyToRead())
        {
            _frameBuffer.SwapBuffer();
            return true;
        }
        return false;
    }

    private bool IsValidFrame(int frameWidth, int frameHeight)
    {
        // Rejects sizes of one pixel or less in either dimension, such as 1x720 or 640x0.
        if (frameWidth <= 1 || frameHeight <= 1)
        {
            Logger.Write(LogLevel.WARN, $"IsValidFrame invalid {frameWidth} {frameHeight} - resizing {_isResizing}");
            return false;
        }
        return true;
    }

    private void Draw(byte[] frame, int frameWidth, int frameHeight)
    {
        if (_swapChain == null) return;
            
        if (IsValidFrame(frameWidth, frameHeight))
        {
            try
            {
                // The bitmap is rebuilt during a resize, when its bounds differ from the frame, or
                // when its format differs from the chain's, as with a 1280x720 frame after a
                // 640x360 bitmap; otherwise the existing GPU bitmap just receives the new bytes.
                if (_isResizing || bitmap == null ||
                    bitmap.Bounds.Left != 0 || bitmap.Bounds.Top != 0 || 
                    bitmap.Bounds.Right != frameWidth || 
                    bitmap.Bounds.Bottom != frameHeight || bitmap.Format != _swapChain.Format)
                {
                    bitmap?.Dispose();
                    
                    bitmap = CanvasBitmap.CreateFromBytes(CanvasDevice.GetSharedDevice(), 
                        frame, frameWidth, frameHeight, _swapChain.Format);
                }
                else
                {
                    bitmap.SetPixelBytes(frame);
                }

                // Clears to transparent, then draws the whole bitmap at the origin at full opacity
                // with linear filtering.
                using (var ds = _swapChain.CreateDrawingSession(Microsoft.UI.Colors.Transparent))
                {
                    ds.DrawImage(bitmap, new System.Numerics.Vector2(0, 0), bitmap.Bounds, 1, CanvasImageInterpolation.Linear);
                }
                _swapChain.Present(0);
            }
            catch (Exception e)
            {
                if (frame != null)
                {
                    Logger.Write(LogLevel.WARN, $"Frame render error: {e.Message}, width: {frameWidth}, height: {frameHeight}, length: {frame.Length}");
                }
                else
                {
                    Logger.Write(LogLevel.WARN, $"Frame render error: frame is null");
                }
            }
        }
        // Reached after valid, invalid and failed draws alike, so the buffer is told the read is
        // done whenever a chain exists; only the null-chain return above skips this call.
        _frameBuffer.RenderDone();
    }

    public int GetRotationAngle()
    {
        lock (_renderLock)
        {
            // Reverses SetSwapChainRotation, so 0, 90, 180 and 270 read back as the angle that was
            // set; a missing chain counts as 0.
            if (_swapChain == null) return 0;
            if (_swapChain.Rotation == CanvasSwapChainRotation.None)
                return 0;
            else if (_swapChain.Rotation == CanvasSwapChainRotation.Rotate90)
                return 270;
            else if (_swapChain.Rotation == CanvasSwapChainRotation.Rotate180)
                return 180;
            else if (_swapChain.Rotation == CanvasSwapChainRotation.Rotate270)
                return 90;
            return 0;
        }
    }
    private void RenderFrame()
    {
        // Nothing is rendered unless a buffer swap took place and the buffer reports a frame
        // ready.
        if (!SwapBuffer())
            return;

        if (_frameBuffer.ReadyToRender() == false)
            return;
            
        var frameWidth = (int)_frameBuffer.Width();
        var frameHeight = (int)_frameBuffer.Height();
        var format = _frameBuffer.Format();
        // Width, height, format, rotation and buffer are read before taking the lock and are
        // captured by the UI callback below.
        var rotation = _frameBuffer.ReadBuffer().Rotation;
        var frame = _frameBuffer.ReadBuffer().Buffer;

        lock (_renderLock)
        {
            // Uses the same rounding rule as GetSwapChain, so a chain built from this frame's
            // size, format and rotation no longer triggers the resize path.
            if (_swapChain == null || frameWidth != (int)Math.Round(_swapChain.Size.Width) || 
                frameHeight != (int) Math.Round(_swapChain.Size.Height) || format != _swapChain.Format || 
                rotation != GetRotationAngle())
            {
                // Set under the lock before posting, so the render thread does not draw into the
                // old chain until the callback finishes.
                _isResizing = true;
                _dispatcherQueue.RunOnUIThread(new DispatcherQueueHandler(() =>
                {
                    lock (_renderLock)
                    {
                        // The callback takes the lock itself and cannot enter until this render
                        // pass releases it; OnFrameSizeChanged handlers run inside the lock,
                        // before the frame is drawn.
                        if (IsValidFrame(frameWidth, frameHeight))
                        {
                            OnFrameSizeChanged?.Invoke(frameWidth, frameHeight, format, rotation);
                        }
                            
                        Draw(frame, frameWidth, frameHeight);
                        _isResizing = false;
                    }
                }), DispatcherQueuePriority.Normal);
                // The render thread does not draw this frame; the posted callback draws it.
                return;
            }
            // A resize posted by an earlier pass may still be pending; frames that arrive
            // meanwhile are not drawn here.
            if (!_isResizing)
            {
                Draw(frame, frameWidth, frameHeight);
            }
        }
    }

    private void RenderingThread(object o)
    {
        if (o is CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // Blocks until a pass is queued. Cancellation surfaces as
                    // OperationCanceledException, which the catch logs before the loop condition
                    // ends the thread. Exceptions from a render pass are logged too, and the loop
                    // continues.
                    if (_renderQueue != null && _renderQueue.TryTake(out var action, Timeout.Infinite, token))
                    {
                        if (action != null)
                        {
                            action.Invoke();
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Write(LogLevel.ERROR,$"Exception: RenderingThread; Content: {e.Message}");
                }
            }
        }
    }
}
