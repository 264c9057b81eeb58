/*
 * Provides the window behaviour shared by call views. Derived views supply the mic toggle, and
 * this base handles sizing, full-screen switching, the close confirmation, and saving and
 * restoring window placement. The constructor wires the view model's close, disconnect and toast
 * callbacks and subscribes to event-center, messenger, screen-share and DPI events. Release undoes
 * the event-center, messenger, screen-share, DPI and toast subscriptions. Most handlers queue
 * their work on the window's dispatcher, so UI changes run on the window's thread whichever thread
 * raised the event. One alert dialog is kept for the sharing toolbar and reused; while both are
 * open, its z-order is set relative to the toolbar.
 */
using System;
using CommunityToolkit.Mvvm.DependencyInjection;
using CustomWindowLib;
using DBAPI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using PlanetKitAPI;
using static VoipLiteApp.Models.NativeHelper;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Converters;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteApp.ViewModels.VOIP;
using VoipLiteApp.Views.Main.SShare;
using Windows.Graphics;
using Windows.System;
using TransparentDragControl;
using WinUIEx;
using System.Threading.Tasks;
using WmeetAdapter;
using Voip.Services;
using Voip.Services.VOIP;
using Voip.Services.Messages;
using Voip.Views.Sub.MediaScreen;
using Voip.Services.VOIP.SShare;
using System.Collections.ObjectModel;
using VoipLiteUtilities.Models;


namespace VoipLiteApp.Views.Main
{
    public abstract partial class VoipViewBase : WindowBase
    {
        /// <summary>
        /// Initial size, applied in the constructor before any saved placement is restored by
        /// CheckWindowStateSaved.
        /// </summary>
        private readonly int _voipViewWidth = 1040;
        private readonly int _voipViewHeight = 710;

        /// <summary>
        /// Hidden by SetFullScreen and shown again by ExitFullScreen.
        /// </summary>
        protected readonly TransparentDrag dragArea = new();

        /// <summary>
        /// Resolved from the Ioc container when the field initialises, so the service must be
        /// registered before the view is constructed; Ioc's GetService yields null for an
        /// unregistered type.
        /// </summary>
        protected readonly WindowManager _windowMng = Ioc.Default.GetService<WindowManager>();
        protected readonly ParticipantDataMgr _participants = Ioc.Default.GetService<ParticipantDataMgr>();
        protected ToastManager _toastManager;
        protected VoipMonitorView VoipMonitorWindow;

        /// <summary>
        /// Window handle of the sharing toolbar, captured by ShowAlert; zero means no toolbar was
        /// found, and Dialog_Activated then skips reordering.
        /// </summary>
        protected nint _topbarHwnd = 0;
        /// <summary>
        /// The single alert shown for the sharing toolbar; null when none is open. ShowAlert reuses
        /// it, and Dialog_Closed or Topbar_Closed clear it.
        /// </summary>
        protected DialogBox _topbarDialogBox;

        /// <summary>
        /// Set by SaveWindowState and read by CheckWindowStateSaved, which restores placement only
        /// while it is true.
        /// </summary>
        protected bool _windowStateSaved;
        private bool _isFullScreenSaved;
        private bool _isMaximizedSaved;
        private PointInt32 _topleftSaved;
        /// <summary>
        /// True while a screen-share confirm dialog is showing, so a second request is answered at
        /// once instead of opening another dialog.
        /// </summary>
        private bool _isShareConfirmDlgOpen;

        protected VoipViewBase(VoipCallViewModelBase vm) : base(ElementTheme.Dark)
        {
            Width = _voipViewWidth;
            Height = _voipViewHeight;

            ViewModel = vm;

            // Both event types route to one handler that branches on message type; Release
            // unregisters both.
            EventCenter.Register(this, HandleMessageVoipView, EventMessageType.SShareConfirm);
            EventCenter.Register(this, HandleMessageVoipView, EventMessageType.MuteMyAudio);

            MessageManager.Register<SShareSelectViewHandler>(this, HandleSShareSelectViewMessage);
            MessageManager.Register<MainViewMessage>(this, HandleBackgroundlEventMessage);
            MessageManager.Register<WhiteBoardMessage>(this, HandleWhiteBoardMessage);

            // Registers this window's handle with the full-screen helper so later IsFullscreen and
            // SetFullscreen calls act on this window.
            FullscreenHnd.SetWindow(this.GetWindowHandle(), false);

            VoipService.Instance.GetSShareModule().WmeetCallBackEvent += WmeetCallBack;

            // Only empty callbacks are filled in, so a handler the view model already has is kept.
            // The disconnect callback is pushed to the UI thread because OnDisconnected creates
            // dialogs and closes the window.
            if (ViewModel.OnDisconnectedCallAction == null)
            {
                ViewModel.OnDisconnectedCallAction = (EDisconnectReason eReason) =>
                {
                    _dispatcherQueue.RunOnUIThread(() => OnDisconnected(eReason));
                };
            }
            
            if (ViewModel.CloseAction == null)
            {
                ViewModel.CloseAction = CloseVoipView;
            }

            ViewModel.ShowReactionToast += ShowReactionToast;
            ViewModel.ShowTimeRemainingToast += ShowTimeRemainingToast;

            // Closing the window releases the whiteboard singleton as well.
            Closed += (o, e) =>
            {
                WhiteBoardView.GetInstance().Release();
            };

            DpiChanged += VoipViewBase_DpiChanged;

            // Any previous toast manager is released before a new one is bound to this window.
            _toastManager?.Release();
            _toastManager = new(this, false);
        }

        /// <summary>
        /// Recomputes the title bar's exclusive rectangle at the new scale, but only when this view
        /// is the share host media view.
        /// </summary>
        private void VoipViewBase_DpiChanged(double newScale)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (SSMediaViewUtils.IsShareHostMediaView())
                {
                    SSMediaViewUtils.UpdateTitleBarExclusiveRect(this);
                }
            });
        }

        protected abstract void ToggleMic();

        protected VoipCallViewModelBase ViewModel { get; private set; }

        /// <summary>
        /// Escape leaves full screen if active and otherwise asks to close; Ctrl+W always asks to
        /// close. Any key pressed with exactly Ctrl+Shift is forwarded to the toolbar as a
        /// shortcut, e.g. Ctrl+Shift+M sends VirtualKey.M. Other combinations are ignored here.
        /// </summary>
        protected virtual void VoipView_ProcessKeyboardAccelerators(UIElement sender, ProcessKeyboardAcceleratorEventArgs args)
        {
            if (args.Modifiers == VirtualKeyModifiers.None && args.Key == VirtualKey.Escape)
            {
                if (FullscreenHnd.IsFullscreen())
                {
                    ExitFullScreen();
                }
                else
                {
                    ShowCloseWindowWarning();
                }
            }
            else if (args.Modifiers == VirtualKeyModifiers.Control && args.Key == VirtualKey.W)
            {
                ShowCloseWindowWarning();
            }
            else if (args.Modifiers == (VirtualKeyModifiers.Control | VirtualKeyModifiers.Shift))
            {
                MessageManager.Send(new ToolbarViewMessage()
                {
                    Type = ToolbarViewMessage.MessageType.OnShortcutLaunch,
                    ObjectMessage = args.Key,
                });
            }
        }

        /// <summary>
        /// Shared exit path for the view model's CloseAction, disconnect handling and a confirmed
        /// close warning.
        /// </summary>
        private void CloseVoipView()
        {
            this.Hide();
            this.Close();
        }


        /// <summary>
        /// The reason is turned into alert text. An empty text closes silently. An error shows a
        /// modal confirm dialog and closes after it is dismissed. A non-error sends a notification
        /// and closes right away.
        /// </summary>
        private async Task OnDisconnected(EDisconnectReason eReason)
        {
            var alertMessage = VoipCodeConverter.ConvertVOIPCode(eReason, out bool isError, false);

            if (string.IsNullOrEmpty(alertMessage))
            {
                CloseVoipView();
                return;
            }

            DialogBox.Style style = DialogBox.Style.ConfirmOnly;

            if (isError)
            {
                DialogBox dialog = new DialogBox(this, style, alertMessage, SSMediaViewUtils.IsShareHostMediaView());
                await dialog.ShowAsync();
                CloseVoipView();
            }
            else
            {
                // The "used on another device" message is sent with the last flag false; every
                // other non-error message is sent with it true.
                if (alertMessage.Contains(ResourceManager.GetValueByUid("call_error_voipcall_otherdeviceuse")))
                {
                    NotificationTransport.Send(alertMessage, false, 0f, false);
                }
                else
                {
                    NotificationTransport.Send(alertMessage, false, 0f, true);
                }
                CloseVoipView();
            }
        }

        /// <summary>
        /// Hides the three title-bar elements by name, locks resizing and enters full screen.
        /// ExitFullScreen reverses each step in the same order.
        /// </summary>
        public void SetFullScreen()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                var voipViewTitleBarUpperEdge = WindowViewUtil.FindUIControl<Grid>(this, "VoipViewTitleBarUpperEdge");
                voipViewTitleBarUpperEdge.Visibility = Visibility.Collapsed;

                TitleBarFull titleBar = WindowViewUtil.FindUIControl<TitleBarFull>(this, "TitleBar");
                titleBar.Visibility = Visibility.Collapsed;

                Grid titleBarDragArea = WindowViewUtil.FindUIControl<Grid>(this, "TitleBarDragArea");
                titleBarDragArea.Visibility = Visibility.Collapsed;

                CustomWindow.IsResizable = false;
                FullscreenHnd.SetFullscreen(true);
                dragArea.Hide();
            });
        }

        public void ExitFullScreen()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                var voipViewTitleBarUpperEdge = WindowViewUtil.FindUIControl<Grid>(this, "VoipViewTitleBarUpperEdge");
                voipViewTitleBarUpperEdge.Visibility = Visibility.Visible;

                TitleBarFull titleBar = WindowViewUtil.FindUIControl<TitleBarFull>(this, "TitleBar");
                titleBar.Visibility = Visibility.Visible;

                Grid titleBarDragArea = WindowViewUtil.FindUIControl<Grid>(this, "TitleBarDragArea");
                titleBarDragArea.Visibility = Visibility.Visible;

                CustomWindow.IsResizable = true;
                FullscreenHnd.SetFullscreen(false);
                dragArea.Show();

                // Tells media views that full screen ended, so they can update their own layout.
                MessageManager.Send(new MediaSwitchViewMessage()
                {
                    Type = MediaViewType.ExitFullScreen
                });
            });
        }

        /// <summary>
        /// Leaves full screen first, then un-maximizes. Saved state is neither read nor changed.
        /// </summary>
        public void RestoreWindowState()
        {
            if (FullscreenHnd.IsFullscreen())
            {
                ExitFullScreen();
            }
            if (AppWindow != null && AppWindow.Presenter is OverlappedPresenter appWindowPresenter && appWindowPresenter.State == OverlappedPresenterState.Maximized)
            {
                this.Restore();
            }
        }

        /// <summary>
        /// Snapshot for CheckWindowStateSaved: full-screen flag, maximized flag and top-left
        /// position. AppWindow is read without a null check for the position.
        /// </summary>
        public void SaveWindowState()
        {
            _windowStateSaved = true;
            _isFullScreenSaved = FullscreenHnd.IsFullscreen();
            if (AppWindow != null && AppWindow.Presenter is OverlappedPresenter appWindowPresenter && appWindowPresenter.State == OverlappedPresenterState.Maximized)
            {
                _isMaximizedSaved = true;
            }
            else
            {
                _isMaximizedSaved = false;
            }
            _topleftSaved = AppWindow.Position;
        }

        /// <summary>
        /// Returns false and does nothing if no state is saved. Otherwise it moves back to the
        /// saved top-left and clamps the window into the screen. It then reapplies full screen, or
        /// else maximized or normal.
        /// </summary>
        public bool CheckWindowStateSaved()
        {
            if (!_windowStateSaved)
                return false;

            AppWindow.Move(_topleftSaved);
            // Measured after the move, so the clamp uses the window's current size at the saved
            // position.
            WindowViewUtil.CRect mainRect = new WindowViewUtil.CRect(AppWindow);
            Rect rect = new Rect()
            {
                Left = mainRect.Left,
                Top = mainRect.Top,
                Right = mainRect.Right,
                Bottom = mainRect.Bottom
            };
            var tmpRect = WindowViewUtil.KeepRcInScreen(rect);
            // If the clamped rectangle starts elsewhere, the window is moved there and activated.
            // For example, saved (-50, 100) clamped to Left 0 moves it to (0, 100).
            if (_topleftSaved.X != tmpRect.Left || _topleftSaved.Y != tmpRect.Top)
            {
                AppWindow.Move(new PointInt32(tmpRect.Left, tmpRect.Top));
                this.Activate();
            }

            if (_isFullScreenSaved)
            {
                // A saved full-screen state returns here, so the maximize/restore step and
                // clearing of _windowStateSaved are not reached.
                SetFullScreen();
                return true;
            }
            else
            {
                ExitFullScreen();
            }
            if (_isMaximizedSaved)
            {
                this.Maximize();
            }
            else
            {
                this.Restore();
            }
            // Cleared only after a non-full-screen restore, so a later call returns false until
            // SaveWindowState runs again.
            _windowStateSaved = false;

            return true;
        }

        /// <summary>
        /// Undoes the constructor's subscriptions but does not close the window; overrides should
        /// call this base method.
        /// </summary>
        public virtual void Release()
        {
            MessageManager.UnregisterAll(this);
            EventCenter.Unregister(this, EventMessageType.SShareConfirm);
            EventCenter.Unregister(this, EventMessageType.MuteMyAudio);

            VoipService.Instance.GetSShareModule().WmeetCallBackEvent -= WmeetCallBack;
            DpiChanged -= VoipViewBase_DpiChanged;

            ViewModel.ShowReactionToast -= ShowReactionToast;
            ViewModel.ShowTimeRemainingToast -= ShowTimeRemainingToast;
        }

        protected void OnBtnCloseClicked()
        {
            ShowCloseWindowWarning();
        }

        /// <summary>
        /// Only a Confirm result closes the view; any other result leaves the call window open.
        /// </summary>
        private async Task ShowCloseWindowWarning()
        {
            string text = ResourceManager.GetValueByUid("call_warn_close_voice_window");
            DialogBox.Style style = DialogBox.Style.WarningWithAlert;
            DialogBox dialog = new(this, style, text, SSMediaViewUtils.IsShareHostMediaView());
            await dialog.ShowAsync();
            if (dialog.Result == DialogResult.Confirm)
            {
                CloseVoipView();
            }
        }

        /// <summary>
        /// Opens or closes the screen-share picker on the UI thread.
        /// </summary>
        protected void HandleSShareSelectViewMessage(object recipient, SShareSelectViewHandler message)
        {
            _dispatcherQueue.RunOnUIThread(() => 
            {
                if (message.Type == WindowMessageHandler.WindowMessage.Open)
                {
                    // Fetched before Init, so a non-null value means the picker already existed;
                    // only then is it activated after Init.
                    var toolbar = _windowMng.GetWindow<SelectSShareView>();
                    _windowMng.Init<SelectSShareView>();
                    // Outside the share host media view, the picker is placed at this window's
                    // top-left.
                    if (!SSMediaViewUtils.IsShareHostMediaView())
                    {
                        _windowMng.MoveWindow<SelectSShareView>(AppWindow.Position);
                    }
                    if (toolbar != null)
                    {
                        _windowMng.ActiveWindow<SelectSShareView>();
                    }
                }

                else if (message.Type == WindowMessageHandler.WindowMessage.Close)
                {
                    _windowMng.Close<SelectSShareView>();
                }
            });
        }

        /// <summary>
        /// For the remote-control and host-stop codes, message carries a participant id. For the
        /// failure code it carries a resource uid, which ShowAlert looks up. Codes not listed are
        /// ignored.
        /// </summary>
        private void WmeetCallBack(WmeetCallBackCodeAdt errorCode, string message)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                switch (errorCode)
                {
                    // 자신의 화면 공유 중 / 상대턴 화면 공유 중
                    case WmeetCallBackCodeAdt.OK_START_RECV_SSHARE:
                    case WmeetCallBackCodeAdt.OK_START_SSHARE_ALL:
                    case WmeetCallBackCodeAdt.OK_START_RECV_WHITEBOARD:
                        _toastManager.ScreenShareStart();
                        break;

                    // 원격제어 시작
                    case WmeetCallBackCodeAdt.OK_START_REMOTE_CONTROL_SSHARE:
                        // The ?. yields a null name when the id matches no participant.
                        string startUser = _participants.GetProfileUserInfo(message)?.Name;
                        _toastManager.ScreenShareStop(startUser);
                        break;

                    // 원격제어 종료
                    case WmeetCallBackCodeAdt.OK_STOP_REMOTE_CONTROL_SSHARE:
                        string endUser = _participants.GetProfileUserInfo(message)?.Name;
                        _toastManager.ScreenShareStop(endUser);
                        break;

                    case WmeetCallBackCodeAdt.OK_STOP_SCREEN_SHARIG_BY_HOST:
                        string hostName = _participants.GetProfileUserInfo(message)?.Name;
                        // The host-stop case passes true, unlike the remote-control cases.
                        _toastManager.ScreenShareStop(hostName, true);
                        break;

                    // 원격제어 실패
                    case WmeetCallBackCodeAdt.FAIL_REMOTE_CONTROL_SSHARE:
                        ShowAlert(message);
                        break;
                }
            });
        }

        /// <summary>
        /// Answers screen-share confirm requests and mute requests from the event center.
        /// </summary>
        private void HandleMessageVoipView(object a, EventCenterMessage message)
        {
            DialogBox dialog;
            if (message.Type == EventMessageType.SShareConfirm)
            {
                if (_isShareConfirmDlgOpen)
                {
                    // Replying Nothing right away keeps the second requester from waiting on a
                    // dialog that is never shown.
                    message.Reply(DialogResult.Nothing);
                    return;
                }
                _isShareConfirmDlgOpen = true;
                dialog = new DialogBox(this, DialogBox.Style.ConfirmAndCancelWithAlert, message.Message, SSMediaViewUtils.IsShareHostMediaView(), IsAlwaysOnTop);
                // Calling func() starts the dialog immediately. The reply carries the task, which
                // completes with the DialogResult and clears the open flag once the dialog
                // finishes.
                Func<Task<object>> func = async () =>
                {
                    await dialog.ShowAsync();
                    _isShareConfirmDlgOpen = false;
                    return (object)dialog.Result;
                };
                message.Reply(func());
            }
            else if (message.Type == EventMessageType.MuteMyAudio)
            {
                ToggleMic();
            }
        }

        /// <summary>
        /// Opens or closes the background settings window on this window's dispatcher.
        /// </summary>
        internal void HandleBackgroundlEventMessage(object recipient, MainViewMessage message)
        {
            DispatcherQueue.TryEnqueue(() =>
            {
                if (message.ActionType == MainViewActionType.CreateBackgroundSettingView)
                {
                    _windowMng.ActiveWindow<BackgroundSettingView>();
                    // In the share host media view, the settings window is centred on screen;
                    // otherwise it is placed at this window's top-left.
                    if (SSMediaViewUtils.IsShareHostMediaView())
                    {
                        _windowMng.CenterOnScreen<BackgroundSettingView>();
                    }
                    else
                    {
                        _windowMng.MoveWindow<BackgroundSettingView>(this.AppWindow.Position);
                    }
                }
                else if (message.ActionType == MainViewActionType.CloseBackgroundSettingView)
                {
                    _windowMng.Close<BackgroundSettingView>();
                }
            });
        }

        protected void LayoutBtn_Click(object sender, RoutedEventArgs e)
        {
            SSMediaViewUtils.LayoutBtn_Click(this, _participants, sender);
        }

        protected void LayoutBtn_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            SSMediaViewUtils.LayoutBtn_PointerEntered(this, sender);
        }

        protected void LayoutBtn_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            SSMediaViewUtils.LayoutBtn_PointerExited(this, sender);
        }

        /// <summary>
        /// message is a resource uid, resolved through ResourceManager. If an alert is already
        /// open, only its text changes. Otherwise a new dialog is shown non-modally and its
        /// activate and close events are hooked.
        /// </summary>
        protected void ShowAlert(string message)
        {
            // When the sharing toolbar exists, its handle is kept for z-ordering, and its closing
            // is watched so the alert closes with it.
            if (_windowMng.GetWindow<SShareToolBar>() != null)
            {
                var topbar = _windowMng.GetWindow<SShareToolBar>();
                _topbarHwnd = topbar.GetWindowHandle();
                topbar.Closed += Topbar_Closed;
            }

            if (_topbarDialogBox != null)
            {
                _topbarDialogBox.SetText(ResourceManager.GetValueByUid(message), "");
            }
            else
            {
                _topbarDialogBox = new DialogBox(this, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid(message), true, IsAlwaysOnTop);
                _topbarDialogBox.Activated += Dialog_Activated;
                _topbarDialogBox.Closed += Dialog_Closed;

                _topbarDialogBox.Show();
            }
        }

        /// <summary>
        /// Closing the sharing toolbar also closes its alert dialog. It clears the field so the
        /// next alert creates a fresh dialog, and turns off always-on-top.
        /// </summary>
        /// <summary>Keeps the toolbar's alert above the toolbar whenever it is activated.</summary>
        private void Dialog_Activated(object sender, WindowActivatedEventArgs args)
        {
            // Skips reordering when no toolbar handle was captured or the sender is not a Window.
            if (_topbarHwnd != IntPtr.Zero && sender is Window dialog)
            {
                SetWindowZOrder(_topbarHwnd, dialog.GetWindowHandle());
            }
        }

        /// <summary>A closed alert is forgotten, so the next ShowAlert opens a fresh one.</summary>
        private void Dialog_Closed(object sender, WindowEventArgs args)
        {
            // Handlers are removed so the closed dialog is not kept reachable through this view.
            var dialog = (DialogBox)sender;
            dialog.Activated -= Dialog_Activated;
            dialog.Closed -= Dialog_Closed;
            // Clears the field only if it still holds this dialog, so a closing older dialog
            // cannot drop a newer one.
            if (_topbarDialogBox == dialog)
            {
                _topbarDialogBox = null;
            }
        }

        private void Topbar_Closed(object sender, WindowEventArgs args)
        {
            ((SShareToolBar)sender).Closed -= Topbar_Closed;
            if (_topbarDialogBox != null)
            {
                _topbarDialogBox.SafeClose();
                _topbarDialogBox = null;
                IsAlwaysOnTop = false;
            }
        }

        /// <summary>
        /// Routes whiteboard messages. Image saving, permission toasts and alert dialogs run only
        /// outside the share host media view.
        /// </summary>
        private void HandleWhiteBoardMessage(object recipient, WhiteBoardMessage msg)
        {
            switch (msg.Type)
            {
                case WhiteBoardMessage.MessageType.SaveImage:
                    if (!SSMediaViewUtils.IsShareHostMediaView())
                    {
                        WhiteBoardView.SaveWhiteBoardImage(msg.SavedImage, this.GetWindowHandle());
                    }
                    break;
                case WhiteBoardMessage.MessageType.SetEditable:
                    // Edit status and zoom-bar visibility always change together from the same
                    // flag.
                    WhiteBoardView.GetInstance()._SetEditStatus(msg.IsEditable);
                    WhiteBoardView.GetInstance()._SetZoomBarVisibility(msg.IsEditable);
                    break;
                case WhiteBoardMessage.MessageType.InitWebResource:
                    // Resources are set up before the host change is applied.
                    WhiteBoardView.GetInstance().SetUpResource();
                    WhiteBoardView.GetInstance()._SetChangeHost();
                    break;
                case WhiteBoardMessage.MessageType.EditPermission:
                    if (!SSMediaViewUtils.IsShareHostMediaView())
                    {
                        _toastManager?.EditPermissionWhiteBoardChanged(msg.EditPermission.UserId, msg.EditPermission.CanEdit);
                    }
                    break;
                case WhiteBoardMessage.MessageType.Release:
                    WhiteBoardView.GetInstance().Release();
                    break;
                case WhiteBoardMessage.MessageType.DialogAlert:
                    if (!SSMediaViewUtils.IsShareHostMediaView())
                    {
                        // Queued on the dispatcher because this handler does not itself marshal to
                        // the UI thread.
                        DispatcherQueue.TryEnqueue(() =>
                        {
                            DialogBox dialogBox = new DialogBox(this, DialogBox.Style.ConfirmOnly, msg.Message, false, false, true);
                            dialogBox.ShowAsync();
                        });
                    }
                    break;
            }
        }

        /// <summary>
        /// Caps the speaking-names text at 70% of the grid width, e.g. a 500-wide grid gives a
        /// maximum of 350.
        /// </summary>
        protected void SpeakingNamesGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is Grid speakingNameGrid)
            {
                if (ViewModel != null && speakingNameGrid != null)
                {
                    ViewModel.SpeakingNamesMaxWidth = speakingNameGrid.ActualWidth * 0.7;
                }
            }
        }

        /// <summary>
        /// Shows reactions directly; the null-conditional makes this a no-op when no toast manager
        /// exists.
        /// </summary>
        private void ShowReactionToast(string userId, ReactionData reactionData, ObservableCollection<ReactionToastItem> collection)
        {
            _toastManager?.ShowReactionToast(userId, reactionData, collection);
        }

        private void ShowTimeRemainingToast(long remainingTime)
        {
            // Queued on the dispatcher before showing the toast; both ?. checks skip it when the
            // dispatcher or toast manager is missing.
            DispatcherQueue?.TryEnqueue(() =>
            {
                _toastManager?.ShowTimeRemainingToast(remainingTime);
            });
        }
    }
}
