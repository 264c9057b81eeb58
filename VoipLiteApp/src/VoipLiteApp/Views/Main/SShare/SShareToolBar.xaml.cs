/*
 * Runs a borderless, always-on-top, layered toolbar window for an active screen share, which the
 * user can drag across monitors and which slides partly out of view after the pointer leaves it.
 * Pointer events from the window and from the embedded VoipToolBar buttons feed one
 * press/move/release path; it moves the AppWindow only when CheckValidWindowPos accepts the new
 * rectangle. A one-shot timer, restarted on pointer-out, calls StartHideToolBar on the UI thread.
 * Pointer-in or an opened flyout runs StartShowToolBar instead. After size, DPI and animation
 * changes, SetExclusiveArea rebuilds a GDI window region so that only the visible bar shapes are
 * drawn and hit-tested. Release, run on Closed, stops the timer, detaches handlers and frees the
 * swap chain and view model.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Graphics.Canvas;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Voip.Services.VOIP;
using VoipLiteApp.Models;
using VoipLiteApp.Models.ScreenCapturer;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Views.Sub;
using VoipLiteUtilities.LogUtil;
using Windows.Foundation;
using Windows.Graphics;
using Windows.System;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;
using WinUIEx;
using Point = Windows.Foundation.Point;

namespace VoipLiteApp.Views.Main.SShare
{
    public sealed partial class SShareToolBar : WindowBase
    {
        /// <summary>
        /// DPI last seen by AppWindow_Changed. It starts at 0, so the first Changed event counts as
        /// a DPI change and builds the window region.
        /// </summary>
        uint _currentDpi = 0;

        /// <summary>
        /// _isPressed is armed by a left-button press and gates dragging in Element_PointerMoved.
        /// _isDragged records that a drag step happened, so EndBtn_PointerReleased can tell a drag
        /// from a click.
        /// </summary>
        private bool _isPressed = false;
        private bool _isDragged = false;
        /// <summary>
        /// Mirrors VoipToolBar's flyout state. While it is true, ViewGrid_PointerOut does not
        /// restart the hide countdown.
        /// </summary>
        private bool _isFlyoutOpened = false;

        /// <summary>
        /// Screen cursor position at the previous drag step. Each move adds the cursor's delta from
        /// this point to the window position and then replaces it.
        /// </summary>
        System.Drawing.Point _lastPoint;
        /// <summary>
        /// One-shot countdown before the bar hides. Its Elapsed event runs on a thread-pool thread,
        /// which is why the handler queues the work onto the UI thread.
        /// </summary>
        System.Timers.Timer _waitForStartMovingTimer;

        const int RGN_OR = 2;
        const int WS_EX_LAYERED = 0x80000;

        /// <summary>
        /// Physical-pixel geometry that CalculateClientArea computes from XAML sizes and
        /// SetExclusiveArea uses. _confWidth and _confHeight also serve as the dragged window's
        /// size in CheckValidWindowPos.
        /// </summary>
        int _yOffset = 0;
        int _confWidth = 0;
        int _confHeight = 0;
        int _widthOffset = 0;
        int _sshareWidth = 0;
        int _sshareHeight = 0;
        int _roundedCorner = 0;

        internal SShareToolBarViewModel viewModel = new();

        /// <summary>
        /// Gap from the top used when the window is first placed. StartHideToolBar treats any
        /// window within MARGIN_TOP + 2 of the work-area top as docked there.
        /// </summary>
        const int MARGIN_TOP = 8;

        /// <summary>
        /// Slack, in pixels, added past a work-area edge when a corner check is retried with a gap.
        /// </summary>
        const int MAX_SCREENS_GAP = 100;

        /// <summary>
        /// Monitor snapshot taken on each left-button press and read by CheckValidWindowPos on
        /// every drag step.
        /// </summary>
        IEnumerable<MonitorInfo> _monitorList;

        /// <summary>
        /// Last pointer position relative to the sender. Move events that repeat it are dropped.
        /// </summary>
        Point _currentPointerPos = new();

        public SShareToolBar() : base(Microsoft.UI.Xaml.ElementTheme.Default)
        {
            Closed += WindowClosed;
            Title = WindowViewUtil.GetDefaultWindowTitle();
            InitializeComponent();

            IsAlwaysOnTop = true;

            viewModel.EndShareAlert += EndShareAlert;

            FullToolbarTransform.Y = 0;
            ToolbarTransform.Y = 0;

            // Started right away, so the bar hides 3 seconds after creation unless the pointer
            // enters it first.
            _waitForStartMovingTimer = new System.Timers.Timer
            {
                AutoReset = false,
                Interval = 3000
            };
            _waitForStartMovingTimer.Elapsed += WaitForStartHidingTimer_Elapsed;
            _waitForStartMovingTimer.Start();

            // layered window
            IntPtr style = NativeHelper.GetWindowLongPtr(this.GetWindowHandle(), NativeHelper.GWL_EXSTYLE);
            // Adds WS_EX_LAYERED to the extended style. Setting the base style to 0 next removes
            // the caption and frame bits.
            NativeHelper.SetWindowLongPtr(new HandleRef(null, this.GetWindowHandle()), NativeHelper.GWL_EXSTYLE, new IntPtr(style.ToInt32() | WS_EX_LAYERED));

            NativeHelper.SetWindowLongPtr(new HandleRef(null, this.GetWindowHandle()), NativeHelper.GWL_STYLE, new IntPtr(0));

            // A 256x256 swap chain at 96 DPI on the shared device. Release detaches it and
            // disposes it.
            var canvasSwapChain = new CanvasSwapChain(CanvasDevice.GetSharedDevice(), 256f, 256f, 96);
            TransparentOverWriter.SwapChain = canvasSwapChain;

            AppWindow.Changed += AppWindow_Changed;

            ToolBarBG.SizeChanged += ToolBarBG_SizeChanged;
            SShareToolBG.SizeChanged += SShareToolBG_SizeChanged;

            // Button pointer events inside VoipToolBar are routed into the same drag handlers, so
            // the bar can also be dragged by its buttons.
            VoipToolBar.FlyoutStateChanged += ToolBar_FlyoutStateChanged;
            VoipToolBar.ButtonsPointerPressed += VoipToolBar_ButtonsPointerPressed;
            VoipToolBar.ButtonsPointerReleased += VoipToolBar_ButtonsPointerReleased;
            VoipToolBar.ButtonsPointerMoved += VoipToolBar_ButtonsPointerMoved;
            VoipToolBar.OnButtonsVisibilityChanged += VoipToolBar_ButtonsVisibilityChanged;

            // The window content must be a Grid. The preview handlers attached to it see keys
            // before the child controls do.
            Grid mainGrid = Content as Grid;
            mainGrid.ProcessKeyboardAccelerators += Toolbar_ProcessKeyboardAccelerators;
            mainGrid.PreviewKeyDown += Toolbar_PreviewKeyDown;
            mainGrid.PreviewKeyUp += Toolbar_PreviewKeyUp;

            CustomWindow.IsResizable = false;
        }

        private void VoipToolBar_ButtonsPointerPressed(object sender, object e)
        {
            Element_OnPointerPressed(sender, (PointerRoutedEventArgs)e);
        }

        private void VoipToolBar_ButtonsPointerMoved(object sender, object e)
        {
            Element_PointerMoved(sender, (PointerRoutedEventArgs)e);
        }

        private void VoipToolBar_ButtonsPointerReleased(object sender, object e)
        {
            // Passing null is enough here because Element_PointerReleased only clears the drag
            // flags.
            Element_PointerReleased(sender, null);
        }

        private void VoipToolBar_ButtonsVisibilityChanged()
        {
            // Resizes to the button strip plus 12. Calling PointerIn and then PointerOut shows the
            // bar and restarts the hide countdown. The window is then centred horizontally and
            // keeps its Y; for example, a work area 1920 wide and a window 400 wide give x = 760.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                Width = VoipToolBar.GetCenterButtonsWidth() + 12;
                ViewGrid_PointerIn(null, null);
                ViewGrid_PointerOut(null, null);
                var displayarea = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Nearest);
                int x = (displayarea.WorkArea.Width - AppWindow.Size.Width) / 2;
                int y = AppWindow.Position.Y;
                AppWindow.Move(new PointInt32() { X = x, Y = y });
            }, DispatcherQueuePriority.Normal);
        }

        private void Toolbar_ProcessKeyboardAccelerators(UIElement sender, ProcessKeyboardAcceleratorEventArgs args)
        {
            // Only the exact Ctrl+Shift combination is forwarded; Ctrl+Shift+Alt does not match.
            // The pressed key travels as the message payload.
            if (args.Modifiers == (VirtualKeyModifiers.Control | VirtualKeyModifiers.Shift))
            {
                MessageManager.Send(new ToolbarViewMessage()
                {
                    Type = ToolbarViewMessage.MessageType.OnShortcutLaunch,
                    ObjectMessage = args.Key
                });
            }
        }

        private void SShareToolBG_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetExclusiveArea();
        }

        private void ToolBarBG_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            SetExclusiveArea();
        }

        private void AppWindow_Changed(AppWindow sender, AppWindowChangedEventArgs args)
        {
            // Dpi Changed
            if (_currentDpi != this.GetDpiForWindow())
            {
                _currentDpi = this.GetDpiForWindow();
                SetExclusiveArea();
            }
        }

        private void CalculateClientArea()
        {
            // Each DIP value is scaled by dpi / 96. At 144 DPI, a ToolBarBG 400 wide gives
            // _confWidth 600, and with SShareToolBG at 300 the centring offset is (400 - 300) / 2
            // * 1.5 = 75.
            _yOffset = (int)Math.Round(FullToolbarTransform.Y * _currentDpi / 96);
            _confWidth = (int)Math.Round(ToolBarBG.ActualWidth * _currentDpi / 96);
            _confHeight = (int)Math.Round(ToolBarBG.ActualHeight * _currentDpi / 96);
            _widthOffset = (int)Math.Round((ToolBarBG.ActualWidth - SShareToolBG.ActualWidth) / 2 * _currentDpi / 96);
            _sshareWidth = (int)Math.Round(SShareToolBG.ActualWidth * _currentDpi / 96);
            _sshareHeight = (int)Math.Round(SShareToolBG.ActualHeight * _currentDpi / 96);
            // Uses 96.0 because 10 * _currentDpi is an integer. At 168 DPI this gives 17.5, which
            // Math.Round turns into 18, where integer division would give 17.
            _roundedCorner = (int)Math.Round(10 * _currentDpi / 96.0);
        }

        private void SetExclusiveArea()
        {
            // While the full-toolbar slide-down storyboard is not stopped, the region is the whole
            // window so the moving content is not clipped. FullToolbarStoryboard_Completed
            // rebuilds the exact region afterwards.
            if (FullToolbarStoryboardDown.GetCurrentState() != Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
            {
                var hrgn = NativeHelper.CreateRectRgnW(0, 0, AppWindow.Size.Width, AppWindow.Size.Height);
                NativeHelper.SetWindowRgnW(this.GetWindowHandle(), hrgn, true);
                return;
            }

            CalculateClientArea();
            // The client area starts after the side border, so every x coordinate below is shifted
            // right by borderWidth.
            var (titleBarHeight, windowBorderWidth, windowBorderHeight) = CustomWindow.GetWindowBorderThickness();
            int borderWidth = windowBorderWidth;

            // Covers the case where the small toolbar has slid down and is not sliding back up.
            // Only the rounded share bar stays visible, with its top raised by half a corner
            // radius; for example, _confHeight 60 and radius 15 put the top at 60 - 8 = 52.
            if (ToolbarTransform.Y > 0 && ToolbarStoryboardUp.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
            {
                // clip to the bar window of screen capture
                var hrgn = NativeHelper.CreateRoundRectRgnW(_widthOffset + borderWidth, _yOffset + _confHeight - (int)Math.Round(_roundedCorner / 2.0),
                    _widthOffset + _sshareWidth + borderWidth, _yOffset + _confHeight + _sshareHeight,
                    _roundedCorner, _roundedCorner);
                // Set hrgn to be the window's region.
                NativeHelper.SetWindowRgnW(this.GetWindowHandle(), hrgn, true);
            }
            else
            {
                // clip to toolbar window of sshare
                var hrgn = NativeHelper.CreateRectRgnW(borderWidth, _yOffset, _confWidth + borderWidth, _yOffset + _confHeight);

                // Otherwise the region is the union of the full-width top strip and a rounded
                // rectangle spanning the share bar, from the top down through both heights.
                var hrgn1 = NativeHelper.CreateRoundRectRgnW(_widthOffset + borderWidth, _yOffset,
                    _widthOffset + _sshareWidth + borderWidth, _yOffset + _confHeight + _sshareHeight,
                    _roundedCorner, _roundedCorner);

                // Combines in place into hrgn. After SetWindowRgn the system owns hrgn, so only
                // hrgn1 is deleted here.
                NativeHelper.CombineRgnW(hrgn, hrgn, hrgn1, RGN_OR);

                // Set hrgn to be the window's region.
                NativeHelper.SetWindowRgnW(this.GetWindowHandle(), hrgn, true);

                NativeHelper.DeleteObjectW(hrgn1);
            }
        }

        async private Task<DialogResult> EndShareAlert()
        {
            // The warning text depends on whether the share module is in whiteboard mode.
            string resValue = VoipService.Instance.GetSShareModule().IsWhiteBoardMode() ?
                VoipLiteApp.Services.ResourceManager.GetValueByUid("ss_warn_whiteboard_end") :
                VoipLiteApp.Services.ResourceManager.GetValueByUid("ss_warn_ss_end");

            DialogBox dlgBox = new(this, DialogBox.Style.ConfirmAndCancelWithAlert, resValue, true, true, true, "");
            // The dialog result goes back to the view model, which invoked this method through its
            // EndShareAlert event.
            return await dlgBox.ShowAsync();
        }

        private void TransformFullToolbar(bool isToHide)
        {
            // Hiding reverses a running slide-down. The current Y is captured, the storyboard is
            // stopped (which resets the animated value) and the Y is restored, so the slide-up
            // starts from where the bar is instead of jumping. A storyboard that is already
            // running is not restarted.
            if (isToHide)
            {
                if (FullToolbarStoryboardDown.GetCurrentState() != Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    double offset = FullToolbarTransform.Y;
                    FullToolbarStoryboardDown.Stop();
                    FullToolbarTransform.Y = offset;
                }

                if (FullToolbarStoryboardUp.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    FullToolbarStoryboardUp.Begin();
                }
            }
            else
            {
                if (FullToolbarStoryboardUp.GetCurrentState() != Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    double offset = FullToolbarTransform.Y;
                    FullToolbarStoryboardUp.Stop();
                    FullToolbarTransform.Y = offset;
                }

                if (FullToolbarStoryboardDown.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    FullToolbarStoryboardDown.Begin();
                }
            }
            SetExclusiveArea();
        }

        /// <summary>
        /// Same reversal pattern as TransformFullToolbar, but for the small toolbar: hiding plays
        /// the down storyboard and showing plays the up one.
        /// </summary>
        private void TransformToolbar(bool isToHide)
        {
            if (isToHide)
            {
                if (ToolbarStoryboardUp.GetCurrentState() != Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    double offset = ToolbarTransform.Y;
                    ToolbarStoryboardUp.Stop();
                    ToolbarTransform.Y = offset;
                }

                if (ToolbarStoryboardDown.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    ToolbarStoryboardDown.Begin();
                }
            }
            else
            {
                if (ToolbarStoryboardDown.GetCurrentState() != Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    double offset = ToolbarTransform.Y;
                    ToolbarStoryboardDown.Stop();
                    ToolbarTransform.Y = offset;
                }

                if (ToolbarStoryboardUp.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    ToolbarStoryboardUp.Begin();
                }
            }

            SetExclusiveArea();
        }

        private void WindowClosed(object sender, WindowEventArgs args)
        {
            Release();
        }

        private void Release()
        {
            // The timer is stopped and nulled first. The null-conditional calls in the pointer
            // handlers tolerate the null afterwards.
            _waitForStartMovingTimer?.Stop();
            _waitForStartMovingTimer?.Dispose();
            _waitForStartMovingTimer = null;

            VoipToolBar.FlyoutStateChanged -= ToolBar_FlyoutStateChanged;
            VoipToolBar.ButtonsPointerPressed -= VoipToolBar_ButtonsPointerPressed;
            VoipToolBar.ButtonsPointerReleased -= VoipToolBar_ButtonsPointerReleased;
            VoipToolBar.ButtonsPointerMoved -= VoipToolBar_ButtonsPointerMoved;
            VoipToolBar.OnButtonsVisibilityChanged -= VoipToolBar_ButtonsVisibilityChanged;

            // The swap chain is detached from the control before it is disposed.
            var swapChain = TransparentOverWriter.SwapChain;
            TransparentOverWriter.SwapChain = null;
            swapChain.Dispose();


            viewModel.EndShareAlert -= EndShareAlert;

            viewModel.Release();
            Bindings.StopTracking();
            viewModel = null;
        }

        private void StartHideToolBar()
        {
            // Returns early when AppWindow is null.
            if (AppWindow == null)
            {
                return;
            }

            var displayarea = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Nearest);
            // Example: with a work-area Y of 0, the threshold is 10. A window placed at Y 8 by
            // ViewGridLoaded counts as docked, so the full toolbar slides up. A window lower than
            // that slides its small toolbar down. Each branch is skipped once its transform has
            // already moved 68 or more, or while its opposite storyboard is running.
            if (AppWindow.Position.Y > displayarea.WorkArea.Y + MARGIN_TOP + 2)
            {
                if (ToolbarTransform.Y < 68 && ToolbarStoryboardUp.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    TransformToolbar(true);
                }
            }
            else
            {
                if (FullToolbarTransform.Y > -68 && FullToolbarStoryboardUp.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
                {
                    TransformFullToolbar(true);
                }
            }
        }

        private void StartShowToolBar()
        {
            // Reverses whichever transform is currently displaced, unless its showing storyboard
            // is already running.
            if (ToolbarTransform.Y > 0 && ToolbarStoryboardDown.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
            {
                TransformToolbar(false);
            }

            if (FullToolbarTransform.Y < 0 && FullToolbarStoryboardDown.GetCurrentState() == Microsoft.UI.Xaml.Media.Animation.ClockState.Stopped)
            {
                TransformFullToolbar(false);
            }
        }

        private void ViewGridLoaded(object sender, RoutedEventArgs e)
        {
            var (titleBarHeight, windowBorderWidth, windowBorderHeight) = CustomWindow.GetWindowBorderThickness();
            int borderWidth = windowBorderWidth;
            int borderHeight = windowBorderHeight;

            // Width is in DIPs, so border pixels are divided by the scale. At 120 DPI, an 8-pixel
            // border adds 8 * 2 / 1.25 = 12.8.
            var scale = _currentDpi / 96.0;

            VoipToolBar.SetView(VoipToolBar.ViewType.SShare);
            Width = VoipToolBar.GetCenterButtonsWidth() + 12 + borderWidth * 2 / scale;
            Height += borderHeight / scale;

            var displayarea = DisplayArea.GetFromWindowId(AppWindow.Id, DisplayAreaFallback.Nearest);
            // Centres the window horizontally at MARGIN_TOP pixels from the top, which
            // StartHideToolBar then treats as docked.
            AppWindow.Move(new PointInt32()
            {
                X = (displayarea.WorkArea.Width - AppWindow.Size.Width) / 2,
                Y = MARGIN_TOP
            });

            // Hands this window's handle to the share module as the annotation parent.
            VoipService.Instance.GetSShareModule().SetAnnotationParentWnd(this.GetWindowHandle());
        }

        /// <summary>
        /// Acts only on a real change. Opening the flyout shows the bar and cancels the countdown.
        /// </summary>
        private void ToolBar_FlyoutStateChanged(object host, bool isOpened)
        {
            if (_isFlyoutOpened != isOpened)
            {
                _isFlyoutOpened = isOpened;
                if (_isFlyoutOpened)
                {
                    ViewGrid_PointerIn(null, null);
                }
                else
                {
                    // The cursor is converted to window coordinates. If it is outside the window,
                    // PointerOut restarts the countdown, because PointerOut returned early while
                    // the flyout was open.
                    NativeHelper.GetCursorPosW(out var lastPoint);

                    var p = AppWindow.Position;
                    lastPoint.X -= p.X;
                    lastPoint.Y -= p.Y;

                    if (lastPoint.X < 0 || lastPoint.X > AppWindow.Size.Width || lastPoint.Y < 0 || lastPoint.Y > AppWindow.Size.Height)
                    {
                        ViewGrid_PointerOut(null, null);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the final Y and returns both storyboards to Stopped, which SetExclusiveArea and
        /// the show/hide guards test for. Then it rebuilds the region.
        /// </summary>
        private void FullToolbarStoryboard_Completed(object sender, object e)
        {
            // clear state for FillBehavior="HoldEnd" not works
            double offset = FullToolbarTransform.Y;
            FullToolbarStoryboardDown.Stop();
            FullToolbarStoryboardUp.Stop();
            FullToolbarTransform.Y = offset;
            SetExclusiveArea();
        }

        private void ToolbarStoryboard_Completed(object sender, object e)
        {
            // clear state for FillBehavior="HoldEnd" not works
            double offset = ToolbarTransform.Y;
            ToolbarStoryboardDown.Stop();
            ToolbarStoryboardUp.Stop();
            ToolbarTransform.Y = offset;
            SetExclusiveArea();
        }

        private void ViewGrid_PointerIn(object sender, PointerRoutedEventArgs e)
        {
            // After the mouse cursor moves away from the Toolbar for more than 3 seconds and 
            // then moves back to the Toolbar, the position of the Toolbar remains unchanged.
            StartShowToolBar();
            // Stopping the timer cancels any hide that is pending.
            _waitForStartMovingTimer?.Stop();
        }

        private void ViewGrid_PointerOut(object sender, PointerRoutedEventArgs e)
        {
            if (_isFlyoutOpened)
            {
                return;
            }

            // Stopping before starting makes each exit restart a full countdown.
            _waitForStartMovingTimer?.Stop();
            _waitForStartMovingTimer?.Start();
        }

        private void WaitForStartHidingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                StartHideToolBar();
            }, DispatcherQueuePriority.Normal);
        }

        private void Element_OnPointerPressed(object sender, PointerRoutedEventArgs e)
        {
            // Only a left-button press arms a drag. It records the screen cursor and refreshes the
            // monitor snapshot.
            var currentPoint = e.GetCurrentPoint((UIElement)sender);
            if (currentPoint.Properties.IsLeftButtonPressed)
            {
                NativeHelper.GetCursorPosW(out _lastPoint);
                _monitorList = MonitorCaptureHelper.GetMonitors();
                _isPressed = true;
            }
        }

        /// <summary>
        /// Builds the bar rectangle from l, t and the toolbar size. It is valid when some monitor
        /// accepts the top-left corner and some monitor accepts the bottom-right corner, and these
        /// can be different monitors, so the bar may straddle screens. When a strict check fails,
        /// it is retried with MAX_SCREENS_GAP of slack.
        /// </summary>
        private bool CheckValidWindowPos(int l, int t)
        {
            int r = l + _confWidth;
            int b = t + _confHeight;

            var hasValidTopLeft = false;
            var hasValidBottomRight = false;

            foreach (var monitor in _monitorList)
            {
                CheckValidTopLeftPos(ref hasValidTopLeft, t, l, monitor);

                if (!hasValidTopLeft)
                {
                    foreach (var m in _monitorList.Where(m => !(m == monitor)))
                    {
                        CheckValidTopLeftPos(ref hasValidTopLeft, t, l, monitor, MAX_SCREENS_GAP);
                    }
                }

                CheckValidBottomRightPos(ref hasValidBottomRight, b, r, monitor);

                if (!hasValidBottomRight)
                {
                    foreach (var m in _monitorList.Where(m => !(m == monitor)))
                    {
                        CheckValidBottomRightPos(ref hasValidBottomRight, b, r, monitor, MAX_SCREENS_GAP);
                    }
                }
            }

            return hasValidTopLeft && hasValidBottomRight;
        }

        /// <summary>
        /// The top-left corner must lie strictly below the work-area top plus MARGIN_TOP and
        /// strictly right of the left edge. The gap loosens only the bottom and right limits. For a
        /// work area of 0..1920 by 0..1040, t = 5 fails because it needs more than 8. Each failure
        /// writes a warning, so one drag step can log several lines and still pass.
        /// </summary>
        private void CheckValidTopLeftPos(ref bool isValid, int t, int l, MonitorInfo monitorInfo, int gap = 0)
        {
            if (t > monitorInfo.WorkArea.Top + MARGIN_TOP)
            {
                if (t < monitorInfo.WorkArea.Bottom + gap)
                {
                    if (l > monitorInfo.WorkArea.Left)
                    {
                        if (l < monitorInfo.WorkArea.Right + gap)
                        {
                            isValid = true;
                            return;
                        }
                    }
                }
            }

            Logger.Write(LogLevel.WARN, "CheckValidTopLeftPos invalid top left - sshare name: " + viewModel.SShareName);
        }

        /// <summary>
        /// The bottom-right corner must lie strictly above the bottom and strictly left of the
        /// right edge. The gap loosens only the top and left limits.
        /// </summary>
        private void CheckValidBottomRightPos(ref bool isValid, int b, int r, MonitorInfo monitorInfo, int gap = 0)
        {
            if (b < monitorInfo.WorkArea.Bottom)
            {
                if (b > monitorInfo.WorkArea.Top - gap)
                {
                    if (r < monitorInfo.WorkArea.Right)
                    {
                        if (r > monitorInfo.WorkArea.Left - gap)
                        {
                            isValid = true;
                            return;
                        }
                    }
                }
            }

            Logger.Write(LogLevel.WARN, "CheckValidBottomRightPos invalid bottom right - sshare name: " + viewModel.SShareName);
        }

        private void Element_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            var currentPoint = e.GetCurrentPoint((UIElement)sender);
            Point newPoint = currentPoint.Position;
            if (newPoint.X == _currentPointerPos.X && newPoint.Y == _currentPointerPos.Y)
            {
                return;
            }

            _currentPointerPos = newPoint;

            if (currentPoint.Properties.IsLeftButtonPressed)
            {
                if (_isPressed)
                {
                    // New position = cursor delta + window position. With the last cursor at (500,
                    // 20), the cursor now at (530, 25) and the window at (700, 8), the result is
                    // (730, 13).
                    NativeHelper.GetCursorPosW(out var newSystemPoint);
                    int newLeft = newSystemPoint.X - _lastPoint.X + AppWindow.Position.X;
                    int newTop = newSystemPoint.Y - _lastPoint.Y + AppWindow.Position.Y;

                    // Check whether the new position is valid
                    if (CheckValidWindowPos(newLeft, newTop))
                    {
                        AppWindow.Move(new PointInt32(newLeft, newTop));
                    }

                    // The point advances even when the move was rejected, so the rejected motion
                    // is dropped rather than added to later moves.
                    _lastPoint = newSystemPoint;
                    _isDragged = true;

                }
                // #IMPORTANT - Must set Handled as true
                e.Handled = true;
            }
        }

        private void Element_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            _isPressed = false;
            _isDragged = false;
        }

        private void EndBtn_PointerReleased(object sender, RoutedEventArgs e)
        {
            // A release that ends a drag is consumed and clears the flags, so dragging by the end
            // button does not end the share.
            if (_isDragged)
            {
                _isPressed = false;
                _isDragged = false;
                return;
            }
            viewModel.EndSShare();
        }

        private void ScreenBtn_PointerReleased(object sender, RoutedEventArgs e)
        {
            Element_PointerReleased(sender, null);
        }

        private void ToolBarBG_PointerReleased(object sender, RoutedEventArgs e)
        {
            Element_PointerReleased(sender, null);
        }

        private void Toolbar_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            // Space down and up are sent as SpacebarPressing events with KeyDown or KeyUp text.
            // Marking the key handled keeps it from reaching focused controls.
            if (e.Key == VirtualKey.Space)
            {
                MessageManager.Send(new VoipEventMessage()
                {
                    EventType = VoipEventType.SpacebarPressing,
                    Message = "KeyDown"
                });

                Logger.Write(LogLevel.WARN, "Toolbar_PreviewKeyDown to enable micro");
                e.Handled = true;
            }
        }

        private void Toolbar_PreviewKeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Space)
            {
                MessageManager.Send(new VoipEventMessage()
                {
                    EventType = VoipEventType.SpacebarPressing,
                    Message = "KeyUp"
                });

                Logger.Write(LogLevel.WARN, "Toolbar_PreviewKeyDown to disable micro");
                e.Handled = true;
            }
        }

        private void UpdateShareNameMaxWidth()
        {
            // The share name gets the title width minus the description, icon, speaker image and
            // 20. For example, 300 - 80 - 16 - 20 - 20 = 164. It is recomputed whenever the
            // description or speaker image changes size.
            ShareName.MaxWidth = ShareTitle.Width - ShareDescription.ActualWidth - ShareIcon.Width - SpeakerOnImg.ActualWidth - 20;
        }

        private void SpeakerOnImg_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateShareNameMaxWidth();
        }

        private void ShareDescription_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateShareNameMaxWidth();
        }
    }
}
