/*
 * Lists processes that have a titled main window accepted by IsWindowValidForCapture, and renders
 * one window into a 32-bit ARGB bitmap. GetWindowScreenShot sizes the bitmap from the window
 * rectangle and asks the window to paint itself through PrintWindow into the bitmap's device
 * context. If painting fails, it fills the bitmap with gray. When the window has a region, it
 * clears everything outside that region to transparent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using VoipLiteUtilities.LogUtil;
using Windows.Foundation.Metadata;

using static VoipLiteApp.Models.NativeHelper;

namespace VoipLiteApp.Models.ScreenCapturer
{
    internal static partial class WindowCaptureHelper
    {
        public static IEnumerable<Process> GetWindowList()
        {
            IEnumerable<Process> windowList = null;
            // The list is built only when UniversalApiContract version 8 is present; otherwise the
            // method returns null, not an empty sequence.
            if (ApiInformation.IsApiContractPresent(typeof(Windows.Foundation.UniversalApiContract).FullName, 8))
            {
                // Where is lazy, so the title and validity checks run each time the result is
                // enumerated, against the Process objects fetched here.
                windowList = Process.GetProcesses().Where(p => !String.IsNullOrWhiteSpace(p.MainWindowTitle) && IsWindowValidForCapture(p.MainWindowHandle));
            }
            return windowList;
        }

        public static Bitmap GetWindowScreenShot(IntPtr hwnd)
        {
            NativeHelper.GetWindowRectW(new HandleRef(null, hwnd), out Rect rect);

            Logger.Write(LogLevel.INFO, "GetWindowScreenShot " + rect.Right.ToString() + "," + rect.Left.ToString() + "," + rect.Bottom.ToString() + "," + rect.Top.ToString());
            Bitmap itemBmp;
            Graphics graphics;
            IntPtr memDC;
            try
            {
                // A zero-width or zero-height window rectangle makes the constructor throw
                // ArgumentException, which is logged and turned into a null result.
                itemBmp = new Bitmap(rect.Right - rect.Left, (rect.Bottom - rect.Top), PixelFormat.Format32bppArgb);
                graphics = Graphics.FromImage(itemBmp);
                memDC = graphics.GetHdc();
            }
            catch (ArgumentException e)
            {
                Logger.Write(LogLevel.WARN, "ArgumentException: " + e.Message);
                return null;
            }
            Logger.Write(LogLevel.INFO, "GetWindowScreenShot PrintWindow");

            // PW_RENDERFULLCONTENT = 3, it works on windows 8.1 or later
            bool result = NativeHelper.PrintWindowW(hwnd, memDC, 3);
            // The HDC must be released before the Graphics object is used for drawing again,
            // because Graphics methods fail while an HDC obtained from it is held.
            graphics.ReleaseHdc(memDC);
            
            if (!result)
            {
                graphics.FillRectangle(new SolidBrush(Color.Gray), new Rectangle(Point.Empty, itemBmp.Size));
            }

            Logger.Write(LogLevel.INFO, "GetWindowScreenShot CreateRectRgn");

            // An empty region is created only as a target for GetWindowRgnW to copy the window's
            // region into; a window with no region leaves it empty and skips the clearing.
            var regionPtr = NativeHelper.CreateRectRgnW(0, 0, 0, 0);
            NativeHelper.GetWindowRgnW(hwnd, regionPtr);
            var region = Region.FromHrgn(regionPtr);
            if (!region.IsEmpty(graphics))
            {
                Logger.Write(LogLevel.INFO, "GetWindowScreenShot ExcludeClip");
                // The window region is relative to the window's top-left corner, which is the
                // bitmap origin. Excluding it and then clearing makes only the pixels outside the
                // shape, such as rounded corners, transparent.
                graphics.ExcludeClip(region);
                graphics.Clear(Color.Transparent);
            }

            // ReleaseHrgn frees the GDI region handle created by CreateRectRgnW, since the Region
            // object does not own it.
            region.ReleaseHrgn(regionPtr);
            region.Dispose();
            graphics.Dispose();

            return itemBmp;
        }

    }
}
