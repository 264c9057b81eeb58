/*
 * Base view model for the media toolbar. It tracks on/off state and device presence for the
 * camera, microphone and speaker, drives the camera and mic previews through DeviceManager, and
 * announces changes with PreviewToolbarMessage. Init sets the defaults and subscribes to toolbar
 * messages and device events. It then marks the object initialized, so that later IsVideoOn,
 * IsMicOn and IsSpeakerOn changes are copied to the shared VoipInfo. Release undoes those
 * subscriptions. Device-change and camera-error callbacks, and some toolbar messages, are queued
 * to the UI thread before they touch state. Subclasses decide how toggle results are shown.
 */
using System;
using Windows.UI.Popups;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using PlanetKitAPI;
using VoipLiteApp.Models;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.ViewModels.Media;

public abstract class ToolBarCommon : ObservableObject
{
    /// <summary>
    /// Shared call state resolved from the Ioc container when the object is built. The toggle
    /// setters write to it, and InitMic reads InitialMicClose from it.
    /// </summary>
    internal VoipInfo voipInfo = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipInfo>();
    /// <summary>
    /// Used to queue work on the UI thread for callbacks that arrive from messages and device
    /// events.
    /// </summary>
    protected readonly IDispatcherQueue _dispatcherQueue = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<IDispatcherQueue>();

    public XamlRoot XamlRoot { get; set; }

    /// <summary>
    /// 초대시 장치 권한 체크를 하더라도 권한 변경 안내를 표시하지 않는 설정
    /// 카메라 권한에 이상이 있더라도 아바타 대신 블랙 초 표시 -> 마이크 사용 시에는 권한 변경 안내를 표시해줘야 함
    /// </summary>
    public bool DisableAlert { get; set; } = false;

    /// <summary>
    /// Forwarded to every DeviceManager alert call made in this class.
    /// </summary>
    public bool IsPreview { get; set; } = false;

    /// <summary>
    /// Gates copying the three on/off flags into VoipInfo.
    /// </summary>
    bool _isInitialize = false;
    bool _isVideoOn;
    bool _isMicOn;
    bool _isSpeakerOn;
    Visibility _myMicActivatedVisibility = Visibility.Collapsed;
    bool _isHasCamera = false;
    bool _isHasMic = false;
    bool _isHasSpeaker = false;

    protected ToolBarCommon(bool isPreview)
    {
        IsPreview = isPreview;
    }

    public virtual void Init()
    {
        IsVideoOn = true;
        IsMicOn = false;
        IsSpeakerOn = true;

        // This is set after the defaults, so those three assignments update only the local fields
        // and bindings and leave VoipInfo's values unchanged.
        _isInitialize = true;

        // Calling Init twice without Release attaches each device handler twice. Release detaches
        // them and clears the camera error delegate.
        MessageManager.Register<ToolbarViewMessage>(this, HandleMessage);
        DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent += OnDeviceChanged;
        DeviceManager.AudioDeviceManager().OnAudioDeviceChangedEvent += OnDeviceChanged;
        DeviceManager.VideoDeviceManager().OnCameraErrorEvent += OnCameraError;
        DeviceManager.VideoDeviceManager().OnCameraUnsupportedAlertEvent += OnCameraUnsupportedAlert;
    }

    public virtual void Release()
    {
        MessageManager.UnregisterAll(this);
        DeviceManager.VideoDeviceManager().SetCameraErrorDelegate(null);
        DeviceManager.VideoDeviceManager().OnVideoDeviceChangedEvent -= OnDeviceChanged;
        DeviceManager.AudioDeviceManager().OnAudioDeviceChangedEvent -= OnDeviceChanged;
        DeviceManager.VideoDeviceManager().OnCameraErrorEvent -= OnCameraError;
        DeviceManager.VideoDeviceManager().OnCameraUnsupportedAlertEvent -= OnCameraUnsupportedAlert;
    }

    public bool IsVideoOn
    {
        get => _isVideoOn;
        // Unlike the IsHas properties, the three on/off setters raise PropertyChanged even when
        // the value does not change.
        set
        {
            _isVideoOn = value;
            OnPropertyChanged();
            if (_isInitialize)
                voipInfo.IsVideoOn = _isVideoOn;
        }
    }

    public bool IsMicOn
    {
        get => _isMicOn;
        set
        {
            _isMicOn = value;
            OnPropertyChanged();
            if (_isInitialize)
                voipInfo.IsMicOn = _isMicOn;
        }
    }

    public bool IsSpeakerOn
    {
        get => _isSpeakerOn;
        set
        {
            _isSpeakerOn = value;
            OnPropertyChanged();
            if (_isInitialize)
                voipInfo.IsSpeakerOn = _isSpeakerOn;
        }
    }

    public bool IsHasCamera
    {
        get => _isHasCamera;
        set => SetProperty(ref this._isHasCamera, value);
    }

    public bool IsHasMic
    {
        get => _isHasMic;
        set => SetProperty(ref this._isHasMic, value);
    }

    public bool IsHasSpeaker
    {
        get => _isHasSpeaker;
        set => SetProperty(ref this._isHasSpeaker, value);
    }

    /// <summary>
    /// In this class it is set from MicActivatedVisibility messages, on the UI thread.
    /// </summary>
    public Visibility MyMicActivatedVisibility
    {
        get => _myMicActivatedVisibility;
        set => SetProperty(ref _myMicActivatedVisibility, value);
    }


    /// <summary>
    /// Stops the mic preview and reports the mute first. Then, when permission checks apply and mic
    /// permission is missing, it shows an alert unless DisableAlert is set.
    /// </summary>
    public void MuteMicro()
    {
        DeviceManager.AudioDeviceManager().StopMicPreview();
        IsMicOn = false;

        // ObjectMessage is !IsMicOn, so after muting it carries true. This call uses
        // SendOnCurrentThread, while the other notifications here go through Send.
        MessageManager.SendOnCurrentThread(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.MicroOff, ObjectMessage = !IsMicOn });

        if (DeviceManager.IsNeedCheckDevicePermission())
        {
            if (DeviceManager.CheckMicPermission() is false)
            {
                if (DisableAlert == false)
                    DeviceManager.ShowNoDevicePermissionAlert("Mic", IsPreview);
            }
        }
    }

    /// <summary>
    /// Unlike MuteMicro, a missing permission shows the alert regardless of DisableAlert. IsMicOn
    /// is then forced false without starting the preview or sending any message.
    /// </summary>
    public void UnmuteMicro()
    {

        if (DeviceManager.IsNeedCheckDevicePermission())
        {
            if (DeviceManager.CheckMicPermission() is false)
            {
                IsMicOn = false;
                DeviceManager.ShowNoDevicePermissionAlert("Mic", IsPreview);
                return;
            }
        }
        DeviceManager.AudioDeviceManager().StartMicPreview();
        IsMicOn = true;
        MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.MicroOff, ObjectMessage = !IsMicOn });

    }

    /// <summary>
    /// IsVideoOn is flipped first, and StartCamera or StopCamera then sets the final state, so a
    /// failed start leaves it false.
    /// </summary>
    public virtual void ToggleCamera()
    {
        IsVideoOn = !IsVideoOn;
        if (!IsVideoOn)
        {
            StopCamera();
        }
        else
        {
            StartCamera();
        }
    }

    /// <summary>
    /// Installed as the camera error callback. Only StopCamera is queued to the UI thread; the
    /// alert is shown from the calling thread.
    /// </summary>
    private void CameraErrorHandler()
    {
        _dispatcherQueue.RunOnUIThread(StopCamera);
        DeviceManager.ShowCameraNotSupportAlert(IsPreview);
    }

    /// <summary>
    /// Passing false skips both the permission and support checks and starts the preview directly.
    /// On an unsupported camera the alert here ignores DisableAlert.
    /// </summary>
    public void StartCamera(bool isNeedCheckCamera = true)
    {
        if (isNeedCheckCamera)
        {
            if (DeviceManager.IsNeedCheckDevicePermission())
            {
                bool isOk = DeviceManager.CheckCameraPermission();
                if (!isOk)
                {
                    IsVideoOn = false;
                    DeviceManager.ShowNoDevicePermissionAlert("Camera", IsPreview);
                    return;
                }
            }
            if (!DeviceManager.VideoDeviceManager().IsCurrentCameraSupported(CameraErrorHandler))
            {
                IsVideoOn = false;
                DeviceManager.ShowCameraNotSupportAlert(IsPreview);
                return;
            }
        }

        // Order is error delegate, then preview, then rotation. IsVideoOn turns true and CameraOff
        // carries false only after these calls return.
        DeviceManager.VideoDeviceManager().SetCameraErrorDelegate(CameraErrorHandler);
        DeviceManager.VideoDeviceManager().StartCameraPreview();
        DeviceManager.InitCameraRotation();
        IsVideoOn = true;

        MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.CameraOff, ObjectMessage = !IsVideoOn });
    }

    /// <summary>
    /// Always ends with IsVideoOn false and a CameraOff message carrying true, whatever the device
    /// calls do. The later permission alert honours DisableAlert.
    /// </summary>
    public void StopCamera()
    {
        DeviceManager.VideoDeviceManager().StopCameraPreview();
        DeviceManager.VideoDeviceManager().ReleaseCamera();
        IsVideoOn = false;

        MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.CameraOff, ObjectMessage = !IsVideoOn });

        //초대 도중 카메라를 끄는 경우도 발생하기 때문에 현재 이 화면이 초대 이전 화면이라면 자동으로 카메라는 꺼지더라도 알림창이 표시되지 않아야 함
        if (DeviceManager.IsNeedCheckDevicePermission())
        {
            if (DeviceManager.CheckCameraPermission() is false)
            {
                if (DisableAlert == false)
                    DeviceManager.ShowNoDevicePermissionAlert("Camera", IsPreview);
            }
        }
    }

    /// <summary>
    /// Only changes the flag and announces it; no speaker device call is made here.
    /// </summary>
    public void StartSpeaker()
    {
        IsSpeakerOn = true;

        MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.SpeakerOff, ObjectMessage = !IsSpeakerOn });
    }

    public void StopSpeaker()
    {
        IsSpeakerOn = false;

        MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.SpeakerOff, ObjectMessage = !IsSpeakerOn });
    }

    /// <summary>
    /// The current IsVideoOn, which Init sets to true, decides whether the camera is opened. With
    /// no camera, video is forced off and announced.
    /// </summary>
    public void InitCamera()
    {
        IsHasCamera = DeviceManager.VideoDeviceManager().IsHasCamera();
        if (!IsHasCamera)
        {
            IsVideoOn = false;
            MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.CameraOff, ObjectMessage = !IsVideoOn });
            return;
        }

        if (IsVideoOn)
        {
            // DeviceManager.InitCamera runs before the permission check. With permission missing,
            // StopCamera follows and may alert unless DisableAlert is set.
            DeviceManager.InitCamera(CameraErrorHandler);
            bool isOk = true;
            if (DeviceManager.IsNeedCheckDevicePermission())
            {
                isOk = DeviceManager.CheckCameraPermission();
            }
            if (!isOk)
            {
                StopCamera();
            }
            else
            {
                if (!DeviceManager.VideoDeviceManager().IsCurrentCameraSupported(CameraErrorHandler))
                {
                    StopCamera();
                    DeviceManager.ShowCameraNotSupportAlert(IsPreview);
                }
                else
                {
                    // These are the same steps as StartCamera, but IsVideoOn is not set and no
                    // message is sent, because IsVideoOn is already true here.
                    DeviceManager.VideoDeviceManager().SetCameraErrorDelegate(CameraErrorHandler);
                    DeviceManager.VideoDeviceManager().StartCameraPreview();
                    DeviceManager.InitCameraRotation();
                }
            }
        }
    }

    public void InitMic()
    {
        DeviceManager.InitMic();
        // InitialMicClose true means start muted. If Init has already run, this assignment also
        // writes VoipInfo.IsMicOn.
        IsMicOn = !voipInfo.InitialMicClose;
        IsHasMic = DeviceManager.AudioDeviceManager().IsHasMic();
        if (!IsHasMic)
        {
            IsMicOn = false;
            MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.MicroOff, ObjectMessage = !IsMicOn });
            return;
        }

        if (IsMicOn)
        {
            bool isOk = true;
            if (DeviceManager.IsNeedCheckDevicePermission())
            {
                isOk = DeviceManager.CheckMicPermission();
            }
            // Checking permission here sends a missing permission through MuteMicro, which sends a
            // message and honours DisableAlert. UnmuteMicro would alert regardless and send
            // nothing.
            if (!isOk)
            {
                MuteMicro();
            }
            else
            {
                UnmuteMicro();
            }
        }
        else
        {
            MuteMicro();
        }
    }

    /// <summary>
    /// Unlike InitMic, a present speaker leaves IsSpeakerOn as it was and sends no message.
    /// </summary>
    public void InitSpeaker()
    {
        DeviceManager.InitSpeaker();
        IsHasSpeaker = DeviceManager.AudioDeviceManager().IsHasSpeaker();
        if (!IsHasSpeaker)
        {
            IsSpeakerOn = false;
            MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.SpeakerOff, ObjectMessage = !IsSpeakerOn });
        }
    }

    /// <summary>
    /// Empty hook that receives the key carried by an OnShortcutLaunch toolbar message. Subclasses
    /// override it.
    /// </summary>
    protected virtual void OnShortcutLaunch(Windows.System.VirtualKey key)
    {
    }

    /// <summary>
    /// Only ToggleCamera and MicActivatedVisibility are queued to the UI thread; the Return cases
    /// and OnShortcutLaunch run directly in this handler. The Return cases cast both ObjectMessage
    /// and ValueMessage to bool, so senders must put booleans in both. Other types are ignored.
    /// </summary>
    private void HandleMessage(object recipient, ToolbarViewMessage message)
    {
        switch (message.Type)
        {
            case ToolbarViewMessage.MessageType.ToggleCamera:
                _dispatcherQueue.RunOnUIThread(() => ToggleCamera());
                break;

            case ToolbarViewMessage.MessageType.ToggleCameraReturn:                
                UpdateCameraToggleStatus((bool)message.ObjectMessage, (bool)message.ValueMessage);
                break;

            case ToolbarViewMessage.MessageType.ToggleMicReturn:
                UpdateMicToggleStatus((bool)message.ObjectMessage, (bool)message.ValueMessage);
                break;

            case ToolbarViewMessage.MessageType.ToggleSpeakerReturn:
                UpdateSpeakerToggleStatus((bool)message.ObjectMessage, (bool)message.ValueMessage);
                break;

            case ToolbarViewMessage.MessageType.MicActivatedVisibility:
                _dispatcherQueue.RunOnUIThread(() => MyMicActivatedVisibility = (Visibility)message.ObjectMessage);
                break;

            case ToolbarViewMessage.MessageType.OnShortcutLaunch:
                OnShortcutLaunch((Windows.System.VirtualKey)message.ObjectMessage);
                break;
        }
    }
    /// <summary>
    /// It is not registered in this class. After a device change from settings, a device whose
    /// toggle is off is switched off again, so the new device follows the toolbar state.
    /// </summary>
    protected void HandleCallSettingUpdateMessage(object recipient, CallSettingUpdateMessage message)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            switch (message.Type)
            {
                case CallSettingUpdateMessage.DeviceType.Camera:
                    {
                        // The camera preview starts even when video is off, and is stopped again
                        // just below, which also sends CameraOff.
                        DeviceManager.VideoDeviceManager().StartCameraPreview();
                        DeviceManager.InitCameraRotation();
                        if (IsVideoOn is false)
                        {
                            StopCamera();
                        }
                    }
                    break;

                case CallSettingUpdateMessage.DeviceType.Mic:
                    {
                        if (IsMicOn is false)
                        {
                            MuteMicro();
                        }
                    }
                    break;

                case CallSettingUpdateMessage.DeviceType.Speaker:
                    {
                        if (IsSpeakerOn is false)
                        {
                            StopSpeaker();
                        }
                    }
                    break;
            }
        });
    }

    /// <summary>
    /// Only losing a device turns its toggle off. A device appearing updates its IsHas flag but
    /// turns nothing on.
    /// </summary>
    private void OnDeviceChanged(DeviceChangeData data)
    {
        _dispatcherQueue.RunOnUIThread(() =>
        {
            switch (data.m_deviceType)
            {
                case MMDevice.Camera:
                    {
                        // KillCamera is handed to IsCurrentCameraSupported as its callback, and is
                        // also called directly when there is no camera or it is unsupported.
                        // Unlike StopCamera, it neither stops the preview nor releases the camera.
                        void KillCamera() { IsVideoOn = false; MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.CameraOff, ObjectMessage = !IsVideoOn }); }

                        IsHasCamera = DeviceManager.VideoDeviceManager().IsHasCamera();
                        bool isSupported = DeviceManager.VideoDeviceManager().IsCurrentCameraSupported(KillCamera);
                        if (!IsHasCamera || !isSupported)
                            KillCamera();
                    }
                    break;
                case MMDevice.Mic:
                    {
                        IsHasMic = DeviceManager.AudioDeviceManager().IsHasMic();
                        if (!IsHasMic)
                        {
                            IsMicOn = false;
                            MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.MicroOff, ObjectMessage = !IsMicOn });
                        }
                    }
                    break;
                case MMDevice.Speaker:
                    {
                        IsHasSpeaker = DeviceManager.AudioDeviceManager().IsHasSpeaker();
                        if (!IsHasSpeaker)
                        {
                            IsSpeakerOn = false;
                            MessageManager.Send(new PreviewToolbarMessage { Type = PreviewToolbarMessage.MessageType.SpeakerOff, ObjectMessage = !IsSpeakerOn });
                        }
                    }
                    break;
            }
        });
    }

    /// <summary>
    /// SUCCESS results also arrive through this event and are ignored. The event comes from the
    /// device manager's thread, so the rest runs on the UI thread.
    /// </summary>
    private void OnCameraError(ECameraControlResult result)
    {
        // Every result other than NONE stops the camera on the UI thread.
        if (result == ECameraControlResult.PLNK_CAMERA_CONTROL_RESULT_NONE)
            return;

        _dispatcherQueue.RunOnUIThread(() =>
        {
            StopCamera();

            // After stopping, the selected camera's id is stored in VoipInfo and passed to
            // NotifyCallSettingUpdate. A null camera info skips both steps.
            CameraInfo cameraInfo = DeviceManager.VideoDeviceManager().GetSelectCameraInfo();
            if (cameraInfo is not null)
            {
                voipInfo.SelectedCameraId = cameraInfo.GetDeviceUid();
                DeviceManager.NotifyCallSettingUpdate("camera", voipInfo.SelectedCameraId);
            }
        });
    }

    /// <summary>
    /// Shows the alert from the raising thread, without queuing to the UI thread or stopping the
    /// camera.
    /// </summary>
    private void OnCameraUnsupportedAlert()
    {
        DeviceManager.ShowCameraNotSupportAlert(IsPreview);
    }

    /// <summary>
    /// Called from HandleMessage with the message's ObjectMessage as the first argument and
    /// ValueMessage as the second.
    /// </summary>
    protected abstract void UpdateCameraToggleStatus(bool isToggleSuccess, bool isOn);
    protected abstract void UpdateMicToggleStatus(bool isToggleSuccess, bool isOn);
    protected abstract void UpdateSpeakerToggleStatus(bool isSuccess, bool isOn);
}
