/*
 * Provides a WinUI window base plus static helpers that keep windows sized and placed inside
 * monitor work areas. The constructor hooks the custom window procedure, theme, icon, size checks
 * and Closed. Once the content has loaded, XamlRoot changes are watched so that a new
 * rasterization scale refreshes the icon, raises DpiChanged and re-applies the maximized state.
 * The helpers read the monitor's work area through NativeHelper, adjust a CRect or
 * NativeHelper.Rect, and move the AppWindow. Where a rectangle would land on no monitor, it is
 * moved next to the cursor.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Models;
using VoipLiteApp.Services;
using Voip.Views.Main;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using VoipLiteApp.Models.ScreenCapturer;
using VoipLiteUtilities.LogUtil;
using Windows.Foundation;
using WinUIEx;

namespace VoipLiteApp.Views.Main
{
	public partial class WindowBase : WindowEx
	{
		/// <summary>
		/// Starts at 0, so the first Changed event with any nonzero scale passes the equality check
		/// and raises DpiChanged.
		/// </summary>
		private double _preRasterizationScale;
		/// <summary>
		/// Passed by ref to NativeHelper.UpdateLiteIcon, so each icon update receives the handles
		/// stored by the previous call.
		/// </summary>
		private nint _smallIcon = IntPtr.Zero;
		private nint _bigIcon = IntPtr.Zero;

        public bool IsFullScreen => CustomWindow.IsFullscreen();
        public bool IsMaximized
        {
            get
            {
                // Only an OverlappedPresenter carries a maximized state; any other presenter
                // reports false.
                if (AppWindow != null && AppWindow.Presenter is OverlappedPresenter op)
                {
                    return op.State == OverlappedPresenterState.Maximized;
                }

                return false;
            }
        }

        public CustomWindow CustomWindow { get; private set; } = new CustomWindow();

        protected readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
		protected FullScreenHandler FullscreenHnd => CustomWindow.FullscreenHnd;
		public event Action<double> DpiChanged;

        public WindowBase(ElementTheme theme)
        {
            // Content must already be a FrameworkElement when this constructor runs; otherwise the
            // cast or the member access below throws.
            CustomWindow.RegisterWndProc(this);
            ((FrameworkElement)Content).RequestedTheme = theme;
            NativeHelper.UpdateLiteIcon(this.GetWindowHandle(), ref _smallIcon, ref _bigIcon);
            Closed += WindowBase_Closed;
            (Content as FrameworkElement).Loaded += WindowsContent_Loaded;
            // Queued rather than called inline, so CheckValidSize and the Width/Height it may set
            // run after this SizeChanged handler has returned.
            SizeChanged += (s, e) =>{
                DispatcherQueue.TryEnqueue(() =>{ CheckValidSize(); });
            };
        }
        /// <summary>
        /// Moves the window to the top-left of the work area of the monitor under the cursor, then
        /// centers it on the monitor it now occupies, so it opens centered on the cursor's monitor.
        /// </summary>
        public void CenterScreen()
        {
            NativeHelper.GetCursorPosW(out var pt);
            nint hMonitor = NativeHelper.MonitorFromPointW(pt, 2); //MONITOR_DEFAULTTONEAREST :2
            NativeHelper.MonitorInfoEx mi = new();
            // Win32 reads Size to know which structure layout to fill, so it must be set before
            // GetMonitorInfoW.
            mi.Size = Marshal.SizeOf(mi);
            NativeHelper.GetMonitorInfoW(hMonitor, ref mi);

            AppWindow.Move(new Windows.Graphics.PointInt32 { X = mi.WorkArea.Left, Y = mi.WorkArea.Top });
            this.CenterOnScreen();
            this.Show();
        }

        /// <summary>
        /// Shrinks a normal (not maximized or full-screen) window that is larger than its monitor's
        /// work area. Pixel sizes are divided by the DPI ratio to get Width/Height units, e.g. a
        /// 2560 px work area at 192 DPI gives 2560 / (192 / 96) = 1280.
        /// </summary>
        private void CheckValidSize()
        {
            if (AppWindow == null)
            {
                return;
            }

            if (IsFullScreen || IsMaximized)
            {
                return;
            }

            if (Width <= 0 || Height <= 0)
            {
                return;
            }

            nint nWnd = NativeHelper.MonitorFromWindowW(this.GetWindowHandle(), NativeHelper.MONITOR_DEFAULTTONEAREST);
            NativeHelper.MonitorInfoEx mi = new();
            mi.Size = Marshal.SizeOf(mi);
            NativeHelper.GetMonitorInfoW(nWnd, ref mi);
            var nScaleWidth = mi.WorkArea.Right - mi.WorkArea.Left;
            var nScaleHeight = mi.WorkArea.Bottom - mi.WorkArea.Top;

            if (nScaleWidth <= 0 || nScaleHeight <= 0)
            {
                return;
            }

            // ClientSize and the work area are both in pixels; only an overflowing axis is
            // changed, and the window is moved to screen x 0 with its y kept.
            if (AppWindow.ClientSize.Width > nScaleWidth)
            {
                var addWidth = nScaleWidth / (this.GetDpiForWindow() / NativeHelper.USER_DEFAULT_SCREEN_DPI);
                // Lowered first when needed, so the minimum does not hold Width above the smaller
                // value.
                if (addWidth < MinWidth)
                {
                    MinWidth = addWidth;
                }

                Width = addWidth;
                AppWindow.Move(new Windows.Graphics.PointInt32()
                {
                    X = 0,
                    Y = AppWindow.Position.Y
                });
            }
            if (AppWindow.ClientSize.Height > nScaleHeight)
            {
                var addHeight = nScaleHeight / (this.GetDpiForWindow() / NativeHelper.USER_DEFAULT_SCREEN_DPI);
                if (addHeight < MinHeight)
                {
                    MinHeight = addHeight;
                }

                Height = addHeight;
                AppWindow.Move(new Windows.Graphics.PointInt32()
                {
                    X = AppWindow.Position.X,
                    Y = 0
                });
            }
        }

		private void WindowBase_Closed(object sender, WindowEventArgs args)
		{
			// Undoes what the constructor and Loaded hooked up.
			(Content as FrameworkElement).Loaded -= WindowsContent_Loaded;
			// XamlRoot can be null if the content never loaded, in which case nothing was
			// subscribed.
			if (Content.XamlRoot != null)
				Content.XamlRoot.Changed -= XamlRoot_Changed;
		}

		private void WindowsContent_Loaded(object sender, RoutedEventArgs e)
		{
			if (Content.XamlRoot != null)
			{
				// Removing before adding keeps exactly one subscription if Loaded fires more than
				// once.
				Content.XamlRoot.Changed -= XamlRoot_Changed;
				Content.XamlRoot.Changed += XamlRoot_Changed;
			}
		}

		/// <summary>
		/// XamlRoot.Changed fires for several kinds of change; only a change of rasterization scale
		/// gets past the check below.
		/// </summary>
		private void XamlRoot_Changed(XamlRoot sender, XamlRootChangedEventArgs args)
        {
			if (Content.XamlRoot == null)
            {
				return;
            }

			var rasterizationScale = Content.XamlRoot.RasterizationScale;
			if (rasterizationScale == _preRasterizationScale)
            {
				return;
            }

            Logger.Write(LogLevel.INFO, nameof(XamlRoot_Changed) + " " + this.GetWindowHandle() + " RasterizationScale " + rasterizationScale);
            NativeHelper.UpdateLiteIcon(this.GetWindowHandle(), ref _smallIcon, ref _bigIcon, rasterizationScale);

            // Raised before the stored scale is updated, so a handler that throws leaves the old
            // value and the next Changed event tries again.
            DpiChanged?.Invoke(rasterizationScale);
            _preRasterizationScale = rasterizationScale;
            // Restoring and then maximizing again re-applies the maximized state after the scale
            // change.
            if (IsMaximized)
            {
                this.Restore();
                this.Maximize();
            }
        }

        /// <summary>
        /// Setting the minimum equal to the size means the user cannot shrink the window below
        /// these dimensions.
        /// </summary>
        public void SetWindowSize(double width, double height, bool isResizable)
        {
            MinWidth = width;
            MinHeight = height;
            Width = width;
            Height = height;
            CustomWindow.IsResizable = isResizable;
        }

        /// <summary>
        /// Attaches the foreground window's thread input to the current thread around
        /// SetForegroundWindowW/SetActiveWindowW, then detaches it. Activation therefore takes
        /// place while the two threads share input state.
        /// </summary>
        public void ActiveWindow()
        {
            nint current = NativeHelper.GetForegroundWindowW();
            uint foreThread = NativeHelper.GetCurrentThreadIdW();
            uint appThread = NativeHelper.GetWindowThreadProcessIdW(current, out uint processId);

            NativeHelper.AttachThreadInputW(appThread, foreThread, true);
            // With SWP_NOSIZE and SWP_NOMOVE the zero coordinates are ignored; a zero insert-after
            // handle places the window at the top of the z-order and shows it.
            NativeHelper.SetWindowPosW(this.GetWindowHandle(), IntPtr.Zero, 0, 0, 0, 0, NativeHelper.SWP_NOSIZE | NativeHelper.SWP_NOMOVE | NativeHelper.SWP_SHOWWINDOW);
            NativeHelper.SetForegroundWindowW(this.GetWindowHandle());
            NativeHelper.SetActiveWindowW(this.GetWindowHandle());
            NativeHelper.AttachThreadInputW(appThread, foreThread, false);
        }
    }

	internal static class WindowViewUtil
	{
		#region define dependently public function
		/// <summary>
		/// Horizontally, the child is placed left of the parent, overlapping by twice the border
		/// thickness. If that passes the work area's left edge, it goes right of the parent; if
		/// still out, it aligns with the parent's left edge; failing that, it is centered. E.g.
		/// parent Left 500, child width 400, thickness 2 gives x = 500 - 400 + 2 = 102.
		/// </summary>
		public static void AlignBaseOnParentWindow(WindowBase wChild, WindowBase wParent)
		{
			var rcChild = new CRect(wChild.AppWindow);
			var rcParent = new CRect(wParent.AppWindow);

			// All zero, so the offset terms below add nothing to the positions.
			NativeHelper.Rect offset = new NativeHelper.Rect() { Left = 0, Top = 0, Right = 0, Bottom = 0 };

			NativeHelper.MonitorInfoEx mi = new NativeHelper.MonitorInfoEx();
			mi.Size = Marshal.SizeOf(mi);

			nint nWnd = NativeHelper.MonitorFromWindowW(WinRT.Interop.WindowNative.GetWindowHandle(wParent), NativeHelper.MONITOR_DEFAULTTONEAREST);
			NativeHelper.GetMonitorInfoW(nWnd, ref mi);
			var rcWorkArea = new CRect(mi.WorkArea);

            int nCustomWindowBorderThickness = wParent.CustomWindow.GetWindowBorderThickness().Item2;
            nCustomWindowBorderThickness = nCustomWindowBorderThickness * 2; // for no shadow area

            // A child wider than the work area is sent to screen x 0 and left for KeepRcInScreen
            // to clamp.
            if (rcChild.Width > rcWorkArea.Width)
			{
				rcChild.MoveToX(0);
			}
			else
			{
				rcChild.MoveToX(rcParent.Left - rcChild.Width + nCustomWindowBorderThickness);
				if (rcChild.Left < rcWorkArea.Left)
				{
					rcChild.MoveToX(rcParent.Right - nCustomWindowBorderThickness);
					if (rcChild.Right > rcWorkArea.Right)
					{
						rcChild.MoveToX(rcParent.Left + offset.Right);
						if (rcChild.Right > rcWorkArea.Right)
						{
							rcChild.MoveToX((int)rcWorkArea.Left + ((int)rcWorkArea.Width - rcChild.Width) / 2);
						}
					}
				}
			}

			if (rcChild.Height > rcWorkArea.Height)
			{
				rcChild.MoveToY(0);
			}
			else
			{
                // Vertically, the child's top is aligned with the parent's top and pulled up only
                // if its bottom passes the work area's bottom.
                rcChild.MoveToY(rcParent.Top + offset.Top);
				if (rcChild.Bottom > rcWorkArea.Bottom)
				{
					rcChild.MoveToY(rcWorkArea.Bottom - rcChild.Height);
				}
			}

			NativeHelper.Rect rcFinal = KeepRcInScreen(new NativeHelper.Rect() { Left = rcChild.Left, Top = rcChild.Top, Right = rcChild.Right, Bottom = rcChild.Bottom });
			wChild.AppWindow.Move(new Windows.Graphics.PointInt32(rcFinal.Left, rcFinal.Top));
		}

		/// <summary>
		/// Clamps a rect into the work area of the monitor nearest to it. Height is capped but
		/// width is not, so a too-wide rect ends with its right edge on the work area and its left
		/// edge outside. E.g. work area 0..1920, rect 1800..2200 becomes 1520..1920.
		/// </summary>
		public static NativeHelper.Rect KeepRcInScreen(NativeHelper.Rect rcIn)
		{
			NativeHelper.MonitorInfoEx mi = new NativeHelper.MonitorInfoEx();
			mi.Size = Marshal.SizeOf(mi);
			NativeHelper.GetMonitorInfoW(NativeHelper.MonitorFromRectW(ref rcIn, 2), ref mi);

			NativeHelper.Rect rcWorkArea = mi.WorkArea;
			NativeHelper.Rect rcWindow = rcIn;
			var nWidth = rcIn.Right - rcIn.Left;
			var nHeight = rcIn.Bottom - rcIn.Top;

            // Can't be bigger than the wordkarea
            var nWorkAreaHeight = rcWorkArea.Bottom - rcWorkArea.Top;
            // The capped height is only applied when a top or bottom edge is clamped; a rect
            // already inside keeps its own height.
            if (nHeight > nWorkAreaHeight)
            {
                nHeight = nWorkAreaHeight;
            }

			if (rcWindow.Left < rcWorkArea.Left)
			{
				rcWindow.Left = rcWorkArea.Left;
				rcWindow.Right = rcWindow.Left + nWidth;
			}

			if (rcWindow.Top < rcWorkArea.Top)
			{
				rcWindow.Top = rcWorkArea.Top;
				rcWindow.Bottom = rcWindow.Top + nHeight;
			}

			// Right and bottom are checked after left and top, so they decide the result when the
			// rect is larger than the work area.
			if (rcWindow.Right > rcWorkArea.Right)
			{
				rcWindow.Right = rcWorkArea.Right;
				rcWindow.Left = rcWindow.Right - nWidth;
			}

			if (rcWindow.Bottom > rcWorkArea.Bottom)
			{
				rcWindow.Bottom = rcWorkArea.Bottom;
				rcWindow.Top = rcWindow.Bottom - nHeight;
			}

			// Flag 0 returns a zero handle when the rect intersects no monitor, which triggers the
			// cursor fallback.
			nint nWnd = NativeHelper.MonitorFromRectW(ref rcWindow, 0);

			if (nWnd == IntPtr.Zero)
			{
				NativeHelper.GetCursorPosW(out var pt);
				pt.X -= 20;
				pt.Y -= 15;
				// The offset is the distance from the rect's top-left to a point 20 px left of and
				// 15 px above the cursor.
				NativeHelper.OffsetRectW(out rcWindow, pt.X - rcWindow.Left, pt.Y - rcWindow.Top);
			}
			return rcWindow;
		}

		/// <summary>
		/// Works like KeepRcInScreen but uses the monitor under the cursor, and rescales the size
		/// by monitor DPI over window DPI. E.g. a 400 px wide rect, a window at 96 DPI and a
		/// monitor at 192 DPI give 400 * 2 / 1 = 800. The scaled size is used only when an edge is
		/// clamped.
		/// </summary>
		public static NativeHelper.Rect KeepRcInMouseScreen(WindowBase window, NativeHelper.Rect rcIn)
		{
			var uiScaling = window.GetDpiForWindow() / NativeHelper.USER_DEFAULT_SCREEN_DPI;

			NativeHelper.GetCursorPosW(out var pt);
			nint nWnd = NativeHelper.MonitorFromPointW(pt, 2); //MONITOR_DEFAULTTONEAREST :2

			NativeHelper.MonitorInfoEx mi = new NativeHelper.MonitorInfoEx();
			mi.Size = Marshal.SizeOf(mi);
			NativeHelper.GetMonitorInfoW(nWnd, ref mi);

			// Get monitor dpi
			uint dpiX = 0;
			uint dpiY = 0;
			// Type 0 asks for the monitor's effective DPI; only the X value is used for scaling.
			NativeHelper.GetDpiForMonitorW(nWnd, 0, out dpiX, out dpiY);
			var monitorDpiScaling = dpiX / NativeHelper.USER_DEFAULT_SCREEN_DPI;

			NativeHelper.Rect rcWorkArea = mi.WorkArea;
			NativeHelper.Rect rcWindow = rcIn;

			// Calculate width and height
			int nWidth = (int)((rcIn.Right - rcIn.Left) * monitorDpiScaling / uiScaling);
			int nHeight = (int)((rcIn.Bottom - rcIn.Top) * monitorDpiScaling / uiScaling);

			// Calculate workarea height
			var nWorkAreaHeight = rcWorkArea.Bottom - rcWorkArea.Top;

			// Can't be bigger than the wordkarea
			if (nHeight > nWorkAreaHeight)
			{
				nHeight = nWorkAreaHeight;
			}

			// Calculate area
			if (rcWindow.Left < rcWorkArea.Left)
			{
				rcWindow.Left = rcWorkArea.Left;
				rcWindow.Right = rcWindow.Left + nWidth;
			}

			if (rcWindow.Top < rcWorkArea.Top)
			{
				rcWindow.Top = rcWorkArea.Top;
				rcWindow.Bottom = rcWindow.Top + nHeight;
			}

			if (rcWindow.Right > rcWorkArea.Right)
			{
				rcWindow.Right = rcWorkArea.Right;
				rcWindow.Left = rcWindow.Right - nWidth;
			}

			if (rcWindow.Bottom > rcWorkArea.Bottom)
			{
				rcWindow.Bottom = rcWorkArea.Bottom;
				rcWindow.Top = rcWindow.Bottom - nHeight;
			}

			if (NativeHelper.MonitorFromRectW(ref rcWindow, 0) == IntPtr.Zero)
			{
				// If window wouldn't be on ANY monitors (user disabled a monitor in display settings), we have to set window's
				// position to any monitor that's on the desktop - for example where user left mouse cursor
				NativeHelper.GetCursorPosW(out var pt2);
				pt2.X -= 20;
				pt2.Y -= 15;
				NativeHelper.OffsetRectW(out rcWindow, pt2.X - rcWindow.Left, pt2.Y - rcWindow.Top);
			}

			return rcWindow;
		}

		/// <summary>
		/// Returns default when wnd is null. Convert.ChangeType returns the found object unchanged
		/// if it is already a T. Otherwise the object must be IConvertible, and a null result for a
		/// value-type T throws.
		/// </summary>
		public static T FindUIControl<T>(this WindowEx wnd, string name)
		{
			if (wnd == null)
			{
				return default(T);
			}

			return (T)Convert.ChangeType(((FrameworkElement)wnd.Content).FindName(name), typeof(T));
		}

		/// <summary>
		/// Falls back to the process name when the executing assembly has no
		/// AssemblyTitleAttribute.
		/// </summary>
		public static string GetDefaultWindowTitle()
		{
			AssemblyTitleAttribute assemblyTitle =
				Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute), false) as AssemblyTitleAttribute;
			if (assemblyTitle != null)
			{
				return assemblyTitle.Title;
			}
			else
			{
				return Process.GetCurrentProcess().ProcessName;
			}
		}

        /// <summary>
        /// Only the Left/Top of the clamped rect are applied; the window is moved only if they
        /// differ from its current position, and its size is never changed.
        /// </summary>
        public static void EnsureWindowFullyVisible(WindowBase window)
        {
            var pos = window.AppWindow.Position;
            var rcWindow = new CRect(window.AppWindow);
            NativeHelper.Rect rcKeeped = KeepRcInMouseScreen(window, new NativeHelper.Rect() { Left = rcWindow.Left, Top = rcWindow.Top, Right = rcWindow.Right, Bottom = rcWindow.Bottom });
            if (pos.X != rcKeeped.Left || pos.Y != rcKeeped.Top)
            {
                window.AppWindow.Move(new Windows.Graphics.PointInt32(rcKeeped.Left, rcKeeped.Top));
            }
        }

        /// <summary>
        /// Returns true when the top-left corner lies inside some monitor's work area and the
        /// bottom-right corner inside some monitor's work area, possibly different ones.
        /// </summary>
        public static bool CheckValidWindowPos(WindowBase wnd)
        {
            var l = wnd.AppWindow.Position.X;
            var t = wnd.AppWindow.Position.Y;
            var r = l + wnd.AppWindow.Size.Width;
            var b = t + wnd.AppWindow.Size.Height;
            bool isTopLeftValid = false;
            bool isBottomRightValid = false;
            foreach (var monitor in MonitorCaptureHelper.GetMonitors())
            {
                CheckValidTopLeftPos(ref isTopLeftValid, t, l, monitor);
                CheckValidBottomRightPos(ref isBottomRightValid, b, r, monitor);
            }

            return (isTopLeftValid && isBottomRightValid);
        }

        /// <summary>
        /// Comparisons are strict, so a corner exactly on the work area's edge, such as (0,0) on a
        /// primary monitor, counts as invalid. Every monitor that does not contain the corner logs
        /// a line, even if another monitor does.
        /// </summary>
        private static void CheckValidTopLeftPos(ref bool isValid, int t, int l, MonitorInfo monitorInfo, int gap = 0)
        {
            if (t > monitorInfo.WorkArea.Top && t < (monitorInfo.WorkArea.Bottom + gap) &&
                l > monitorInfo.WorkArea.Left && l < (monitorInfo.WorkArea.Right + gap))
            {
                isValid = true;
            }
            else
            {
                Logger.Write(LogLevel.INFO, nameof(CheckValidTopLeftPos) + " invalid top left");
            }        
        }

        private static void CheckValidBottomRightPos(ref bool isValid, int b, int r, MonitorInfo monitorInfo, int gap = 0)
        {
            if (b < monitorInfo.WorkArea.Bottom && b > (monitorInfo.WorkArea.Top - gap) &&
                r < monitorInfo.WorkArea.Right && r > (monitorInfo.WorkArea.Left - gap))
            {
                isValid = true;
            }
            else
            {
                Logger.Write(LogLevel.INFO, nameof(CheckValidBottomRightPos) + " invalid bottom right");
            }
        }
        #endregion
        public class CRect
		{
            /// <summary>
            /// Built from the AppWindow's outer position and size in screen pixels.
            /// </summary>
            public CRect(AppWindow appWindow)
            {
                Left = appWindow.Position.X;
                Top = appWindow.Position.Y;
                Right = appWindow.Size.Width + Left;
                Bottom = appWindow.Size.Height + Top;
            }

            public CRect(NativeHelper.Rect rct)
            {
                Left = rct.Left;
                Top = rct.Top;
                Right = rct.Right;
                Bottom = rct.Bottom;
            }

            public int Left { get; set; } = 0;
			public int Top { get; set; } = 0;
			public int Right { get; set; } = 0;
			public int Bottom { get; set; } = 0;
			public int Width { get { return Right - Left; } }
			public int Height { get { return Bottom - Top; } }

			public void MoveToX(int x)
			{
				// Right is computed before Left changes, because Width reads the old Left;
				// swapping the two lines would collapse the width.
				Right = Width + x;
				Left = x;
			}
			public void MoveToY(int y)
			{
				Bottom = Height + y;
				Top = y;
			}
		}
	}
}
