// Replacement for the WinUIEx library (not served by any registry here): the window helpers the
// program uses, done through WinUI's own AppWindow and two user32 calls. Only the members the
// program calls.
using System.Runtime.InteropServices;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Windows.Graphics;

namespace WinUIEx
{
    /// <summary>A Window with size limits and presenter switches as properties.</summary>
    public class WindowEx : Window
    {
        private double _minWidth, _minHeight;
        private PointInt32 _lastPosition;

        public WindowEx()
        {
            _lastPosition = AppWindow.Position;
            AppWindow.Changed += (sender, args) =>
            {
                if (args.DidPositionChange && !sender.Position.Equals(_lastPosition))
                {
                    _lastPosition = sender.Position;
                    PositionChanged?.Invoke(this, sender.Position);
                }
                if (args.DidSizeChange)
                    ApplySizeLimits();
            };
        }

        public event EventHandler<PointInt32> PositionChanged;

        private OverlappedPresenter Presenter => AppWindow.Presenter as OverlappedPresenter;

        private double Scale => this.GetDpiForWindow() / 96.0;

        /// <summary>Width in device-independent pixels.</summary>
        public double Width
        {
            get => AppWindow.Size.Width / Scale;
            set => this.SetWindowSize(value, Height);
        }

        public double Height
        {
            get => AppWindow.Size.Height / Scale;
            set => this.SetWindowSize(Width, value);
        }

        public double MinWidth { get => _minWidth; set { _minWidth = value; ApplySizeLimits(); } }
        public double MinHeight { get => _minHeight; set { _minHeight = value; ApplySizeLimits(); } }
        /// <summary>The widest the window may be: unlimited, as the program sets no limit (SShareToolBar's XAML reads it).</summary>
        public double MaxWidth => double.MaxValue;

        /// <summary>
        /// WinUIEx keeps its minimum size while the user drags, through the window's min-max
        /// message. This stub instead resizes the window back up after each size change, and only
        /// when it is more than half a pixel short.
        /// </summary>
        private void ApplySizeLimits()
        {
            double width = Math.Max(Width, _minWidth);
            double height = Math.Max(Height, _minHeight);
            if (Math.Abs(width - Width) > 0.5 || Math.Abs(height - Height) > 0.5)
                this.SetWindowSize(width, height);
        }

        public bool IsAlwaysOnTop { get => Presenter?.IsAlwaysOnTop ?? false; set { if (Presenter != null) Presenter.IsAlwaysOnTop = value; } }
        public bool IsResizable { get => Presenter?.IsResizable ?? false; set { if (Presenter != null) Presenter.IsResizable = value; } }
        public bool IsShownInSwitchers { get => AppWindow.IsShownInSwitchers; set => AppWindow.IsShownInSwitchers = value; }

        public bool IsTitleBarVisible
        {
            get => Presenter?.HasTitleBar ?? true;
            set => Presenter?.SetBorderAndTitleBar(true, value);
        }
    }

    public static class WindowExtensions
    {
        [DllImport("user32.dll")]
        private static extern uint GetDpiForWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hwnd);

        public static IntPtr GetWindowHandle(this Window window) => WinRT.Interop.WindowNative.GetWindowHandle(window);

        public static uint GetDpiForWindow(this Window window) => GetDpiForWindow(window.GetWindowHandle());

        public static void Hide(this Window window) => window.AppWindow.Hide();

        public static void Show(this Window window) => window.AppWindow.Show();

        public static void BringToFront(this Window window)
        {
            window.AppWindow.Show();
            SetForegroundWindow(window.GetWindowHandle());
        }

        public static void Maximize(this Window window) => (window.AppWindow.Presenter as OverlappedPresenter)?.Maximize();

        public static void Restore(this Window window) => (window.AppWindow.Presenter as OverlappedPresenter)?.Restore();

        public static void SetIsAlwaysOnTop(this Window window, bool enable)
        {
            if (window.AppWindow.Presenter is OverlappedPresenter presenter)
                presenter.IsAlwaysOnTop = enable;
        }

        public static void SetIsShownInSwitchers(this Window window, bool enable) => window.AppWindow.IsShownInSwitchers = enable;

        /// <summary>Sets the size in device-independent pixels.</summary>
        public static void SetWindowSize(this Window window, double width, double height)
        {
            double scale = window.GetDpiForWindow() / 96.0;
            window.AppWindow.Resize(new SizeInt32((int)Math.Round(width * scale), (int)Math.Round(height * scale)));
        }

        /// <summary>Centers the window in the work area of the display it is on.</summary>
        public static void CenterOnScreen(this Window window)
        {
            RectInt32 area = DisplayArea.GetFromWindowId(window.AppWindow.Id, DisplayAreaFallback.Nearest).WorkArea;
            SizeInt32 size = window.AppWindow.Size;
            window.AppWindow.Move(new PointInt32(area.X + (area.Width - size.Width) / 2, area.Y + (area.Height - size.Height) / 2));
        }
    }
}
