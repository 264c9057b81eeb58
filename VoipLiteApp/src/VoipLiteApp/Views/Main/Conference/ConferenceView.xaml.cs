/*
 * Runs the window for a group call. The constructor builds a ConferenceCallViewModel, subscribes
 * to messenger messages, EventCenter messages, keyboard events and view-model callbacks, and then
 * starts the call. The view-model callbacks switch the window between the normal call layout and
 * the screen-share host layout through SSMediaViewUtils. Each switch replaces the shared
 * _toastManager and re-hooks the _participants change handlers. Incoming VoipEventMessage values
 * are routed to handlers that usually show a DialogBox first and act only on Confirm. Closing the
 * window closes its child windows and then calls Release, which removes every subscription before
 * base.Release runs.
 */
using System;
using System.Collections.Generic; 
using System.Collections.Specialized;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteApp.ViewModels.VOIP;
using VoipLiteApp.Views.Main.SShare;
using VoipLiteApp.Views.Sub;
using VoipLiteApp.Services;
using VoipLiteApp.Models.ChatRoom;
using Voip.Services.VOIP;
using Windows.Foundation;
using Windows.Graphics;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using static VoipLiteApp.Services.Messages.WindowMessageHandler;
using static Voip.Services.VOIP.VoipService;
using static VoipAppUtilities.AppUtilities;
using DialogBox = VoipLiteApp.Views.Main.DialogBox;
using DialogResult = VoipLiteApp.Views.Main.DialogResult;
using VoipLiteApp.Models.ClovaNote;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.LogUtil;
using Windows.System;
using Windows.UI.Input.Preview.Injection;
using VoipLiteApp.Views;
using WinUIEx;

namespace VoipLiteApp.Views.Main.Conference
{
    public sealed partial class ConferenceView : VoipViewBase
    {
        /// <summary>
        /// Typed view of the base ViewModel, cast once in the constructor. Release sets it to null,
        /// and OnUserDictChanged checks for that null.
        /// </summary>
        internal ConferenceCallViewModel viewModel;

        /// <summary>
        /// Resolved once from the default Ioc container when the window is built. It is used for
        /// profile lookups in names, remove-participant dialogs and leave reasons.
        /// </summary>
        private readonly ParticipantDataMgr _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        private readonly ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<ChatRoomManager>();
        /// <summary>
        /// Read for IsGuestLogin in the end-meeting dialog, for IsLoginJp in the record popup, and
        /// for the current call info given to InviteView.
        /// </summary>
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();

     

        /// <summary>
        /// Holds the one alert that is pending or showing. While it is non-null, another ShowAlert
        /// only updates this dialog's text and does not open a second dialog.
        /// </summary>
        private DialogBox _conferenceAlert;
        /// <summary>
        /// Guards _conferenceAlert across HandleConferenceShowAlertMessage and
        /// ShowConferenceDialogAsync. The async method takes it separately before and after
        /// awaiting the dialog.
        /// </summary>
        private readonly object _alertLock = new object();

        /// <summary>
        /// Created lazily by ShowParticipants. Null means no participant list window exists, so the
        /// next ShowParticipants builds a new one.
        /// </summary>
        private ParticipantsView _participantsView = null;

        /// <summary>
        /// Hooked to the participant window's Closed event. When that window closes by itself,
        /// ParticipantsViewClosed unhooks both handlers and clears the field.
        /// </summary>
        private TypedEventHandler<object, WindowEventArgs> _participantViewPassiveCloseFunc = null;
        /// <summary>
        /// Hooked to this window's Closed event so that closing the call also closes the
        /// participant list. Both handlers are kept in fields because -= needs the same delegate
        /// instances.
        /// </summary>
        private TypedEventHandler<object, WindowEventArgs> _participantViewActiveCloseFunc = null;

        public ConferenceView() : base(new ConferenceCallViewModel())
        {
            // The cast is done before InitializeComponent and before any handler that reads
            // viewModel can run.
            viewModel = (ConferenceCallViewModel)ViewModel;

            this.InitializeComponent();
            // Starts in the normal call layout. The null callback means no centering step runs
            // here, unlike in SetVoipView.
            SSMediaViewUtils.SetVoipView(this, null);
            // Removing the handler before adding it keeps exactly one subscription. Removing a
            // delegate that was never added does nothing. SetVoipView and SetShareHostMediaView
            // repeat this pattern.
            _participants.UserDictChanged -= ShowUserInOutToast;
            _participants.UserDictChanged += ShowUserInOutToast;

            this.VoipToolBar.SetView(VoipToolBar.ViewType.Conference);

            this.CopyInfoBtnTxt.Text = ResourceManager.GetValueByUid("meeting_link_copy_menu");

            _participantsView = null;

            // Passive close: the participant window closed on its own.
            _participantViewPassiveCloseFunc = new TypedEventHandler<object, WindowEventArgs>((s, e) =>
            {
                ParticipantsViewClosed();
            });

            // Active close: this window is closing, so it asks the participant window to close,
            // which in turn fires the passive handler.
            _participantViewActiveCloseFunc = new TypedEventHandler<object, WindowEventArgs>((s, e) =>
            {
                _participantsView?.Close();
            });
 
            // Release undoes this with EventCenter.Unregister.
            EventCenter.Register(this, HandleMessageVoipView, EventMessageType.ShowParticipantList);
            // The Preview key events turn the space bar into push-to-talk. The accelerator handler
            // adds the interpreter shortcut.
            this.GridVoipView.ProcessKeyboardAccelerators += VoipView_ProcessKeyboardAccelerators;
            this.GridVoipView.PreviewKeyDown += VoipView_PreviewKeyDown;
            this.GridVoipView.PreviewKeyUp += VoipView_PreviewKeyUp;

            // Every messenger registration below is removed at once by
            // MessageManager.UnregisterAll in Release.
            MessageManager.Register<VoipEventMessage>(this, HandleVoipEventMessage);
            MessageManager.Register<SetInterpreterViewHandler>(this, HandleSetInterpreterViewMessage);
            MessageManager.Register<InterpreterListViewHandler>(this, HandleInterpreterListViewMessage);
            MessageManager.Register<MediaSwitchViewMessage>(this, HandleMediaSwitchViewMessage);
            MessageManager.Register<VoipMonitorViewHandler>(this, HandleVoipMonitorViewMessage);
            MessageManager.Register<InviteViewHandler>(this, HandleInviteViewMessage);
            MessageManager.Register<ShowAlert>(this, HandleConferenceShowAlertMessage);

            // The view model calls these to change layout. Each target hops to the UI thread
            // itself.
            viewModel.SwitchToShareHostMediaViewAction += SetShareHostMediaView;
            viewModel.SwitchToVoipViewAction += SetVoipView;

            viewModel.SelectInterpreterLangBtn += SelectInterpreterLangBtn;
            viewModel.ShowDialogInterpreterGuide += ShowDialogInterpreterGuide;
            viewModel.ShowCancelInterpreterToast += ShowCancelInterpreterToast;
            viewModel.ShowInterpreterUseSShareToast += ShowInterpreterUseSShareToast;
            viewModel.ShowSpeakerAutoSwitchToast += ShowSpeakerAutoSwitchToast;
            viewModel.ShowScreenMaxMinimizeToast += ShowScreenMaxMinimizeToast;
            viewModel.ShowToastSpeakingWhenMute += ShowToastSpeakingWhenMute;
            viewModel.CopyMeetingInfoAction += CopyMeetingInfo;
            viewModel.ShowOutOfMemoryToast += ShowOutOfMemoryToast;
            viewModel.ShowRecordMeetingPopup += ShowRecordMeetingPopup;

            // WindowClosed ends by calling Release, so window close is the normal teardown path.
            this.Closed += new TypedEventHandler<object, WindowEventArgs>(WindowClosed);

            // All subscriptions above are in place before the call is started.
            this.viewModel.StartVOIP();
            this.TitleBar.Initialize(this, dragArea, ElementTheme.Dark);
            TitleBar.SetCloseAction(OnBtnCloseClicked);

            // Stores the native window handle in the shared voip info.
            viewModel.voipInfo.m_HwndVoipView = WinUIEx.WindowExtensions.GetWindowHandle(this);


            // The monitor window is created up front and marked as a conference, not a single
            // call. WindowClosed clears it, closes it and nulls it.
            VoipMonitorWindow = _windowMng.Init<VoipMonitorView>();
            VoipMonitorWindow.SetIsSingleCall(false);

            // Whenever the speaking-name element changes visibility, the mini-layout text is
            // recomputed. The null-conditional skips registration if the element is absent.
            SpeakingNameView?.RegisterPropertyChangedCallback(FrameworkElement.VisibilityProperty, (DependencyObject sender, DependencyProperty dp) => {
                SSMediaViewUtils.MiniLayoutTextDisplay(this);
            });

         }

        /// <summary>
        /// Space is not handled here directly. It is sent as a VoipEventMessage with Message
        /// "KeyDown", and HandleSpacebarPressing matches that exact string. Setting Handled stops
        /// the key from also reaching the focused control.
        /// </summary>
        private void VoipView_PreviewKeyDown(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Space)
            {
                MessageManager.Send(new VoipEventMessage() { EventType = VoipEventType.SpacebarPressing, Message = "KeyDown" });
                VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.DEBUG, "VoipView_PreviewKeyDown to enable micro");                
                e.Handled = true;
            }
        }

        /// <summary>
        /// Counterpart of KeyDown. The "KeyUp" string must match the literal checked in
        /// HandleSpacebarPressing, or the microphone is never released.
        /// </summary>
        private void VoipView_PreviewKeyUp(object sender, KeyRoutedEventArgs e)
        {
            if (e.Key == VirtualKey.Space)
            {
                MessageManager.Send(new VoipEventMessage() { EventType = VoipEventType.SpacebarPressing, Message = "KeyUp" });
                VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.DEBUG, "VoipView_PreviewKeyUp to disable micro");               
                e.Handled = true;
            }
        }

        /// <summary>
        /// The base shortcuts run first. Ctrl+Shift+B switches interpreter language only while the
        /// interpreter tools are visible. The modifier test is an exact equality, so
        /// Ctrl+Shift+Alt+B does not match.
        /// </summary>
        protected override void VoipView_ProcessKeyboardAccelerators(UIElement sender, ProcessKeyboardAcceleratorEventArgs args)
        {
            base.VoipView_ProcessKeyboardAccelerators(sender, args);
            if (viewModel.InterpreterToolsVisibility == Visibility.Visible)
            {
                if (args.Modifiers == (VirtualKeyModifiers.Control | VirtualKeyModifiers.Shift) && args.Key == VirtualKey.B)
                {
                    SwitchInterpreterLangBtn();
                }
            }
            
        }

        protected override void ToggleMic() {
            this.VoipToolBar.ToggleMic();
        }

        /// <summary>
        /// Returns to the normal call layout. A centering callback runs only when no saved window
        /// state exists. The share-layout OnUserDictChanged handler is removed, and a new
        /// ToastManager is created with this window as its owner.
        /// </summary>
        private void SetVoipView()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                SSMediaViewUtils.SetVoipView(this, () =>
                {
                    if (!CheckWindowStateSaved())
                    {
                        base.CenterScreen();
                    }
                });

                _windowMng.Close<VoipLinkToast>();

                _participants.UserDictChanged -= OnUserDictChanged;
                _toastManager?.Release();
                // The old toast manager is released before it is replaced, so only one manager
                // shows toasts at a time.
                _toastManager = new ToastManager(this);
                _participants.UserDictChanged -= ShowUserInOutToast;
                _participants.UserDictChanged += ShowUserInOutToast;
            });
            // This runs outside the block given to RunOnUIThread. The second argument false marks
            // the non-share layout, and SetShareHostMediaView passes true.
            bool isCNoteRecording = VoipService.Instance.IsCNoteRecording();
            viewModel?.UpdateCNoteRecordStatus(isCNoteRecording, false, false);
        }

        public void EnableVideoInConference() {
            viewModel?.EnableVideoInConference();
        }

        /// <summary>
        /// Switches to the screen-share host layout. The meeting info panel is hidden and window
        /// state is saved and restored before the layout change. OnUserDictChanged is added so the
        /// share layout follows participant changes.
        /// </summary>
        private void SetShareHostMediaView()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                MeetingInfoGrid!.Visibility = Visibility.Collapsed;

                SaveWindowState();
                RestoreWindowState();

                SSMediaViewUtils.SetShareHostMediaView(this, _participants);
                _participants.UserDictChanged += OnUserDictChanged;

                _toastManager?.Release();
                // Here the ToastManager gets a null owner, unlike the SetVoipView path, which
                // passes this window.
                _toastManager = new ToastManager(null);
                _participants.UserDictChanged -= ShowUserInOutToast;
                _participants.UserDictChanged += ShowUserInOutToast;

                _toastManager.ScreenShareStart();
 
            });
            bool isCNoteRecording = VoipService.Instance.IsCNoteRecording();
            viewModel?.UpdateCNoteRecordStatus(isCNoteRecording, true, false);
        }

        /// <summary>
        /// The button and the view model's CopyMeetingInfoAction both end in CopyMeetingInfo, so
        /// both show the copy-link toast.
        /// </summary>
        private void CopyMeetingInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            CopyMeetingInfo();
        }

        /// <summary>
        /// Mirrors the constructor subscriptions. Every -= reads viewModel, so viewModel is nulled
        /// only after them. Bindings.StopTracking stops compiled x:Bind updates before base.Release
        /// runs.
        /// </summary>
        public override void Release()
        {
            //off event
            viewModel.SwitchToShareHostMediaViewAction -= SetShareHostMediaView;
            viewModel.SwitchToVoipViewAction -= SetVoipView;

            viewModel.SelectInterpreterLangBtn -= SelectInterpreterLangBtn;
            viewModel.ShowDialogInterpreterGuide -= ShowDialogInterpreterGuide;
            viewModel.ShowCancelInterpreterToast -= ShowCancelInterpreterToast;
            viewModel.ShowInterpreterUseSShareToast -= ShowInterpreterUseSShareToast;
            viewModel.ShowSpeakerAutoSwitchToast -= ShowSpeakerAutoSwitchToast;
            viewModel.ShowScreenMaxMinimizeToast -= ShowScreenMaxMinimizeToast;
            viewModel.ShowToastSpeakingWhenMute -= ShowToastSpeakingWhenMute;
            viewModel.CopyMeetingInfoAction -= CopyMeetingInfo;
            viewModel.ShowOutOfMemoryToast -= ShowOutOfMemoryToast;
            viewModel.ShowRecordMeetingPopup -= ShowRecordMeetingPopup;

            _participants.UserDictChanged -= OnUserDictChanged;
            _participants.UserDictChanged -= ShowUserInOutToast;

            EventCenter.Unregister(this, EventMessageType.ShowParticipantList);

            MessageManager.UnregisterAll(this);
            _toastManager?.Release();

            Bindings.StopTracking();
            viewModel = null;
            base.Release();
        }

        /// <summary>
        /// Order matters here: the view model is told first, then the drag area is detached and the
        /// child windows are closed. Other views are asked to close through MainViewMessage, and
        /// Release runs last because the steps before it still read viewModel.
        /// </summary>
        private void WindowClosed(object sender, WindowEventArgs args)
        {
            this.viewModel.OnClosed();
            dragArea.Dettach();

            _windowMng.Close<SelectSShareView>();

            _windowMng.Close<SetInterpreterView>();
            _windowMng.Close<VoipLinkToast>();
            _windowMng.Close<InviteView>();
            _windowMng.Close<UserNameToolTip>();

            // Clear runs before Close, and the field is nulled so nothing uses the closed monitor
            // window.
            VoipMonitorWindow?.Clear();
            VoipMonitorWindow?.Close();
            VoipMonitorWindow = null;

            MessageManager.Send(new MainViewMessage(MainViewActionType.CloseBackgroundSettingView));

            MessageManager.Send(new MainViewMessage(MainViewActionType.CloseReactionView));

            this.Release();
        }

        /// <summary>
        /// Brings this window forward and asks for confirmation before muting. The name replaces
        /// %s. For example, a numeric id with no profile puts the raw id, such as "1234", into the
        /// text. Only Confirm sends MuteParticipant with the user id.
        /// </summary>
        private async Task HandleMuteParticipant(string userId)
        {            
            WindowManager.ActiveWindow(this, false);
            string contentText = ResourceManager.GetValueByUid("v2_group_call_participants_member_mute_alert");
            contentText = contentText.Replace("%s", GetNameParticipant(userId).Trim());

            DialogBox.Style style = DialogBox.Style.WarningWithAlert;

            var dialog = new DialogBox(this, style, contentText, SSMediaViewUtils.IsShareHostMediaView(), false, true);

            await dialog.ShowAsync();

            if (dialog.Result == DialogResult.Confirm)
            {
                MessageManager.Send(new VoipViewMessage()
                {
                    Type = VoipViewMessage.MessageType.MuteParticipant,
                    Message = userId
                });
            }
        }

        /// <summary>
        /// Brings this window forward and asks whether to end the meeting. The dialog style depends
        /// on whether the user logged in as a guest.
        /// </summary>
        private async Task HandleEndMeetingAllParticipant()
        {
            WindowManager.ActiveWindow(this, false);
            string contentText = ResourceManager.GetValueByUid("v2_group_call_all_end_alert_title");

            // Guests get no extra selection box, so for them EndAllParticipant is ignored below
            // and the meeting always ends with CloseVoipView.
            DialogBox.Style style = _voipInfo.IsGuestLogin ? DialogBox.Style.ConfirmAndCancel : DialogBox.Style.WarningEndMeeting;

            var dialog = new DialogBox(this, style, contentText, SSMediaViewUtils.IsShareHostMediaView(), false, true);
            await dialog.ShowAsync();

            if (dialog.Result == DialogResult.Confirm)
            {
                // The kick-all type is sent only for a logged-in user who ticked the selection;
                // otherwise the view simply closes (CloseVoipView).
                MessageManager.Send(new VoipViewMessage(!_voipInfo.IsGuestLogin && dialog.EndAllParticipant ? VoipViewMessage.MessageType.SendEndMeetingAllParticipant : VoipViewMessage.MessageType.CloseVoipView));                
            }
        }
        /// <summary>
        /// In the share layout, when the share toolbar window exists, the dialog is parented to
        /// that toolbar and disableParent is true. Otherwise the dialog is parented to this window.
        /// On Confirm, the view model is told first, then MainViewMessage carries the channel
        /// number.
        /// </summary>
        private async Task HandleSwitchToVideoCall()
        {
            WindowEx window = this;
            bool disableParent = false;
            if (SSMediaViewUtils.IsShareHostMediaView() && _windowMng.GetWindow<SShareToolBar>() != null)
            {
                disableParent = true;
                window = _windowMng.GetWindow<SShareToolBar>();
            }

            DialogBox dialog = new DialogBox(window, DialogBox.Style.ConfirmAndCancelWithAlert, ResourceManager.GetValueByUid("popup_groupcall_to_video_confirm"), disableParent, false, true);
            await dialog.ShowAsync();

            //Confirm Button result
            if (dialog.Result != DialogResult.Confirm) return;

            this.viewModel.OnSwitchToVideoByMe();

            MessageManager.Send(new MainViewMessage(MainViewActionType.SwitchToVideoCall) { ChannelNo = this.viewModel.GetChannelNo() });
        }

        /// <summary>
        /// Returns at once if no profile exists for the id. Only Confirm removes the participant.
        /// The leave reason is set after the dialog whatever the result was. It uses the
        /// "meeting_link_out_toast1" text with the name cut by TruncateIfTooLong at 20 with "...".
        /// </summary>
        private async Task HandleRemoveParticipant(string userId, string msg, string msgEx = "")
        {

            ProfileUserInfo userInfo = _participantDataMgr.GetProfileUserInfo(userId);

            if (userInfo == null) return;

            DialogBox dialog = new DialogBox(this, DialogBox.Style.ConfirmAndCancelWithAlert, msg, false, false, true, msgEx);

            await dialog.ShowAsync();

            if (dialog.Result == DialogResult.Confirm)
            {
                this.viewModel.HandleRemoveParticipant(userId);
            }

            string key = ResourceManager.GetValueByUid("meeting_link_out_toast1");
            string userName = VoipLiteUtilities.Utilities.TruncateIfTooLong(userInfo.GetAllNamesW4Voip(true), 20, "...");
            string msgShow = key.Replace("%s", userName);

            // The participant record is looked up by the pair (userId, GroupCall).
            _participantDataMgr.GetParticipantData(new Tuple<string, VoipType>(userId, VoipType.GroupCall)).SetLeaveReason(msgShow);

        }

        /// <summary>
        /// Routes VoipEventMessage types to handlers. The Task-returning handlers are started
        /// without await, so this returns while their dialogs are still open. Event types not
        /// listed are ignored.
        /// </summary>
        private void HandleVoipEventMessage(object recipient, VoipEventMessage message)
        {
            switch (message.EventType)
            {
                case VoipEventType.SendMuteParticipant:
                    HandleMuteParticipant(message.Message);
                    break;
                case VoipEventType.EndMeetingAllParticipant:
                    HandleEndMeetingAllParticipant();
                    break;
                case VoipEventType.ReceiveMuteParticipant:
                    // The first name comes from GetWriterNo and the second from the message's user
                    // id. Both go through GetNameParticipant.
                    _toastManager.OnMuteRequest(GetNameParticipant(GetWriterNo()), GetNameParticipant(message.Message));
                    break;
                case VoipEventType.SendMuteMyAudio:
                    VoipService.Instance.MuteMyAudio();
                    break;
                case VoipEventType.SendMuteAllParticipant:
                    VoipService.Instance.MuteAllParticipants();
                    break;
                case VoipEventType.RemoveParticipant:
                    HandleRemoveParticipant(message.UserId, message.Message, message.MessageEx);
                    break;
                case VoipEventType.SwitchToVideoCall:
                    HandleSwitchToVideoCall();
                    break;
                case VoipEventType.SpacebarPressing:
                    HandleSpacebarPressing(message.Message);
                    break;
                case VoipEventType.CNoteRecordStarted:
                    HandleCNoteRecordStarted();
                    break;
                case VoipEventType.CNoteRecordEnded:
                    HandleCNoteRecordEnded();
                    break;
            }
        }

        /// <summary>
        /// Only ShowParticipantList is acted on. It is queued to this window's DispatcherQueue, and
        /// ShowParticipants marshals again with RunOnUIThread.
        /// </summary>
        private void HandleMessageVoipView(object? o, EventCenterMessage message)
        {
            if (message.Type == EventMessageType.ShowParticipantList)
            {
                this.DispatcherQueue.TryEnqueue(() => {
                    ShowParticipants();
                });
            }
        }

        /// <summary>
        /// Resolves a display name and falls back to the input. For example, "abc" is not numeric
        /// and is returned as is. "1234" returns the profile name when FindProfileUserInfo finds
        /// one, and "1234" otherwise.
        /// </summary>
        private string GetNameParticipant(string userID)
        {
            string nameParticipant = userID;
            long userTemp = 0;
            if (long.TryParse(nameParticipant, out userTemp))
            {
                ProfileUserInfo profileUserInfo = _participantDataMgr.FindProfileUserInfo(userTemp);
                if (null != profileUserInfo)
                {
                    nameParticipant = profileUserInfo.Name;
                }
            }

            return nameParticipant;
        }

        /// <summary>
        /// Only FullScreen is handled. The window changes first, then the toast is shown.
        /// </summary>
        private void HandleMediaSwitchViewMessage(object recipient, MediaSwitchViewMessage message)
        {
            if (message.Type == MediaViewType.FullScreen)
            {
                SetFullScreen();
                _toastManager.SwitchFullScreen();
            }
        }

        /// <summary>
        /// Only Open is handled here. The monitor is centered in the share layout and placed at
        /// this window's position otherwise.
        /// </summary>
        private void HandleVoipMonitorViewMessage(object recipient, VoipMonitorViewHandler message)
        {
            _dispatcherQueue.RunOnUIThread(() => {
                if (message.Type == WindowMessage.Open)
                {
                    _windowMng.ActiveWindow<VoipMonitorView>();

                    if (SSMediaViewUtils.IsShareHostMediaView())
                    {
                        _windowMng.CenterOnScreen<VoipMonitorView>();
                    }
                    else
                    {
                        _windowMng.MoveWindow<VoipMonitorView>(this.AppWindow.Position);
                    }
                }
            });
        }


        /// <summary>
        /// On Open, the window is configured only when ToggleWindow returns true. It is docked to
        /// the right of this window at a fixed width with a height computed for that width. The pin
        /// value decides between interlocking with this window (0) and the PDF window path. Close
        /// also clears InPDFWindow.
        /// </summary>
        private void HandleInviteViewMessage(object recipient, InviteViewHandler message)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                switch (message.Type)
                {
                    case WindowMessage.Open:
                        if (_windowMng.ToggleWindow<InviteView>() == true)
                        {
                            var window = _windowMng.GetWindow<InviteView>();
                            var height = this.GenerateInviteViewHeight(ContentConst.InviteViewWidth);
                            window.Rightside(this, ContentConst.InviteViewWidth, height);
                            window.SetCursor(WindowManager.WindowCursorType.SizeWestEast);

                            // The SS flag from the message goes through the converter to pick the
                            // invite content visibility.
                            window.SetContentVisibility((Visibility)InviteViewContentVisibilityConverter.Convert(message.SS, null, null, null));
                            // false copies the info without the copy-link toast that
                            // CopyMeetingInfo shows.
                            viewModel.CopyMeetingInfo(false);
                            window.SetVoipIdAndPasscode(viewModel.voipInfo.CurrentCallInfo);

                            window.SetShareInfo(_voipInfo.CurrentCallInfo, SSMediaViewUtils.IsShareHostMediaView());

                            if ((int)window.GetWindowPin() == 0)
                            {
                                window.ShowInterlockingWithMainWindow(this);
                            }
                            else
                            {
                                SetInvitePDFWindow();
                            }
                        }

                        break;

                    case WindowMessage.Close:
                        _windowMng.Close<InviteView>();
                        InPDFWindow = false;
                        break;
                }
            });
        }

        #region private method for ConferenceAlert

        /// <summary>
        /// Creates the participant window only once, and hooks both close handlers only on creation
        /// so they are never doubled. It then positions and activates the window on each call:
        /// centered in the share layout, aligned to this window otherwise.
        /// </summary>
        private void ShowParticipants()
        {
            _dispatcherQueue.RunOnUIThread(() => {
 
                if (_participantsView == null)
                {
                    _participantsView = _windowMng.Init<ParticipantsView>();
                    this.Closed += _participantViewActiveCloseFunc;
                    _participantsView.Closed += _participantViewPassiveCloseFunc;
                }

                if (SSMediaViewUtils.IsShareHostMediaView())
                {
                    _participantsView.CenterScreen();
                }
                else
                {
                    _participantsView.AlignBaseOnParentWindow(this);
                }

                _participantsView.Activate();
            });
        }

        /// <summary>
        /// Closes through the window manager and unhooks both handlers. Setting the field to null
        /// makes the next ShowParticipants build a new window.
        /// </summary>
        private void ParticipantsViewClosed()
        {
            if (_participantsView != null)
            {
                _windowMng.Close<ParticipantsView>();
                this.Closed -= _participantViewActiveCloseFunc;
                _participantsView.Closed -= _participantViewPassiveCloseFunc;
            }

            _participantsView = null;

        }

        /// <summary>
        /// Preview alerts are dropped. In the share layout, when the toolbar exists, the alert is
        /// parented to the toolbar and centered. A pending alert absorbs new messages by updating
        /// its text. Synchronous alerts are shown and cleared at once. Asynchronous ones stay set
        /// until ShowConferenceDialogAsync finishes.
        /// </summary>
        private void HandleConferenceShowAlertMessage(object recipient, ShowAlert message)
        {
            if (message.IsPreview)
                return;

            _dispatcherQueue.RunOnUIThread(() => {
                var window = this as WindowEx;
                var isCenter = message.IsCenterScreen;

                if (SSMediaViewUtils.IsShareHostMediaView() && _windowMng.GetWindow<SShareToolBar>() != null)
                {
                    isCenter = true;
                    window = _windowMng.GetWindow<SShareToolBar>();
                }

                lock (_alertLock)
                {
                    if (_conferenceAlert != null)
                    {
                        _conferenceAlert.SetText(message.Message, message.ContentEx);
                        return;
                    }

                    _conferenceAlert = new DialogBox(window, message.Style, message.Message, isCenter,
                        message.IsTopMost, message.DisableParent, message.ContentEx);

                    _conferenceAlert.SetConfirmButtonText(message.ConfirmButtonText);
                    _conferenceAlert.SetCancelButtonText(message.CancelButtonText);

                }


                if (message.Asyn)
                {
                    // Not awaited. The alert stays in _conferenceAlert while it is open, so later
                    // ShowAlert messages update it.
                    this.ShowConferenceDialogAsync(message.TaskToDo);
                }
                else
                {
                    lock (_alertLock)
                    {
                        _conferenceAlert?.Show();
                        _conferenceAlert = null;
                    }

                }

                

            });
        }

        /// <summary>
        /// Checks under the lock that an alert is pending, then awaits the dialog outside the lock,
        /// since C# does not allow await inside a lock. After any result other than Nothing, a
        /// permission subtask opens the Windows microphone or camera privacy settings page. The
        /// field is cleared last.
        /// </summary>
        private async Task ShowConferenceDialogAsync(SubTask subTask)
        {
            lock (_alertLock)
            {
                if (_conferenceAlert == null)
                    return;
            }

            var result = await _conferenceAlert.ShowAsync();
            if (subTask != SubTask.DoNothing && _conferenceAlert.Result != DialogResult.Nothing)
            {
                if (subTask == SubTask.AskMicPermisson)
                    await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-microphone"));
                else if (subTask == SubTask.AskCamPermisson)
                    await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-webcam"));
            }

            lock (_alertLock)
            {
                _conferenceAlert = null;
            }
        }

        #endregion

        /// <summary>
        /// Open raises the interpreter settings window, centered in the share layout or moved to
        /// this window's position otherwise. Close closes it. Both run on the UI thread.
        /// </summary>
        private void HandleSetInterpreterViewMessage(object recipient, SetInterpreterViewHandler message)
        {
            _dispatcherQueue.RunOnUIThread(() => {
                if (message.Type == WindowMessageHandler.WindowMessage.Open)
                {
                    _windowMng.ActiveWindow<SetInterpreterView>();

                    if (SSMediaViewUtils.IsShareHostMediaView())
                    {
                        _windowMng.CenterOnScreen<SetInterpreterView>();
                    }
                    else
                    {
                        _windowMng.MoveWindow<SetInterpreterView>(this.AppWindow.Position);
                    }
                }
                else if (message.Type == WindowMessage.Close)
                {
                    _windowMng.Close<SetInterpreterView>();
                }
            });
        }

        /// <summary>
        /// Open runs on the UI thread, passes the user number to the list window and moves it to
        /// the position in the message. Close calls the window manager directly, without the
        /// dispatcher.
        /// </summary>
        private void HandleInterpreterListViewMessage(object recipient, InterpreterListViewHandler message)
        {
            if (message.Type == WindowMessageHandler.WindowMessage.Open)
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    var window = _windowMng.ActiveWindow<InterpreterListView>();
                    window?.SetChangeInterpreter(message.UserNo);

                    _windowMng.MoveWindow<InterpreterListView>(message.Position);
                });


            }
            else if (message.Type == WindowMessage.Close)
            {
                
                _windowMng.Close<InterpreterListView>();
            }
        }



        #region interpreter toggle button

        /// <summary>
        /// The two language buttons act as an exclusive pair. Clicking one unchecks the other,
        /// hides the shortcut tip and sends that language to the view model.
        /// </summary>
        private void InterpreterFirstLangBtn_Click(object sender, RoutedEventArgs e)
        {

            InterpreterShortcutToolTip.Visibility = Visibility.Collapsed;

            this.InterpreterSecondLangBtn.IsChecked = false;
            this.viewModel.ChangeInterpreterLanguage(viewModel.InterpreterFirstLang);
        }

        private void InterpreterSecondLangBtn_Click(object sender, RoutedEventArgs e)
        {
            InterpreterShortcutToolTip.Visibility = Visibility.Collapsed;

            this.InterpreterFirstLangBtn.IsChecked = false;
            this.viewModel.ChangeInterpreterLanguage(viewModel.InterpreterSecondLang);
        }


        /// <summary>
        /// 1 checks the first button and 2 checks the second. Any other value leaves both as they
        /// are.
        /// </summary>
        private void SelectInterpreterLangBtn(int btnNum)
        {
            if (btnNum == 1)
            {
                this.InterpreterFirstLangBtn.IsChecked = true;
                this.InterpreterSecondLangBtn.IsChecked = false;
            }
            else if (btnNum == 2)
            {
                this.InterpreterFirstLangBtn.IsChecked = false;
                this.InterpreterSecondLangBtn.IsChecked = true;
            }
        }

        /// <summary>
        /// Picks 2 when the first button is checked and 1 otherwise, including when IsChecked is
        /// null. For example, with the first button checked it selects button 2 and sends
        /// InterpreterSecondLang.
        /// </summary>
        private void SwitchInterpreterLangBtn()
        {
            InterpreterShortcutToolTip.Visibility = Visibility.Collapsed;

            int no = (this.InterpreterFirstLangBtn.IsChecked == true) ? 2 : 1;
            SelectInterpreterLangBtn(no);

            if (no == 1)
            {
                this.viewModel.ChangeInterpreterLanguage(viewModel.InterpreterFirstLang);
            }
            else
            {
                this.viewModel.ChangeInterpreterLanguage(viewModel.InterpreterSecondLang);
            }

        }

        /// <summary>
        /// Guide 1 hides the shortcut tip and guide 2 shows it. Other numbers leave the text empty.
        /// In the share layout the dialog has no owner window and gets true as its fourth argument.
        /// Show is not awaited.
        /// </summary>
        private void ShowDialogInterpreterGuide(int guideNum)
        {
            string textMessage = "";
            if (guideNum == 1)
            {
                InterpreterShortcutToolTip.Visibility = Visibility.Collapsed;
                textMessage = ResourceManager.GetValueByUid("interpreter_guide1");
            }
            else if (guideNum == 2)
            {
                InterpreterShortcutToolTip.Visibility = Visibility.Visible;
                textMessage = ResourceManager.GetValueByUid("interpreter_guide2");
            }

            DialogBox dialog;
            if (SSMediaViewUtils.IsShareHostMediaView())
            {
                dialog = new DialogBox(null, DialogBox.Style.ConfirmOnly, textMessage, true);
            }
            else
            {
                dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly, textMessage);
            }

            dialog.Show();
        }
        /// <summary>
        /// These toast forwarders use whichever _toastManager the last layout switch created.
        /// </summary>
        private void ShowCancelInterpreterToast()
        {
            _toastManager.CancelInterpreter();
        }

        private void ShowInterpreterUseSShareToast()
        {
            _toastManager.InterpreterUseSShare();
        }

        private void ShowSpeakerAutoSwitchToast(bool isOn)
        {
            _toastManager.SpeakerAutoSwitch(isOn);
        }

        private void ShowScreenMaxMinimizeToast(bool isMax)
        {
            _toastManager.ScreenMaxMinimize(isMax);
        }

        private void ShowToastSpeakingWhenMute()
        {
            _toastManager.SpeakingWhenMute();
        }

        #endregion


        /// <summary>
        /// Copies with the toast flag true and then shows the copy-link toast. The InviteView open
        /// path copies with false and shows no toast.
        /// </summary>
        private void CopyMeetingInfo()
        {
            this.viewModel.CopyMeetingInfo(true);
            _toastManager.CopyLink(false);
        }

        private void ShowOutOfMemoryToast ()
        {
            _toastManager.OutOfMemory();
        }


        /// <summary>
        /// Add shows one UserIn toast per key, using the user id. Remove calls UserOut with the
        /// same sender once per removed key. For example, two keys removed give two UserOut(sender)
        /// calls. Other actions show nothing.
        /// </summary>
        private void ShowUserInOutToast(List<Tuple<string, VoipType>> listKey, NotifyCollectionChangedAction action, object sender)
        {
            if (action == NotifyCollectionChangedAction.Add)
            {
                foreach (var userIdAndType in listKey)
                {
                    _toastManager.UserIn(userIdAndType.Item1);
                }
            }
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var userIdAndType in listKey)
                {
                    _toastManager.UserOut(sender);
                }
            }
        }

        /// <summary>
        /// Subscribed only in the share layout. The null check skips the update once Release has
        /// cleared viewModel.
        /// </summary>
        private void OnUserDictChanged(List<Tuple<string, VoipType>> listKey, NotifyCollectionChangedAction action, object sender)
        {
            if (viewModel != null)
            {
                SSMediaViewUtils.OnUserDictChanged(this, _participants);
            }
        }

        /// <summary>
        /// Any string other than the exact "KeyDown" or "KeyUp" does nothing.
        /// </summary>
        private void HandleSpacebarPressing(string spacebarPressing)
        {
            if (spacebarPressing == "KeyDown")
            {
                //enable micro when space press
                viewModel.PressSpacebar();

                VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.DEBUG, "HandleSpacebarPressing KeyDown to enable micro");

            }
            else if (spacebarPressing == "KeyUp")
            {
                //disable micro when space release
                viewModel.ReleaseSpacebar();

                VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.DEBUG, "HandleSpacebarPressing KeyUp to disable micro");
            }
        }

        /// <summary>
        /// Lists the supported languages by description and preselects the one whose code equals
        /// the stored preference. For example, a preference "ko" with items ("en","English") and
        /// ("ko","Korean") preselects "Korean". On Confirm, the chosen description is mapped back
        /// to its code, and the first match wins.
        /// </summary>
        private async void ShowRecordMeetingPopup()
        {
            string selectedLang = VoipService.Instance.GetCNotePreferenceLanguage();
            List<RecognitionLanguage> supportLanguages = VoipService.Instance.GetSupportRecordLanguages();
            string selectedDesc = "";
            List<string> languageList = new List<string>();
            foreach (RecognitionLanguage langItem in supportLanguages)
            {
                if (langItem.Lang == selectedLang)
                {
                    selectedDesc = langItem.Description;
                }
                languageList.Add(langItem.Description);
            }

            // The title resource depends on IsLoginJp. The description text is the same either
            // way.
            string title = _voipInfo.IsLoginJp() ? ResourceManager.GetValueByUid("voip_cnote_join_popup_title") : ResourceManager.GetValueByUid("voip_cnote_join_popup_title_nw");
            string subTitle = ResourceManager.GetValueByUid("voip_cnote_join_popup_desc");
            DialogBox dialog = new DialogBox(this, DialogBox.Style.ConfirmAndCancel, title, SSMediaViewUtils.IsShareHostMediaView(), false, true, subTitle);
            dialog.SetLanguageSelection(selectedDesc, languageList);

            await dialog.ShowAsync();

            if (dialog.Result != DialogResult.Confirm)
            {
                VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.INFO, "ShowRecordMeetingPopup user canceled.");
                return;
            }

            string tmpSelectLang = "";
            string tmpSelectDesc = dialog.GetSelectedLanguage();
            foreach (RecognitionLanguage langItem in supportLanguages)
            {
                if (langItem.Description == tmpSelectDesc)
                {
                    tmpSelectLang = langItem.Lang;
                    break;
                }
            }

            VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.INFO, "ShowRecordMeetingPopup user confirmed, selectedLang:" + tmpSelectLang + ".");
            viewModel.StartCNoteRecord(tmpSelectLang);      
        }

        /// <summary>
        /// Marks recording as on with the notify flag true, then warns the user. The cancel button
        /// is relabeled as leave, so a Cancel result sends CloseVoipView and leaves the call.
        /// </summary>
        private async Task HandleCNoteRecordStarted()
        {
            bool isShareMedia = SSMediaViewUtils.IsShareHostMediaView();
            viewModel.UpdateCNoteRecordStatus(true, isShareMedia, true);

            string title = ResourceManager.GetValueByUid("voip_cnote_record_popup_title");
            string subTitle = ResourceManager.GetValueByUid("voip_cnote_record_popup_desc");
            DialogBox dialog = new DialogBox(this, DialogBox.Style.WarningWithAlert, title, isShareMedia, false, true, subTitle);
            dialog.SetCancelButtonText(ResourceManager.GetValueByUid("voip_cnote_record_popup_leave"));

            await dialog.ShowAsync();

            if (dialog.Result == DialogResult.Cancel)
            {
                VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.INFO, "HandleCNoteRecordStarted user leave meeting.");
                MessageManager.Send(new VoipViewMessage(VoipViewMessage.MessageType.CloseVoipView));
            }
        }

        /// <summary>
        /// Marks recording as off with the notify flag true. The share layout is passed through as
        /// in HandleCNoteRecordStarted.
        /// </summary>
        private void HandleCNoteRecordEnded()
        {
            bool isShareMedia = SSMediaViewUtils.IsShareHostMediaView();
            viewModel.UpdateCNoteRecordStatus(false, isShareMedia, true);
        }

        /// <summary>
        /// Delegates to the view model.
        /// </summary>
        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
            viewModel.HelpBtn_Click();
        }
    }
}
