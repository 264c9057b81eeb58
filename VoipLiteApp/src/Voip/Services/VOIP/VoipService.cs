/*
 * A process-wide facade that owns one VoipCall and one VoipConference and forwards UI requests to
 * them. Most conference-only methods first check that the conference is initialized; if not, they
 * log an error and return a neutral value such as an empty string, false or an empty list. Common
 * audio and video methods go through GetVOIPCommon, which picks the call when it is initialized
 * and the conference otherwise. StartConference subscribes to the conference's interpreter-list
 * event, and End unsubscribes it and clears the outward callback, so the two are meant to be
 * paired. Some feature actions also send a Nelo log and a Wmeet feature-click statistic.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using VoipLiteUtilities.Models;
using VoipLiteApp.Models.ClovaNote;
using VoipLiteApp.Services.Voip;
using PlanetKitAPI;
using VoipLiteApp.Models.Sticker;
using Voip.Services.VOIP.SShare;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteUtilities.LogUtil;
using NeLo2API;


namespace Voip.Services.VOIP;

public class VoipService
{
    /// <summary>
    /// Both are created by the constructor through InitCall, so the null-forgiving uses below
    /// depend on that having run. If both report initialized, GetVOIPCommon routes shared calls to
    /// the call.
    /// </summary>
    protected VoipCall? VoipCall { get; private set; }
    protected VoipConference? VoipConference { get; private set; }

    /// <summary>
    /// Eagerly created shared instance. The constructor is public, so any other instance creates
    /// its own call and conference objects.
    /// </summary>
    private static VoipService _instance = new VoipService();
    public static VoipService Instance { get { return _instance; } }

    /// <summary>
    /// Resolved from Ioc.Default when this instance is constructed, so it depends on what the
    /// container holds at that moment and may be null.
    /// </summary>
    protected VoipInfo? voipInfo = Ioc.Default.GetService<VoipInfo>();

    public VoipService()
    {
        InitCall();
    }

    /// <summary>
    /// Each Create method keeps an existing object that still reports initialized, so calling this
    /// during an active session does not replace it.
    /// </summary>
    public void InitCall()
    {
        CreateVOIPCall();
        CreateVOIPConference();
    }
    /// <summary>
    /// Outward callback fed by OnUpdateInterpreterListCB from the conference event. End resets it
    /// to null, so listeners must assign it again for each conference.
    /// </summary>
    public Action<ConcurrentDictionary<long, Tuple<string, string>>>? OnUpdateInterpreterList { get; set; }

    /////////// Conference only API /////////////
    public string GetCurrentSubGroupName()
    {
        // Shared guard pattern: outside a conference this logs and returns an empty name instead
        // of reaching the conference.
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return "";
        }

        return VoipConference.GetCurrentSubGroupName();
    }
    public void MuteMyAudio()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.MuteMyAudio();
    }

    public void MuteAllParticipants()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.MuteAllParticipants();
    }

    public void MuteParticipant(string _userID)
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.MuteParticipant(_userID);
    }

    public void EndMeetingAllParticipants()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.EndMeetingAllParticipants();
    }

    public void KickParticipants(string userId)
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.KickParticipants(userId);
    }

    public void SetShareContents(string sharedContents)
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.SetShareContents(sharedContents);
    }

    public void SetMeAsNormalUser(string language, bool wasInterpreter)
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.SetMeAsNormalUser(language, wasInterpreter);
    }

    public void SetMeAsInterpreter(string language, bool wasInterpreter)
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }

        VoipConference.SetMeAsInterpreter(language, wasInterpreter);
    }

    /// <summary>
    /// There is no initialized check here, because this is the call that starts the conference. The
    /// relay handler is subscribed whether or not the start succeeded.
    /// </summary>
    public bool StartConference(VOIPDeviceOption deviceOption)
    {
        bool result = VoipConference!.StartConference(deviceOption);
        VoipConference.OnUpdateInterpreterList += OnUpdateInterpreterListCB; 
        return result;
    }

    public void End()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip conference!");
            return;
        }
        // The handler is removed and the outward callback cleared only on this path. When the
        // conference is not initialized, the method returns before reaching them.
        VoipConference.End();
        VoipConference.OnUpdateInterpreterList -= OnUpdateInterpreterListCB;
        OnUpdateInterpreterList = null;
    }

    public bool HasCNoteRecordPermission()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "HasCNoteRecordPermission VoipConference isn't initialized!");
            return false;
        }
        return VoipConference.HasCNoteRecordPermission();
    }

    public string GetCNotePreferenceLanguage()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "GetCNotePreferenceLanguage VoipConference isn't initialized!");
            return "";
        }
        return VoipConference.GetCNotePreferenceLanguage();
    }

    public List<RecognitionLanguage> GetSupportRecordLanguages()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "GetSupportRecordLanguages VoipConference isn't initialized!");
            // Returns a fresh empty list rather than null, so callers can enumerate the result
            // without checking.
            return new List<RecognitionLanguage>();
        }
        return VoipConference.GetSupportRecordLanguages();
    }

    /// <summary>
    /// When the conference is not initialized, onResult is never invoked, so callers get no result
    /// through it.
    /// </summary>
    public void StartCNoteRecord(string language, System.Action<int> onResult)
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "StartCNoteRecord VoipConference isn't initialized!");
            return;
        }
        VoipConference.StartCNoteRecord(language, onResult);
    }

    public bool IsCNoteRecording()
    {
        if (false == VoipConference!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "IsCNoteRecording VoipConference isn't initialized!");
            return false;
        }
        return VoipConference.IsCNoteRecording();
    }

    ////common
    public VoipStates GetCallState()
    {
        // The common methods below act on whichever session GetVOIPCommon picks at the moment of
        // the call.
        return GetVOIPCommon().GetCallState();
    }

    public void SetUsingCamera(CameraInfo cameraInfo)
    {
        GetVOIPCommon().SetUsingCamera(cameraInfo);
    }

    public bool EnableVideoSend()
    {
        return GetVOIPCommon().EnableVideoSend();
    }

    public bool DisableVideoSend()
    {
        return GetVOIPCommon().DisableVideoSend();
    }

    /// <summary>
    /// The session fills the caller's struct through ref, and the bool reports whether it did so.
    /// </summary>
    public bool GetStatisticsInfo(ref Statistics statistics)
    {
        return GetVOIPCommon().GetStatisticsInfo(ref statistics);
    }

    public bool RequestPeerVideo(string peerId, EVideoResolution videoResolution)
    {
        return GetVOIPCommon().RequestPeerVideo(peerId, videoResolution);
    }

    public bool StopPeerVideo(string peerId)
    {
        return GetVOIPCommon().StopPeerVideo(peerId);
    }

    public bool ToggleCamera(bool isOn)
    {
        return GetVOIPCommon().ToggleCamera(isOn);
    }

    public bool ToggleMic(bool isOn)
    {
        return GetVOIPCommon().ToggleMic(isOn);
    }

    public bool ToggleSpeaker(bool isOn)
    {
        return GetVOIPCommon().ToggleSpeaker(isOn);
    }

    public void SetBackgroundHideEffect(BackgroundVirtualStyle type, string imagePath, bool isMirror)
    {
        GetVOIPCommon().SetBackgroundHideEffect(type, imagePath, isMirror);
    }

    public void SetFilter(FilterStyle type, string imagePath)
    {
        GetVOIPCommon().SetFilter(type, imagePath);
    }

    public void SetNoiseSuppressor(bool isEnable)
    {
        GetVOIPCommon().SetNoiseSuppressor(isEnable);
    }

    public bool QuerySpeakingWhenMicMute()
    {
        return GetVOIPCommon().QuerySpeakingWhenMicMute();
    }

    public bool IsMicOn()
    {
        return GetVOIPCommon().IsMicOn();
    }

    /////////// call only API /////////////
    public void Start()
    {
        // Start guards on the call being initialized. MakeCall, VerifyCall, AcceptCall and EndCall
        // below forward without that check.
        if (false == VoipCall!.IsInitialized())
        {
            Logger.Write(LogLevel.ERROR, "Not in a voip call!");
            return;
        }

        VoipCall.Start();
    }

    public bool MakeCall(VOIPDeviceOption deviceOption)
    {
        return VoipCall!.MakeCall(deviceOption);
    }

    public bool VerifyCall(VOIPDeviceOption deviceOption, string CcParam, string peerId)
    {
        return VoipCall!.VerifyCall(deviceOption, CcParam, peerId);
    }

    public bool AcceptCall(VOIPDeviceOption deviceOption)
    {
        return VoipCall!.AcceptCall(deviceOption);
    }

    public void EndCall()
    {
        VoipCall!.EndCall();
    }

    public void ToggleNvidiaAudioEnable()
    {
        // Toggles first, then reads the state back. The log and the statistic are sent only when
        // the toggle left the audio enabled.
        GetVOIPCommon().ToggleNvidiaAudioEnable();
        if (GetNvidiaAudioEnable())
        {
            Logger.SendLog2Nelo("lab_nvidia_audio", ENelo_Log_Level.NELO_LOG_INFO, ENeloErrorCode.ENELO_ERROR_DEVICE_SETTING, false);
            VoipWmeetUtilities.WmeetStatisticFeatureClick(WmeetAdapter.FeatureTypeAdt.FeatureTypeAdtNvidia);
        }
    }

    public bool GetNvidiaAudioEnable()
    {
        return GetVOIPCommon().GetNvidiaAudioEnable();
    }

    public void SendVoipReaction(string reactionType, Sticker? sticker, List<string>? targetUserIds, bool isOn)
    {
        // The log and the feature-click statistic are sent on every call, including when isOn is
        // false.
        GetVOIPCommon().SendVoipReaction(reactionType, sticker, targetUserIds, isOn);
        Logger.SendLog2Nelo("lab_voip_reaction", ENelo_Log_Level.NELO_LOG_INFO, ENeloErrorCode.ENELO_ERROR_DEVICE_SETTING, false);
        VoipWmeetUtilities.WmeetStatisticFeatureClick(WmeetAdapter.FeatureTypeAdt.FeatureTypeAdtReaction);
    }

    public IVoipShare? GetSShareModule()
    {
        VoipCommon voipCommon = GetVOIPCommon();
        // Returns whatever screen-share module the currently selected session exposes.
        return voipCommon?.GetSShareModule();
    }

    /// <summary>
    /// Prefers the call when it is initialized. Otherwise it returns the conference even if that is
    /// not initialized, so common methods then act on an idle conference object.
    /// </summary>
    protected VoipCommon GetVOIPCommon()
    {
        if (VoipCall!.IsInitialized())
            return VoipCall;

        return VoipConference!;
    }

    private void CreateVOIPCall()
    {
        // Replaces the object only if it is missing or no longer initialized.
        if (null != VoipCall && VoipCall.IsInitialized())
            return;

        VoipCall = new VoipCall();
    }

    private void CreateVOIPConference()
    {
        if (null != VoipConference && VoipConference.IsInitialized())
            return;

        VoipConference = new VoipConference();
    }

    private void OnUpdateInterpreterListCB(ConcurrentDictionary<long, Tuple<string, string>> interpreterList)
    {
        // Relays the conference event outward. It does nothing when no listener is set, for
        // example after End.
        OnUpdateInterpreterList?.Invoke(interpreterList);
    }
}
