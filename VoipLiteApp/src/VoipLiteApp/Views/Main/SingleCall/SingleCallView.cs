/*
 * Runs the window for a one-to-one call. The constructor wires up the view model and registers for
 * messenger messages: call events, media view switches, monitor window requests and alerts. It
 * also hooks the keyboard and title bar, then starts the call through the view model. The window
 * switches between the plain call layout and the screen-share host layout through two view-model
 * actions; each runs on the UI thread and replaces the toast manager. Alerts share one DialogBox
 * field guarded by a lock, and closing the window closes helper windows before Release detaches
 * every subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;
using Windows.Graphics;
using Windows.System;
using CustomWindowLib;
using CommunityToolkit.Mvvm.Messaging;
using WinRT.Interop;
using WinUIEx;
using NeLo2API;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteApp.ViewModels.VOIP;
using VoipLiteApp.Views.Sub;
using Voip.Services.VOIP;
using Windows.UI.WindowManagement;
using VoipLiteApp.Views.Main.SingleCall;
using Windows.UI.Notifications;
using VoipLiteApp.Views.Main.SShare;
using VoipLiteUtilities.LogUtil;
using CommunityToolkit.WinUI.UI;
using Windows.Storage;
using Windows.Storage.Streams;
using VoipLiteApp.Views.Main;
using Microsoft.Windows.AppNotifications;
using System.ComponentModel.Design;

namespace VoipLiteApp.Views.Main.SingleCall
{
    /// <summary>
    /// 1:1 VoIP View
    /// </summary>
    public sealed partial class SingleCallView : VoipViewBase
    {
        /// <summary>
        /// Same object as the base ViewModel, cast once. It is set to null in Release only after
        /// every subscription to it has been removed.
        /// </summary>
        internal SingleCallViewModel viewModel;
        /// <summary>
        /// Holds at most one pending alert. It is non-null from creation until Show returns, or
        /// until ShowSingleCallDialogAsync finishes.
        /// </summary>
        private DialogBox _singleCallAlert;                           // Holds Alert
        private readonly object _alertLock = new();                   // Lock for _singleCallAlert

        /// <summary>
        /// Creates an instance of the object.
        /// </summary>
        /// <returns>None.</returns>
        public SingleCallView() : base(new SingleCallViewModel())
        {
            // The cast holds because the base constructor was given a SingleCallViewModel.
            viewModel = (SingleCallViewModel)ViewModel;

            this.InitializeComponent();

            // Starts in the plain call layout; SetSingleCallView repeats this call when returning
            // from share host mode.
            SSMediaViewUtils.SetVoipView(this);

            VoipToolBar.SetView(VoipToolBar.ViewType.SingleCall);
            // All four registrations are removed together by UnregisterAll in Release.
            MessageManager.Register<VoipEventMessage>(this, HandleSingleCallEventMessage);
            MessageManager.Register<MediaSwitchViewMessage>(this, HandleMediaSwitchViewMessage);
            MessageManager.Register<VoipMonitorViewHandler>(this, HandleSingleVoipMonitorViewMessage);
            MessageManager.Register<ShowAlert>(this, HandleSingleCallShowAlertMessage);

            // Both handlers move themselves onto the UI thread through _dispatcherQueue, so the
            // view model may raise these actions from any thread.
            viewModel.SwitchToShareHostMediaViewAction += SetShareHostMediaView;
            viewModel.SwitchToVoipViewAction += SetSingleCallView;

            // Toast
            viewModel.ShowToastSpeakingWhenMute += ShowToastSpeakingWhenMute;
            viewModel.ShowSpeakerAutoSwitchToast += ShowSpeakerAutoSwitchToast;
            viewModel.ShowOutOfMemoryToast += ShowOutOfMemoryToast;
            viewModel.ShowScreenMaxMinimizeToast += ShowScreenMaxMinimizeToast;

            // WindowClosed ends by calling Release, so closing the window is what tears the view
            // down.
            Closed += WindowClosed;
            // Called after every handler is attached, so events raised while the call starts
            // already have a handler.
            viewModel.StartVOIP();

            // The root content must be a Grid; otherwise g is null and the next line throws.
            Grid g = this.Content as Grid;
            g.ProcessKeyboardAccelerators += VoipView_ProcessKeyboardAccelerators;

            // Preview events tunnel before focused child controls see the key, so Space works as
            // push-to-talk wherever focus is.
            g.PreviewKeyDown += SingleCallView_PreviewKeyDown;
            g.PreviewKeyUp += SingleCallView_PreviewKeyUp;

            TitleBar.Initialize(this, dragArea, ElementTheme.Dark);
            TitleBar.SetCloseAction(OnBtnCloseClicked);

            // Created up front and marked as single-call. HandleSingleVoipMonitorViewMessage shows
            // it later, and WindowClosed disposes of it.
            VoipMonitorWindow = _windowMng.Init<VoipMonitorView>();
            VoipMonitorWindow.SetIsSingleCall(true);

            // Gives the call info this window's native handle.
            viewModel.voipInfo.m_HwndVoipView = this.GetWindowHandle();

            // Whenever the speaking-name element's visibility changes, the mini-layout text is
            // recomputed. Nothing is registered if the element is absent.
            SpeakingNameView?.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, (sender, dp) =>
            {
                SSMediaViewUtils.MiniLayoutTextDisplay(this);
                return;
            });
        }

        /// <summary>
        /// Routes the base class's mic toggle to the toolbar.
        /// </summary>
        protected override void ToggleMic()
        {
            VoipToolBar.ToggleMic();
        }

        // spacebar: unmute, keyup: mute
        private void SingleCallView_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            // A Space press unmutes and a Space release mutes again; Handled stops the key from
            // reaching other controls.
            if (e.Key == VirtualKey.Space)
            {
                viewModel.PressSpacebar();
                Logger.Write(LogLevel.INFO, $"SingleCallView_PreviewKeyDown to enable micro", ENeloErrorCode.ErrCode_None);
                e.Handled = true;
            }
        }

        private void SingleCallView_PreviewKeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Space)
            {
                viewModel.ReleaseSpacebar();
                Logger.Write(LogLevel.INFO, $"SingleCallView_PreviewKeyUp to disable micro", ENeloErrorCode.ErrCode_None);
                e.Handled = true;
            }
        }

        // Switch To VoipView
        private void SetSingleCallView()
        {
            // On return from share host mode, the window is centered only when no saved window
            // state exists. The toast manager is rebuilt with this window as its owner.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                SSMediaViewUtils.SetVoipView(this);

                if (false == CheckWindowStateSaved())
                {
                    CenterScreen();
                }
                // Detaches the handler attached in SetShareHostMediaView; removing a delegate that
                // is not attached changes nothing.
                _participants.UserDictChanged -= OnUserDictChanged;

                _toastManager?.Release();
                _toastManager = new(this);
            });
        }

        // Switch Host Mode
        private void SetShareHostMediaView()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                // Saves the call window's placement before the share layout takes over;
                // CheckWindowStateSaved in SetSingleCallView checks for saved state on the way
                // back.
                SaveWindowState();
                RestoreWindowState();
                SSMediaViewUtils.SetShareHostMediaView(this, _participants);
                _participants.UserDictChanged += OnUserDictChanged;

                _toastManager?.Release();
                // In host mode the toast manager gets no owner window and immediately shows the
                // screen-share start toast.
                _toastManager = new(null);
                _toastManager.ScreenShareStart();
            });
        }

        /// <summary>
        /// Release the object.
        /// </summary>
        /// <returns>None.</returns>
        public override void Release()
        {
            // Order matters: detach view-model events, unregister messages, release toasts and
            // stop bindings, and only then drop viewModel.
            viewModel.SwitchToShareHostMediaViewAction -= SetShareHostMediaView;
            viewModel.SwitchToVoipViewAction -= SetSingleCallView;

            viewModel.ShowToastSpeakingWhenMute -= ShowToastSpeakingWhenMute;
            viewModel.ShowSpeakerAutoSwitchToast -= ShowSpeakerAutoSwitchToast;
            viewModel.ShowOutOfMemoryToast -= ShowOutOfMemoryToast;
            viewModel.ShowScreenMaxMinimizeToast -= ShowScreenMaxMinimizeToast;

            MessageManager.UnregisterAll(this);
            _toastManager?.Release();

            // Stops x:Bind updates so bindings no longer read the view model that is about to
            // become null.
            Bindings.StopTracking();
            viewModel = null;
            base.Release();
        }

        private void WindowClosed(object sender, WindowEventArgs args)
        {
            // Runs first, while viewModel is still set, because the Release call at the end nulls
            // it.
            viewModel.OnClosed();

            dragArea.Dettach();

            _windowMng.Close<SelectSShareView>();
            _windowMng.Close<UserNameToolTip>();
            // Clears, hides and closes the monitor window, then drops the reference.
            VoipMonitorWindow?.Clear();
            VoipMonitorWindow?.Hide();
            VoipMonitorWindow?.Close();
            VoipMonitorWindow = null;

            // Asks the main view to close the background settings and reaction views tied to this
            // call.
            MessageManager.Send(new MainViewMessage(MainViewActionType.CloseBackgroundSettingView));
            MessageManager.Send(new MainViewMessage(MainViewActionType.CloseReactionView));

            Release();
        }

        // Message Handler 
        private async Task HandleCallEnableVideo()
        {
            // Asks whether to accept video; video sending is enabled only on Confirm. The dialog
            // is centered when the share host layout is active.
            string valText = ResourceManager.GetValueByUid("call_video_confirm_accepting");
            var dialog = new DialogBox(this, DialogBox.Style.ConfirmAndCancelWithAlert, valText, SSMediaViewUtils.IsShareHostMediaView(), false);
            dialog.SetConfirmButtonText(ResourceManager.GetValueByUid("com_yes"));
            dialog.SetCancelButtonText(ResourceManager.GetValueByUid("com_no"));
            await dialog.ShowAsync();

            switch (dialog.Result)
            {
                case DialogResult.Confirm:
                    VoipService.Instance.EnableVideoSend();
                    break;
                default:
                    break;
            }
        }

        private void HandleSingleCallEventMessage(object recipient, VoipEventMessage message)
        {
            if (message.EventType is VoipEventType.CallEnabledVideo)
            {
                // The returned task is not awaited; the dispatcher callback ends at the dialog's
                // first await.
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    HandleCallEnableVideo();
                });
            }
            else if (message.EventType is VoipEventType.SpacebarPressing)
            {
                // Spacebar messages are handled on the sender's thread, unlike the video event.
                HandleSingleCallSpacebarPressing(message.Message);
            }
        }

        private void HandleMediaSwitchViewMessage(object recipient, MediaSwitchViewMessage message)
        {
            // Only the FullScreen type is handled; other view types are ignored here.
            if (message.Type is MediaViewType.FullScreen)
            {
                SetFullScreen();
                _toastManager.SwitchFullScreen();
            }
        }

        private void HandleSingleVoipMonitorViewMessage(object recipient, VoipMonitorViewHandler message)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                // Only Open requests are handled. In share host mode the monitor is centered on
                // screen; otherwise it moves to this window's position.
                if (WindowMessageHandler.WindowMessage.Open == message.Type)
                {
                    _windowMng.ActiveWindow<VoipMonitorView>();
                    if (SSMediaViewUtils.IsShareHostMediaView())
                    {
                        _windowMng.CenterOnScreen<VoipMonitorView>();
                    }
                    else
                    {
                        _windowMng.MoveWindow<VoipMonitorView>(AppWindow.Position);
                    }
                }
            });
        }

        private void ShowToastSpeakingWhenMute()
        {
            // Each toast handler forwards to whichever toast manager the current layout created.
            _toastManager.SpeakingWhenMute();
        }

        private void ShowSpeakerAutoSwitchToast(bool isOn)
        {
            _toastManager.SpeakerAutoSwitch(isOn);
        }

        private void ShowOutOfMemoryToast()
        {
            _toastManager.OutOfMemory();
        }

        private void ShowScreenMaxMinimizeToast(bool isMax)
        {
            _toastManager.ScreenMaxMinimize(isMax);
        }

        private void OnUserDictChanged(List<Tuple<string, VoipType>> listKey, NotifyCollectionChangedAction action, object sender)
        {
            // The change details are ignored; any participant change refreshes the whole share
            // host layout.
            SSMediaViewUtils.OnUserDictChanged(this, _participants);
        }

        // Dialog
        private void HandleSingleCallShowAlertMessage(object recipient, ShowAlert message)
        {
            // Preview alerts are not shown by this view.
            if (true == message.IsPreview)
            {
                return;
            }
            _dispatcherQueue.RunOnUIThread(() =>
            {
                // The alert is owned by this window by default; in share host mode with a toolbar
                // open, it is owned by the toolbar and centered.
                WindowEx thisWindow = this;
                bool isCenterScreen = message.IsCenterScreen;

                // If the share host media view is visible, then show over the share tool bar
                if (SSMediaViewUtils.IsShareHostMediaView() == true
                    && _windowMng.GetWindow<SShareToolBar>() is not null)
                {
                    isCenterScreen = true;
                    thisWindow = _windowMng.GetWindow<SShareToolBar>();
                }

                lock (_alertLock)
                {
                    // When an alert is already pending, only its text and extra content change.
                    // The new message's style, buttons and task are dropped.
                    if (_singleCallAlert is not null)
                    {
                        _singleCallAlert?.SetText(message.Message, message.ContentEx);
                        return;
                    }
                    // Created inside the lock so two concurrent handlers cannot create two
                    // dialogs.
                    _singleCallAlert = new DialogBox(thisWindow, message.Style, message.Message, isCenterScreen, message.IsTopMost, message.DisableParent, message.ContentEx);
                    _singleCallAlert?.SetConfirmButtonText(message.ConfirmButtonText);
                    _singleCallAlert?.SetCancelButtonText(message.CancelButtonText);
                }

                // For async alerts the field stays set until ShowSingleCallDialogAsync clears it.
                // Otherwise it is cleared as soon as Show returns.
                if (true == message.Asyn)
                {
                    _ = ShowSingleCallDialogAsync(message.TaskToDo);
                    return;
                }

                lock (_alertLock)
                {
                    _singleCallAlert?.Show();
                    _singleCallAlert = null;
                }
            });
        }

        private async Task ShowSingleCallDialogAsync(SubTask subTask)
        {
            // The lock covers only the null check, since C# does not allow await inside a lock
            // body.
            lock (_alertLock)
            {
                if (null == _singleCallAlert)
                {
                    return;
                }
            }

            _ = await _singleCallAlert.ShowAsync();
            // A settings page opens only when a task was requested and the result is anything
            // other than Nothing. For example, AskMicPermisson with Confirm opens the microphone
            // privacy page.
            if ((subTask is not SubTask.DoNothing) && (_singleCallAlert.Result is not Views.Main.DialogResult.Nothing))
            {
                if (subTask is SubTask.AskMicPermisson)
                {
                    // Opens the Windows Settings microphone privacy page; the launch result is
                    // discarded.
                    _ = await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-microphone"));
                }
                else if (subTask is SubTask.AskCamPermisson)
                {
                    _ = await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-webcam"));
                }
            }

            lock (_alertLock)
            {
                // Cleared only after the dialog and any settings launch finish, so alerts arriving
                // meanwhile update this dialog's text.
                _singleCallAlert = null;
            }
        }

        // Spacebar
        private void HandleSingleCallSpacebarPressing(string spacebarPressing)
        {
            // Matches the exact strings "KeyDown" and "KeyUp" and ignores anything else. It
            // mirrors the preview key handlers when the spacebar state arrives as a message
            // instead of a key event.
            if ("KeyDown" == spacebarPressing)
            {
                viewModel.PressSpacebar();
                Logger.Write(LogLevel.INFO, $"HandleSpacebarPressing KeyDown to enable micro", ENeloErrorCode.ErrCode_None);
            }
            else if ("KeyUp" == spacebarPressing)
            {
                viewModel.ReleaseSpacebar();
                Logger.Write(LogLevel.INFO, $"HandleSpacebarPressing KeyUp to disable micro", ENeloErrorCode.ErrCode_None);
            }
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            // Forwards the help button click to the view model.
            viewModel.HelpBtn_Click();
        }
    }
}
