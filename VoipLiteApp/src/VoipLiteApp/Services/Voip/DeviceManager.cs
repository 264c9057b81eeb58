/*
 * Wraps the PlanetKit video and audio device singletons to pick the camera, mic and speaker from
 * the choices stored in the shared VoipInfo, check OS capability access, raise permission alerts
 * and keep a per-camera rotation. The pipe client and VoipInfo are resolved once from the Ioc
 * container and shared by every caller. Three static flags make the bodies of InitCamera, InitMic
 * and InitSpeaker run only once per process. SwitchCamera checks permission first, records the new
 * camera in VoipInfo and returns it as JSON; NotifyCallSettingUpdate sends the same kind of JSON
 * over the named pipe.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using PlanetKitAPI;
using System.Text.Json;
using VoipLiteApp.Models;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Windows.ApplicationModel.AppExtensions;
using Windows.Security.Authorization.AppCapabilityAccess;
using NeLo2API;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Views.Main;
using VoipLiteTransport.Services;
using Voip.Services.VOIP;


namespace VoipLiteApp.Services.Voip;

public static class DeviceManager
{
    /// <summary>
    /// Resolved when the type is first used, so the Ioc container must already hold these services
    /// before any DeviceManager member is called.
    /// </summary>
    private static readonly NamedPipeClient _transportClient = Ioc.Default.GetService<NamedPipeClient>();
    private static readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();

    /// <summary>
    /// One-shot guards for the Init* methods; nothing here sets them back to false.
    /// </summary>
    private static bool _cameraInit = false;
    private static bool _micInit = false;
    private static bool _speakerInit = false;

    public static VideoDeviceManager VideoDeviceManager()
    {
        return PlanetKitAPI.VideoDeviceManager.GetInstance();
    }

    public static AudioDeviceManager AudioDeviceManager()
    {
        return PlanetKitAPI.AudioDeviceManager.GetInstance();
    }

    /// <summary>
    /// Hands the stored selections to the device managers; an empty id is passed through unchanged.
    /// </summary>
    public static void Init()
    {
        VideoDeviceManager().Init(_voipInfo.SelectedCameraId);
        AudioDeviceManager().Init(_voipInfo.SelectedMicId, _voipInfo.SelectedSpeakerId);
    }

    #region Device Permission

    /// <summary>
    /// A machine with no mic counts as permitted, so this returns false only when a mic exists and
    /// its capability access is denied.
    /// </summary>
    public static bool CheckMicPermission()
    {
        var ret = true;
        if (AudioDeviceManager().IsHasMic())
        {
            ret = CheckDevicePermission("Mic");
        }
        else
        {
            Logger.Write(LogLevel.INFO, "There is no usable mic device. Think it as permitted.");
        }

        return ret;
    }

    public static bool CheckCameraPermission()
    {
        var ret = true;
        if (VideoDeviceManager().IsHasCamera())
        {
            ret = CheckDevicePermission("Camera");
        }
        else
        {
            Logger.Write(LogLevel.INFO, "There is no usable camera device. Think it as permitted.");
        }

        return ret;
    }

    /// <summary>
    /// "Mic" maps to the microphone capability and any other value to the webcam capability.
    /// UnauthorizedAccessException counts as denied, but any other exception is only logged and
    /// leaves the result true.
    /// </summary>
    private static bool CheckDevicePermission(string deviceType)
    {
        var isPermitted = true;
        try
        {
            var appCapability = deviceType == "Mic"
                ? AppCapability.Create("microphone")
                : AppCapability.Create("webcam");

            if (appCapability.CheckAccess() == AppCapabilityAccessStatus.Allowed)
            {
                Logger.Write(LogLevel.INFO, deviceType + " access is permitted.");
            }
            else
            {
                Logger.Write(LogLevel.WARN, deviceType + " access is not permitted");
                isPermitted = false;
            }
        }
        catch (UnauthorizedAccessException exp)
        {
            Logger.Write(LogLevel.WARN, deviceType + " access is not permitted (" + exp.Message + ")");
            isPermitted = false;
        }
        catch (Exception exp)
        {
            Logger.Write(LogLevel.WARN, "Check" + deviceType + "Permission unknown exception: " + exp.Message);
        }

        return isPermitted;
    }

    public static bool IsNeedCheckDevicePermission()
    {
        return IsWindowsXVersionAbove(17134);
    }

    /// <summary>
    /// For example, OS version 10.0.19045 with buildNumber 17134 returns true, 10.0.16299 returns
    /// false and 6.3.9600 returns false at the major check; the threshold build itself passes.
    /// </summary>
    private static bool IsWindowsXVersionAbove(int buildNumber)
    {
        var osVer = Environment.OSVersion.Version;

        if (osVer.Major < 10)
        {
            return false;
        }

        if (osVer.Build < buildNumber)
        {
            return false;
        }

        return true;
    }

    public static async Task LaunchUriAsync(string uri)
    {
        // new Uri throws UriFormatException for a string that is not an absolute URI, before the
        // launcher is reached.
        await Windows.System.Launcher.LaunchUriAsync(new Uri(uri));
    }

    public static void ShowNoDevicePermissionAlert(string deviceType, bool isPreview)
    {
        var errorMsg = deviceType == "Mic"
            ? ResourceManager.GetValueByUid("call_access_error_mic_win")
            : ResourceManager.GetValueByUid("call_access_error_camera_win");
        var openUri =
            deviceType == "Mic" ? ResourceManager.GetValueByUid("call_access_error_mic_win_desc") :
            ResourceManager.GetValueByUid("call_access_error_camera_win_desc");
        // TaskToDo tells the alert handler which permission request to carry out when the confirm
        // button is pressed; ContentEx carries the description resource alongside the message.
        var taskToDo = deviceType == "Mic" ? SubTask.AskMicPermisson : SubTask.AskCamPermisson;

        MessageManager.Send(new ShowAlert(errorMsg)
        {
            Style = DialogBox.Style.ConfirmOnly,
            ConfirmButtonText = ResourceManager.GetValueByUid("com_access_sytem_link"),
            Asyn = true,
            TaskToDo = taskToDo,
            IsPreview = isPreview,
            ContentEx = openUri,
        });
    }

    public static void ShowCameraNotSupportAlert(bool isPreview)
    {
        var alertMsg = ResourceManager.GetValueByUid("call_error_camera_device_not_supported");

        MessageManager.Send(new ShowAlert(alertMsg)
        {
            Style = DialogBox.Style.ConfirmOnly, Asyn = true, IsPreview = isPreview
        });
    }

    #endregion

    #region Device Control

    //Will drop all media setting (including effect) when switching camera
    //So cameras read finished setting value from memory file while initializations
    public static void InitCamera(Action errorHandler)
    {
        //If some initialization is only executed at first time, the results of the cache will be applied.
        if (_cameraInit)
        {
            return;
        }

        // The flag is set before any work, so a run that finds no camera is not retried on a later
        // call.
        _cameraInit = true;
        var cameraId = string.Empty;
        // A stored device uid wins. Otherwise the manager's current index is used only when it
        // lies in [0, camList.Count), so -1 or a stale index leaves cameraId empty.
        if (!string.IsNullOrEmpty(_voipInfo.SelectedCameraId))
        {
            cameraId = _voipInfo.SelectedCameraId; //Use device uid
        }
        else
        {
            VideoDeviceManager().GetCameraList(out var camList, out var curCamIdx); //Use device index
            if (curCamIdx > -1 && curCamIdx < camList.Count)
            {
                cameraId = camList[curCamIdx].GetDeviceUid();
            }
        }

        if (!string.IsNullOrEmpty(cameraId))
        {
            // The NVIDIA, background and filter settings are applied after the camera is selected
            // so they are reapplied to the new device; with no camera id all of them are skipped.
            VideoDeviceManager().SelectCamera(cameraId, errorHandler);
            SetEnableNvidiaVideo(_voipInfo.BackgroundSetting.IsNvidia);
            VideoDeviceManager().SetBackgroundHideEffect(_voipInfo.BackgroundSetting.BackgroundType,
                _voipInfo.BackgroundSetting.BackgroundImagePath, false);
            VideoDeviceManager().SetFilter(_voipInfo.BackgroundSetting.FilterType,
                _voipInfo.BackgroundSetting.FilterPath);
        }
    }

    public static void SetEnableNvidiaVideo(bool enable)
    {
        VideoDeviceManager().SetEnableNvidia(enable);
        // Reports to the log and feature statistics only when enabling was asked for and the
        // manager does not report NVIDIA as enabled afterwards.
        if (enable && VideoDeviceManager().IsNvidiaEnabled() == false)
        {
            Logger.SendLog2Nelo("lab_nvidia_video", ENelo_Log_Level.NELO_LOG_INFO, ENeloErrorCode.ENELO_ERROR_DEVICE_SETTING, false);
            VoipWmeetUtilities.WmeetStatisticFeatureClick(WmeetAdapter.FeatureTypeAdt.NvidiaSuperResolution);
        }
    }

    public static void InitMic()
    {
        //If some initialization is only executed at first time, the results of the cache will be applied.
        if (_micInit)
        {
            return;
        }

        _micInit = true;
        // Falls back to the library's default-mic id when no mic was stored; InitSpeaker below
        // follows the same pattern.
        var micId = PlanetKitAPI.AudioDeviceManager.MIC_DEFAULT_ID;
        if (!string.IsNullOrEmpty(_voipInfo.SelectedMicId))
        {
            micId = _voipInfo.SelectedMicId;
        }

        AudioDeviceManager().SelectMic(micId);
    }

    public static void InitSpeaker()
    {
        //If some initialization is only executed at first time, the results of the cache will be applied.
        if (_speakerInit)
        {
            return;
        }

        _speakerInit = true;
        var speakerId = PlanetKitAPI.AudioDeviceManager.SPEAKER_DEFAULT_ID;
        if (!string.IsNullOrEmpty(_voipInfo.SelectedSpeakerId))
        {
            speakerId = _voipInfo.SelectedSpeakerId;
        }

        AudioDeviceManager().SelectSpeaker(speakerId);
    }

    /*
     *  Identify camera by vid and pid, And remains rotation by cached file
     */
    public static void InitCameraRotation()
    {
        var camInfo = VideoDeviceManager().GetSelectCameraInfo();
        // Looks up stored info by the camera's vid and pid, so the same model keeps its rotation
        // across sessions.
        var cachedDevInfo = StoreHelper.GetCameraDeviceInfo(ref camInfo); //Use vid & pid to find stored info
        VideoDeviceManager().RotateCamera(cachedDevInfo.Rotation); //Init local via cached info
    }

    public static bool RotateCamera()
    {
        //Recorded rotation in plist and apply
        var camInfo = VideoDeviceManager().GetSelectCameraInfo();
        var cachedDevInfo = StoreHelper.GetCameraDeviceInfo(ref camInfo); //Use vid & pid to find stored info
        // Steps in 90 degrees and wraps, for example 270 + 90 = 360, then 360 % 360 = 0. The new
        // value is applied and saved, and the method always returns true.
        var newRot = cachedDevInfo.Rotation;
        newRot += 90;
        newRot %= 360;
        VideoDeviceManager().RotateCamera(newRot);
        StoreHelper.SaveCameraDeviceInfo(ref camInfo, newRot); //Store to cache by vid and pid
        return true;
    }

    //In order to make rotation re-initialized to zero.
    public static void ResetCameraRotation(ref CameraInfo camInfo)
    {
        // Only the stored value is reset; the live camera rotation is not changed here.
        StoreHelper.SaveCameraDeviceInfo(ref camInfo, 0); //Store to cache by vid and pid
    }

    /// <summary>
    /// Switch to the next camera
    /// </summary>
    /// <param name="isPreview"></param>
    /// <returns>
    /// item1 is status, item2 is the serialized device info of the selected camera
    /// </returns>
    public static (bool, string) SwitchCamera(bool isPreview)
    {
        // Despite its name, this holds the serialized DeviceInfo JSON; every failure path returns
        // false with an empty string.
        var selCameraName = "";

        if (IsNeedCheckDevicePermission() && !CheckCameraPermission())
        {
            ShowNoDevicePermissionAlert("Camera", isPreview);
            return (false, selCameraName);
        }

        // Fails without changing VoipInfo when there is no next camera to switch to or the switch
        // fails.
        if (!VideoDeviceManager().SwitchToNextCamera())
        {
            return (false, selCameraName);
        }

        var nextCam = VideoDeviceManager().GetSelectCameraInfo();
        if (null == nextCam)
        {
            return (false, selCameraName);
        }

        // Stores the new uid so a later InitCamera or Init picks the same camera.
        _voipInfo.SelectedCameraId = nextCam.GetDeviceUid();
        var transport = new DeviceInfo
        {
            DeviceType = "camera",
            DeviceId = nextCam.GetDeviceUid()
        };
        // IncludeFields makes System.Text.Json serialize public fields as well as properties.
        selCameraName = JsonSerializer.Serialize(transport, new JsonSerializerOptions { IncludeFields = true });
        return (true, selCameraName);
    }

    public static void NotifyCallSettingUpdate(string deviceType, string deviceId)
    {
        var transportInfo = new DeviceInfo
        {
            DeviceType = deviceType,
            DeviceId = deviceId
        };
        var sendStr = JsonSerializer.Serialize(transportInfo, new JsonSerializerOptions { IncludeFields = true });
        // The "update_device" tag sits next to the JSON body so the receiving side can route the
        // message.
        _transportClient.PostMessage(sendStr, "update_device");
    }

    #endregion
}
