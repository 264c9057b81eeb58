/*
 * Drives one conference room on top of the SDK Session. JoinConference validates the parameters,
 * resets all room state, attaches the Connected, PeersUpdated and Disconnected handlers and joins
 * the room. Peer updates from the session keep m_peers and m_requestedVideos in step and are
 * reported as ConferencePeerUpdateParam. Peer video and host mute requests are accepted only for
 * peers in m_peers, and audio actions that name a subgroup only for subgroups in
 * m_subscribedSubGroups. Media actions are queued through Request with an action code, while
 * subscribe and unsubscribe use their own callbacks that get the subgroup name as user data. The
 * constructor sets up the native handler and pins three delegates, and Destroy ends the session
 * and frees them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using PlanetKit.Sdk;

namespace PlanetKitAPI
{
    /// <summary>
    /// The conference operations: they keep the room's state (peers, mute, video, subgroups),
    /// drive the media SDK and answer through the wrapper's events. Request results come back from
    /// the SDK through the native result callbacks and Module1.DispatchConferenceResult.
    /// </summary>
    public partial class PlanetKitConferenceAPI
    {
        /// <summary>
        /// The result callback tells requests apart by these codes. They are this class's own
        /// numbering: mute is 2 here but 4 in the call wrapper.
        /// </summary>
        private const int ActionMuteMyAudio = 2;
        private const int ActionUnmuteMyAudio = 3;
        private const int ActionEnableVideo = 4;
        private const int ActionDisableVideo = 5;
        private const int ActionResumeMyVideo = 6;
        private const int ActionPauseMyVideo = 7;
        private const int ActionMutePeerAudioSend = 8;
        private const int ActionMuteAllPeerAudioSend = 9;
        private const int ActionAudioTagSubGroup = 14;
        private const int ActionAudioSendSubGroup = 15;
        private const int ActionAudioSendMainRoom = 16;
        private const int ActionEnableAutoVolume = 17;
        private const int ActionDisableAutoVolume = 18;
        private const int ActionSetSharedContents = 19;
        private const int ActionStartScreenShare = 20;
        private const int ActionStopScreenShare = 21;

        private readonly IntPtr m_resultCallBackPtr;
        private readonly IntPtr m_subscribeCallBackPtr;
        private readonly IntPtr m_unsubscribeCallBackPtr;
        /// <summary>
        /// Keyed by peer id or subgroup name. m_peers holds the room's peers as last reported, and
        /// m_requestedVideos holds the resolution asked for each peer. m_subscribedSubGroups holds
        /// the subgroups whose subscribe succeeded, and its value is always true.
        /// </summary>
        private readonly ConcurrentDictionary<string, Peer> m_peers = new ConcurrentDictionary<string, Peer>();
        private readonly ConcurrentDictionary<string, EVideoResolution> m_requestedVideos = new ConcurrentDictionary<string, EVideoResolution>();
        private readonly ConcurrentDictionary<string, bool> m_subscribedSubGroups = new ConcurrentDictionary<string, bool>();
        private Session m_session;
        private string m_serverUrl = "";
        private bool m_isMyAudioMuted;
        private bool m_isPeerAudioSilenced;
        private bool m_isMyVideoPaused;
        private bool m_isNoiseSuppressorEnabled;
        private bool m_isNvidiaAudioEnabled;
        private bool m_isInterpreterRegistered;
        private string m_sharedContents = "";
        private ScreenShareInfo m_screenShareCapturer;

        /// <summary>
        /// The SDK keeps only the function pointers of the three delegates, so each delegate is
        /// held by its own GCHandle. The zero-filled handler block is registered with Module1 in
        /// the constructor, before any request can use it.
        /// </summary>
        public unsafe PlanetKitConferenceAPI()
        {
            m_SpeakingList = new ConcurrentDictionary<string, uint>();
            m_resultHandler = (ConferenceResultHandler*)NativeMemory.AllocZeroed((nuint)sizeof(ConferenceResultHandler));
            Module1.AllocConferenceHandle((NativeBlock8C*)m_resultHandler);
            Module1.SetConferenceApi((NativeBlock8C*)m_resultHandler, this);

            ResultCallBackDelegate resultCallBack = ResultCallBack;
            SubscribeResultCallBackDelegate subscribeCallBack = SubscribeResultCallBack;
            UnsubscribeResultCallBackDelegate unsubscribeCallBack = UnsubscribeResultCallBack;
            gchCBFunction = GCHandle.Alloc(resultCallBack);
            gchCBFunction2 = GCHandle.Alloc(subscribeCallBack);
            gchCBFunction3 = GCHandle.Alloc(unsubscribeCallBack);
            m_resultCallBackPtr = Marshal.GetFunctionPointerForDelegate(resultCallBack);
            m_subscribeCallBackPtr = Marshal.GetFunctionPointerForDelegate(subscribeCallBack);
            m_unsubscribeCallBackPtr = Marshal.GetFunctionPointerForDelegate(unsubscribeCallBack);
        }

        public void UpdateServerUrl(string serverUrl)
        {
            m_serverUrl = serverUrl ?? "";
        }

        public bool JoinConference(PlanetKitConferenceJoinParam param, ref EStartFailReason reason)
        {
            // The first failure wins: null param, a conference already running, empty user id,
            // then empty room id.
            if (param == null)
                reason = EStartFailReason.PLNK_KIT_START_FAIL_REASON_INVALID_PARAM;
            else if (m_session != null)
                reason = EStartFailReason.PLNK_KIT_START_FAIL_REASON_OTHER_CONFERENCE_IS_ALREADY_EXIST;
            else if (string.IsNullOrEmpty(param.GetUserId()))
                reason = EStartFailReason.PLNK_START_FAIL_REASON_INVALID_USER_ID;
            else if (string.IsNullOrEmpty(param.GetRoomId()))
                reason = EStartFailReason.PLNK_START_FAIL_REASON_INVALID_ROOM_ID;
            else
                reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
            if (reason != EStartFailReason.PLNK_START_FAIL_REASON_NONE)
                return false;

            m_joinParam = param;
            m_isMyAudioMuted = false;
            // Video starts paused when the join param asks to start with video off. CreatePeer
            // reads this flag when describing the local user.
            m_isMyVideoPaused = !param.InitVideoState;
            m_isPeerAudioSilenced = false;
            // Clearing every map first keeps the peers, video requests, subscriptions and speaking
            // levels of a previous room out of the new one.
            m_peers.Clear();
            m_requestedVideos.Clear();
            m_subscribedSubGroups.Clear();
            m_SpeakingList.Clear();
            m_session = new Session(param.GetUserId());
            // Handlers are attached before Join is called.
            m_session.Connected += raise_OnConferenceConnectEvent;
            m_session.PeersUpdated += OnSessionPeersUpdated;
            m_session.Disconnected += OnSessionDisconnected;
            m_session.Join(param.GetRoomId());
            return true;
        }

        private void OnSessionPeersUpdated(string[] added, string[] removed)
        {
            var addedPeers = new List<Peer>();
            // An id already present is overwritten with a fresh Peer, which drops any video status
            // set on the old object, and it is still listed as added.
            foreach (string id in added)
            {
                Peer peer = CreatePeer(id);
                m_peers[id] = peer;
                addedPeers.Add(peer);
            }
            var removedPeers = new List<Peer>();
            // A removed id is reported only if it was known, but its video request is dropped
            // either way. Removing an unknown id therefore adds nothing to the removed list.
            foreach (string id in removed)
            {
                if (m_peers.TryRemove(id, out Peer peer))
                    removedPeers.Add(peer);
                m_requestedVideos.TryRemove(id, out _);
            }
            raise_OnPeerListUpdateEvent(new ConferencePeerUpdateParam(addedPeers, removedPeers, new Subgroup("")));
        }

        /// <summary>A peer of the room as the SDK describes it; the local user is described from the join parameters.</summary>
        private Peer CreatePeer(string id)
        {
            // Example: joined as u1 with video on and paused, u1 becomes AUDIOVIDEO with state
            // PAUSED, the user service id and the join display name. Any other id becomes AUDIO
            // and DISABLED, with the room service id and an empty name. The mute flag is read at
            // creation, so a later mute does not change peers already built.
            bool isMe = id == m_joinParam.GetUserId();
            bool video = isMe && m_joinParam.IsVideoCall();
            var peer = new Peer(UserId.Create(id, isMe ? m_joinParam.GetUserServiceId() : m_joinParam.GetRoomServiceId()),
                isMe ? m_joinParam.DisplayName : "",
                video ? EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO : EMediaType.PLNK_MEDIA_TYPE_AUDIO,
                EUserEquipmentType.PLNK_UE_TYPE_WINDOWS, "", isMe && m_isMyAudioMuted, 0, "");
            peer.videoStatusResult.videoStatus.eVideoState = !video ? EVideoState.PLNK_VIDEO_STATE_DISABLED
                : m_isMyVideoPaused ? EVideoState.PLNK_VIDEO_STATE_PAUSED : EVideoState.PLNK_VIDEO_STATE_ENABLED;
            return peer;
        }

        /// <summary>
        /// The SDK's integer reason is cast to EDisconnectReason without a range check.
        /// </summary>
        private void OnSessionDisconnected(int reason) => raise_OnConferenceDisconnectEvent(new ConferenceDisconnectedParam((EDisconnectReason)reason));

        public void End()
        {
            // Leaves m_session set. Destroy is what detaches the handlers and clears it.
            m_session?.End();
        }

        private bool Request(int action)
        {
            if (m_session == null)
                return false;
            // Queues the request and returns true at once. The outcome comes back later through
            // the result callback.
            m_session.Request(m_resultCallBackPtr, (IntPtr)action);
            return true;
        }

        public bool MuteMyAudio()
        {
            if (!Request(ActionMuteMyAudio))
                return false;
            m_isMyAudioMuted = true;
            return true;
        }

        public bool UnmuteMyAudio()
        {
            if (!Request(ActionUnmuteMyAudio))
                return false;
            m_isMyAudioMuted = false;
            return true;
        }

        public bool IsMyAudioMuted() => m_isMyAudioMuted;

        public bool SilencePeerAudio(bool silence)
        {
            if (m_session == null)
                return false;
            m_isPeerAudioSilenced = silence;
            return true;
        }

        public bool IsPeerAudioSilenced() => m_isPeerAudioSilenced;

        /// <summary>
        /// Unlike the call wrapper, no local flag changes here, so GetStatisticsInfo keeps judging
        /// video from the join param.
        /// </summary>
        public bool EnableVideoSend() => Request(ActionEnableVideo);

        public bool DisableVideoSend() => Request(ActionDisableVideo);

        public bool PauseMyVideo()
        {
            if (!Request(ActionPauseMyVideo))
                return false;
            m_isMyVideoPaused = true;
            return true;
        }

        public bool ResumeMyVideo()
        {
            if (!Request(ActionResumeMyVideo))
                return false;
            m_isMyVideoPaused = false;
            return true;
        }

        public bool IsMyVideoPaused() => m_isMyVideoPaused;

        public void SetNoiseSuppressor(bool enable)
        {
            m_isNoiseSuppressorEnabled = enable;
        }

        /// <summary>Asks for a peer's video; only a peer in the room can be asked.</summary>
        public bool RequestPeerVideo(string peerId, EVideoResolution resolution)
        {
            // A repeat request for the same peer replaces the stored resolution.
            if (m_session == null || string.IsNullOrEmpty(peerId) || !m_peers.ContainsKey(peerId))
                return false;
            m_requestedVideos[peerId] = resolution;
            return true;
        }

        public bool StopPeerVideo(string peerId)
        {
            // Returns false when the peer had no stored request.
            return !string.IsNullOrEmpty(peerId) && m_requestedVideos.TryRemove(peerId, out _);
        }

        public bool AddPeerVideoReceiver(UserId peerId)
        {
            // A null UserId returns false. Otherwise the request uses the recommended resolution.
            return peerId != null && RequestPeerVideo(peerId.GetID(), EVideoResolution.PLNK_VIDEO_RESOLUTION_RECOMMENDED);
        }

        /// <summary>Subscribes a subgroup; the result comes back with the subgroup's name.</summary>
        public bool SubscribeSubGroup(string subGroupName)
        {
            return RequestSubgroup(m_subscribeCallBackPtr, subGroupName);
        }

        public bool UnSubscribeSubGroup(string subGroupName)
        {
            return RequestSubgroup(m_unsubscribeCallBackPtr, subGroupName);
        }

        private bool RequestSubgroup(IntPtr callBack, string subGroupName)
        {
            if (m_session == null || string.IsNullOrEmpty(subGroupName))
                return false;
            // The name is copied to unmanaged UTF-8 memory, and its pointer travels as the
            // request's user data. The result callback owns that memory and frees it in
            // TakeSubgroupName.
            m_session.RequestSubgroup(callBack, Marshal.StringToCoTaskMemUTF8(subGroupName));
            return true;
        }

        private unsafe void SubscribeResultCallBack(BufferFrame* buffer, bool result, ESubgroupSubscribeFailReason failReason, void* userData)
        {
            string subGroupName = TakeSubgroupName(userData);
            // Only success records the subgroup. Listeners get the result and the name, but not
            // the fail reason.
            if (result)
                m_subscribedSubGroups[subGroupName] = true;
            raise_OnSubscribeSubGroupResultEvent(result, subGroupName);
        }

        private unsafe void UnsubscribeResultCallBack(BufferFrame* buffer, bool result, ESubgroupUnsubscribeFailReason failReason, void* userData)
        {
            string subGroupName = TakeSubgroupName(userData);
            if (result)
                m_subscribedSubGroups.TryRemove(subGroupName, out _);
            raise_OnUnSubscribeSubGroupResultEvent(result, subGroupName);
        }

        private static unsafe string TakeSubgroupName(void* userData)
        {
            // Reads the name before freeing the memory, so the returned string is a managed copy
            // that stays valid.
            string name = Marshal.PtrToStringUTF8((IntPtr)userData);
            Marshal.FreeCoTaskMem((IntPtr)userData);
            return name;
        }

        public bool AudioTagSubGroup(string subGroupName)
        {
            // A null name is looked up as empty. An empty name is never recorded, because
            // RequestSubgroup rejects it, so null returns false without sending a request.
            return m_subscribedSubGroups.ContainsKey(subGroupName ?? "") && Request(ActionAudioTagSubGroup);
        }

        public bool SetAudioSendSubGroup(string subGroupName)
        {
            return m_subscribedSubGroups.ContainsKey(subGroupName ?? "") && Request(ActionAudioSendSubGroup);
        }

        public bool SetAudioSendMainRoom() => Request(ActionAudioSendMainRoom);

        public bool EnableSubGroupAutoVolumeControl(string subGroupName, int volume)
        {
            // Requires the subgroup to be subscribed. The request carries only the action code.
            return m_subscribedSubGroups.ContainsKey(subGroupName ?? "") && Request(ActionEnableAutoVolume);
        }

        public bool DisableSubGroupAutoVolumeControl() => Request(ActionDisableAutoVolume);

        public bool SetRoomSharedContents(string sharedContents)
        {
            if (!Request(ActionSetSharedContents))
                return false;
            // The contents are stored only when the request was queued. With no session, the old
            // value stays.
            m_sharedContents = sharedContents ?? "";
            return true;
        }

        /// <summary>A host asks a peer of the room to mute; the SDK answers through the result callback.</summary>
        public bool RequestMutePeerAudioSend(string peerId, bool mute)
        {
            // Requires a non-empty id for a peer in m_peers, and a session through Request.
            return !string.IsNullOrEmpty(peerId) && m_peers.ContainsKey(peerId) && Request(ActionMutePeerAudioSend);
        }

        public bool RequestMuteAllPeerAudioSend(bool mute) => Request(ActionMuteAllPeerAudioSend);

        public bool SendShortDataToAllPeers(string data)
        {
            // Passes null as the target id, with the fixed type WMCommand.
            return m_session != null && m_session.SendShortData(null, "WMCommand", data);
        }

        public void RegisterInterpreterInterface()
        {
            m_isInterpreterRegistered = true;
        }

        public void ToggleNvidiaAudioEnable()
        {
            // Each call flips the flag, so two calls restore the starting value.
            m_isNvidiaAudioEnabled = !m_isNvidiaAudioEnabled;
        }

        public bool GetNvidiaAudioEnable() => m_isNvidiaAudioEnabled;

        public bool GetStatisticsInfo(ref Statistics statistics)
        {
            SessionStatistics sessionStatistics = m_session?.GetStatistics();
            if (sessionStatistics == null || statistics == null)
                return false;
            // HasVideoSend follows the join param's video flag and the pause flag. For example, a
            // video join whose video is paused reports false.
            statistics.Fill(sessionStatistics, m_joinParam.IsVideoCall() && !m_isMyVideoPaused);
            return true;
        }

        public bool SetMyScreenShareCapturer(ScreenShareInfo pScreenShareInfo)
        {
            if (pScreenShareInfo == null)
                return false;
            // StartMyScreenShare fails until this has been called with a non-null value.
            m_screenShareCapturer = pScreenShareInfo;
            return true;
        }

        public bool StartMyScreenShare(ScreenShareInfo pScreenShareInfo)
        {
            if (pScreenShareInfo == null || m_screenShareCapturer == null)
                return false;
            // The argument is checked only for null. The request carries just the action code.
            return Request(ActionStartScreenShare);
        }

        public bool StopMyScreenShare() => Request(ActionStopScreenShare);

        public void StopScreenShareCapturer()
        {
            // After this, StartMyScreenShare returns false until a new capturer is set.
            m_screenShareCapturer = null;
        }

        /// <summary>
        /// Same as the call's: a successful mute sets the local user's speaking level to 0 and
        /// hands the live speaking list to the listeners.
        /// </summary>
        public void OnMuteMyAudioResult(bool bResult)
        {
            // A failed result does nothing. On success, a level is set only if the local user
            // already has an entry; none is added. Listeners are called even when no entry
            // changed.
            if (bResult)
            {
                if (m_SpeakingList.ContainsKey(m_joinParam.GetUserId()))
                {
                    m_SpeakingList[m_joinParam.GetUserId()] = 0u;
                }
                m_onAudioDescriptionUpdate?.Invoke(m_SpeakingList);
            }
        }

        /// <summary>Ends the session and frees the result handler and the callbacks it held.</summary>
        private unsafe void Destroy()
        {
            if (m_session != null)
            {
                // Handlers come off before End, so nothing the session raises during or after End
                // reaches this object's events.
                m_session.Connected -= raise_OnConferenceConnectEvent;
                m_session.PeersUpdated -= OnSessionPeersUpdated;
                m_session.Disconnected -= OnSessionDisconnected;
                m_session.End();
                m_session = null;
            }
            if (m_resultHandler != null)
            {
                ConferenceResultHandler* handler = m_resultHandler;
                // The field is cleared before the block is freed, so code that checks
                // m_resultHandler for null treats the handler as gone.
                m_resultHandler = null;
                Module1.FreeConferenceHandle((NativeBlock8C*)handler);
                NativeMemory.Free(handler);
            }
            // Frees each of the three delegate handles, skipping any that is not allocated.
            foreach (GCHandle handle in new[] { gchCBFunction, gchCBFunction2, gchCBFunction3 })
            {
                if (handle.IsAllocated)
                    handle.Free();
            }
        }
    }
}
