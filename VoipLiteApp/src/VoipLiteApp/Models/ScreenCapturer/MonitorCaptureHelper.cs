/*
 * Enumerates the display monitors through the Win32 EnumDisplayMonitors callback and
 * GetMonitorInfo, turning each into a MonitorInfo, and captures one monitor's pixels into a
 * bitmap. GetMonitors fills a list from inside the callback and puts the primary monitor first.
 * GetMonitorScreenShot takes the bitmap size from ScreenSize and the copy origin from MonitorArea,
 * so it relies on those two properties describing the same monitor, as GetMonitors sets them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq.Expressions;
using System.Numerics;
using System.Runtime.InteropServices;
using VoipLiteUtilities.LogUtil;
using Windows.Foundation;
using static Microsoft.Win32.SafeHandles.SafeFileHandle;

namespace VoipLiteApp.Models.ScreenCapturer
{
    public class MonitorInfo
    {
        public bool IsPrimary { get; set; }
        /// <summary>
        /// Width and height of MonitorArea as floats; GetMonitorScreenShot truncates them back to
        /// int for the bitmap size.
        /// </summary>
        public Vector2 ScreenSize { get; set; }
        public Rect MonitorArea { get; set; }
        public Rect WorkArea { get; set; }
        public string DeviceName { get; set; }
        /// <summary>
        /// Native monitor handle passed to the enumeration callback.
        /// </summary>
        public IntPtr Hmon { get; set; }
    }

    internal static class MonitorCaptureHelper
    {
        public static IEnumerable<MonitorInfo> GetMonitors()
        {
            List<MonitorInfo> result = new List<MonitorInfo>();
            NativeHelper.EnumDisplayMonitorsW(IntPtr.Zero, IntPtr.Zero, (IntPtr hMonitor, IntPtr hDcMonitor, ref NativeHelper.Rect lprcMonitor, IntPtr dwData) =>
            {
                NativeHelper.MonitorInfoEx monitorInfoEx = new NativeHelper.MonitorInfoEx();
                // The native call reads Size to know which structure it is filling, so it must be
                // set before GetMonitorInfoW runs.
                monitorInfoEx.Size = Marshal.SizeOf(monitorInfoEx);
                if (NativeHelper.GetMonitorInfoW(hMonitor, ref monitorInfoEx))
                {
                    // Any non-zero Flags value is treated as the primary monitor.
                    bool primary = monitorInfoEx.Flags != 0;
                    MonitorInfo info = new MonitorInfo()
                    {
                        ScreenSize = new Vector2(monitorInfoEx.Monitor.Right - monitorInfoEx.Monitor.Left, monitorInfoEx.Monitor.Bottom - monitorInfoEx.Monitor.Top),
                        MonitorArea = new Rect(monitorInfoEx.Monitor.Left, monitorInfoEx.Monitor.Top, monitorInfoEx.Monitor.Right - monitorInfoEx.Monitor.Left, monitorInfoEx.Monitor.Bottom - monitorInfoEx.Monitor.Top),
                        WorkArea = new Rect(monitorInfoEx.WorkArea.Left, monitorInfoEx.WorkArea.Top, monitorInfoEx.WorkArea.Right - monitorInfoEx.WorkArea.Left, monitorInfoEx.WorkArea.Bottom - monitorInfoEx.WorkArea.Top),

                        IsPrimary = primary,
                        Hmon = hMonitor,
                        DeviceName = monitorInfoEx.DeviceName,
                    };

                    // Inserting the primary at index 0 means callers can take the first element as
                    // the main screen; other monitors keep enumeration order.
                    if (primary)
                        result.Insert(0, info);
                    else
                        result.Add(info);
                }
                // Returning true keeps the enumeration going, so a monitor whose GetMonitorInfoW
                // call fails is skipped rather than ending the list.
                return true;
            }, IntPtr.Zero);

            return result;
        }

        public static Bitmap GetMonitorScreenShot(MonitorInfo monitor)
        {
            Logger.Write(LogLevel.INFO, "GetMonitorScreenShot ScreenSize: " + monitor.ScreenSize.X + "x" + monitor.ScreenSize.Y + " MonitorArea: " + monitor.MonitorArea.X + "x" + monitor.MonitorArea.Y);
            Bitmap bitmap;
            try
            {
                // A zero or negative size makes the Bitmap constructor throw ArgumentException,
                // which is caught below. MonitorArea X/Y are virtual-screen coordinates, so a
                // monitor placed left of the primary copies from a negative X such as -1920 into
                // bitmap position 0,0.
                bitmap = new Bitmap((int)monitor.ScreenSize.X, (int)monitor.ScreenSize.Y, PixelFormat.Format16bppRgb555);
                Graphics graphics = Graphics.FromImage(bitmap);
                graphics.CopyFromScreen((int)monitor.MonitorArea.X, (int)monitor.MonitorArea.Y, 0, 0, bitmap.Size);
                graphics.Dispose();
            }
            catch (ArgumentException e)
            {
                Logger.Write(LogLevel.WARN, "ArgumentException: " + e.Message);
                // Callers get null instead of an exception when the bitmap cannot be created.
                return null;
            }
            
            return bitmap;
        }

    }
}
