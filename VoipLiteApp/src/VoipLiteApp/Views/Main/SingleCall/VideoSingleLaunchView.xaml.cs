/*
 * Drives the window shown while a one-to-one video call is being placed or received, before it
 * connects. The constructor creates the view model but defers its Initialize and InitDevice calls
 * to a low-priority dispatcher task, which then completes _isVMInit; the call actions and resizing
 * await that task so they never reach a view model that is not yet set up. The window subscribes
 * to messenger messages for call connection, call events, main-view actions and alerts, and
 * forwards call failures, errors and disconnects to the main view as MainViewMessage. Once the
 * call connects it starts the conference, closes itself and releases its subscriptions, toolbar,
 * view model and bindings. Alert dialogs share one _callLaunchAlert field guarded by _alertLock.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CustomWindowLib;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Shapes;
using PlanetKitAPI;
using System;
using System.Threading.Tasks;
using Windows.System;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Converters;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.Views.Sub.SingleCall;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using WinRT.Interop;
using WinUIEx;
using TransparentDragControl;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml;
using VoipAppUtilities;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace VoipLiteApp.Views.Main.SingleCall
{
    public sealed partial class VideoSingleLaunchView : SinglePreviewBase
    {
        /// <summary>
        /// View model behind this window; ReleaseSingleCallLaunch sets it to null.
        /// </summary>
        internal VideoSingleLaunchViewModel videoViewModel;
        private readonly WindowManager _windowMng = Ioc.Default.GetService<WindowManager>();
        /// <summary>
        /// Completed exactly once, by the deferred initialization task in the constructor; awaiting
        /// it holds work until the view model is ready.
        /// </summary>
        private readonly TaskCompletionSource<bool> _isVMInit = new TaskCompletionSource<bool>();
        /// <summary>
        /// Drag helper handed to TitleBar.Initialize and detached when the window closes.
        /// </summary>
        private readonly TransparentDrag dragArea = new TransparentDrag();
        /// <summary>
        /// The alert dialog currently being set up or shown, or null when there is none; read and
        /// written under _alertLock.
        /// </summary>
        private DialogBox _callLaunchAlert;
        private readonly object _alertLock = new object();
        
        
        public VideoSingleLaunchView()
        {
            // Created before InitializeComponent so the view model already exists when the markup
            // is loaded.
            videoViewModel = new VideoSingleLaunchViewModel();

            this.InitializeComponent();
            CenterScreen();
            // A close action is installed only when the view model has none of its own.
            if (videoViewModel.CloseAction == null)
            {
                videoViewModel.CloseAction = () =>
                {
                    this.Hide();
                    this.Close();
                };
            }

            // At low priority, this runs after the constructor returns; Initialize must come
            // before InitDevice, and only then is the ready flag set.
            DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
            {
                videoViewModel.Initialize();
                videoViewModel.InitDevice();
                _isVMInit.SetResult(true);
            });


            // These subscriptions stay active until ReleaseSingleCallLaunch unregisters them all.
            MessageManager.Register<CallConnectedParam>(this, HandleCallConnectMessage);
            MessageManager.Register<VoipEventMessage>(this, HandleVideoCallEventMessage);
            MessageManager.Register<MainViewMessage>(this, HandleBackgroundlEventMessage);
            MessageManager.Register<ShowAlert>(this, HandleVideoCallShowAlertMessage);
            // A toolbar press made before initialization finishes waits for it instead of acting
            // on an unready view model.
            this.callToolbar.EndCall = async () =>
            {
                await _isVMInit.Task;
                await HangUpCall();
            };
            this.callToolbar.AcceptCall = async () =>
            {
                await _isVMInit.Task;
                await AcceptCall();
            };

            this.Closed += OnCloseVideoSingle;

            TitleBar.Initialize(this, dragArea, Microsoft.UI.Xaml.ElementTheme.Dark);
            TitleBar.SetCloseAction(OnBtnCloseClicked);

            // The launch window has a fixed size and cannot be minimized or maximized.
            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
            Activate();
        }

        /// <summary>
        /// For an outgoing call the accept button and camera-off checkbox are hidden and the title
        /// reads as connecting; the chosen title is copied into the custom title bar text.
        /// </summary>
        public void SetIsReceivingCall(bool isReceiving)
        {
            videoViewModel.IsReceiving = isReceiving;
            if (!isReceiving)
            {
                this.callToolbar.HideAcceptButton();
                this.callToolbar.HideCameraOffCheckbox();
                this.Title = ResourceManager.GetValueByUid("ss_video_connecting");
            }
            else
            {
                this.Title = ResourceManager.GetValueByUid("call_video_incoming");
            }
            TitleBarContentTxt.Text = this.Title;
        }

        public void InitInfo(long channelId, long userId)
        {
            videoViewModel.InitInfo(channelId, userId);
        }

        private void OnCloseVideoSingle(object sender, WindowEventArgs args)
        {
            videoViewModel.OnClosed();
            dragArea.Dettach();
        }

        /// <summary>
        /// Returns once the work is queued: the Task.Run is not awaited, so the window handle, call
        /// info and MakeCall run on a pool thread after this method completes.
        /// </summary>
        public async Task MakeVideoCall()
        {
            await _isVMInit.Task;
            Task.Run(() =>
            {
                videoViewModel.VoipInfo.m_HwndSingleCallDialling = WinUIEx.WindowExtensions.GetWindowHandle(this);
                videoViewModel.InitCallInfo(true);
                videoViewModel.MakeCall();
            });
        }

        /// <summary>
        /// Unlike MakeVideoCall, this runs on the caller's context, and the window handle is stored
        /// after VerifyCall.
        /// </summary>
        public async Task VerifyVideoCall(string ccParam, string peerId)
        {
            await _isVMInit.Task;
            videoViewModel.InitCallInfo(true);
            videoViewModel.VerifyCall(ccParam, peerId);
            videoViewModel.VoipInfo.m_HwndSingleCallDialling = WinUIEx.WindowExtensions.GetWindowHandle(this);
        }

        public async override Task HangUpCall()
        {
            await _isVMInit.Task;
            videoViewModel.EndCall();
        }

        public async Task AcceptCall()
        {
            await _isVMInit.Task;
            // Background settings are saved with the "join" tag before the selection is reset to
            // None and the call is accepted.
            MessageManager.Send<SaveBackgoundSetting>(new SaveBackgoundSetting("join"));
            videoViewModel.VoipInfo.BackgroundSetting.SeletedType = BackgroundSettingConfig.Type.None;
            videoViewModel.AcceptCall();
        }

        /// <summary>
        /// After this the view model field is null, so the window must not be used for call actions
        /// again.
        /// </summary>
        public override void ReleaseSingleCallLaunch()
        {
            MessageManager.UnregisterAll(this);
            callToolbar.Release();
            videoViewModel.Release();
            videoViewModel = null;
            Bindings.StopTracking();
        }

        /// <summary>
        /// The conference starts while the view model is still alive; release comes after Close
        /// because the Closed handler calls into the view model that release sets to null.
        /// </summary>
        public void ConnectVideoCall()
        {
            videoViewModel.StartConference();

            this.Hide();
            this.Close();
            ReleaseSingleCallLaunch();
        }

        private void HandleCallConnectMessage(object recipient, CallConnectedParam message)
        {
            // Runs on the UI thread; after this window closes, the main view is asked to create
            // the in-call video view.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                ConnectVideoCall();
                MessageManager.Send(new MainViewMessage(MainViewActionType.CreateVideoSingleCallView));
            });
        }

        protected override void ReportVOIPDisconnectedParam(EDisconnectReason endReason)
        {
            LogUtil.Logger.Write(LogLevel.WARN, "ReportVOIPDisconnectedParam " + videoViewModel.ChannelId(), NeLo2API.ENeloErrorCode.ErrCode_None);
            bool isShow;
            // The disconnect reason is turned into toast text and passed with the reason to the
            // main view.
            string toastText = VoipCodeConverter.ConvertVOIPCode(endReason, out isShow, false);
            MessageManager.Send(new MainViewMessage(MainViewActionType.ReceivePlanetKitVideoSingleCallDisconnected, endReason, toastText));
        }

        private void HandleVideoCallResult(EStartFailReason failedReason)
        {
            LogUtil.Logger.Write(LogLevel.WARN, "HandleVideoCallResult " + videoViewModel.ChannelId(), NeLo2API.ENeloErrorCode.ErrCode_None);
            string toast = VoipCodeConverter.ConvertVOIPCode(failedReason);
            MessageManager.Send(new MainViewMessage(MainViewActionType.ReceivePlanetKitVideoSingleCallFailed, failedReason, toast));
        }

        private void HandleVideoCallError(string error)
        {
            LogUtil.Logger.Write(LogLevel.WARN, "HandleVideoCallError " + videoViewModel.ChannelId(), NeLo2API.ENeloErrorCode.ErrCode_None);
            MessageManager.Send(new MainViewMessage(MainViewActionType.ReceiveVideoSingleCallError, error));
        }

        /// <summary>
        /// Only single-call result and error events are handled; other event types are logged and
        /// ignored.
        /// </summary>
        private void HandleVideoCallEventMessage(object recipient, VoipEventMessage message)
        {
            LogUtil.Logger.Write(LogLevel.WARN, "HandleVideoCallEventMessage " + videoViewModel.ChannelId(), NeLo2API.ENeloErrorCode.ErrCode_None);
            if(message.EventType == VoipEventType.VOIPSingleCallResult)
            {
                HandleVideoCallResult(message.Reason);
            }
            else if(message.EventType == VoipEventType.VOIPSingleCallError)
            {
                HandleVideoCallError(message.Error);
            }
        }
        private void HandleBackgroundlEventMessage(object recipient, MainViewMessage message)
        {
            this.DispatcherQueue.TryEnqueue(() =>
            {
                // Opening the background, settings or guide view drops always-on-top, but only for
                // an incoming-call window that currently has it.
                if (message.ActionType == MainViewActionType.CreateBackgroundSettingView || message.ActionType == MainViewActionType.OpenCallSettingView || message.ActionType == MainViewActionType.OpenCallGuideView)
                { 
                    if (videoViewModel.IsReceiving && this.IsAlwaysOnTop)
                    {
                        this.SetIsAlwaysOnTop(false);
                    }
                }

                if (message.ActionType == MainViewActionType.CreateBackgroundSettingView)
                {
                    // The background settings window is activated and then moved to this window's
                    // position.
                    _windowMng.ActiveWindow<BackgroundSettingView>();
                    _windowMng.MoveWindow<BackgroundSettingView>(this.AppWindow.Position);
                }
                else if (message.ActionType == MainViewActionType.CloseBackgroundSettingView)
                {
                    _windowMng.Close<BackgroundSettingView>();
                }
            });
        }
        private void HandleVideoCallShowAlertMessage(object recipient, ShowAlert message)
        {
            // Only alerts flagged as preview are shown by this window.
            if (!message.IsPreview)
            {
                return; 
            }

            _dispatcherQueue.RunOnUIThread(() =>
            {
                lock (_alertLock)
                {
                    // If an alert already exists its text is updated and no second dialog is
                    // created.
                    if (_callLaunchAlert != null)
                    {
                        _callLaunchAlert.SetText(message.Message, message.ContentEx);
                        return;
                    }
                    else
                    {
                        _callLaunchAlert = new DialogBox(this, message.Style, message.Message, message.IsCenterScreen, message.IsTopMost, message.DisableParent, message.ContentEx);

                        _callLaunchAlert.SetConfirmButtonText(message.ConfirmButtonText);
                        _callLaunchAlert.SetCancelButtonText(message.CancelButtonText);
                    }
                }
                // Async alerts are shown without awaiting; ShowVideoCallDialogAsync clears the
                // field when the dialog ends. Otherwise the dialog is shown and the field cleared
                // at once, so the next alert builds a new dialog.
                if (message.Asyn)
                {
                    ShowVideoCallDialogAsync(message.TaskToDo);
                }
                else
                {
                    lock (_alertLock)
                    {
                        _callLaunchAlert?.Show();
                        _callLaunchAlert = null;
                    }
                }
            });
        }

        /// <summary>
        /// The null check is made under the lock, but the await happens outside it, since C# does
        /// not allow await inside a lock statement. If the alert has a follow-up task and a result
        /// other than Nothing, the Windows privacy settings page for the microphone or camera is
        /// opened.
        /// </summary>
        private async Task ShowVideoCallDialogAsync(SubTask subTask)
        {
            DialogResult result;
            lock (_alertLock)
            {
                if (_callLaunchAlert == null)
                {
                    return;
                }
            }
            result = await _callLaunchAlert.ShowAsync();
            if (subTask != SubTask.DoNothing && _callLaunchAlert.Result != DialogResult.Nothing)
            {
                if (subTask == SubTask.AskMicPermisson)
                {
                    await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-microphone"));
                }
                else if (subTask == SubTask.AskCamPermisson)
                {
                    await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-webcam"));
                }
            }
            // Clearing the field lets the next preview alert create a fresh dialog.
            lock (_alertLock)
            {
                _callLaunchAlert = null;
            }
        }

        /// <summary>
        /// Async void event handler: a null sender throws, and resizing waits until the view model
        /// is initialized.
        /// </summary>
        private async void DisplaySizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender == null)
            {
                throw new ArgumentNullException(nameof(sender));
            }
            await _isVMInit.Task;
            videoViewModel.ResizeVideoScreen(e.NewSize.Width, e.NewSize.Height);
        }

        /// <summary>
        /// Unlike the call actions, this does not wait for view model initialization.
        /// </summary>
        private void BackgroundEffectBtn_Click(object sender, RoutedEventArgs e)
        {
            videoViewModel.BackgroundSettingClicked();
        }
    }
}
