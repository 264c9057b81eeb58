/*
 * Backs a call preview screen with bindable camera, mic and speaker state, and mirrors each on/off
 * flag into a Visibility property that the view binds to. The constructor subscribes to
 * device-change events from the video and audio device managers, and InitInfo subscribes to the
 * chat room's member-profile changes. Release has to be called to undo both subscriptions and to
 * stop the mic and camera previews. Device and profile callbacks are moved onto the UI thread
 * through the dispatcher queue before they touch bound properties. User actions such as opening
 * settings or switching camera go out as in-app messages, as named-pipe posts to another process,
 * or both.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using VoipLiteUtilities.Models;
using VoipLiteApp;
using VoipLiteApp.Services.Voip;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using Microsoft.UI.Xaml;
using VoipLiteApp.Models.ChatRoom;
using PlanetKitAPI;
using Microsoft.UI.Dispatching;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels.Media;
using System.Collections.Specialized;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services.Messages;
using WmeetAdapter;
using Voip.Services.VOIP;
using NeLo2API;

namespace VoipLiteApp.Views.Main
{
    /// <summary>
    /// ScreenCollection and Release are virtual, so a derived preview can supply its own screens
    /// and add its own teardown on top of the base cleanup.
    /// </summary>
    public class PreviewCommon : ObservableObject
    {
        /// <summary>
        /// Set to 0 by the constructor and to the given channel by InitInfo; the protected setter
        /// also lets derived previews change it.
        /// </summary>
        public long ChannelNo
        {
            get;
            protected set;
        }

        /// <summary>
        /// Stays null until InitInfo finds a room for the channel; while null, no profile handler
        /// is attached and the logo is kept collapsed.
        /// </summary>
        private ChatRoomInfo _chatRoomInfo;
        private long _userId;

        /// <summary>
        /// These are resolved from the Ioc container when the instance is constructed, so the
        /// services must already be registered; GetService returns null for an unregistered type.
        /// </summary>
        protected readonly NamedPipeClient _transportClient = Ioc.Default.GetService<NamedPipeClient>();
        protected readonly IDispatcherQueue dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly ChatRoomManager _chatRoomManager = Ioc.Default.GetService<ChatRoomManager>();

        /// <summary>
        /// Being internal, this field can be written directly from within the assembly, and doing
        /// so bypasses SetProperty and raises no change notification.
        /// </summary>
        internal Visibility _lineLogoVisibility;
        public Visibility LineLogoVisibility
        {
            get => _lineLogoVisibility;
            set => SetProperty(ref _lineLogoVisibility, value, nameof(LineLogoVisibility));
        }

        private bool _hasMultiCamera;                           // USE: For 'camera switch button' UI
        public bool HasMultiCamera
        {
            get => _hasMultiCamera;
            set
            {
                // Unlike SetProperty, this setter raises HasMultiCamera on every assignment, even
                // when the value is unchanged; HasMultiCameraUI is updated first and notifies only
                // when its value actually changes.
                _hasMultiCamera = value;
                HasMultiCameraUI = _hasMultiCamera ? Visibility.Visible : Visibility.Collapsed;

                OnPropertyChanged(nameof(HasMultiCamera));
            }
        }

        private Visibility _hasMultiCameraUI = Visibility.Collapsed;
        public Visibility HasMultiCameraUI
        {
            get => _hasMultiCameraUI;
            set => SetProperty(ref _hasMultiCameraUI, value, nameof(HasMultiCameraUI));
        }

        private Visibility _bgEffectBtnVisibility;               // USE: For 'background filter button' UI
        public Visibility BgEffectBtnVisibility
        {
            get => _bgEffectBtnVisibility;
            set => SetProperty(ref _bgEffectBtnVisibility, value, nameof(BgEffectBtnVisibility));
        }

        public virtual ObservableCollection<IVideoScreen> ScreenCollection { get; set; }

        private bool _isVideoOff;
        public bool IsVideoOff
        {
            get => _isVideoOff;
            set
            {
                // Change notification comes first, then the derived UI state: the camera
                // indicator, the background-effect button (which also depends on IsVideoOff), and
                // finally the first screen's IsVideoOn.
                _isVideoOff = value;

                OnPropertyChanged(nameof(IsVideoOff));

                // IF: IS_VIDEO_OFF => IS_VIDEO_ON_UI: VISIBLE
                IsVideoOnUI = !_isVideoOff ? Visibility.Visible : Visibility.Collapsed;

                // For 'EIPL-205557 - Background filter repeats ON/OFF when open multi-chanel meeting'
                UpdateBgEffectBtnVisibility();

                // Only the first screen receives the camera state, and only once the collection
                // holds at least one entry.
                if (ScreenCollection.Count > 0)
                {
                    ScreenCollection[0].IsVideoOn = !_isVideoOff;
                }
            }
        }

        private bool _isMicOff;
        public bool IsMicOff
        {
            get => _isMicOff;
            set
            {
                // The polarity is the reverse of IsVideoOnUI: Visible here means the mic is off.
                _isMicOff = value;
                // IF: IS_MIC_OFF => IS_MIC_OFF_UI: VISIBLE
                IsMicOffUI = _isMicOff ? Visibility.Visible : Visibility.Collapsed;

                OnPropertyChanged(nameof(IsMicOff));
            }
        }

        private bool _isSpeakerOff;
        public bool IsSpeakerOff
        {
            get => _isSpeakerOff;
            set
            {
                _isSpeakerOff = value;
                // IF: IS_SPEAKER_OFF => IS_SPEAKER_OFF_UI: VISIBLE
                IsSpeakerOffUI = _isSpeakerOff ? Visibility.Visible : Visibility.Collapsed;

                OnPropertyChanged(nameof(IsSpeakerOff));
            }
        }

        //  USE: For 'CameraArrow - VisibilityConverter'
        private Visibility _isVideoOnUI;
        public Visibility IsVideoOnUI
        {
            get => _isVideoOnUI;
            set => SetProperty(ref _isVideoOnUI, value, nameof(IsVideoOnUI));
        }

        //  USE: For 'MicArrow - VisibilityConverter'
        private Visibility _isMicOffUI;
        public Visibility IsMicOffUI
        {
            get => _isMicOffUI;
            set => SetProperty(ref _isMicOffUI, value, nameof(IsMicOffUI));
        }

        //  USE: For 'SpeakerArrow - VisibilityConverter'
        private Visibility _isSpeakerOffUI;
        public Visibility IsSpeakerOffUI
        {
            get => _isSpeakerOffUI;
            set => SetProperty(ref _isSpeakerOffUI, value, nameof(IsSpeakerOffUI));
        }

        /// <summary>
        /// The same handler is registered on both device managers, so those managers keep a
        /// reference to this instance until Release removes it.
        /// </summary>
        public PreviewCommon()
        {
            ChannelNo = 0;
            _userId = 0;

            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent += OnDeviceChanged;
            VoipLiteApp.Services.Voip.DeviceManager.AudioDeviceManager().OnAudioDeviceChangedEvent += OnDeviceChanged;
            VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.INFO, "PreviewCommon constructor", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
        }

        /// <summary>
        /// Undoes every subscription made by the constructor and InitInfo, unregisters all
        /// messenger handlers owned by this instance, then stops the mic and camera previews.
        /// </summary>
        public virtual void Release()
        {
            if(_chatRoomInfo != null)
                _chatRoomInfo.ProfileMembersDictChanged -= OnMemberChannelChanged;

            VoipLiteApp.Services.MessageManager.UnregisterAll(this);

            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent -= OnDeviceChanged;
            VoipLiteApp.Services.Voip.DeviceManager.AudioDeviceManager().OnAudioDeviceChangedEvent -= OnDeviceChanged;
            VoipLiteApp.Services.Voip.DeviceManager.AudioDeviceManager().StopMicPreview();
            VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().StopCameraPreview();
        }

        /// <summary>
        /// Stores the ids first, because UpdateUserLineLogoVisibility reads _userId and
        /// _chatRoomInfo; the logo is then computed right away instead of waiting for the next
        /// profile change.
        /// </summary>
        public void InitInfo(long channelId, long userId)
        {
            ChannelNo = channelId;
            _userId = userId;

            _chatRoomInfo = _chatRoomManager.GetChatRoomInfo(channelId);
            if (_chatRoomInfo != null)
                _chatRoomInfo.ProfileMembersDictChanged += OnMemberChannelChanged;

            UpdateUserLineLogoVisibility();
        }

        public long GetChannelNo()
        {
            return ChannelNo;
        }

        /// <summary>
        /// Device events are handled on the UI thread because the branches set bound properties.
        /// The mic and speaker flags are only forced off, and only when no device of that kind
        /// remains; they are never turned back on here.
        /// </summary>
        private void OnDeviceChanged(DeviceChangeData data)
        {
            dispatcherQueue.RunOnUIThread(() =>
            {
                if (data.m_deviceType == MMDevice.Camera)
                {
                    OnCameraChanged(data);
                }
                if (data.m_deviceType == MMDevice.Mic)
                {
                    if (!VoipLiteApp.Services.Voip.DeviceManager.AudioDeviceManager().IsHasMic())
                        IsMicOff = true;
                }
                if (data.m_deviceType == MMDevice.Speaker)
                {
                    if (!VoipLiteApp.Services.Voip.DeviceManager.AudioDeviceManager().IsHasSpeaker())
                        IsSpeakerOff = true;
                }
            }, DispatcherQueuePriority.Normal);
        }

        /// <summary>
        /// On an add or remove, the camera-switch button is refreshed and video is forced off when
        /// no camera exists or the current one is unsupported. Separately, removing the camera that
        /// was in use triggers reselection.
        /// </summary>
        private void OnCameraChanged(DeviceChangeData data)
        {
            if (data.m_changeEvent == DeviceChangeData.Event.DeviceAdded || data.m_changeEvent == DeviceChangeData.Event.DeviceRemoved)
            {
                // FOR ipadpro11, emulator.
                HasMultiCamera = VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().HasMultiCamera();
                bool isHasCamera = VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().IsHasCamera();
                bool isCameraSupported = VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().IsCurrentCameraSupported(delegate () {
					
					// The unsupported-camera callback sets bound properties, so it is queued onto
					// the UI thread as well.
					dispatcherQueue.RunOnUIThread(() => {
						IsVideoOff = true;
						// For 'EIPL-205557 - Background filter repeats ON/OFF when open multi-chanel meeting'
						UpdateBgEffectBtnVisibility();
						
					}, DispatcherQueuePriority.Normal);        // Windows App sdk msg

				});  //for ipadpro11(camera rotation 90), On/Off camera(on=>off).
                

                // Video is never switched on here; a device change can only turn video off.
                if (!isHasCamera || !isCameraSupported)
                {
                    IsVideoOff = true;
                }

                // This runs on every add or remove, not only when video is forced off, so the
                // button still reflects the current state when IsVideoOff is left unchanged.
                UpdateBgEffectBtnVisibility();
            }

            // m_isUsingRemove marks that the removed device was the camera currently in use.
            if (data.m_changeEvent == DeviceChangeData.Event.DeviceRemoved && data.m_isUsingRemove == true)
            {
                OnUsingCameraRemoved(data.m_camInfo);
            }
        }

        /// <summary>
        /// If no camera is left, video is turned off. Otherwise the first listed camera becomes the
        /// selected one and its rotation is initialised. In both cases, the rotation stored for the
        /// removed camera is then reset.
        /// </summary>
        private void OnUsingCameraRemoved(CameraInfo pInfo)
        {
            if (!VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().IsHasCamera())
            {
                // The guard skips the setter when video is already off, avoiding repeated
                // notifications and a repeated background-button update.
                if (IsVideoOff == false)
                    IsVideoOff = true;
            }
            else
            {
                List<CameraInfo> cameraList;
                int selectedIndex;
                VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().GetCameraList(out cameraList, out selectedIndex);
                // selectedIndex is ignored; the first camera in the list always becomes the
                // selection.
                _voipInfo.SelectedCameraId = cameraList[0].GetDeviceUid();

                VoipLiteApp.Services.Voip.DeviceManager.InitCameraRotation();
            }

            // Remove remaining rotate value relative to removed camera
            if (pInfo != null)
            {
                VoipLiteApp.Services.Voip.DeviceManager.ResetCameraRotation(ref pInfo);
            }
        }

        /// <summary>
        /// A single click notifies both the in-process view (by message) and the other process (by
        /// a pipe post with an empty payload and the "open_setting" tag), then records a statistics
        /// click.
        /// </summary>
        public void OpenCallSetting()
        {
            //  For 'WINUI3 Inner Window' render
            MessageManager.Send(new MainViewMessage(MainViewActionType.OpenCallSettingView));
            
            // Support Preview in Electron.
            _transportClient.PostMessage("", "open_setting");

            //  Voip event log
            VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.SetUp);
        }

        public void OpenCallGuide()
        {
            //  For 'WINUI3 Inner Window' render
            Logger.Write(LogLevel.INFO, "OpenCallGuide " + _voipInfo.ChannelId, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            MessageManager.Send(new MainViewMessage(MainViewActionType.OpenCallGuideView));
        }

        /// <summary>
        /// Reports the outcome over the pipe under "join_result", using _voipInfo.ChannelId rather
        /// than ChannelNo. IncludeFields makes System.Text.Json serialize public fields, which it
        /// skips by default.
        /// </summary>
        public void JoinConferenceResult(bool success)
        {
            JoinConferenceResult result = new JoinConferenceResult();
            result.ChannelId = _voipInfo.ChannelId;
            result.IsSuccess = success;
            _transportClient.PostMessage(System.Text.Json.JsonSerializer.Serialize(result, new System.Text.Json.JsonSerializerOptions { IncludeFields = true }), "join_result");
        }

        public void RotateCamera()
        {
            Logger.Write(LogLevel.INFO, "RotateCamera " + _voipInfo.ChannelId, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);

            DeviceManager.RotateCamera();
        }

        /// <summary>
        /// When the switch fails, nothing else changes. On success, rotation is reinitialised for
        /// the new camera, and the new device uid is posted to the other process only if it is
        /// non-empty.
        /// </summary>
        public void SwitchCamera()
        {
            (bool succeeded, string deviceUid) = DeviceManager.SwitchCamera(true);

            if (!succeeded)
            {
                return;
            }

            DeviceManager.InitCameraRotation();

            // For reflect chagned device uid to electron process
            if (!string.IsNullOrEmpty(deviceUid))
            {
                _transportClient.PostMessage(deviceUid, "update_device");
            }
        }

        public void BackgroundSettingClicked()
        {
            Logger.Write(LogLevel.INFO, "BackgroundSettingClicked channel id: " + _voipInfo.ChannelId, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            MessageManager.Send(new MainViewMessage(MainViewActionType.CreateBackgroundSettingView));
        }

        /// <summary>
        /// The camera device is opened only while video is on, but the multi-camera flag and the
        /// background button are refreshed in either case.
        /// </summary>
        public void InitCamera()
        {
            if (!IsVideoOff)
            {
                DeviceManager.InitCamera(null);
            }

            // For emulator immediately issue
            HasMultiCamera = VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().HasMultiCamera();

            // for supported camera(default true), 'EVENT_IN_ADDED' issue(cam resolution error)
            UpdateBgEffectBtnVisibility();
        }

        public void InitMic()
        {
            Logger.Write(LogLevel.INFO, "InitMic " + _voipInfo.ChannelId, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            DeviceManager.InitMic();
        }

        public void InitSpeaker()
        {
            Logger.Write(LogLevel.INFO, "InitSpeaker " + _voipInfo.ChannelId, ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            DeviceManager.InitSpeaker();
        }

        /// <summary>
        /// For 'DoneBtn Visibility'
        /// - EIPL-205557 - Background filter repeats ON/OFF when open multi-chanel meeting
        /// </summary>
        private void UpdateBgEffectBtnVisibility()
        {
            // For example, with IsVideoOff false and the kit supported the button is Visible; if
            // either condition fails it is Collapsed.
            bool isShow = !IsVideoOff && VideoDeviceManager.IsElsaKitSupported();
            BgEffectBtnVisibility = isShow ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Member profile
        /// <summary>
        /// The changed list and the action are ignored; any profile change causes a full recompute
        /// of the logo on the UI thread.
        /// </summary>
        private void OnMemberChannelChanged(List<ProfileUserInfo>? profileList, NotifyCollectionChangedAction action)
        {
            dispatcherQueue.RunOnUIThread(() => {
                UpdateUserLineLogoVisibility();
            }, DispatcherQueuePriority.Normal);
        }

        /// <summary>
        /// The logo is collapsed, with a warning logged, when there is no room, when the user is
        /// not in ProfileMembersDict, or when their entry is null.
        /// </summary>
        private void UpdateUserLineLogoVisibility()
        {
            if (_chatRoomInfo is null)
            {
                Logger.Write(LogLevel.WARN, $"[UpdateUserLineLogoVisibility] ChatRoomInfo is null", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                LineLogoVisibility = Visibility.Collapsed;
                return;
            }

            if (!_chatRoomInfo.ProfileMembersDict.ContainsKey(_userId))
            {
                Logger.Write(LogLevel.WARN, $"[UpdateUserLineLogoVisibility] ProfileMembersDict not contain {_userId}", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                LineLogoVisibility = Visibility.Collapsed;
                return;
            }
            ProfileUserInfo? user = _chatRoomInfo.ProfileMembersDict[_userId];
            if (user is null)
            {
                Logger.Write(LogLevel.WARN, $"[UpdateUserLineLogoVisibility] userInfo is null", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
                LineLogoVisibility = Visibility.Collapsed;
                return;
            }

            // Only users whose service type is WorksAt show the logo; every other service type
            // collapses it.
            if (user.ServiceType == EChannelServiceType.WorksAt)
            {
                LineLogoVisibility = Visibility.Visible;
            }
            else
            {
                LineLogoVisibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
