/*
 * Drives one 1:1 call at a time on top of the SDK Session. MakeCall or VerifyCall first runs
 * CheckStart, which validates the parameters, resets local state, creates the session and wires
 * its WaitAnswer, Verified, Connected and Disconnected events to the wrapper's raise methods.
 * AcceptCall then answers a verified call. Media actions go through Request, which queues an
 * action code with the native result callback and returns at once. The local mute, pause and video
 * flags change as soon as a request is queued, not when its result arrives. The constructor sets
 * up the native result handler and pins the callback delegate; ReleaseNative undoes both and ends
 * the session.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using PlanetKit.Sdk;

namespace PlanetKitAPI
{
	/// <summary>
	/// The call operations: they keep the call's state, drive the media SDK and answer through the
	/// wrapper's events. Results of requests come back from the SDK through the native result
	/// callback and Module1.DispatchCallResult, with the action code as user data.
	/// </summary>
	public partial class PlanetKitCallAPI
	{
		/// <summary>
		/// Sent as the request's user data so the result callback can tell which request finished.
		/// The numbering belongs to this class and differs from the conference wrapper's.
		/// </summary>
		private const int ActionMuteMyAudio = 4;
		private const int ActionUnmuteMyAudio = 5;
		private const int ActionResumeMyVideo = 6;
		private const int ActionPauseMyVideo = 7;
		private const int ActionEnableVideo = 8;
		private const int ActionDisableVideo = 9;
		private const int ActionStartScreenShare = 10;
		private const int ActionStopScreenShare = 11;

		private readonly IntPtr m_resultCallBackPtr;
		private Session m_session;
		private string m_serverUrl = "";
		private bool m_isVideoCall;
		private bool m_isMyAudioMuted;
		private bool m_isPeerAudioSilenced;
		private bool m_isMyVideoPaused;
		private bool m_isNoiseSuppressorEnabled;
		private ScreenShareInfo m_screenShareCapturer;

		/// <summary>
		/// The handler block is zero-filled native memory, registered with Module1 and pointed back
		/// at this object. The delegate is held by a GCHandle because the SDK keeps only the raw
		/// function pointer; without the handle the delegate could be collected while that pointer
		/// is still in use.
		/// </summary>
		public unsafe PlanetKitCallAPI()
		{
			m_SpeakingList = new ConcurrentDictionary<string, uint>();
			m_resultHandler = (CallResultHandler*)NativeMemory.AllocZeroed((nuint)sizeof(CallResultHandler));
			Module1.AllocCallHandle((NativeBlock8B*)m_resultHandler);
			Module1.SetCallApi((NativeBlock8B*)m_resultHandler, this);
			ResultCallBackDelegate callback = ResultCallBack;
			gchCBFunction = GCHandle.Alloc(callback);
			m_resultCallBackPtr = Marshal.GetFunctionPointerForDelegate(callback);
		}

		public void UpdateServerUrl(string serverUrl)
		{
			m_serverUrl = serverUrl ?? "";
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool MakeCall(PlanetKitAPICallInitParam param, VOIPDeviceOption deviceOption, ref EStartFailReason reason)
		{
			if (!CheckStart(param, ref reason))
				return false;
			// Dials the peer side as chosen by the param's role, so with isCaller false this is
			// the caller id.
			m_session.Dial(param.GetPeerUserId());
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool VerifyCall(PlanetKitAPICallInitParam param, VOIPDeviceOption deviceOption, ref EStartFailReason reason)
		{
			if (!CheckStart(param, ref reason))
				return false;
			// AcceptCall needs the session that this path creates.
			m_session.Verify(param.GetPeerUserId());
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool AcceptCall(EMediaType mediaType, ref EStartFailReason reason)
		{
			// Without a session from VerifyCall or MakeCall there is nothing to accept.
			if (m_session == null)
			{
				reason = EStartFailReason.PLNK_START_FAIL_REASON_NOT_INITIALIZED;
				return false;
			}
			if (!m_session.Accept())
			{
				reason = EStartFailReason.PLNK_KIT_START_FAIL_REASON_NOT_READY;
				return false;
			}
			// The call counts as video for VIDEO and AUDIOVIDEO. Any other media type makes it
			// audio only, replacing the flag CheckStart took from the param.
			m_isVideoCall = mediaType == EMediaType.PLNK_MEDIA_TYPE_VIDEO || mediaType == EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO;
			reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
			return true;
		}

		private bool CheckStart(PlanetKitAPICallInitParam param, ref EStartFailReason reason)
		{
			// Checks run in order and the first hit wins: null param, existing session, empty peer
			// id, then empty local user id. A start made while a session exists therefore reports
			// ALREADY_EXIST even when its ids are also empty.
			if (param == null)
				reason = EStartFailReason.PLNK_KIT_START_FAIL_REASON_MAKECALL_PARAM_IS_NULL;
			else if (m_session != null)
				reason = EStartFailReason.PLNK_START_FAIL_REASON_ALREADY_EXIST;
			else if (string.IsNullOrEmpty(param.GetPeerUserId()))
				reason = EStartFailReason.PLNK_KIT_START_FAIL_REASON_PEER_ID_IS_EMPTY;
			else if (string.IsNullOrEmpty(param.GetUserId()))
				reason = EStartFailReason.PLNK_START_FAIL_REASON_INVALID_USER_ID;
			else
				reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
			if (reason != EStartFailReason.PLNK_START_FAIL_REASON_NONE)
				return false;

			// State is reset before the new session exists, so a new call never inherits mute,
			// pause, silence or speaking levels from the previous one.
			m_callParam = param;
			m_isVideoCall = param.IsVideoCall;
			m_isMyAudioMuted = false;
			m_isMyVideoPaused = false;
			m_isPeerAudioSilenced = false;
			m_SpeakingList.Clear();
			m_session = new Session(param.GetUserId());
			// Handlers are attached right after the session is created and before Dial or Verify
			// is called.
			m_session.WaitAnswer += raise_OnCallWaitAnswerEvent;
			m_session.Verified += OnSessionVerified;
			m_session.Connected += OnSessionConnected;
			m_session.Disconnected += OnSessionDisconnected;
			return true;
		}

		private void OnSessionVerified() => raise_OnCallVerifiedEvent(new CallVerifiedParam());

		private void OnSessionConnected() => raise_OnCallConnectEvent(new CallConnectedParam());

		/// <summary>
		/// The SDK's integer reason is cast straight to EDisconnectReason without a range check.
		/// </summary>
		private void OnSessionDisconnected(int reason) => raise_OnCallDisconnectEvent(new CallDisconnectedParam((EDisconnectReason)reason));

		public void End()
		{
			// Leaves m_session set and its handlers attached. ReleaseNative is what detaches and
			// clears them.
			m_session?.End();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SendShortData(string data)
		{
			// Needs a session; m_callParam is set together with it in CheckStart. The data goes to
			// the peer with the fixed type WMCommand.
			return m_session != null && m_session.SendShortData(m_callParam.GetPeerUserId(), "WMCommand", data);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool GetStatisticsInfo(ref Statistics statistics)
		{
			SessionStatistics sessionStatistics = m_session?.GetStatistics();
			if (sessionStatistics == null || statistics == null)
				return false;
			// HasVideoSend is true only for a video call whose video is not paused. For example, a
			// video call after a successful PauseMyVideo reports false.
			statistics.Fill(sessionStatistics, m_isVideoCall && !m_isMyVideoPaused);
			return true;
		}

		/// <summary>
		/// Returns true once the request is handed to the session, before any result exists. It
		/// returns false only when there is no session.
		/// </summary>
		private bool Request(int action)
		{
			if (m_session == null)
				return false;
			m_session.Request(m_resultCallBackPtr, (IntPtr)action);
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool MuteMyAudio()
		{
			if (!Request(ActionMuteMyAudio))
				return false;
			m_isMyAudioMuted = true;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool UnmuteMyAudio()
		{
			if (!Request(ActionUnmuteMyAudio))
				return false;
			m_isMyAudioMuted = false;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsMyAudioMuted() => m_isMyAudioMuted;

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SilencePeerAudio([MarshalAs(UnmanagedType.U1)] bool silence)
		{
			if (m_session == null)
				return false;
			// Only the local flag changes; no request is sent to the session.
			m_isPeerAudioSilenced = silence;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPeerAudioSilenced() => m_isPeerAudioSilenced;

		[return: MarshalAs(UnmanagedType.U1)]
		public bool EnableVideoSend()
		{
			if (!Request(ActionEnableVideo))
				return false;
			// This flag also decides HasVideoSend in GetStatisticsInfo.
			m_isVideoCall = true;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool DisableVideoSend()
		{
			if (!Request(ActionDisableVideo))
				return false;
			m_isVideoCall = false;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool PauseMyVideo()
		{
			if (!Request(ActionPauseMyVideo))
				return false;
			m_isMyVideoPaused = true;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool ResumeMyVideo()
		{
			if (!Request(ActionResumeMyVideo))
				return false;
			m_isMyVideoPaused = false;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsMyVideoPaused() => m_isMyVideoPaused;

		public void SetNoiseSuppressor([MarshalAs(UnmanagedType.U1)] bool enable)
		{
			m_isNoiseSuppressorEnabled = enable;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetMyScreenShareCapturer(ScreenShareInfo pScreenShareInfo)
		{
			if (pScreenShareInfo == null)
				return false;
			// StartMyScreenShare fails until this has been called with a non-null value.
			m_screenShareCapturer = pScreenShareInfo;
			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool StartMyScreenShare(ScreenShareInfo pScreenShareInfo)
		{
			if (pScreenShareInfo == null || m_screenShareCapturer == null)
				return false;
			// The argument is checked only for null. The request itself carries just the action
			// code.
			return Request(ActionStartScreenShare);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool StopMyScreenShare()
		{
			return Request(ActionStopScreenShare);
		}

		public void StopScreenShareCapturer()
		{
			// After this, StartMyScreenShare returns false until a new capturer is set.
			m_screenShareCapturer = null;
		}

		/// <summary>Ends the session and frees the result handler and the callback it held.</summary>
		private unsafe void ReleaseNative()
		{
			if (m_session != null)
			{
				// Handlers come off before End, so nothing the session raises during or after End
				// reaches this object's events.
				m_session.WaitAnswer -= raise_OnCallWaitAnswerEvent;
				m_session.Verified -= OnSessionVerified;
				m_session.Connected -= OnSessionConnected;
				m_session.Disconnected -= OnSessionDisconnected;
				m_session.End();
				m_session = null;
			}
			if (m_resultHandler != null)
			{
				// The field is cleared before the block is freed, so code that checks
				// m_resultHandler for null treats the handler as gone.
				CallResultHandler* handler = m_resultHandler;
				m_resultHandler = null;
				Module1.FreeCallHandle((NativeBlock8B*)handler);
				NativeMemory.Free(handler);
			}
			// The IsAllocated check keeps a second ReleaseNative from freeing the handle again.
			if (gchCBFunction.IsAllocated)
				gchCBFunction.Free();
		}
	}
}
