/*
 * Backs the conference-call view: it mirrors meeting details from chatRoomInfo.MMExtraInfo, reacts
 * to VoipViewMessage types, and drives the interpreter role of the local user. The constructor
 * subscribes to MMExtraInfo.PropertyChanged, and StartVOIP subscribes to the service's
 * interpreter-list event; EndVOIP removes both subscriptions. When an interpreter list arrives,
 * OnUpdateInterpreterList first records the previous role and languages, then updates
 * participantDataMgr, then branches on whether the user was an interpreter. UI-bound properties
 * are set inside dispatcherQueue.RunOnUIThread lambdas, and view actions are reached through
 * Action properties the view assigns.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using Voip.Services;
using Voip.Services.Messages;
using Voip.Services.VOIP;
using VoipAppUtilities;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.Views.Main;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Windows.Media.Playback;

namespace VoipLiteApp.ViewModels.VOIP
{
    /// <summary>
    /// Common View Model for Conference(ext call and free call)
    /// </summary>
    [RegisterWithIoc(InstanceMode.Transient)]
    public partial class ConferenceCallViewModel : VoipCallViewModelBase
    {
        /// <summary>
        /// These hold display names from GetAutoTranslateName, set in OnInterpreterStateChanged,
        /// not language keys.
        /// </summary>
        private string _interpreterFirstLang;
        private string _interpreterSecondLang;
        /// <summary>
        /// These three mirror chatRoomInfo.MMExtraInfo: OnViewLoaded copies them first, then
        /// OnMeetingMediaPropertyChanged keeps them current.
        /// </summary>
        private string _gwip;
        private string _meetingId;
        private string _meetingPw;
        /// <summary>
        /// Set by OnSwitchToVideoByMe and read by IsSwitchToVideoByMe.
        /// </summary>
        private bool _isSwitchToVideoCall;
        /// <summary>
        /// Created in the constructor, used by PlayRecordingSound in the recording partial, and
        /// disposed in OnClosed.
        /// </summary>
        private readonly MediaPlayer _mediaPlayer;

        /// <summary>
        /// Resolved from Ioc.Default once per instance; used when ShowMeetingInfo targets the
        /// share-host toast window.
        /// </summary>
        private readonly WindowManager _windowMng = Ioc.Default.GetService<WindowManager>();

        /// <summary>
        /// Each callback is called with ?., so one the view never assigned is skipped. This one
        /// receives a ConferenceControls value cast to int.
        /// </summary>
        public Action<int> SelectInterpreterLangBtn { get; set; }
        /// <summary>
        /// Receives 2 when the user becomes an interpreter, and 1 when a listener first sees a
        /// non-empty interpreter list.
        /// </summary>
        public Action<int> ShowDialogInterpreterGuide { get; set; }
        public Action ShowCancelInterpreterToast { get; set; }
        public Action ShowInterpreterUseSShareToast { get; set; }
        /// <summary>
        /// Handed to the VoipLinkToast window when meeting info is shown in share-host mode.
        /// </summary>
        public Action CopyMeetingInfoAction { get; set; }
        public Action ShowRecordMeetingPopup { get; set; }

        /// <summary>
        /// Set together with SSRecordingStatusVisibility by UpdateCNoteRecordStatus, so at most one
        /// of them is Visible.
        /// </summary>
        private Visibility _recordingStatusVisibility = Visibility.Collapsed;
        public Visibility RecordingStatusVisibility
        {
            get => _recordingStatusVisibility;
            set => SetProperty(ref _recordingStatusVisibility, value);
        }
        
        private Visibility _ssRecordingStatusVisibility = Visibility.Collapsed;
        public Visibility SSRecordingStatusVisibility
        {
            get => _ssRecordingStatusVisibility;
            set => SetProperty(ref _ssRecordingStatusVisibility, value);
        }

        /// <summary>
        /// Visible only while OnInterpreterStateChanged finds the local user in the interpreter
        /// list.
        /// </summary>
        private Visibility _interpreterToolsVisibility = Visibility.Collapsed;
        public Visibility InterpreterToolsVisibility
        {
            get => _interpreterToolsVisibility;
            set => SetProperty(ref _interpreterToolsVisibility, value);
        }

        public string InterpreterFirstLang
        {
            get => _interpreterFirstLang;
            set => SetProperty(ref _interpreterFirstLang, value);
        }

        public string InterpreterSecondLang
        {
            get => _interpreterSecondLang;
            set => SetProperty(ref _interpreterSecondLang, value);
        }

        public string GwIp
        {
            get => _gwip;
            set => SetProperty(ref _gwip, value);
        }

        public string MeetingId
        {
            get => _meetingId;
            set => SetProperty(ref _meetingId, value);
        }

        public string MeetingPw
        {
            get => _meetingPw;
            set => SetProperty(ref _meetingPw, value);
        }

        public ConferenceCallViewModel()
        {
            // MeetingUrl is seeded here and refreshed again whenever MeetingInfoVisibility ends up
            // Visible.
            MeetingUrl = voipInfo.MeetingUrl;

            if (chatRoomInfo != null)
            {
                // With no chatRoomInfo no handler is attached; EndVOIP detaches the handler under
                // the same null check.
                chatRoomInfo.MMExtraInfo.PropertyChanged += OnMeetingMediaPropertyChanged;
           }

            _mediaPlayer = new MediaPlayer();
        }

        public override void OnClosed()
        {
            // The media player is disposed before base cleanup runs.
            _mediaPlayer?.Dispose();
            base.OnClosed();
        }

        public void OnViewLoaded()
        {
            if (chatRoomInfo != null)
            {
                // The link button shows only for a link meeting that is not a single-peer room,
                // has a meeting URL, and has TotalMemberCount parsing to at most 1. For example,
                // "1" gives Visible, while "2" or a non-numeric value gives Collapsed.
                if (!chatRoomInfo.IsSinglePeerRoom(true) && !string.IsNullOrEmpty(voipInfo.MeetingUrl) && chatRoomInfo.IsLinkMeeting() &&
                    int.TryParse(chatRoomInfo.MMExtraInfo.TotalMemberCount, out var memberCount) && memberCount <= 1)
                {
                    MeetingInfoVisibility = Visibility.Visible;
                }
                else
                {
                    MeetingInfoVisibility = Visibility.Collapsed;
                }

                // External details show only for a SIP room that is not also an interpreter room.
                if (chatRoomInfo.IsSipRoom() && !chatRoomInfo.IsInterpreterRoom())
                {
                    ExternalVisibility = Visibility.Visible;
                }
                else
                {
                    ExternalVisibility = Visibility.Collapsed;
                }

                VoipViewModelTitle = chatRoomInfo.GetTitle();

                // This is only the initial snapshot; later changes arrive through
                // OnMeetingMediaPropertyChanged.
                GwIp = chatRoomInfo.MMExtraInfo.GwIp;
                MeetingId = chatRoomInfo.MMExtraInfo.MeetingId;
                MeetingPw = chatRoomInfo.MMExtraInfo.MeetingPw;
            }
        }

        /// <summary>
        /// Visibility of meeting info button, true: show, false: hide
        /// The button(Link) is displayed just before you join the meeting and can be used to share
        /// Set to hidden if not available or after joining the meeting.
        /// </summary>
        private Visibility _meetingInfoVisibility = Visibility.Collapsed;
        public Visibility MeetingInfoVisibility
        {
            get => _meetingInfoVisibility;
            set
            {
                SetProperty(ref _meetingInfoVisibility, value);
                // The check reads the field after SetProperty, so MeetingUrl is refreshed whenever
                // the result is Visible, even if the value did not change.
                if (_meetingInfoVisibility == Visibility.Visible)
                {
                    MeetingUrl = voipInfo.MeetingUrl;
                }
            }
        }

        private Visibility _externalVisibility = Visibility.Collapsed;
        public Visibility ExternalVisibility
        {
            get => _externalVisibility;
            set => SetProperty(ref _externalVisibility, value);
        }

        private string _meetingTitle = "";
        public string MeetingTitle
        {
            get => _meetingTitle;
            set => SetProperty(ref _meetingTitle, value);
        }

        private string _meetingUrl = "";
        public string MeetingUrl
        {
            get => _meetingUrl;
            set => SetProperty(ref _meetingUrl, value);
        }

        public override void StartVOIP()
        {
            MessageManager.Send(new MediaViewMessage(MediaViewMessage.MessageType.Start));
            Logger.Write(LogUtil.LogLevel.INFO, $"start voip view");

            var currVoipService = VoipService.Instance;
            // Paired with the unsubscribe in EndVOIP; service-side list updates enter the same
            // handler as HandleUpdateInterpreterList.
            currVoipService.OnUpdateInterpreterList += OnUpdateInterpreterList;
        }

        public void OnSwitchToVideoByMe()
        {
            _isSwitchToVideoCall = true;
        }

        public long GetChannelNo()
        {
            return voipInfo.ChannelNo;
        }

        public bool IsSwitchToVideoByMe()
        {
            return _isSwitchToVideoCall;
        }

        /// <summary>
        /// Teardown order: end the service session, detach the interpreter handler, run base
        /// cleanup, ask the main view to drop the VoIP view, then detach the meeting-property
        /// handler.
        /// </summary>
        public override void EndVOIP()
        {
            VoipService.Instance.End();

            var currVoipService = VoipService.Instance;
            currVoipService.OnUpdateInterpreterList -= OnUpdateInterpreterList;

            base.EndVOIP();

            MessageManager.Send(new MainViewMessage(MainViewActionType.DeleteVoipView));
            if (chatRoomInfo != null)
            {
                chatRoomInfo.MMExtraInfo.PropertyChanged -= OnMeetingMediaPropertyChanged;
            }
        }

        public void EnableVideoInConference()
        {
            VoipService.Instance.EnableVideoSend();

            // After video send is enabled, the current mic and speaker states are re-sent as bool
            // strings ("True"/"False") so their listeners resync.
            MessageManager.SendOnCurrentThread(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.ToggleMic,
                Message = voipInfo.IsMicOn.ToString()
            });
            MessageManager.SendOnCurrentThread(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.ToggleSpeaker,
                Message = voipInfo.IsSpeakerOn.ToString()
            });
        }

        protected override void HandleMessage(object recipient, VoipViewMessage message)
        {
            // Base handling runs first; the listed close, switch and disconnect types, plus any
            // unknown type, need no extra work here.
            base.HandleMessage(recipient, message);

            switch (message.Type)
            {
                case VoipViewMessage.MessageType.ShowMeetingInfo:
                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        // In share-host media view, meeting info goes to the active VoipLinkToast
                        // window with the copy callback attached; otherwise the in-view link
                        // button is shown.
                        if (SSMediaViewUtils.IsShareHostMediaView())
                        {
                            var mainWindowView = _windowMng.ActiveWindow<VoipLinkToast>();
                            mainWindowView.CopyMeetingInfoAction = CopyMeetingInfoAction;
                        }                           
                        else
                        {
                            MeetingInfoVisibility = Visibility.Visible;
                        }  
                    });
                    break;
                case VoipViewMessage.MessageType.UpdateInterpreterList:
                    HandleUpdateInterpreterList(message.Message);
                    break;
                case VoipViewMessage.MessageType.InterpreterStateChanged:
                    OnInterpreterStateChanged();
                    break;
                case VoipViewMessage.MessageType.SwitchListeningLanguage:
                    HandleSwitchListeningLanguage(message.Message);
                    break;
                case VoipViewMessage.MessageType.InterpreterUseSShare:
                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        ShowInterpreterUseSShareToast?.Invoke();
                    });
                    break;
                case VoipViewMessage.MessageType.MuteParticipant:
                    HandleMuteParticipant(message.Message);
                    break;
                case VoipViewMessage.MessageType.SendEndMeetingAllParticipant:
                    HandleEndMeetingAllParticipants();
                    break;
                case VoipViewMessage.MessageType.ShowRecordMeetingPopup:
                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        ShowRecordMeetingPopup?.Invoke();
                    });       
                    break;
                case VoipViewMessage.MessageType.CloseVoipView:
                case VoipViewMessage.MessageType.CloseSinglePreview:
                case VoipViewMessage.MessageType.SwitchToShareHostMediaView:
                case VoipViewMessage.MessageType.SwitchToVoipView:
                case VoipViewMessage.MessageType.Disconnected:
                default:
                    break;
            }
        }

        private void HandleMuteParticipant(string message)
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, $"HandleMuteParticipant {voipInfo.ChannelId}");

            VoipService.Instance.MuteParticipant(message);
        }

        private void HandleEndMeetingAllParticipants()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, $"HandleEndMeetingAllParticipants {voipInfo.ChannelId}");

            VoipService.Instance.EndMeetingAllParticipants(); 
        }

        public void HandleRemoveParticipant(string userId)
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, $"HandleRemoveParticipant {voipInfo.ChannelId} - user id: {userId}");

            VoipService.Instance.KickParticipants(userId);
        }

        /// <summary>
        /// The message is the interpreter list as a JSON string. It is stored through the service
        /// as share contents, then parsed and fed through the same path as the service event.
        /// </summary>
        private void HandleUpdateInterpreterList(string message)
        {
            var currInterpreterList = message;
            VoipService.Instance.SetShareContents(currInterpreterList);

            var newInterpreterList = participantDataMgr.ConvertJsonStringToInterpreterList(currInterpreterList);
            OnUpdateInterpreterList(newInterpreterList);
        }

        /// <summary>
        /// The message carries the listening-language key the user picked.
        /// </summary>
        private void HandleSwitchListeningLanguage(string message)
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, $"HandleSwitchListeningLanguage {voipInfo.ChannelId} - message: {message}");

            var key = message;
            VoipService.Instance.SetMeAsNormalUser(key, false);
        }

        public void CopyMeetingInfo(bool clipboard = true)
        {
            VoipCommon.CopyMeetingInfo(voipInfo, clipboard);
        }

        private void OnUpdateInterpreterList(ConcurrentDictionary<long, Tuple<string, string>> interpreterList)
        {
            // Previous state must be read before UpdateInterpreterList overwrites
            // participantDataMgr's dictionary, because every branch compares old and new roles.
            Logger.Write(LogUtil.LogLevel.DEBUG, $"OnUpdateInterpreterList {voipInfo.ChannelId}");

            // long.Parse throws if the writer number is not numeric.
            long myUserId = long.Parse(AppUtilities.GetWriterNo());
            // True only when no list had been stored yet, which marks the first list received.
            bool wasInterpreterListInitValue = participantDataMgr.InterpreterDict.IsEmpty;
            bool wasAnInterpreter = participantDataMgr.IsInterpreter(myUserId);
            // (null, null) stands for a user who was not an interpreter; isLanguageChanged matters
            // only in the interpreter branch.
            Tuple<string, string> lastLanguages = new Tuple<string, string>(null, null);

            // Save state of last user
            if (wasAnInterpreter)
            {
                lastLanguages = participantDataMgr.GetTranslateLanguage(myUserId);
            }

            // Update CPaaS Interpreter lists by ClientProtocol
            participantDataMgr.UpdateInterpreterList(interpreterList);

            // If the user is missing from the new list, newLanguages is null and isLanguageChanged
            // is false. For example, old ("en","ja") and new ("en","ko") gives true.
            bool isInNewInterpreterList = interpreterList.TryGetValue(myUserId, out Tuple<string, string> newLanguages);
            bool isLanguageChanged = (newLanguages != null) && (newLanguages.Item1 != lastLanguages.Item1 || newLanguages.Item2 != lastLanguages.Item2);

            if (wasAnInterpreter)
            {
                HandleWasAnInterpreter(isInNewInterpreterList, isLanguageChanged, newLanguages);
            }
            else
            {
                HandleWasNotAnInterpreter(isInNewInterpreterList, wasInterpreterListInitValue, newLanguages);
            }
        }

        // Handler if the user was marked as a interpreter
        private void HandleWasAnInterpreter(bool isInNewInterpreterList, bool isLanguageChanged, Tuple<string, string> languages)
        {
            // Still an Interpreter but pair language changed
            if (isInNewInterpreterList && isLanguageChanged)
            {
                // We receive a feature from the server to change the language directly 
                // besides, HandleUpdateInterpreterList() processing may often be delayed in client
                if (languages.Item2 != VoipService.Instance.GetCurrentSubGroupName())
                {
                    // When the service's current subgroup already equals the new second language,
                    // only the UI is refreshed through InterpreterStateChanged; otherwise the user
                    // rejoins as interpreter on that language.
                    VoipService.Instance.SetMeAsInterpreter(languages.Item2, true);
                }
                else
                {
                    // just in case where server did NOT reflect pair language change in Interpreterlist but Server already changed the language in server
                    MessageManager.Send<VoipViewMessage>(new VoipViewMessage(VoipViewMessage.MessageType.InterpreterStateChanged));
                }
            }
            // Cancel Interpreter
            else if (!isInNewInterpreterList)
            {
                // Demotion resets the user to a normal listener with an empty key, refreshes the
                // tools, shows the cancel toast, and in whiteboard mode makes the board editable
                // again.
                VoipService.Instance.SetMeAsNormalUser("", true);
                MessageManager.Send<VoipViewMessage>(new VoipViewMessage(VoipViewMessage.MessageType.InterpreterStateChanged));
                dispatcherQueue.RunOnUIThread(() =>
                {
                    ShowCancelInterpreterToast?.Invoke();

                    if (VoipService.Instance.GetSShareModule().IsWhiteBoardMode())
                    {
                        MessageManager.SendOnCurrentThread(new WhiteBoardMessage(WhiteBoardMessage.MessageType.SetEditable, "") { IsEditable = true });
                    }
                });
            }
        }

        // Handler if the user wasn't a interpreter
        private void HandleWasNotAnInterpreter(bool isInNewInterpreterList, bool isLastShareContentsEmpty, Tuple<string, string> languages)
        {
            // Became a new Interpreter
            if (isInNewInterpreterList)
            {
                // A new interpreter joins on the second language of the pair, sees guide 2, and
                // gets a read-only whiteboard when whiteboard mode is active.
                VoipService.Instance.SetMeAsInterpreter(languages.Item2, false);
                dispatcherQueue.RunOnUIThread(() =>
                {
                    ShowDialogInterpreterGuide?.Invoke(2);

                    if (VoipService.Instance.GetSShareModule().IsWhiteBoardMode())
                    {
                        MessageManager.SendOnCurrentThread(new WhiteBoardMessage(WhiteBoardMessage.MessageType.SetEditable, "") { IsEditable = false });
                    }
                });
            }
            // Not a new Interpreter 
            else if(isLastShareContentsEmpty)
            {   
                // Set my app language as listening language
                string key = GetMyAppLangKey();
                // Only on the first list does a non-interpreter get the app language as listening
                // language, so later updates keep the user's own choice.
                VoipService.Instance.SetMeAsNormalUser(key, false);

                // Guide 1 appears only when the list just stored actually names interpreters.
                if (!participantDataMgr.InterpreterDict.IsEmpty)
                {
                    dispatcherQueue.RunOnUIThread(() =>
                    {
                        ShowDialogInterpreterGuide?.Invoke(1);
                    });
                }
            }
        }

        private void OnInterpreterStateChanged()
        {
            long myUserId = long.Parse(AppUtilities.GetWriterNo());
            if (participantDataMgr.IsInterpreter(myUserId))
            {
                var activeLang = VoipService.Instance.GetCurrentSubGroupName();
                var pairLang = new Tuple<string, string>("", "");
                // This replaces the ("","") placeholder, so both items come from
                // participantDataMgr.
                pairLang = participantDataMgr.GetTranslateLanguage(myUserId);

                dispatcherQueue.RunOnUIThread(()=>
                {
                    InterpreterFirstLang = chatRoomManager.GetAutoTranslateName(pairLang.Item1);
                    InterpreterSecondLang = chatRoomManager.GetAutoTranslateName(pairLang.Item2);
                    InterpreterToolsVisibility = Visibility.Visible;

                    // The button matching the service's active subgroup is selected; if neither
                    // language matches, no button is selected.
                    if (activeLang == pairLang.Item1)
                    {
                        SelectInterpreterLangBtn?.Invoke((int)ConferenceControls.InterpreterFirstLangBtn);
                    }
                    else if(activeLang == pairLang.Item2)
                    {
                        SelectInterpreterLangBtn?.Invoke((int)ConferenceControls.InterpreterSecondLangBtn);
                    }
                });
            }
            else
            {
                dispatcherQueue.RunOnUIThread(()=>
                {
                    InterpreterToolsVisibility = Visibility.Collapsed;
                });
            }
        }

        public void ChangeInterpreterLanguage(string langStr)
        {
            long myUserId = long.Parse(AppUtilities.GetWriterNo());
            // langStr is a display name, so it is converted back to a key; the second argument
            // tells the service whether the user is already an interpreter.
            var langKey = chatRoomManager.GetAutoTranslateKey(langStr);
            VoipService.Instance.SetMeAsInterpreter(langKey, participantDataMgr.IsInterpreter(myUserId));
        }

        // if we cannot get my lang info ("my_language" in share contents or "InterpreterList"), use my app language
        private string GetMyAppLangKey()
        {
            Logger.Write(LogUtil.LogLevel.DEBUG, $"ConferenceCallViewModel GetMyAppLangKey {voipInfo.ChannelId}: {AppLanguage.CurrentLanguage}");

            // Matching is by substring in check order, so the first marker found wins; null or an
            // unrecognised value falls back to "en".
            if (AppLanguage.CurrentLanguage == null)
            {
                return "en";
            }

            if (AppLanguage.CurrentLanguage.Contains("LangMessageEn"))
            {
                return "en";
            }
            else if (AppLanguage.CurrentLanguage.Contains("LangMessageJa"))
            {
                return "ja";
            }
            else if (AppLanguage.CurrentLanguage.Contains("LangMessageKo"))
            {
                // For example, a CurrentLanguage containing "LangMessageKo" yields "ko".
                return "ko";
            }
            else if (AppLanguage.CurrentLanguage.Contains("LangMessageCn"))
            {
                return "zh-CN";
            }
            else if (AppLanguage.CurrentLanguage.Contains("LangMessageTw"))
            {
                return "zh-TW";
            }
            else
            {
                return "en";
            }
        }

        private void OnMeetingMediaPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            dispatcherQueue.RunOnUIThread(() =>
            {
                // chatRoomInfo is checked inside the lambda, at the time it runs, not when the
                // event fires.
                if (chatRoomInfo == null)
                {
                    return;
                }

                // Only GwIp, MeetingId and MeetingPw are copied; other property names are ignored.
                if (e.PropertyName == "GwIp")
                {
                    GwIp = chatRoomInfo.MMExtraInfo.GwIp;
                }
                else if (e.PropertyName == "MeetingId")
                {
                    MeetingId = chatRoomInfo.MMExtraInfo.MeetingId;
                }
                else if (e.PropertyName == "MeetingPw")
                {
                    MeetingPw = chatRoomInfo.MMExtraInfo.MeetingPw;
                }
            });
        }
    }
}
