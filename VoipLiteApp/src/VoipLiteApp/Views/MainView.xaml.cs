/*
 * Acts as the application's hidden controller window: it opens, focuses and tears down the
 * separate windows for conference preview, conference, one-to-one launch (audio or video),
 * one-to-one call, whiteboard, reaction and screen-share toolbar. The constructor loads string
 * resources and subscribes to three message sources: EventCenter events, MainViewMessage messages
 * and VoipEventMessage messages. MainViewMessage messages are looked up by action type in a
 * dictionary and the matching handler runs on the UI thread. The nullable window fields are the
 * shared state every handler checks, so a null field means that kind of window is not open.
 * Closing this window unsubscribes everything and exits the application.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using PlanetKitAPI;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Voip.Services.VOIP;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Converters;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Views.Main;
using VoipLiteApp.Views.Main.Conference;
using VoipLiteApp.Views.Main.SingleCall;
using VoipLiteApp.Views.Main.ScreenShare;
using VoipLiteApp.Views.Main.SShare;
using VoipLiteTransport.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Windows.Foundation;
using WinUIEx;
using WindowManager = VoipLiteApp.Services.WindowManager;

namespace VoipLiteApp.Views
{
    public sealed partial class MainView : WindowBase
    {
        /// <summary>
        /// Conference window; null when no conference is shown. CreateVoipView sets it, and
        /// DeteleVoipView or HangUpAllVoip clears it. Other handlers also read it to decide where
        /// to center or align windows.
        /// </summary>
        private ConferenceView _conference;
        /// <summary>
        /// Waiting-room preview window; non-null means a preview is open. CreatePreviewView and
        /// SwitchToVideoCall test it to avoid opening a second preview.
        /// </summary>
        private PreviewView _preview;
        private SingleCallView _singleCall;
        /// <summary>
        /// Audio launch window for a dialing or receiving one-to-one call. While it or _videoLaunch
        /// is set, new launch and preview requests are refused with a popup.
        /// </summary>
        private AudioSingleLaunchView _audioLaunch;
        /// <summary>
        /// Stored once so the same delegate instance can be passed to both += and -=; a fresh
        /// lambda would not match on -= and the handler would stay attached.
        /// </summary>
        private readonly TypedEventHandler<object, WindowEventArgs> _audioLaunchCloseFunc;

        private VideoSingleLaunchView _videoLaunch;
        private readonly TypedEventHandler<object, WindowEventArgs> _videoLaunchCloseFunc;

        /// <summary>
        /// Resolved from the service container when the field initializers run, before the
        /// constructor body. The members below rely on that container already being set up.
        /// </summary>
        internal MainViewModel ViewModel = Ioc.Default.GetService<MainViewModel>();
        private readonly WindowManager _windowMng = Ioc.Default.GetService<WindowManager>();

        /// <summary>
        /// Maps each MainViewActionType to its handler; filled by InitializeMessager and read by
        /// the private HandleMessage overload. Several action types share one handler, which then
        /// switches on message.ActionType.
        /// </summary>
        private Dictionary<MainViewActionType, Action<MainViewMessage>> _handleMessageActions;
        /// <summary>
        /// Keeps the most recent network-error dialog so a later ReceiveNetworkWorking message can
        /// dismiss it.
        /// </summary>
        private DialogBox _notificationNetworkError;
        private readonly VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();

        /// <summary>
        /// Set when an open preview is closed only to be replaced. ClosePreviewView sees the flag,
        /// clears it and opens a fresh preview.
        /// </summary>
        private bool isResetPreviewView;

        public MainView() : base(ElementTheme.Light)
        {
            InitializeComponent();

            // The close handlers ignore the event args and pass only the sender. A non-null sender
            // tells the shared close logic that the user closed the window, so a call not yet in
            // progress must be cancelled.
            _audioLaunchCloseFunc = (s, e) => { AudioSingleLaunchClosed(s); };
            _videoLaunchCloseFunc = (s, e) => { VideoSingleLaunchClosed(s); };

            _conference = null;
            _preview = null;

            // Init MainView Messager
            InitializeMessager();

            // Hooked before any other subscription, so closing this window always reaches the
            // cleanup in WindowClosed.
            this.Closed += WindowClosed;

            // Init
            ResourceManager.IsUseJSONStringSource = true;
            // Environment.CurrentDirectory is the process working directory, so the Strings folder
            // is resolved relative to where the process was started.
            string pathResrouces = Environment.CurrentDirectory + "\\Strings";
            // The JSON loader runs before the .resw reader, and IsUseJSONStringSource is set
            // before both. String lookups such as GetValueByUid in the handlers below depend on
            // these resources being loaded.
            ResourceJsonLoader.Load(pathResrouces);
            ResourceManager.ResourceReader(pathResrouces, "Resources.resw");

            // Register EventCenter Messages
            EventCenter.Register(this, HandleMessage, EventMessageType.CreateVoipView);
            // Both EventCenter types go to the public HandleMessage overload, which runs on the
            // caller's thread rather than through the dispatcher.
            EventCenter.Register(this, HandleMessage, EventMessageType.EnableVideoInConference);

            // Register VOIP Messages
            MessageManager.Register<VoipEventMessage>(this, HandleVoipMessage);

            // PlanetKit init signals
            ViewModel.InitPlanetKitEvent += HandleInitPlanetKit;

            // Start monitoring whether the main UI thread is deadlocked
            FreezeMonitor.Start(30000, 5000);
        }

        /// <summary>
        /// The InitPlanetKitEvent handler marshals DeviceManager.Init onto the UI thread, whichever
        /// thread raises the event.
        /// </summary>
        private void HandleInitPlanetKit()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                DeviceManager.Init();
            }, DispatcherQueuePriority.Normal);
        }

        /// <summary>
        /// Hangs up any live call first and only then releases the view model, so the hang-up still
        /// has a view model to act on.
        /// </summary>
        public void CloseByParentProcessExited()
        {
            //Hangup Call Logic After Task Kill
            ViewModel.HangupByParentProcessExit();
            ViewModel.Release();
        }

        /// <summary>
        /// Undoes every subscription made in the constructor so message sources no longer hold this
        /// window. Application.Current.Exit is queued on the dispatcher instead of called inline,
        /// so it runs after the Closed event has finished.
        /// </summary>
        private void WindowClosed(object sender, WindowEventArgs args)
        {
            this.Closed -= WindowClosed;
            ViewModel.InitPlanetKitEvent -= HandleInitPlanetKit;

            EventCenter.Unregister(this, EventMessageType.CreateVoipView);
            EventCenter.Unregister(this, EventMessageType.EnableVideoInConference);
            MessageManager.UnregisterAll(this);
            FreezeMonitor.Stop();

            DispatcherQueue.GetForCurrentThread().TryEnqueue(() =>
            {
                Application.Current.Exit();
            });
        }

        /// <summary>
        /// Shared cleanup for the audio launch window. The Closed event calls it with the window as
        /// sender. ReceiveSingleCallEvent calls it with no sender when the call already failed or
        /// ended, so nothing is cancelled then. Either way it detaches the close handler and drops
        /// the reference, so the next launch request is no longer blocked.
        /// </summary>
        private void AudioSingleLaunchClosed(object sender = null)
        {
            if (sender != null)
            {
                //When the AudioLaunchView window is closed
                if (VoipService.Instance.GetCallState() != VoipStates.InProgress)
                {
                    //Emit Cancel Signal
                    ViewModel.CancelSingleCall();
                }
            }

            // The handler is detached before the reference is cleared; afterwards the field is
            // null and the window could no longer be reached to detach it.
            if (_audioLaunch != null)
            {
                _audioLaunch.Closed -= _audioLaunchCloseFunc;
            }

            _audioLaunch = null;
        }

        /// <summary>
        /// Video counterpart of AudioSingleLaunchClosed, with the same sender rule: only a
        /// user-closed window may cancel a call that is not yet InProgress.
        /// </summary>
        private void VideoSingleLaunchClosed(object sender = null)
        {
            if (sender != null)
            {
                // Cancel The Call

                //When the VideoLaunchView window is closed
                if (VoipService.Instance.GetCallState() != VoipStates.InProgress)
                {
                    //Emit Cancel Signal
                    ViewModel.CancelSingleCall();
                }
            }

            if (_videoLaunch != null)
            {
                _videoLaunch.Closed -= _videoLaunchCloseFunc;
            }

            _videoLaunch = null;
        }
        /// <summary>
        /// Recolors the shared caption brushes from the application resources, so every element
        /// using those brushes changes with it. Both resources must be SolidColorBrush, or the cast
        /// throws.
        /// </summary>
        private void MainView_Activated(object sender, WindowActivatedEventArgs args)
        {
            if (args.WindowActivationState == WindowActivationState.Deactivated)
            {
                ((SolidColorBrush)Application.Current.Resources["WindowCaptionForegroundDisabled"]).Color = Microsoft.UI.Colors.DimGray;
            }
            else
            {
                ((SolidColorBrush)Application.Current.Resources["WindowCaptionForeground"]).Color = Microsoft.UI.Colors.Black;
            }
        }

        /// <summary>
        /// Registers for MainViewMessage before filling the table. Registering first is harmless
        /// because a message whose action type is not found yet simply runs no handler.
        /// </summary>
        private void InitializeMessager()
        {
            MessageManager.Register<MainViewMessage>(this, HandleMessage);
            _handleMessageActions = new Dictionary<MainViewActionType, Action<MainViewMessage>>();

            _handleMessageActions.Add(MainViewActionType.CreatePreviewView, CreatePreviewView);
            _handleMessageActions.Add(MainViewActionType.SwitchToVideoCall, SwitchToVideoCall);
            // Wrapped in an async lambda because the dictionary holds Action delegates. The
            // dispatcher call returns at the first await, before ClosePreviewView has finished.
            _handleMessageActions.Add(MainViewActionType.ClosePreviewView, async (msg) => { await ClosePreviewView(msg); });
            _handleMessageActions.Add(MainViewActionType.CreateVideoSingleCallView, CreateSingleCallView);
            _handleMessageActions.Add(MainViewActionType.CreateAudioSingleCallView, CreateSingleCallView);
            _handleMessageActions.Add(MainViewActionType.CreateVideoDialingLaunchView, HandleSingleCallLaunchView);
            _handleMessageActions.Add(MainViewActionType.CreateVideoReceivingLaunchView, HandleSingleCallLaunchView);
            _handleMessageActions.Add(MainViewActionType.CreateAudioDialingLaunchView, HandleSingleCallLaunchView);
            _handleMessageActions.Add(MainViewActionType.CreateAudioReceivingLaunchView, HandleSingleCallLaunchView);
            // Dictionary.Add throws on a duplicate key, so each action type may appear only once
            // in this list.
            _handleMessageActions.Add(MainViewActionType.DeleteVoipView, DeteleVoipView);
            _handleMessageActions.Add(MainViewActionType.DeleteSingleCallView, DeleteSingleCallView);
            _handleMessageActions.Add(MainViewActionType.CallInvalidUserID, DetectUserIDExistence);
            _handleMessageActions.Add(MainViewActionType.CallValidUserID, DetectUserIDExistence);
            _handleMessageActions.Add(MainViewActionType.CreateSShareToolBarView, CreateSShareToolBarView);
            _handleMessageActions.Add(MainViewActionType.CloseSShareToolBarView, CloseSShareToolBarView);
            _handleMessageActions.Add(MainViewActionType.CreateWhiteBoardWindow, CreateWhiteBoardWindow);
            _handleMessageActions.Add(MainViewActionType.CloseWhiteBoardWindow, CloseWhiteBoardWindow);
            _handleMessageActions.Add(MainViewActionType.CreateReactionView, CreateReactionWindow);
            _handleMessageActions.Add(MainViewActionType.CloseReactionView, CloseReactionWindow);
            _handleMessageActions.Add(MainViewActionType.ReceivePlanetKitAudioSingleCallFailed, ReceiveSingleCallEvent);
            _handleMessageActions.Add(MainViewActionType.ReceivePlanetKitVideoSingleCallFailed, ReceiveSingleCallEvent);
            _handleMessageActions.Add(MainViewActionType.ReceivePlanetKitAudioSingleCallDisconnected, ReceiveSingleCallEvent);
            _handleMessageActions.Add(MainViewActionType.ReceivePlanetKitVideoSingleCallDisconnected, ReceiveSingleCallEvent);
            _handleMessageActions.Add(MainViewActionType.JoinInvalidRoom, ReceiveJoinRoomEvent);
            _handleMessageActions.Add(MainViewActionType.ReceiveVideoSingleCallError, ReceiveSingleCallEvent);
            _handleMessageActions.Add(MainViewActionType.ReceiveAudioSingleCallError, ReceiveSingleCallEvent);
            _handleMessageActions.Add(MainViewActionType.ReceiveNetworkWorking, ReceiveNetworkStatusEvent);
            _handleMessageActions.Add(MainViewActionType.ReceiveNetworkError, ReceiveNetworkStatusEvent);
            _handleMessageActions.Add(MainViewActionType.HangUpAllVoip, HangUpAllVoip);
            _handleMessageActions.Add(MainViewActionType.ActiveConference, ActiveConference);
        }

        /// <summary>
        /// The view model may be null if the container had no MainViewModel, hence the
        /// null-conditional call.
        /// </summary>
        public void UpdateConfigData(ConfigurationData configData, bool ignore = false)
        {
            ViewModel?.UpdateConfigData(configData, ignore);
        }

        /// <summary>
        /// Handles EventCenter messages directly on the calling thread; types other than the two
        /// registered ones are ignored.
        /// </summary>
        public void HandleMessage(object recipient, EventCenterMessage message)
        {
            switch (message.Type)
            {
                case EventMessageType.CreateVoipView:
                    CreateVoipView();
                    break;
                case EventMessageType.EnableVideoInConference:
                    _preview?.EnableVideoInConference();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The handler is looked up on the calling thread but invoked on the UI thread. An action
        /// type with no entry leaves action null, so the message is dropped silently.
        /// </summary>
        private void HandleMessage(object recipient, MainViewMessage message)
        {
            _handleMessageActions.TryGetValue(message.ActionType, out Action<MainViewMessage> action);
            _dispatcherQueue.RunOnUIThread(() =>
            {
                action?.Invoke(message);

            }, DispatcherQueuePriority.Normal);
        }

        // Switch to Video Call
        private void SwitchToVideoCall(MainViewMessage message)
        {
            // While a preview is open, only its channel number is checked and no new preview is
            // created.
            if (_preview != null)
            {
                //When simultaneous incoming audio and video call requests, only process the first one
                _preview.CheckChannelNo(message.ChannelNo);
                return;
            }

            Logger.Write(LogLevel.DEBUG, "SwitchToVideoCall Started");

            _preview = _windowMng.Init<PreviewView>();
            _preview.Init(false);

            // When the share-host media view is active the preview is centered on the screen;
            // otherwise it is centered on the conference window via that window's handle.
            if (SSMediaViewUtils.IsShareHostMediaView())
            {
                _windowMng.CenterOnScreen<PreviewView>();
            }
            else
            {
                _windowMng.CenterOnWindow<PreviewView>(
                    WindowExtensions.GetWindowHandle(_conference));
            }

            _preview.SwitchToVideo();
            Logger.Write(LogLevel.DEBUG, "SwitchToVideoCall Done");
            WindowManager.ActiveWindow(_preview);
        }

        /// <summary>
        /// Checks in priority order. An open conference is just brought forward. An open launch
        /// window means another one-to-one call is underway, so a limit popup is shown. An existing
        /// preview is closed and flagged to be recreated. Only when none of these hold is a new
        /// preview opened directly.
        /// </summary>
        private void CreatePreviewView(MainViewMessage message) //Incoming Q Signal
        {
            if (_conference != null)
            {
                _conference.Activate();
            }
            else if (_audioLaunch != null || _videoLaunch != null)
            {
                ShowNotificationBoxAsync(new DialogBox(null, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid("popup_groupcall_limit_another_call")));
            }
            else if (_preview != null)
            {
                // The flag is set before Close, so when ClosePreviewView later handles the close
                // it reopens a fresh preview rather than just clearing the field.
                isResetPreviewView = true;
                _preview.Hide();
                _preview.Close();
            }
            else
            {
                ActivePreviewView();
            }
        }

        /// <summary>
        /// Resolves the preview's VOIP state and the message's Info text into one outcome. A
        /// preview that never started, closed for any reason other than "SwitchToVideo", cancels
        /// the conference. A started preview closed with "SwitchToVideo" moves the view model to
        /// the running-conference state and resets the conference's video flag. The other two
        /// combinations change nothing but still clear _preview.
        /// </summary>
        private async Task ClosePreviewView(MainViewMessage message)
        {
            if (_preview != null)
            {
                VoipState state = await _preview.GetVoipState();

                if (state != VoipState.Started && message.Info != "SwitchToVideo")
                {
                    ViewModel.CancelConference();
                }
                else if (state == VoipState.Started && message.Info == "SwitchToVideo")
                {
                    //Transition to Video Call
                    ViewModel.RunningConference();

                    //Reset Transition Flag
                    _conference?.EnableVideoInConference();
                }

                _preview = null;
            }

            // Reached even when _preview was already null, so a pending reset still opens the
            // replacement preview.
            if (isResetPreviewView)
            {
                //Reset WaitingRoom Window
                isResetPreviewView = false;

                ActivePreviewView();
            }
        }

        /// <summary>
        /// The view model is put into the joining state before the preview window is created. The
        /// preview's Init receives the negation of voipInfo.IsVideo, whereas SwitchToVideoCall
        /// passes false.
        /// </summary>
        private void ActivePreviewView()
        {
            ViewModel.JoiningConference();

            Logger.Write(LogLevel.DEBUG, "ActivePreviewView Started");

            _preview = _windowMng.Init<PreviewView>();
            _preview.Init(!voipInfo.IsVideo);
            _preview.CheckStartConference();
            Logger.Write(LogLevel.DEBUG, "ActivePreviewView Done");
        }

        /// <summary>
        /// Runs when the conference has started: it closes any preview, shows the conference window
        /// and then joins the call off the UI thread.
        /// </summary>
        private void CreateVoipView() //Incoming OK Signal
        {
            _preview?.CloseDueToVoipStarted();

            ViewModel.RunningConference();

            _conference = _windowMng.Init<ConferenceView>();
            _windowMng.CenterOnScreen<ConferenceView>();
            // The field ends up holding whatever ActiveWindow returns, replacing the value from
            // Init.
            _conference = _windowMng.ActiveWindow<ConferenceView>();

            //Start Conference Call
            Task.Run(() =>
            {
                // The device flags are read from the shared voipInfo at the moment the task runs.
                VOIPDeviceOption option = new VOIPDeviceOption
                {
                    isVideoVOIP = voipInfo.IsVideo,
                    isVideoDeviceOn = voipInfo.IsVideoOn,
                    isAudioInputDeviceOn = voipInfo.IsMicOn,
                    isAudioOutputDeviceOn = voipInfo.IsSpeakerOn
                };

                // StartConference runs on a thread-pool thread. On failure, ExitConference is
                // called and then every call window is torn down; HangUpAllVoip marshals its own
                // work to the UI thread, so calling it from here is allowed.
                if (!VoipService.Instance.StartConference(option))
                {
                    // Join Conference Call Error
                    ViewModel.ExitConference();
                    HangUpAllVoip(null);
                }
            });
        }

        private void ActiveConference(MainViewMessage message)
        {
            // Only ActiveConference messages pass this guard, and nothing happens when no
            // conference window exists.
            if (message.ActionType != MainViewActionType.ActiveConference)
            {
                return;
            }

            if (_conference != null)
            {
                WindowManager.ActiveWindow(_conference);
            }
        }

        /// <summary>
        /// The view model's one-to-one state is set from the message type before the shared
        /// SingleCallView window is created and brought forward.
        /// </summary>
        private void CreateSingleCallView(MainViewMessage message)
        {
            if (message.ActionType == MainViewActionType.CreateVideoSingleCallView)
            {
                ViewModel.RunningVideoSingleCall();
            }
            else if (message.ActionType == MainViewActionType.CreateAudioSingleCallView)
            {
                ViewModel.RunningAudioSingleCall();
            }

            _singleCall = _windowMng.Init<SingleCallView>();
            _windowMng.CenterOnScreen<SingleCallView>();
            _singleCall = _windowMng.ActiveWindow<SingleCallView>();
        }

        /// <summary>
        /// Entry point for all four launch action types. Only one launch window may exist at a
        /// time, so a second request gets the limit popup. An open preview is closed before the
        /// launch window opens.
        /// </summary>
        private void HandleSingleCallLaunchView(MainViewMessage message)
        {
            if (_audioLaunch != null || _videoLaunch != null)
            {
                ShowNotificationBoxAsync(new DialogBox(null, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid("popup_groupcall_limit_another_call")));
                return;
            }

            if (_preview != null)
            {
                // Close Preview Window
                _preview.Hide();
                _preview.Close();
            }

            switch (message.ActionType)
            {
                case MainViewActionType.CreateVideoReceivingLaunchView:
                case MainViewActionType.CreateVideoDialingLaunchView:
                    CreateVideoSingleCallLaunchView(message);
                    break;
                case MainViewActionType.CreateAudioDialingLaunchView:
                case MainViewActionType.CreateAudioReceivingLaunchView:
                    CreateAudioSingleCallLaunchView(message);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// An open conference takes precedence: it is brought forward and no video launch is
        /// created. An existing video launch window is likewise only refocused.
        /// </summary>
        private void CreateVideoSingleCallLaunchView(MainViewMessage message)
        {
            if (_conference != null)
            {
                WindowManager.ActiveWindow(_conference);
                return;
            }

            if (_videoLaunch != null)
            {
                WindowManager.ActiveWindow(_videoLaunch);
                return;
            }

            if (message.ActionType == MainViewActionType.CreateVideoReceivingLaunchView)
            {
                ViewModel.ReceivingVideoSingleCall();
                _videoLaunch = _windowMng.Init<VideoSingleLaunchView>();
                // PeerId arrives as text. For example, "12345" parses to 12345 and InitInfo runs,
                // but a non-numeric id skips InitInfo while VerifyVideoCall still receives the raw
                // string.
                if (long.TryParse(message.PeerId, out long actualPeerId))
                {
                    _videoLaunch.InitInfo(message.ChannelNo, actualPeerId);
                }

                _videoLaunch.SetIsReceivingCall(true);
                _videoLaunch.VerifyVideoCall(message.CcParam, message.PeerId);
            }
            else if (message.ActionType == MainViewActionType.CreateVideoDialingLaunchView)
            {
                ViewModel.DialingVideoSingleCall();
                _videoLaunch = _windowMng.Init<VideoSingleLaunchView>();
                if (long.TryParse(message.PeerId, out long actualPeerId))
                {
                    _videoLaunch.InitInfo(message.ChannelNo, actualPeerId);
                }

                _videoLaunch.SetIsReceivingCall(false);
                _videoLaunch.MakeVideoCall();
            }

            if (_videoLaunch != null)
            {
                // The stored delegate is attached here so the matching -= in
                // VideoSingleLaunchClosed can remove it.
                _videoLaunch.Closed += _videoLaunchCloseFunc;
            }

            if (_videoLaunch != null)
            {
                // The window's receiving flag is passed along when activating, so incoming and
                // outgoing launches can be shown differently.
                WindowManager.ActiveWindow(_videoLaunch, _videoLaunch.videoViewModel.IsReceiving);
            }
        }

        /// <summary>
        /// Mirrors the video launch flow: an open conference or existing audio launch is only
        /// refocused. Otherwise a dialing or receiving audio launch window is created, its close
        /// handler attached and the window activated.
        /// </summary>
        private void CreateAudioSingleCallLaunchView(MainViewMessage message)
        {
            if (_conference != null)
            {
                WindowManager.ActiveWindow(_conference);
                return;
            }

            if (_audioLaunch != null)
            {
                WindowManager.ActiveWindow(_audioLaunch);
                return;
            }

            if (message.ActionType == MainViewActionType.CreateAudioDialingLaunchView)
            {
                ViewModel.DialingAudioSingleCall();
                _audioLaunch = _windowMng.Init<AudioSingleLaunchView>();
                if (long.TryParse(message.PeerId, out long actualPeerId))
                {
                    _audioLaunch.InitInfo(message.ChannelNo, actualPeerId);
                }

                _audioLaunch.SetIsReceivingCall(false);
                _audioLaunch.MakeAudioCall();
            }
            else if (message.ActionType == MainViewActionType.CreateAudioReceivingLaunchView)
            {
                ViewModel.ReceivingAudioSingleCall();

                _audioLaunch = _windowMng.Init<AudioSingleLaunchView>();
                // Same peer-id rule as the video path: InitInfo runs only when PeerId parses as a
                // long.
                if (long.TryParse(message.PeerId, out long actualPeerId))
                {
                    _audioLaunch.InitInfo(message.ChannelNo, actualPeerId);
                }

                _audioLaunch.SetIsReceivingCall(true);
                _audioLaunch.VerifyAudioCall(message.CcParam, message.PeerId);
            }

            if (_audioLaunch != null)
            {
                _audioLaunch.Closed += _audioLaunchCloseFunc;
            }

            if (_audioLaunch != null)
            {
                WindowManager.ActiveWindow(_audioLaunch, _audioLaunch.audioViewModel.IsReceiving);
            }
        }

        /// <summary>
        /// Tears down conference state. The whiteboard is closed and the view model exits the
        /// conference. The preview is hidden, closed and cleared, and the conference reference is
        /// dropped; the conference window is not closed here.
        /// </summary>
        private void DeteleVoipView(MainViewMessage message)
        {
            // Close WhiteBoard Window if it is still alive
            _windowMng.Close<WhiteBoardWindow>();

            ViewModel.ExitConference();
            if (_preview != null)
            {
                // Close Preview Window
                _preview.Hide();
                _preview.Close();
                _preview = null;
            }
            // Reset Active Window
            if (_conference != null)
            {
                // Close Conference Window
                _conference = null;

                // Collect Unused Memory
                GC.Collect();
                // A full collect, a wait for pending finalizers, then a second collect. This
                // reclaims objects whose finalizers ran during the wait, which the first collect
                // alone could not free.
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        private void CreateWhiteBoardWindow(MainViewMessage message)
        {
            _windowMng.Init<WhiteBoardWindow>();
            _windowMng.CenterOnScreen<WhiteBoardWindow>();
            _windowMng.ActiveWindow<WhiteBoardWindow>();
        }

        private void CloseWhiteBoardWindow(MainViewMessage message)
        {
            _windowMng.Close<WhiteBoardWindow>();
        }

        private void CreateReactionWindow(MainViewMessage message)
        {
            // When the share-host media view is not active, the reaction window is aligned to the
            // conference window if one exists, otherwise to the one-to-one call window.
            var reactionView = _windowMng.Init<ReactionView>();

            if (!SSMediaViewUtils.IsShareHostMediaView())
            {
                WindowViewUtil.AlignBaseOnParentWindow(reactionView,
                    _conference == null ? _singleCall : _conference);
            }
            reactionView.Activate();
        }

        private void CloseReactionWindow(MainViewMessage message)
        {
            _windowMng.Close<ReactionView>();
        }

        /// <summary>
        /// One-to-one counterpart of DeteleVoipView: it closes the whiteboard, exits the call state
        /// and drops the call window reference without closing it, then forces the same two-pass
        /// collection.
        /// </summary>
        private void DeleteSingleCallView(MainViewMessage message)
        {
            // Close WhiteBoard Window if it is still alive
            _windowMng.Close<WhiteBoardWindow>();

            ViewModel.ExitSingleCall();
            if (_singleCall != null)
            {
                // Close SingleCall Window
                _singleCall = null;

                // Collect Unused Memory
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        /// <summary>
        /// An invalid user id produces a login-error notification. A valid id forwards the
        /// message's CallType to the view model so it can proceed with the call.
        /// </summary>
        private void DetectUserIDExistence(MainViewMessage message)
        {
            switch (message.ActionType)
            {
                case MainViewActionType.CallInvalidUserID:
                    var msg = ResourceManager.GetValueByUid("login_error_invalid_account");
                    NotificationTransport.Send(msg);
                    break;
                case MainViewActionType.CallValidUserID:
                    if (ViewModel != null)
                    {
                        ViewModel.HandleSingleCallCommandResult(message.CallType);
                    }
                    break;
            }
        }

        private void CreateSShareToolBarView(MainViewMessage message)
        {
            _windowMng.ActiveWindow<SShareToolBar>();
        }

        private void CloseSShareToolBarView(MainViewMessage message)
        {
            _windowMng.Close<SShareToolBar>();
        }

        /// <summary>
        /// Maps each failure, disconnect or error type to the matching launch cleanup with no
        /// sender. As a result, CancelSingleCall is not issued for a call that has already ended.
        /// </summary>
        private void ReceiveSingleCallEvent(MainViewMessage message)
        {
            switch (message.ActionType)
            {
                case MainViewActionType.ReceivePlanetKitAudioSingleCallFailed:
                case MainViewActionType.ReceivePlanetKitAudioSingleCallDisconnected:
                case MainViewActionType.ReceiveAudioSingleCallError:
                    AudioSingleLaunchClosed();
                    break;
                case MainViewActionType.ReceivePlanetKitVideoSingleCallFailed:
                case MainViewActionType.ReceivePlanetKitVideoSingleCallDisconnected:
                case MainViewActionType.ReceiveVideoSingleCallError:
                    VideoSingleLaunchClosed();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The text must parse as an int, or int.Parse throws before any mapping happens. For
        /// example, "406" maps to the auth error string, while an unlisted code such as "123" falls
        /// to the default, the same server-overload string used for 500.
        /// </summary>
        private static string ConvertJoinRoomCode(string code)
        {
            string errorString = "";
            switch (int.Parse(code))
            {
                case -1:
                    errorString = ResourceManager.GetValueByUid("ss_network_unstable");
                    break;
                case 400:
                    errorString = ResourceManager.GetValueByUid("meeting_link_error_expired");
                    break;
                case 406:
                    errorString = ResourceManager.GetValueByUid("meeting_link_error_auth");
                    break;
                case 500:
                    errorString = ResourceManager.GetValueByUid("call_error_msg_video_server_overload");
                    break;
                case 6000:
                    errorString = ResourceManager.GetValueByUid("cts_worksat_invite_not_permission");
                    break;
                default:
                    errorString = ResourceManager.GetValueByUid("call_error_msg_video_server_overload");
                    break;
            }
            return errorString;
        }
        private void ReceiveJoinRoomEvent(MainViewMessage message)
        {
            // Info carries the numeric join-room result code as text; nothing is sent if the
            // lookup yields an empty string.
            var msg = ConvertJoinRoomCode(message.Info);
            if (!string.IsNullOrEmpty(msg))
            {
                NotificationTransport.Send(msg);
            }
        }

        /// <summary>
        /// Closes every call-related window and clears its field. The work is queued on the UI
        /// thread because this method is also called from the thread-pool task in CreateVoipView
        /// with a null message.
        /// </summary>
        private void HangUpAllVoip(MainViewMessage message)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (_preview != null)
                {
                    _preview.Hide();
                    _preview.Close();
                    _preview = null;
                }
                if (_conference != null)
                {
                    _conference.Hide();
                    _conference.Close();
                    _conference = null;
                }
                if (_audioLaunch != null)
                {
                    _audioLaunch.Hide();
                    _audioLaunch.Close();
                    _audioLaunch = null;
                }
                if (_videoLaunch != null)
                {
                    _videoLaunch.Hide();
                    _videoLaunch.Close();
                    _videoLaunch = null;
                }
                if (_singleCall != null)
                {
                    _singleCall.Hide();
                    _singleCall.Close();
                    _singleCall = null;
                }
            }, DispatcherQueuePriority.Normal);
        }

        /// <summary>
        /// Network restoration dismisses the last error dialog, if any, through null-conditional
        /// calls. Each network error creates and shows a new dialog, replacing the stored
        /// reference.
        /// </summary>
        private void ReceiveNetworkStatusEvent(MainViewMessage message)
        {
            switch (message.ActionType)
            {
                case MainViewActionType.ReceiveNetworkWorking:
                    _notificationNetworkError?.Hide();
                    _notificationNetworkError?.Close();
                    break;
                case MainViewActionType.ReceiveNetworkError:
                    _notificationNetworkError = new DialogBox(null, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid("link_error"));
                    ShowNotificationBoxAsync(_notificationNetworkError);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// A null dialog is logged with the current channel id and not shown.
        /// </summary>
        private async Task ShowNotificationBoxAsync(DialogBox dialog)
        {
            if (dialog == null)
            {
                Logger.Write(LogLevel.ERROR, $"ShowNotificationBoxAsync invalid dialog - channel id: {voipInfo.ChannelId}");
                return;
            }
            await dialog.ShowAsync();
        }

        /// <summary>
        /// Only VOIPStartConferenceResult events are acted on; the reason code is converted to a
        /// message and sent as a notification.
        /// </summary>
        private void HandleVoipMessage(object recipient, VoipEventMessage message)
        {
            if (message.EventType == VoipEventType.VOIPStartConferenceResult)
            {
                var msg = VoipCodeConverter.ConvertVOIPCode(message.Reason);
                NotificationTransport.Send(msg);
            }
        }
    }

}
