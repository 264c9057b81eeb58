/*
 * Shows a borderless, partly transparent message window that closes after a set time or when its
 * close icon is clicked, and also serves as a reusable reaction popup showing an image and a user
 * name. In message mode, the constructor sets text and style. The Loaded handler then sizes the
 * window to the text, starts a one-shot timer or shows the close icon, and signals that loading is
 * done. ForceClose can be called from any thread: it sets IsClosed once on the UI thread, waits in
 * the background for that load signal, then hides and closes on the UI thread. In reaction mode,
 * callers use the type-only constructor, then SetReactionToastData, ShowReactionToast and
 * HideReactionToast.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using VoipLiteApp.Models;
using static VoipLiteApp.Services.ToastManager;
using VoipLiteApp.ViewModels;
using Windows.UI.Popups;
using WinUIEx;
using static WinUIEx.WindowExtensions;

namespace VoipLiteApp.Views.Main
{
    public sealed partial class Toast : WindowBase
    {
        /// <summary>
        /// Created only when the duration is positive; both the elapsed handler and ForceClose
        /// dispose it and set it to null.
        /// </summary>
        System.Timers.Timer _singleShotTimer;
        /// <summary>
        /// Monitor used together with _isLoaded: the Loaded handler pulses it and ForceClose's
        /// background task waits on it.
        /// </summary>
        object _syncLock = new object();
        readonly int _duration = 0;
        bool _isLoaded = false;
        public ToastType Type { get; }
        public bool IsShowInCenter { get; }
        /// <summary>
        /// Set once inside the UI-thread callback of ForceClose, so later close requests return
        /// early.
        /// </summary>
        public bool IsClosed { get; private set; } = false;
        /// <summary>
        /// Called from the Loaded handler after the window is sized and before the load signal is
        /// sent.
        /// </summary>
        public Action ContentLoaded { get; set; }
        private string _imagePath;

        public Toast(string msg, int duration, bool showInCenter, ToastType type):base(Microsoft.UI.Xaml.ElementTheme.Dark)
        {
            base.Title = WindowViewUtil.GetDefaultWindowTitle();
            this.InitializeComponent();
            base.IsTitleBarVisible = false;

            ToastMsgTxt.Text = msg;
            // 提示對象(使用者名稱), 置中對齊
            if (showInCenter)
            {
                ToastMsgTxt.HorizontalTextAlignment = TextAlignment.Center;
            }

            // Only these two types get the opaque blue background; other types keep the existing
            // background.
            if (type == ToastType.kNormal || type == ToastType.kPriority)
            {
                ToastContent.Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 24, 118, 230));
            }

            _duration = duration;
            Type = type;
            IsShowInCenter = showInCenter;

            // 視窗穿透
            var hWnd = this.GetWindowHandle();
            // Flips bit 0x80000 of the extended window style, then sets the window alpha to 220 of
            // 255 (about 86% opacity).
            var exstyle = (uint)NativeHelper.GetWindowLongPtr(hWnd, NativeHelper.GWL_EXSTYLE);
            exstyle = exstyle ^ 0x80000;
            NativeHelper.SetWindowLongPtr(new HandleRef(null, hWnd), NativeHelper.GWL_EXSTYLE, new IntPtr(exstyle));
            NativeHelper.SetLayeredWindowAttributesW(hWnd, 0, 220, NativeHelper.LWA_ALPHA);

            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
            CustomWindow.IsBorderless = true;
        }

        private void ToastContent_Loaded(object sender, RoutedEventArgs e)
        {
            // Priority toasts keep their size and get no timer, so they stay open until ForceClose
            // is called.
            if (Type != ToastType.kPriority)
            {
                double width = ToastMsgTxt.ActualWidth;
                double height = ToastMsgTxt.ActualHeight;

                if (_duration > 0)
                {
                    // With AutoReset false the timer fires once; for example a duration of 3000
                    // fires after 3000 ms.
                    _singleShotTimer = new System.Timers.Timer
                    {
                        AutoReset = false
                    };
                    _singleShotTimer.Interval = _duration;
                    _singleShotTimer.Elapsed += SingleShotTimer_Elapsed;
                    _singleShotTimer.Start();
                }
                else
                {
                    ToastCloseIcon.Visibility = Visibility.Visible;
                    // Adds 20 to the width to make room for the close icon.
                    width = width + 20;
                }

                this.Width = width;
                this.Height = height;
            }

            ContentLoaded?.Invoke();

            // The signal is sent last, so a pending ForceClose only proceeds after sizing and
            // ContentLoaded have run.
            lock (_syncLock)
            {
                _isLoaded = true;
                System.Threading.Monitor.PulseAll(_syncLock);
            }
        }

        private void ToastText_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Width = e.NewSize.Width;
            Height = e.NewSize.Height;
        }

        /// <summary>
        /// Runs on a thread-pool thread; ForceClose moves the real close work onto the UI thread.
        /// </summary>
        private void SingleShotTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _singleShotTimer?.Dispose();
            _singleShotTimer = null;

            ForceClose();
        }

        private void ToastCloseIcon_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            ForceClose();
        }

        public void ForceClose()
        {
            _singleShotTimer?.Dispose();
            _singleShotTimer = null;

            // The IsClosed check and set happen in the queued callback, so only the first of
            // several close requests goes on.
            this._dispatcherQueue.RunOnUIThread(() =>
            {
                if (IsClosed)
                {
                    return;
                }

                IsClosed = true;
                // The wait runs off the UI thread because Loaded is raised on the UI thread;
                // blocking there would stop the pulse from ever arriving.
                Task.Run(() =>
                {
                    lock (_syncLock)
                    {
                        if (!_isLoaded)
                        {
                            System.Threading.Monitor.Wait(_syncLock);
                        }
                    }

                    // Hide and Close must run back on the UI thread.
                    base.DispatcherQueue.TryEnqueue(() =>
                    {
                        this.Hide();
                        // 關閉視窗
                        Close();
                    });
                });
            });
        }

        #region 反應貼圖視窗
        /// <summary>
        /// Reaction mode starts with width 0; ShowReactionToast sets the real width from the
        /// measured text and image.
        /// </summary>
        public Toast(ToastType type) : base(Microsoft.UI.Xaml.ElementTheme.Dark)
        {
            base.Title = WindowViewUtil.GetDefaultWindowTitle();
            this.InitializeComponent();
            this.SetIsAlwaysOnTop(true);
            base.IsTitleBarVisible = false;
            Width = 0;
            Height = 42; // 高度與其他提示相同
            var hWnd = this.GetWindowHandle();
            var exstyle = (uint)NativeHelper.GetWindowLongPtr(hWnd, NativeHelper.GWL_EXSTYLE);
            exstyle = exstyle ^ 0x80000;
            NativeHelper.SetWindowLongPtr(new HandleRef(null, hWnd), NativeHelper.GWL_EXSTYLE, new IntPtr(exstyle));
            NativeHelper.SetLayeredWindowAttributesW(hWnd, 0, 220, NativeHelper.LWA_ALPHA);

            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
            CustomWindow.IsBorderless = true;
        }

        /// <summary>
        /// Creates a new bitmap only when the path changes. UpdateLayout refreshes ActualWidth for
        /// ShowReactionToast.
        /// </summary>
        public void SetReactionToastData(string userName, string imagePath)
        {
            // 設定圖片來源
            if (_imagePath != imagePath)
            {
                _imagePath = imagePath;
                ReactionImage.Source = new BitmapImage(new Uri(imagePath));
            }

            // 設定顯示內容
            ReactionImage.Visibility = Visibility.Visible;
            ToastMsgTxt.Text = userName;
            ToastMsgTxt.Padding = new Microsoft.UI.Xaml.Thickness(0, 12, 15, 12);

            ToastMsgTxt.UpdateLayout();
        }

        public void ShowReactionToast()
        {
            double width = ToastMsgTxt.ActualWidth;
            // For example, text width 80 plus image width 24 plus margins 4 and 8 gives a window
            // width of 116.
            width += ReactionImage.Width + ReactionImage.Margin.Left + ReactionImage.Margin.Right;
            this.Width = width;
            // Passing false shows the window without activating it, so focus stays where it was.
            this.AppWindow?.Show(false);
        }

        public void HideReactionToast()
        {
            // Only hides, so the same window can be filled and shown again.
            this.Hide();
        }
        #endregion
    }
}
