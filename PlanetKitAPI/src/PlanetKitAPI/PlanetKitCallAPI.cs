/*
 * Wraps a native call as a managed class and turns call-state, video, hold, network, mute,
 * data-session, audio-description and screen-share notifications into .NET events. Each event has
 * a private multicast delegate field. Its add and remove accessors combine or remove handlers
 * while holding a lock on the instance. The raise methods and the public On... forwarders read
 * that field into a local and invoke it, and do nothing when no handler is attached. Native
 * objects are held as raw pointers: ResultCallBack forwards asynchronous results to the result
 * handler, and Dispose(true) hands cleanup to ReleaseNative. Camera background and filter requests
 * go to the VideoDeviceManager singleton, and a successful self-mute zeroes this user's entry in
 * the shared speaking list and republishes it.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using PlanetKit;

namespace PlanetKitAPI
{
	public partial class PlanetKitCallAPI : IPlanetKitScreenShare, IDisposable
	{
		/// <summary>
		/// Cdecl with a one-byte bool, so the native side must pass its result as a single byte;
		/// ResultCallBack has exactly this shape and can be wrapped as this delegate.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private unsafe delegate void ResultCallBackDelegate(void* pUserData, [MarshalAs(UnmanagedType.U1)] bool bResult);

		/// <summary>
		/// Handlers receive the class's own ConcurrentDictionary instance rather than a snapshot,
		/// so later writes to m_SpeakingList are visible to any handler that keeps the reference.
		/// </summary>
		public delegate void onAudioDescriptionUpdate(ConcurrentDictionary<string, uint> speakingList);

		public delegate void onCallConnect(CallConnectedParam pConnectedParam);

		public delegate void onCallDisconnect(CallDisconnectedParam pParam);

		public delegate void onCallPreperationFinished();

		public delegate void onCallVerified(CallVerifiedParam pVerifiedParam);

		public delegate void onCallWaitAnswer();

		public delegate void onDataSessionIncoming(uint nStreamId, EDataSessionType eType);

		/// <summary>
		/// The U1 marshaling on this and the other bool callbacks below means one byte per bool
		/// when the delegate crosses into native code.
		/// </summary>
		public delegate void onEnableVideoResult([MarshalAs(UnmanagedType.U1)] bool enableVideoResult);

		public delegate void onMuteRequest([MarshalAs(UnmanagedType.U1)] bool bEnableMute);

		public delegate void onNetworkReavailable([MarshalAs(UnmanagedType.U1)] bool bIsPeer);

		/// <summary>
		/// nDisconnectAfterSec is passed through unchanged, and bIsPeer tells handlers which side
		/// lost the network.
		/// </summary>
		public delegate void onNetworkUnavailable([MarshalAs(UnmanagedType.U1)] bool bIsPeer, int nDisconnectAfterSec);

		public delegate void onPauseMyVideoResult([MarshalAs(UnmanagedType.U1)] bool bResult);

		public delegate void onPeerHold(string szHoldReason);

		public delegate void onPeerMicMuted();

		public delegate void onPeerMicUnmuted();

		public delegate void onPeerUnhold();

		public delegate void onPeerVideoPaused(EVideoPauseReason eVideoPauseReason);

		public delegate void onPeerVideoResumed();

		public delegate void onResumeMyVideoResult([MarshalAs(UnmanagedType.U1)] bool bResult);

		public delegate void onShortDataReceived(ShortDataParam pShortDataParam);

		public delegate void onVideo(SVideoFrame pVideoFrame);

		public delegate void onVideoDisabledByPeer(EMediaDisabledReason eReason);

		public delegate void onVideoEnabledByPeerAndMyVideoPaused();

		/// <summary>
		/// Each m_on... field holds the invocation list behind one public event and stays null
		/// until a handler is added or after the last one is removed.
		/// </summary>
		private onCallConnect m_onCallConnect;

		private onCallWaitAnswer m_onCallWaitAnswer;

		private onCallVerified m_onCallVerified;

		private onCallPreperationFinished m_onCallPreperationFinished;

		private onCallDisconnect m_onCallDisconnect;

		private onPeerVideoPaused m_onPeerVideoPaused;

		private onPeerVideoResumed m_onPeerVideoResumed;

		private onShortDataReceived m_onShortDataReceived;

		private onEnableVideoResult m_onEnableVideoResult;

		private onVideoEnabledByPeerAndMyVideoPaused m_onVideoEnabledByPeerAndMyVideoPaused;

		private onVideoDisabledByPeer m_onVideoDisabledByPeer;

		private onPauseMyVideoResult m_onPauseMyVideoResult;

		private onResumeMyVideoResult m_onResumeMyVideoResult;

		private onPeerHold m_onPeerHold;

		private onPeerUnhold m_onPeerUnhold;

		private onNetworkUnavailable m_onNetworkUnavailable;

		private onNetworkReavailable m_onNetworkReavailable;

		private onPeerMicMuted m_onPeerMicMuted;

		private onPeerMicUnmuted m_onPeerMicUnmuted;

		private onMuteRequest m_onMuteRequest;

		private onDataSessionIncoming m_onDataSessionIncoming;

		private onAudioDescriptionUpdate m_onAudioDescriptionUpdate;

		private onVideo m_onVideo;

		/// <summary>
		/// These four fields back the IPlanetKitScreenShare events and use that interface's
		/// delegate types, not the ones declared above.
		/// </summary>
		private IPlanetKitScreenShare.onPeerStartScreenShare m_onPeerStartScreenShare;

		private IPlanetKitScreenShare.onPeerStopScreenShare m_onPeerStopScreenShare;

		private IPlanetKitScreenShare.onStartMyScreenShareResult m_onStartMyScreenShareResult;

		private IPlanetKitScreenShare.onStopMyScreenShareResult m_onStopMyScreenShareResult;

		private unsafe JoinLog* m_planetCall;

		private unsafe SendAudioStream* m_eventDelegate;

		private unsafe SendVideoStream* m_videoReceiverDelegate;

		/// <summary>
		/// ResultCallBack reads this pointer and drops the result when it is null.
		/// </summary>
		private unsafe CallResultHandler* m_resultHandler;

		private GCHandle gchCBFunction;

		private unsafe ScreenShareHandle* m_myScreenShareReceiver;

		private PlanetKitAPICallInitParam m_callParam;

		/// <summary>
		/// Written by SetBackgroundHideEffect before the device call, so it holds the requested
		/// style even when that call returns false.
		/// </summary>
		private BackgroundVirtualStyle m_CameraBgStyle;

		/// <summary>
		/// Keyed by the string that m_callParam.GetUserId returns, at least for the local user's
		/// entry that OnMuteMyAudioResult updates.
		/// </summary>
		private ConcurrentDictionary<string, uint> m_SpeakingList;

		/// <summary>
		/// Stored and returned as given; nothing in this class validates or uses it beyond that.
		/// </summary>
		private CameraInfo m_usingCamera;

		private unsafe SubgroupHandle* m_audioEffect;

		public void SetUsingCamera(CameraInfo cameraInfo)
		{
			m_usingCamera = cameraInfo;
		}

		public CameraInfo GetUsingCamera()
		{
			return m_usingCamera;
		}

		/// <summary>
		/// Synchronized accessors lock on this instance, so every add and remove across all events
		/// here is serialized. Delegate.Combine with a null field returns the new handler.
		/// Delegate.Remove drops the last matching entry and yields null when the list empties:
		/// adding handler A twice and removing it once leaves one A.
		/// </summary>
		public event onCallConnect OnCallConnectEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onCallConnect = (onCallConnect)Delegate.Combine(m_onCallConnect, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onCallConnect = (onCallConnect)Delegate.Remove(m_onCallConnect, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Copying the field to a local first means a concurrent remove that sets the field to null
		/// cannot cause a NullReferenceException between the null check and the call. Handlers run
		/// on the caller's thread, in the order they were added.
		/// </summary>
		[SpecialName]
		protected void raise_OnCallConnectEvent(CallConnectedParam value0)
		{
			onCallConnect s = m_onCallConnect;
			s?.Invoke(value0);
		}

		public event onCallWaitAnswer OnCallWaitAnswerEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onCallWaitAnswer = (onCallWaitAnswer)Delegate.Combine(m_onCallWaitAnswer, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onCallWaitAnswer = (onCallWaitAnswer)Delegate.Remove(m_onCallWaitAnswer, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Same copy-then-invoke pattern with no arguments; a missing handler is silently ignored.
		/// </summary>
		[SpecialName]
		protected void raise_OnCallWaitAnswerEvent()
		{
			onCallWaitAnswer s = m_onCallWaitAnswer;
			s?.Invoke();
		}

		public event onCallVerified OnCallVerifiedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onCallVerified = (onCallVerified)Delegate.Combine(m_onCallVerified, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onCallVerified = (onCallVerified)Delegate.Remove(m_onCallVerified, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The CallVerifiedParam object is passed to every handler as the same instance.
		/// </summary>
		[SpecialName]
		protected void raise_OnCallVerifiedEvent(CallVerifiedParam value0)
		{
			onCallVerified s = m_onCallVerified;
			s?.Invoke(value0);
		}

		public event onCallPreperationFinished OnCallPreperationFinishedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onCallPreperationFinished = (onCallPreperationFinished)Delegate.Combine(m_onCallPreperationFinished, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onCallPreperationFinished = (onCallPreperationFinished)Delegate.Remove(m_onCallPreperationFinished, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnCallPreperationFinishedEvent()
		{
			onCallPreperationFinished s = m_onCallPreperationFinished;
			s?.Invoke();
		}

		/// <summary>
		/// Disconnect handlers share the accessor lock with all other events, so a handler that
		/// adds or removes another handler on a different thread waits for the lock.
		/// </summary>
		public event onCallDisconnect OnCallDisconnectEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onCallDisconnect = (onCallDisconnect)Delegate.Combine(m_onCallDisconnect, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onCallDisconnect = (onCallDisconnect)Delegate.Remove(m_onCallDisconnect, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnCallDisconnectEvent(CallDisconnectedParam value0)
		{
			onCallDisconnect s = m_onCallDisconnect;
			s?.Invoke(value0);
		}

		public event onPeerVideoPaused OnPeerVideoPausedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerVideoPaused = (onPeerVideoPaused)Delegate.Combine(m_onPeerVideoPaused, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerVideoPaused = (onPeerVideoPaused)Delegate.Remove(m_onPeerVideoPaused, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The pause reason is forwarded unchanged.
		/// </summary>
		[SpecialName]
		protected void raise_OnPeerVideoPausedEvent(EVideoPauseReason value0)
		{
			onPeerVideoPaused s = m_onPeerVideoPaused;
			s?.Invoke(value0);
		}

		public event onPeerVideoResumed OnPeerVideoResumedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerVideoResumed = (onPeerVideoResumed)Delegate.Combine(m_onPeerVideoResumed, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerVideoResumed = (onPeerVideoResumed)Delegate.Remove(m_onPeerVideoResumed, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnPeerVideoResumedEvent()
		{
			onPeerVideoResumed s = m_onPeerVideoResumed;
			s?.Invoke();
		}

		public event onShortDataReceived OnShortDataReceivedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onShortDataReceived = (onShortDataReceived)Delegate.Combine(m_onShortDataReceived, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onShortDataReceived = (onShortDataReceived)Delegate.Remove(m_onShortDataReceived, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnShortDataReceivedEvent(ShortDataParam value0)
		{
			onShortDataReceived s = m_onShortDataReceived;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Public forwarder with the same effect as raise_OnEnableVideoResultEvent. It reads the
		/// field directly instead of calling that method, so an override of the raise method does
		/// not affect this path.
		/// </summary>
		public void OnEnableVideoResult([MarshalAs(UnmanagedType.U1)] bool bEnableVideoResult)
		{
			onEnableVideoResult s = m_onEnableVideoResult;
			s?.Invoke(bEnableVideoResult);
		}

		public event onEnableVideoResult OnEnableVideoResultEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onEnableVideoResult = (onEnableVideoResult)Delegate.Combine(m_onEnableVideoResult, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onEnableVideoResult = (onEnableVideoResult)Delegate.Remove(m_onEnableVideoResult, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Any thread may call this; no lock is taken, and the handlers attached when the field is
		/// read are the ones that run.
		/// </summary>
		[SpecialName]
		protected void raise_OnEnableVideoResultEvent([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			onEnableVideoResult s = m_onEnableVideoResult;
			s?.Invoke(value0);
		}

		public event onVideoEnabledByPeerAndMyVideoPaused OnVideoEnabledByPeerAndMyVideoPausedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onVideoEnabledByPeerAndMyVideoPaused = (onVideoEnabledByPeerAndMyVideoPaused)Delegate.Combine(m_onVideoEnabledByPeerAndMyVideoPaused, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onVideoEnabledByPeerAndMyVideoPaused = (onVideoEnabledByPeerAndMyVideoPaused)Delegate.Remove(m_onVideoEnabledByPeerAndMyVideoPaused, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnVideoEnabledByPeerAndMyVideoPausedEvent()
		{
			onVideoEnabledByPeerAndMyVideoPaused s = m_onVideoEnabledByPeerAndMyVideoPaused;
			s?.Invoke();
		}

		public event onVideoDisabledByPeer OnVideoDisabledByPeerEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onVideoDisabledByPeer = (onVideoDisabledByPeer)Delegate.Combine(m_onVideoDisabledByPeer, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onVideoDisabledByPeer = (onVideoDisabledByPeer)Delegate.Remove(m_onVideoDisabledByPeer, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnVideoDisabledByPeerEvent(EMediaDisabledReason value0)
		{
			onVideoDisabledByPeer s = m_onVideoDisabledByPeer;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Like OnEnableVideoResult, this bypasses raise_OnPauseMyVideoResultEvent and invokes the
		/// field's current list directly.
		/// </summary>
		public void OnPauseMyVideoResult([MarshalAs(UnmanagedType.U1)] bool bResult)
		{
			onPauseMyVideoResult s = m_onPauseMyVideoResult;
			s?.Invoke(bResult);
		}

		public event onPauseMyVideoResult OnPauseMyVideoResultEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPauseMyVideoResult = (onPauseMyVideoResult)Delegate.Combine(m_onPauseMyVideoResult, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPauseMyVideoResult = (onPauseMyVideoResult)Delegate.Remove(m_onPauseMyVideoResult, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnPauseMyVideoResultEvent([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			onPauseMyVideoResult s = m_onPauseMyVideoResult;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Also a direct forwarder; raise_OnResumeMyVideoResultEvent below does the same work.
		/// </summary>
		public void OnResumeMyVideoResult([MarshalAs(UnmanagedType.U1)] bool bResult)
		{
			onResumeMyVideoResult s = m_onResumeMyVideoResult;
			s?.Invoke(bResult);
		}

		public event onResumeMyVideoResult OnResumeMyVideoResultEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onResumeMyVideoResult = (onResumeMyVideoResult)Delegate.Combine(m_onResumeMyVideoResult, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onResumeMyVideoResult = (onResumeMyVideoResult)Delegate.Remove(m_onResumeMyVideoResult, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnResumeMyVideoResultEvent([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			onResumeMyVideoResult s = m_onResumeMyVideoResult;
			s?.Invoke(value0);
		}

		public event onPeerHold OnPeerHoldEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerHold = (onPeerHold)Delegate.Combine(m_onPeerHold, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerHold = (onPeerHold)Delegate.Remove(m_onPeerHold, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The hold reason string goes to handlers as received, including null.
		/// </summary>
		[SpecialName]
		protected void raise_OnPeerHoldEvent(string value0)
		{
			onPeerHold s = m_onPeerHold;
			s?.Invoke(value0);
		}

		public event onPeerUnhold OnPeerUnholdEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerUnhold = (onPeerUnhold)Delegate.Combine(m_onPeerUnhold, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerUnhold = (onPeerUnhold)Delegate.Remove(m_onPeerUnhold, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnPeerUnholdEvent()
		{
			onPeerUnhold s = m_onPeerUnhold;
			s?.Invoke();
		}

		public event onNetworkUnavailable OnNetworkUnavailableEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onNetworkUnavailable = (onNetworkUnavailable)Delegate.Combine(m_onNetworkUnavailable, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onNetworkUnavailable = (onNetworkUnavailable)Delegate.Remove(m_onNetworkUnavailable, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// value0 is the bIsPeer flag and value1 the seconds-until-disconnect count, in the same
		/// order as the delegate declaration.
		/// </summary>
		[SpecialName]
		protected void raise_OnNetworkUnavailableEvent([MarshalAs(UnmanagedType.U1)] bool value0, int value1)
		{
			onNetworkUnavailable s = m_onNetworkUnavailable;
			s?.Invoke(value0, value1);
		}

		public event onNetworkReavailable OnNetworkReavailableEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onNetworkReavailable = (onNetworkReavailable)Delegate.Combine(m_onNetworkReavailable, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onNetworkReavailable = (onNetworkReavailable)Delegate.Remove(m_onNetworkReavailable, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnNetworkReavailableEvent([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			onNetworkReavailable s = m_onNetworkReavailable;
			s?.Invoke(value0);
		}

		public event onPeerMicMuted OnPeerMicMutedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerMicMuted = (onPeerMicMuted)Delegate.Combine(m_onPeerMicMuted, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerMicMuted = (onPeerMicMuted)Delegate.Remove(m_onPeerMicMuted, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnPeerMicMutedEvent()
		{
			onPeerMicMuted s = m_onPeerMicMuted;
			s?.Invoke();
		}

		public event onPeerMicUnmuted OnPeerMicUnmutedEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerMicUnmuted = (onPeerMicUnmuted)Delegate.Combine(m_onPeerMicUnmuted, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerMicUnmuted = (onPeerMicUnmuted)Delegate.Remove(m_onPeerMicUnmuted, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnPeerMicUnmutedEvent()
		{
			onPeerMicUnmuted s = m_onPeerMicUnmuted;
			s?.Invoke();
		}

		public event onMuteRequest OnMuteRequestEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onMuteRequest = (onMuteRequest)Delegate.Combine(m_onMuteRequest, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onMuteRequest = (onMuteRequest)Delegate.Remove(m_onMuteRequest, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnMuteRequestEvent([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			onMuteRequest s = m_onMuteRequest;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Converts PlanetKit.EDataSessionType to this namespace's EDataSessionType through its
		/// integer value. This relies on the two enums sharing numbers: a native value of 2 becomes
		/// whichever local member is 2, even if that member has a different name.
		/// </summary>
		public void OnDataSessionIncoming(uint nStreamId, PlanetKit.EDataSessionType eType)
		{
			onDataSessionIncoming s = m_onDataSessionIncoming;
			s?.Invoke(nStreamId, (EDataSessionType)(int)eType);
		}

		public event onDataSessionIncoming OnDataSessionIncomingEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onDataSessionIncoming = (onDataSessionIncoming)Delegate.Combine(m_onDataSessionIncoming, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onDataSessionIncoming = (onDataSessionIncoming)Delegate.Remove(m_onDataSessionIncoming, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected void raise_OnDataSessionIncomingEvent(uint value0, EDataSessionType value1)
		{
			onDataSessionIncoming s = m_onDataSessionIncoming;
			s?.Invoke(value0, value1);
		}

		public event onAudioDescriptionUpdate OnAudioDescriptionUpdateEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onAudioDescriptionUpdate = (onAudioDescriptionUpdate)Delegate.Combine(m_onAudioDescriptionUpdate, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onAudioDescriptionUpdate = (onAudioDescriptionUpdate)Delegate.Remove(m_onAudioDescriptionUpdate, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Handlers get the live dictionary. OnMuteMyAudioResult passes m_SpeakingList itself here.
		/// </summary>
		[SpecialName]
		protected void raise_OnAudioDescriptionUpdateEvent(ConcurrentDictionary<string, uint> value0)
		{
			onAudioDescriptionUpdate s = m_onAudioDescriptionUpdate;
			s?.Invoke(value0);
		}

		public event onVideo OnVideoEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onVideo = (onVideo)Delegate.Combine(m_onVideo, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onVideo = (onVideo)Delegate.Remove(m_onVideo, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// SVideoFrame is handed over as received for every frame; handlers run inline on the
		/// calling thread, so slow work here slows the caller.
		/// </summary>
		[SpecialName]
		protected void raise_OnVideoEvent(SVideoFrame value0)
		{
			onVideo s = m_onVideo;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Records the style first and then asks the VideoDeviceManager singleton to apply it. The
		/// returned bool comes straight from that call. KeepAlive keeps this instance reachable
		/// until the device call has returned.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool SetBackgroundHideEffect(BackgroundVirtualStyle type, string path, [MarshalAs(UnmanagedType.U1)] bool isMirror)
		{
			m_CameraBgStyle = type;
			bool result = VideoDeviceManager.GetInstance().SetBackgroundHideEffect(type, path, isMirror);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Unlike the background effect, the filter choice is not stored on this instance.
		/// </summary>
		public void SetFilter(FilterStyle type, string path)
		{
			VideoDeviceManager.GetInstance().SetFilter(type, path);
			GC.KeepAlive(this);
		}

		public virtual event IPlanetKitScreenShare.onPeerStartScreenShare OnPeerStartScreenShareEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerStartScreenShare = (IPlanetKitScreenShare.onPeerStartScreenShare)Delegate.Combine(m_onPeerStartScreenShare, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerStartScreenShare = (IPlanetKitScreenShare.onPeerStartScreenShare)Delegate.Remove(m_onPeerStartScreenShare, value);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Virtual, so a derived class can intercept peer screen-share notifications. UserId
		/// identifies the peer.
		/// </summary>
		[SpecialName]
		protected virtual void raise_OnPeerStartScreenShareEvent(UserId value0)
		{
			IPlanetKitScreenShare.onPeerStartScreenShare s = m_onPeerStartScreenShare;
			s?.Invoke(value0);
		}

		public virtual event IPlanetKitScreenShare.onPeerStopScreenShare OnPeerStopScreenShareEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onPeerStopScreenShare = (IPlanetKitScreenShare.onPeerStopScreenShare)Delegate.Combine(m_onPeerStopScreenShare, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onPeerStopScreenShare = (IPlanetKitScreenShare.onPeerStopScreenShare)Delegate.Remove(m_onPeerStopScreenShare, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected virtual void raise_OnPeerStopScreenShareEvent(UserId value0)
		{
			IPlanetKitScreenShare.onPeerStopScreenShare s = m_onPeerStopScreenShare;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Goes through the virtual raise method, so an override of
		/// raise_OnStartMyScreenShareResultEvent also changes what this public entry point does.
		/// </summary>
		public void OnStartMyScreenShareResult([MarshalAs(UnmanagedType.U1)] bool bResult)
		{
			raise_OnStartMyScreenShareResultEvent(value0: bResult);
		}

		public virtual event IPlanetKitScreenShare.onStartMyScreenShareResult OnStartMyScreenShareResultEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onStartMyScreenShareResult = (IPlanetKitScreenShare.onStartMyScreenShareResult)Delegate.Combine(m_onStartMyScreenShareResult, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onStartMyScreenShareResult = (IPlanetKitScreenShare.onStartMyScreenShareResult)Delegate.Remove(m_onStartMyScreenShareResult, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected virtual void raise_OnStartMyScreenShareResultEvent([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			IPlanetKitScreenShare.onStartMyScreenShareResult s = m_onStartMyScreenShareResult;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Same routing as OnStartMyScreenShareResult, through the overridable raise method.
		/// </summary>
		public void OnStopMyScreenShareResult([MarshalAs(UnmanagedType.U1)] bool bResult)
		{
			raise_OnStopMyScreenShareResultEvent(value0: bResult);
		}

		public virtual event IPlanetKitScreenShare.onStopMyScreenShareResult OnStopMyScreenShareResultEvent
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				m_onStopMyScreenShareResult = (IPlanetKitScreenShare.onStopMyScreenShareResult)Delegate.Combine(m_onStopMyScreenShareResult, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				m_onStopMyScreenShareResult = (IPlanetKitScreenShare.onStopMyScreenShareResult)Delegate.Remove(m_onStopMyScreenShareResult, value);
				GC.KeepAlive(this);
			}
		}

		[SpecialName]
		protected virtual void raise_OnStopMyScreenShareResultEvent([MarshalAs(UnmanagedType.U1)] bool value0)
		{
			IPlanetKitScreenShare.onStopMyScreenShareResult s = m_onStopMyScreenShareResult;
			s?.Invoke(value0);
		}

		/// <summary>
		/// Only a successful mute changes anything. If the local user already has an entry, its
		/// value is set to 0; a missing entry is not added. The whole dictionary is then pushed to
		/// OnAudioDescriptionUpdate handlers. Example: with entries {me: 40, peer: 12}, a true
		/// result leaves {me: 0, peer: 12} and handlers receive that instance. A false result does
		/// nothing and raises no event.
		/// </summary>
		public void OnMuteMyAudioResult([MarshalAs(UnmanagedType.U1)] bool bResult)
		{
			if (bResult)
			{
				if (m_SpeakingList.ContainsKey(m_callParam.GetUserId()))
				{
					m_SpeakingList[m_callParam.GetUserId()] = 0u;
				}
				ConcurrentDictionary<string, uint> d = m_SpeakingList;
				m_onAudioDescriptionUpdate?.Invoke(d);
			}
		}

		/// <summary>
		/// Forwards the native result and its pUserData unchanged to Module1.DispatchCallResult
		/// when a result handler exists. KeepAlive prevents this instance from being collected
		/// while the dispatch is still running.
		/// </summary>
		private unsafe void ResultCallBack(void* pUserData, [MarshalAs(UnmanagedType.U1)] bool bResult)
		{
			CallResultHandler* ptr = m_resultHandler;
			if (ptr != null)
			{
				Module1.DispatchCallResult(ptr, pUserData, bResult);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Native cleanup runs only on the explicit path (disposing true). A call with false does
		/// nothing in this class.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				ReleaseNative();
			}
		}

		/// <summary>
		/// Suppresses finalization after the native release, so a later finalizer does not call
		/// Dispose(false) on this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
