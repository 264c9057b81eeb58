/*
 * A dark popup window that shows the localized mute-all tooltip text with a small arrow, with
 * resizing, maximizing and minimizing turned off. On load it adds WS_EX_LAYERED, attaches a swap
 * chain, sizes its width to the text plus both side borders, draws the arrow centred at the top
 * and then marks itself loaded. ShowToolTip waits on a background task until loading has happened,
 * then moves and shows the window on the UI thread. HideToolTip and Release likewise marshal their
 * work to the dispatcher.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VoipLiteApp.Models;
using VoipLiteApp.Services;
using VoipLiteApp.Views.Main;
using Microsoft.Graphics.Canvas;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;
using Windows.Graphics;
using WinUIEx;

namespace Voip.Views.Main
{
    public sealed partial class MuteAllToolTip : WindowBase
    {
        /// <summary>
        /// Guarded by _syncLock. Loaded sets it and pulses the lock so that waiting ShowToolTip
        /// tasks continue.
        /// </summary>
        private bool _isLoaded = false;
        private readonly object _syncLock = new();

        public MuteAllToolTip() : base(ElementTheme.Dark)
        {
            InitializeComponent();

            Title = WindowViewUtil.GetDefaultWindowTitle();
            MuteAllText.Text = ResourceManager.GetValueByUid("v2_group_call_participants_all_mute_tooltip");

            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
        }

        private void MuteAllToolTipContent_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = this.GetWindowHandle();
            var exstyle = NativeHelper.GetWindowLongPtr(hwnd, (int)WindowLongIndexFlags.GWL_EXSTYLE);
            // Only the layered bit is added; the other extended styles read back are kept.
            var newExstyle = new IntPtr(exstyle.ToInt32() | (int)WindowStyles.WS_EX_LAYERED);
            NativeHelper.SetWindowLongPtr(new System.Runtime.InteropServices.HandleRef(null, hwnd), (int)WindowLongIndexFlags.GWL_EXSTYLE, newExstyle);

            var swapChain = new CanvasSwapChain(CanvasDevice.GetSharedDevice(), 256, 256, 96);
            TransparentOverWriter.SwapChain = swapChain;

            var _borderThickness = CustomWindow.GetWindowBorderThickness();
            // Width is the text panel width plus the left/right border on each side. For example,
            // a 180 text panel with a border of 8 gives 196.
            Width = TextBlockStackPannel.ActualWidth + _borderThickness.Item2 * 2;
            var polygon = PolygonArror;
            var pointCollection = new PointCollection();
            // With Width 200 the points are (105,0), (100,5) and (95,0): a 10-wide, 5-tall V whose
            // tip sits at the horizontal centre.
            pointCollection.Add(new Point(Width/2 + 5, 0));
            pointCollection.Add(new Point(Width/2, 5));
            pointCollection.Add(new Point(Width/2 - 5, 0));
            polygon.Points = pointCollection;

            lock (_syncLock)
            {
                _isLoaded = true;
                System.Threading.Monitor.PulseAll(_syncLock);
            }
        }

        public void ShowToolTip(PointInt32 pos, double scale)
        {
            Task.Run(() =>
            {
                lock (_syncLock)
                {
                    // Waits only when loading has not happened yet. Wait releases the lock until
                    // PulseAll in the Loaded handler.
                    if (!_isLoaded)
                        System.Threading.Monitor.Wait(_syncLock);
                }

                DispatcherQueue.TryEnqueue(() =>
                {
                    AppWindow?.Move(pos);
                    // Passing false shows the window without activating it, so focus stays where
                    // it was.
                    AppWindow?.Show(false);
                });
            });
        }

        public void HideToolTip()
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                this.Hide();
            });
        }

        public void Release()
        {
            // Clears the flag, then closes the window on the UI thread.
            _isLoaded = false;

            DispatcherQueue.TryEnqueue(() =>
            {
                Close();
            });
        }
    }
}
