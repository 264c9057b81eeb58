/*
 * Shows a message dialog with confirm/cancel buttons and optional alert icon, description, check
 * box and language picker, placed over an owner window. With a parent and disableParent, a second
 * nearly invisible window is laid over the parent, and activating it hands focus back to the
 * dialog. The dialog starts almost transparent and becomes opaque in Content_Loaded, which signals
 * _loadSyncLock; Show and SafeClose wait for that signal on a pool thread, then run on the UI
 * thread. ShowAsync waits on _closeSyncLock until a button, the parent closing or OnClosed pulses
 * it, then returns Result. Closing restores the parent's topmost flag and closes the cover window.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Application = Microsoft.UI.Xaml.Application;
using CustomWindowLib;
using DBAPI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
using VoipLiteApp.Services;
using Microsoft.UI.Windowing;
using WinUIEx;
using Microsoft.UI.Dispatching;
using VoipLiteApp.Models;
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml.Controls;
using Windows.System;
using Windows.Foundation;
using Windows.Graphics;
using TransparentDragControl;

namespace VoipLiteApp.Views.Main
{
    public sealed partial class DialogBox : WindowBase
    {
        /// <summary>
        /// Each value maps to a set of elements that SetNotificationStyle makes visible.
        /// </summary>
        public enum Style
        {
            ConfirmOnly,
            ConfirmAndCancel,
            ConfirmAndCancelWithAlert,
            /// <summary>
            /// Shows exactly the same elements as ConfirmAndCancelWithAlert.
            /// </summary>
            WarningWithAlert,
            WarningEndMeeting
        }

        /// <summary>
        /// Starts as Nothing in InitWindow; only the confirm and cancel handlers change it, so
        /// keyboard and title-bar closes leave it as it was.
        /// </summary>
        public DialogResult Result { get; set; }
        public bool EndAllParticipant { get; set; }

        private readonly WindowEx _parentWnd;
        private readonly IntPtr _hwndParent;
        /// <summary>
        /// Parent bounds in physical pixels, read once in the constructor and reused for centering,
        /// the cover window and z-order; it is not refreshed if the parent moves.
        /// </summary>
        private NativeHelper.Rect _parentRect;
        /// <summary>
        /// Cover window laid over the parent by DisableParent; null when none was created or after
        /// ReleaseRelatedWindows.
        /// </summary>
        private WindowBase _childWnd;
        private IntPtr _hwndChild;
        /// <summary>
        /// Parent's topmost state at construction, written back to the parent when related windows
        /// are released.
        /// </summary>
        private bool _isParentAlwaysOnTop;
        private IntPtr _hwndDialog;
        private readonly bool _isCenterScreen;
        private readonly bool _isTopMost;
        /// <summary>
        /// Guards _isClosed and is pulsed to release the ShowAsync waiter.
        /// </summary>
        private readonly object _closeSyncLock = new();
        /// <summary>
        /// Guards _isLoaded; Content_Loaded pulses it to release Show and SafeClose.
        /// </summary>
        private readonly object _loadSyncLock = new();
        private readonly TransparentDrag _dragArea = new TransparentDrag();
        private bool _isLoaded;
        /// <summary>
        /// Set under _closeSyncLock so a ShowAsync that starts waiting after close sees it and
        /// returns at once.
        /// </summary>
        private bool _isClosed;
        /// <summary>
        /// Read by the activation handlers so focus is not pushed back to a dialog that is shutting
        /// down.
        /// </summary>
        private bool _isWindowClosing;
        /// <summary>
        /// Starts at 0x0, so the first positive measured size always triggers a resize.
        /// </summary>
        private SizeInt32 _preSize = new(0, 0);

        public DialogBox(WindowEx parent, Style style, string content, bool isCenterScreen = false, bool isTopMost = false,
            bool disableParent = true, string contentEx = "")
            : base(ElementTheme.Light)
        {
            Content.ProcessKeyboardAccelerators +=
                new TypedEventHandler<UIElement, ProcessKeyboardAcceleratorEventArgs>(Content_ProcessKeyboardAccelerators);
            _parentWnd = parent;
            _isCenterScreen = isCenterScreen;
            _isTopMost = isTopMost;

            // InitializeComponent runs inside InitWindow, so this call must precede SetText and
            // the other setters that touch named elements.
            InitWindow(isTopMost);
            SetText(content, contentEx);
            SetNotificationStyle(style);
            SetConfirmButtonText(ResourceManager.GetValueByUid("btn_ok"));
            SetCancelButtonText(ResourceManager.GetValueByUid("btn_cancel"));

            if (parent != null)
            {
                _parentWnd.Activate();
                _hwndParent = _parentWnd.GetWindowHandle();
                // Saved so ReleaseRelatedWindows can restore it later.
                _isParentAlwaysOnTop = parent.IsAlwaysOnTop;

                _parentWnd.Activated += new TypedEventHandler<object, WindowActivatedEventArgs>(Parent_Activated);
                _parentWnd.Closed += new TypedEventHandler<object, WindowEventArgs>(Parent_Closed);

                // Both rectangles are in screen pixels, so the centering below needs no DPI
                // scaling.
                NativeHelper.GetWindowRectW(new HandleRef(null, _hwndParent), out _parentRect);
                NativeHelper.GetWindowRectW(new HandleRef(null, _hwndDialog), out var rect);

                // Centers the dialog over the parent: parent 100..1100 (width 1000) and dialog
                // width 400 give left = 100 + (1000 - 400) / 2 = 400.
                int left = _parentRect.Left + (_parentRect.Right - _parentRect.Left - rect.Right + rect.Left) / 2;
                int top = _parentRect.Top + (_parentRect.Bottom - _parentRect.Top - rect.Bottom + rect.Top) / 2;
                int bottom = rect.Bottom;
                int temp = rect.Top;

                // Places the dialog at the centered point, passing the parent handle as the
                // insert-after window.
                NativeHelper.SetWindowPosW(_hwndDialog, _hwndParent, left, top,
                    -1, bottom - temp, 0x0001 | 0x0004 | 0x0080);

                if (disableParent)
                {
                    DisableParent();
                }
            }

            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
        }

        public void Show()
        {
            // The wait blocks a pool thread, not the UI thread; checking _isLoaded under the same
            // lock Content_Loaded uses to set it means a load that already happened is never
            // waited for.
            Task.Run(() =>
            {
                lock (_loadSyncLock)
                {
                    if (!_isLoaded)
                    {
                        Monitor.Wait(_loadSyncLock);
                    }
                }

                DispatcherQueue.TryEnqueue(() =>
                {
                    // A close that began while waiting for load skips showing the dialog.
                    if (_isWindowClosing) return;

                    AdjustDialogSize();
                    Activate();
                });
            });
        }

        public async Task<DialogResult> ShowAsync()
        {
            Show();

            // Runs synchronously despite returning a Task; it blocks the pool thread until
            // Confirm, Close, Parent_Closed or OnClosed pulses _closeSyncLock.
            Func<Task<DialogResult>> waitForResult = () =>
            {
                lock (_closeSyncLock)
                {
                    if (!_isClosed)
                    {
                        Monitor.Wait(_closeSyncLock);
                    }
                }

                // Confirm and Close set Result before pulsing, so the value read here is the one
                // chosen; a parent close leaves it unchanged.
                return Task.FromResult(Result);
            };

            return await Task.Run(() =>
            {
                return waitForResult();
            });
        }

        public void SafeClose()
        {
            // Deferring until load means a close requested right after construction runs after
            // Content_Loaded has finished positioning and signalling.
            Task.Run(() =>
            {
                lock (_loadSyncLock)
                {
                    if (!_isLoaded)
                    {
                        Monitor.Wait(_loadSyncLock);
                    }
                }

                DispatcherQueue.TryEnqueue(() =>
                {
                    _isWindowClosing = true;
                    this.Hide();
                    this.Close();
                });
            });
        }

        private void InitWindow(bool isAlwaysOnTop)
        {
            Title = WindowViewUtil.GetDefaultWindowTitle();

            // Must run before SetTitleBar and any access to named elements such as DialogTitleBar.
            this.InitializeComponent();

            Result = DialogResult.Nothing;
            IsShownInSwitchers = false;
            IsAlwaysOnTop = isAlwaysOnTop;

            SetTitleBar(DialogTitleBar);
            TitleBar.Initialize(this, _dragArea, ElementTheme.Light);
            // The title-bar close goes through FinalClose, which sets no Result.
            TitleBar.SetCloseAction(() => FinalClose());

            _hwndDialog = this.GetWindowHandle();

            // 윈도우 생성 시 보여지는 깜빡임을 방지
            var attributeValue = 1;
            // Value 1 with size 4 (an int) turns window transitions off for the dialog.
            var attributeResult = NativeHelper.DwmSetWindowAttributeW(
                _hwndDialog,
                NativeHelper.DwmWindowAttribute.TransitionsForceDisabled,
                ref attributeValue,
                4
            );

            uint exStyle = (uint)NativeHelper.GetWindowLongPtr(_hwndDialog, NativeHelper.GWL_EXSTYLE);
            // XOR flips the extended-style bit rather than setting it, so each such call reverses
            // the previous state; alpha 1 out of 255 then leaves the window almost transparent
            // until Content_Loaded raises it to 255.
            exStyle = exStyle ^ 0x00080000u;
            NativeHelper.SetWindowLongPtr(new HandleRef(null, _hwndDialog), NativeHelper.GWL_EXSTYLE, new IntPtr((long)exStyle));
            NativeHelper.SetLayeredWindowAttributesW(_hwndDialog, 0, 1, NativeHelper.LWA_ALPHA);

            // Activated and Changed are removed again in OnClosed.
            this.Activated += new TypedEventHandler<object, WindowActivatedEventArgs>(DialogBox_Activated);
            this.Closed += new TypedEventHandler<object, WindowEventArgs>(this.OnClosed);
            this.AppWindow.Changed += new TypedEventHandler<AppWindow, AppWindowChangedEventArgs>(this.AppWindow_Changed);
        }

        private void AppWindow_Changed(AppWindow sender, AppWindowChangedEventArgs args)
        {
            // Any window change, moves included, re-measures; the _preSize check in
            // AdjustDialogSize stops its own Resize from looping back here.
            AdjustDialogSize();
        }

        private void Parent_Activated(object sender, WindowActivatedEventArgs args)
        {
            // When the user activates the parent, focus is pushed back to the dialog if its handle
            // is still a window.
            if (args.WindowActivationState == WindowActivationState.Deactivated) return;

            if (NativeHelper.IsWindowW(_hwndDialog))
            {
                NativeHelper.SetForegroundWindowW(_hwndDialog);
            }
        }

        private void Parent_Closed(object sender, WindowEventArgs args)
        {
            // Unhooked first so this handler cannot run again during the teardown below.
            _parentWnd.Closed -= new TypedEventHandler<object, WindowEventArgs>(Parent_Closed);

            ReleaseRelatedWindows();

            // Wakes a ShowAsync waiter before closing; Result keeps whatever value it had.
            lock (_closeSyncLock)
            {
                Monitor.PulseAll(_closeSyncLock);
            }

            _isWindowClosing = true;
            this.Hide();
            this.Close();
        }

        // dialog 창이 활성화 되었을 때 전체화면 컨텐츠 화면보다 상단에 위치
        private void DialogBox_Activated(object sender, WindowActivatedEventArgs args)
        {
            // Without a parent there is nothing to order against; a closing dialog is left alone.
            if (_parentWnd == null || args.WindowActivationState == WindowActivationState.Deactivated || _isWindowClosing)
                return;

            if (_isTopMost)
            {
                // With no move, no size and no activation, this changes only the z-order, to
                // topmost.
                NativeHelper.SetWindowPosW(_hwndDialog, NativeHelper.HWND_TOPMOST, _parentRect.Left, _parentRect.Top,
                0, 0, NativeHelper.SWP_NOMOVE | NativeHelper.SWP_NOSIZE | NativeHelper.SWP_NOACTIVATE);
            }

            // Inserting the parent and then the cover window right after the dialog gives the
            // z-order dialog, cover window, parent.
            NativeHelper.SetWindowPosW(_hwndParent, _hwndDialog, _parentRect.Left, _parentRect.Top,
                0, 0, NativeHelper.SWP_NOMOVE | NativeHelper.SWP_NOSIZE | NativeHelper.SWP_NOACTIVATE);
            NativeHelper.SetWindowPosW(_hwndChild, _hwndDialog, _parentRect.Left, _parentRect.Top,
                0, 0, NativeHelper.SWP_NOACTIVATE);
        }

        private void DisableParent()
        {
            if (_parentWnd == null) return;

            // Converts the parent's pixel size to DIPs for Width and Height: DPI 144 gives scale
            // 1.5, so a 1500 px wide parent gives width 1000.
            float scale = NativeHelper.GetDpiForWindowW(_hwndParent) / 96f;
            float width = (float)(_parentRect.Right - _parentRect.Left) / scale;
            float height =(float)(_parentRect.Bottom - _parentRect.Top)/ scale;

            _childWnd = new WindowBase(ElementTheme.Light);
            _childWnd.Title = WindowViewUtil.GetDefaultWindowTitle();
            // Minimum equals the size, and with resizing turned off the cover window keeps the
            // parent's size.
            _childWnd.MinWidth = width;
            _childWnd.MinHeight = height;
            _childWnd.Width = width;
            _childWnd.Height = height;
            _childWnd.CustomWindow.IsResizable = false;
            _childWnd.CustomWindow.IsMinimizable = false;
            _childWnd.CustomWindow.IsMaximizable = false;
            _childWnd.IsShownInSwitchers = false;

            _childWnd.Activated += new TypedEventHandler<object, WindowActivatedEventArgs>(ChildWindow_Activated);

            _hwndChild = _childWnd.GetWindowHandle();
            uint exStyle = (uint)NativeHelper.GetWindowLongPtr(_hwndChild, NativeHelper.GWL_EXSTYLE);
            // Same bit flip and alpha 1 as the dialog, leaving the cover window almost invisible.
            exStyle = exStyle ^ 0x00080000u;
            NativeHelper.SetWindowLongPtr(
                new HandleRef(null, _hwndChild), NativeHelper.GWL_EXSTYLE, new IntPtr((long)exStyle)
            );
            NativeHelper.SetLayeredWindowAttributesW(_hwndChild, 0, 1, NativeHelper.LWA_ALPHA);

            // Puts the cover window at the parent's top-left, inserted right after the dialog.
            NativeHelper.SetWindowPosW(_hwndChild, _hwndDialog, _parentRect.Left, _parentRect.Top,
                0, 0, 0x0001 | 0x0004);

            // window create 시 보여지는 깜빡임을 방지
            var attributeValue = 1;
            var attributeResult = NativeHelper.DwmSetWindowAttributeW(
                _hwndChild,
                NativeHelper.DwmWindowAttribute.TransitionsForceDisabled,
                ref attributeValue,
                4
            );

            _childWnd.Activate();
        }

        private void ChildWindow_Activated(object sender, WindowActivatedEventArgs args)
        {
            // Clicking the cover window activates the dialog and brings it to the foreground;
            // skipped during closing so teardown does not re-activate it.
            if (args.WindowActivationState == WindowActivationState.Deactivated || _isWindowClosing) return;

            this.Activate();
            NativeHelper.SetForegroundWindowW(_hwndDialog);
        }

        private void OnClosed(object sender, WindowEventArgs args)
        {
            // Set first so activation events raised during teardown return early.
            _isWindowClosing = true;

            var root = this.Content as FrameworkElement;

            this.Activated -= new TypedEventHandler<object, WindowActivatedEventArgs>(DialogBox_Activated);
            this.AppWindow.Changed -= new TypedEventHandler<AppWindow, AppWindowChangedEventArgs>(this.AppWindow_Changed);

            // Parent_Closed also calls this; the second call skips the cover window because the
            // first one set _childWnd to null.
            ReleaseRelatedWindows();

            lock (_closeSyncLock)
            {
                _isClosed = true;
                Monitor.PulseAll(_closeSyncLock);
            }
        }

        private void ReleaseRelatedWindows()
        {
            // The AppWindow check skips a parent whose native window is already gone.
            if (_parentWnd != null && _parentWnd.AppWindow != null)
            {
                _parentWnd.IsAlwaysOnTop = _isParentAlwaysOnTop;

                _parentWnd.Activated -= new TypedEventHandler<object, WindowActivatedEventArgs>(Parent_Activated);
                _parentWnd.Closed -= new TypedEventHandler<object, WindowEventArgs>(Parent_Closed);

                if (_childWnd != null && _childWnd.AppWindow != null)
                {
                    _childWnd.Activated -= new TypedEventHandler<object, WindowActivatedEventArgs>(ChildWindow_Activated);
                    _childWnd.Hide();
                    _childWnd.Close();
                    _childWnd = null;
                }
            }
        }

        #region IDialog
        public void SetText(string text, string textEx = "")
        {
            MessageContent.Text = text;
            SetDescriptionText(textEx);
        }

        private void SetDescriptionText(string text)
        {
            // Null or empty text collapses the description so it takes no layout space and the
            // dialog shrinks to fit.
            if (string.IsNullOrEmpty(text))
            {
                MessageContentDesc.Visibility = Visibility.Collapsed;
                return;
            }

            MessageContentDesc.Visibility = Visibility.Visible;
            MessageContentDesc.Text = text;
        }
        #endregion

        private void Content_Loaded(object sender, RoutedEventArgs e)
        {
            // Measures the laid-out content first, so Width and Height below reflect it.
            AdjustDialogSize();

            if (_parentWnd != null && !_isCenterScreen)
            {
                float scale = NativeHelper.GetDpiForWindowW(_hwndParent) / 96f;
                // Width is in DIPs and the parent rect in pixels, so it is scaled: parent 0..1920,
                // scale 1.25 and Width 400 (500 px) give left = (1920 - 500) / 2 = 710.
                int left = (int)(_parentRect.Left + (_parentRect.Right - _parentRect.Left - this.Width * scale) / 2.0);
                int top = (int)(_parentRect.Top + (_parentRect.Bottom - _parentRect.Top - this.Height * scale) / 2.0);

                NativeHelper.SetWindowPosW(_hwndDialog, _hwndParent, left, top, 0, 0, 0x0001 | 0x0004);
            }
            else
            {
                // Used when there is no parent or screen centering was requested.
                this.CenterScreen();
            }

            uint exStyle = (uint)NativeHelper.GetWindowLongPtr(_hwndDialog, NativeHelper.GWL_EXSTYLE);
            exStyle = exStyle ^ 0x00080000u;
            NativeHelper.SetWindowLongPtr(new HandleRef(null, _hwndDialog), NativeHelper.GWL_EXSTYLE, new IntPtr((long)exStyle));
            // Alpha 255 makes the dialog fully opaque now that it is sized and placed.
            NativeHelper.SetLayeredWindowAttributesW(_hwndDialog, 0, 0xff, NativeHelper.LWA_ALPHA);

            // Signalled last, so Show and SafeClose proceed only after the window is positioned
            // and visible.
            lock (_loadSyncLock)
            {
                _isLoaded = true;
                Monitor.PulseAll(_loadSyncLock);
            }
        }

        private void Content_ProcessKeyboardAccelerators(UIElement sender, ProcessKeyboardAcceleratorEventArgs args)
        {
            // Modifiers are compared exactly, so Ctrl+Shift+W does not match; Ctrl+W and Escape
            // close without setting Result, and ShowAsync is released later by OnClosed.
            if ((args.Modifiers == VirtualKeyModifiers.Control && args.Key == VirtualKey.W) ||
                (args.Modifiers == VirtualKeyModifiers.None && args.Key == VirtualKey.Escape))
            {
                _isWindowClosing = true;
                this.Hide();
                this.Close();
            }
            else if (args.Modifiers == VirtualKeyModifiers.None && args.Key == VirtualKey.Enter)
            {
                // Enter acts like the confirm button.
                Confirm(null, null);
            }
        }

        public void SetConfirmButtonText(string text)
        {
            ConfirmButtonText.Text = text;
        }

        public void SetCancelButtonText(string text)
        {
            CancelButtonText.Text = text;
        }

        public void SetNotificationStyle(Style style)
        {
            // Elements are only made visible here, never hidden, so a second call with another
            // style adds its elements to the first's.
            switch (style)
            {
                case Style.ConfirmOnly:
                    // No column gap, since only one button is shown.
                    ButtonsGrid.ColumnSpacing = 0;
                    AlertIcon.Visibility = Visibility.Visible;
                    ConfirmButton.Visibility = Visibility.Visible;
                    break;

                case Style.ConfirmAndCancel:
                    ConfirmButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    break;

                case Style.ConfirmAndCancelWithAlert:
                case Style.WarningWithAlert:
                    AlertIcon.Visibility = Visibility.Visible;
                    ConfirmButton.Visibility = Visibility.Visible;
                    CancelButton.Visibility = Visibility.Visible;
                    break;

                case Style.WarningEndMeeting:
                    AlertIcon.Visibility = Visibility.Visible;
                    ConfirmButton.Visibility = Visibility.Visible;
                    CheckBox.Visibility = Visibility.Visible;
                    break;
            }
        }

        public void SetLanguageSelection(string defaultLanguage, List<string> languageNames)
        {
            LanguageSelection.Visibility = Visibility.Visible;
            // ItemsSource is assigned before SelectedItem so the default can match an item.
            LanguageComboBox.ItemsSource = languageNames;
            LanguageComboBox.SelectedItem = defaultLanguage;
        } 

        public string GetSelectedLanguage()
        {
            // Returns null when nothing is selected or the item is not a string.
            return LanguageComboBox.SelectedItem as string;
        }

        /// <summary>
        /// Cancel-button handler: Result is set before the pulse so the ShowAsync waiter reads
        /// Cancel.
        /// </summary>
        private void Close(object sender, RoutedEventArgs e)
        {
            Result = DialogResult.Cancel;

            lock (_closeSyncLock)
            {
                Monitor.PulseAll(_closeSyncLock);
            }

            _isWindowClosing = true;
            this.Hide();
            this.Close();
        }

        private void Confirm(object sender, RoutedEventArgs e)
        {
            // Set before the pulse so the ShowAsync waiter reads Confirm; Enter also comes through
            // here with null arguments.
            Result = DialogResult.Confirm;

            lock (_closeSyncLock)
            {
                Monitor.PulseAll(_closeSyncLock);
            }

            _isWindowClosing = true;
            this.Hide();
            this.Close();
        }

        /// <summary>
        /// Title-bar close: Result stays unchanged and waiters are released by OnClosed.
        /// </summary>
        private void FinalClose()
        {
            _isWindowClosing = true;
            this.Hide();
            this.Close();
        }

        private void AdjustDialogSize()
        {

            // Converts the grid's DIP size to pixels and adds the border on both sides
            // horizontally but once vertically: 360 DIP wide at scale 1.5 with border 1 gives 540
            // + 2 = 542.
            double scale = this.GetDpiForWindow() / 96.0;
            var (_, borderThicknessWidth, borderThicknessHeight) = CustomWindow.GetWindowBorderThickness();

            SizeInt32 size = new()
            {
                Width = (int)(MainGrid.ActualWidth * scale + (2 * borderThicknessWidth)),
                Height = (int)(MainGrid.ActualHeight * scale + borderThicknessHeight),
            };

            // Skips zero sizes from before the first layout and unchanged sizes, which keeps
            // Resize from re-raising AppWindow.Changed forever.
            if (_preSize != size && size.Width > 0 && size.Height > 0)
            {
                this.AppWindow.Resize(size);
                _preSize = size;
            }
        }

        // 내용에 따른 윈도우 크기 조정을 위해 content의 사이즈가 변경될 때마다 창의 사이즈 확인(e.g. 언어설정의 text enter 입력 시)
        private void DialogContent_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustDialogSize();
        }
    }
}
