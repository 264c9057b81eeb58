/*
 * Holds the managed side of a conference object's event plumbing: public events, the delegate
 * fields behind them, and raise methods that invoke those fields. Subscribers attach through event
 * accessors that take the instance lock and publish a new invocation list with a compare-and-swap
 * loop. The protected raise_ methods and a set of public On...Result methods read the same fields
 * at call time and invoke the stored list synchronously on the calling thread. The four
 * screen-share members come from IPlanetKitScreenShare and are virtual, so a subclass can change
 * how they fire. The class also keeps native pointers, GCHandle slots and a few managed values,
 * forwards background and filter settings to VideoDeviceManager, relays native results through
 * ResultCallBack, and calls Destroy when disposed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using PlanetKitAPI;
using PlanetKit;

namespace PlanetKitAPI
{
    public partial class PlanetKitConferenceAPI : IPlanetKitScreenShare, IDisposable
    {
        /// <summary>
        /// Fires every handler attached through OnConferenceConnectEvent, on the calling thread and
        /// in the order they were added; while nothing is attached the field is null and the call
        /// returns without effect.
        /// </summary>
        protected void raise_OnConferenceConnectEvent()
        {
            // The field is read once into a local, so a handler removed on another thread between
            // the null test and the call cannot make the invoked value null; the snapshot taken
            // here is what runs, even if the list changes meanwhile.
            onConferenceConnect ls = m_onConferenceConnect;
            onConferenceConnect callbackListener;
            // Null means no subscriber: the remove accessor stores null once the last handler
            // goes, for example Remove(A, A) yields null.
            if (ls != null)
            {
                callbackListener = ls;
                // A multicast call runs each handler in turn; if one throws, the handlers after it
                // are skipped and the exception reaches whoever called this raise method.
                callbackListener();
            }
        }

        /// <summary>
        /// The disconnect argument goes to the handlers exactly as received, with no check or
        /// conversion in between.
        /// </summary>
        protected void raise_OnConferenceDisconnectEvent(ConferenceDisconnectedParam value0)
        {
            // Reading the field into ls before testing it keeps the null test and the invocation
            // acting on one and the same delegate value.
            onConferenceDisconnect ls = m_onConferenceDisconnect;
            onConferenceDisconnect callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Delivers a peer-list change to OnPeerListUpdateEvent subscribers; handlers run
        /// synchronously, so a slow handler holds up the caller until it returns.
        /// </summary>
        protected void raise_OnPeerListUpdateEvent(ConferencePeerUpdateParam value0)
        {
            onPeerListUpdate ls = m_onPeerListUpdate;
            onPeerListUpdate callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Fan-out for OnPeerVideoUpdateEvent; it returns without effect while m_onPeerVideoUpdate
        /// is null.
        /// </summary>
        protected void raise_OnPeerVideoUpdateEvent(ConferenceVideoUpdateParam value0)
        {
            onPeerVideoUpdate ls = m_onPeerVideoUpdate;
            onPeerVideoUpdate callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// value0 is the frame and value1 the UserId it belongs to, in the (pVideoFrame, userId)
        /// order the onVideo delegate declares.
        /// </summary>
        protected void raise_OnVideoEvent(SVideoFrame value0, UserId value1)
        {
            onVideo ls = m_onVideo;
            onVideo callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0, value1);
            }
        }

        /// <summary>
        /// Passes the short-data parameter to OnShortDataReceivedEvent subscribers; the list
        /// invoked is the one stored at the moment of the read, so a handler added during the call
        /// is not run this time.
        /// </summary>
        protected void raise_OnShortDataReceivedEvent(ShortDataParam value0)
        {
            onShortDataReceived ls = m_onShortDataReceived;
            onShortDataReceived callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// List&lt;Peer&gt; is a reference type, so every handler receives the same list object and
        /// any change one handler makes to it is visible to the handlers after it and to the
        /// caller.
        /// </summary>
        protected void raise_OnPeersMicMutedEvent(List<Peer> value0)
        {
            onPeersMicMuted ls = m_onPeersMicMuted;
            onPeersMicMuted callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Reads its own field, m_onPeersMicUnmuted, so handlers attached to OnPeersMicMutedEvent
        /// are not called from here.
        /// </summary>
        protected void raise_OnPeersMicUnmutedEvent(List<Peer> value0)
        {
            onPeersMicUnmuted ls = m_onPeersMicUnmuted;
            onPeersMicUnmuted callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Reads m_onMuteRequest, the field behind OnMuteRequestEvent whose delegate type is
        /// OnMuteRequestResult; value0 is the peer and value1 maps to bEnableMute.
        /// </summary>
        protected void raise_OnMuteRequestEvent(Peer value0, bool value1)
        {
            OnMuteRequestResult ls = m_onMuteRequest;
            OnMuteRequestResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0, value1);
            }
        }

        /// <summary>
        /// The dictionary reaches each handler by reference and has the same type as
        /// m_SpeakingList; ConcurrentDictionary allows reads while other threads write, though
        /// enumerating it is not a fixed snapshot.
        /// </summary>
        protected void raise_OnAudioDescriptionUpdateEvent(ConcurrentDictionary<string, uint> value0)
        {
            onAudioDescriptionUpdate ls = m_onAudioDescriptionUpdate;
            onAudioDescriptionUpdate callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Takes no argument, so handlers learn only that an audio group change was signalled and
        /// must look up any details themselves.
        /// </summary>
        protected void raise_OnAudioGroupUpdateEvent()
        {
            onAudioGroupUpdate ls = m_onAudioGroupUpdate;
            onAudioGroupUpdate callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener();
            }
        }

        /// <summary>
        /// The string goes to OnPeerSetRoomSharedContentsEvent handlers as is; null or empty values
        /// are not filtered.
        /// </summary>
        protected void raise_OnPeerSetRoomSharedContentsEvent(string value0)
        {
            onPeerSetRoomSharedContents ls = m_onPeerSetRoomSharedContents;
            onPeerSetRoomSharedContents callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// value0 is the success flag and value1 the userData string, in the order the
        /// onSubscribeSubGroupResult delegate declares.
        /// </summary>
        protected void raise_OnSubscribeSubGroupResultEvent(bool value0, string value1)
        {
            onSubscribeSubGroupResult ls = m_onSubscribeSubGroupResult;
            onSubscribeSubGroupResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0, value1);
            }
        }

        /// <summary>
        /// Mirror of the subscribe result for unsubscribing, reading m_onUnSubscribeSubGroupResult
        /// with the same (result, userData) argument order.
        /// </summary>
        protected void raise_OnUnSubscribeSubGroupResultEvent(bool value0, string value1)
        {
            onUnSubscribeSubGroupResult ls = m_onUnSubscribeSubGroupResult;
            onUnSubscribeSubGroupResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0, value1);
            }
        }

        /// <summary>
        /// Public entry that reads and invokes m_onAudioTagSubGroupResult itself instead of calling
        /// raise_OnAudioTagSubGroupResultEvent; both reach the same handlers with the same bool.
        /// </summary>
        public void OnAudioTagSubGroupResult(bool bResult)
        {
            onAudioTagSubGroupResult ls = m_onAudioTagSubGroupResult;
            onAudioTagSubGroupResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Protected counterpart of OnAudioTagSubGroupResult; both read the field at call time, so
        /// a handler added between two calls is seen only by the second.
        /// </summary>
        protected void raise_OnAudioTagSubGroupResultEvent(bool value0)
        {
            onAudioTagSubGroupResult ls = m_onAudioTagSubGroupResult;
            onAudioTagSubGroupResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Public result entry that invokes OnAudioSendChangeSubGroupResultEvent handlers directly
        /// with bResult; it has no guard against a handler throwing, so the exception surfaces to
        /// the caller.
        /// </summary>
        public void OnAudioSendChangeSubGroupResult(bool bResult)
        {
            onAudioSendChangeSubGroupResult ls = m_onAudioSendChangeSubGroupResult;
            onAudioSendChangeSubGroupResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Same handler list and behavior as OnAudioSendChangeSubGroupResult, reachable only from
        /// this class or a subclass.
        /// </summary>
        protected void raise_OnAudioSendChangeSubGroupResultEvent(bool value0)
        {
            onAudioSendChangeSubGroupResult ls = m_onAudioSendChangeSubGroupResult;
            onAudioSendChangeSubGroupResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Hands the main-room send-change outcome to subscribers of
        /// OnAudioSendChangeMainRoomResultEvent; with none attached the bool is dropped.
        /// </summary>
        public void OnAudioSendChangeMainRoomResult(bool bResult)
        {
            onAudioSendChangeMainRoomResult ls = m_onAudioSendChangeMainRoomResult;
            onAudioSendChangeMainRoomResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Protected route to the same m_onAudioSendChangeMainRoomResult list as the public method
        /// above.
        /// </summary>
        protected void raise_OnAudioSendChangeMainRoomResultEvent(bool value0)
        {
            onAudioSendChangeMainRoomResult ls = m_onAudioSendChangeMainRoomResult;
            onAudioSendChangeMainRoomResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Despite the On prefix this is a caller-invoked method: it runs the
        /// OnEnableSubGroupAutoVolumeControlEvent handlers with bResult.
        /// </summary>
        public void OnEnableSubGroupAutoVolumeControl(bool bResult)
        {
            onEnableSubGroupAutoVolumeControl ls = m_onEnableSubGroupAutoVolumeControl;
            onEnableSubGroupAutoVolumeControl callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Same field and behavior as OnEnableSubGroupAutoVolumeControl, for use inside the class
        /// hierarchy.
        /// </summary>
        protected void raise_OnEnableSubGroupAutoVolumeControlEvent(bool value0)
        {
            onEnableSubGroupAutoVolumeControl ls = m_onEnableSubGroupAutoVolumeControl;
            onEnableSubGroupAutoVolumeControl callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Runs the OnDisableSubGroupAutoVolumeControlEvent handlers; the enable and disable
        /// results are kept in separate fields, so subscribing to one does not deliver the other.
        /// </summary>
        public void OnDisableSubGroupAutoVolumeControl(bool bResult)
        {
            onDisableSubGroupAutoVolumeControl ls = m_onDisableSubGroupAutoVolumeControl;
            onDisableSubGroupAutoVolumeControl callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Protected route to m_onDisableSubGroupAutoVolumeControl with the same
        /// snapshot-then-invoke steps as the public method.
        /// </summary>
        protected void raise_OnDisableSubGroupAutoVolumeControlEvent(bool value0)
        {
            onDisableSubGroupAutoVolumeControl ls = m_onDisableSubGroupAutoVolumeControl;
            onDisableSubGroupAutoVolumeControl callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Reports the outcome of setting shared room contents to
        /// OnSetRoomSharedContentsResultEvent handlers; the contents themselves arrive through a
        /// different event, OnPeerSetRoomSharedContentsEvent.
        /// </summary>
        public void OnSetRoomSharedContentsResult(bool bResult)
        {
            onSetRoomSharedContentsResult ls = m_onSetRoomSharedContentsResult;
            onSetRoomSharedContentsResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Protected route to the same handlers as OnSetRoomSharedContentsResult.
        /// </summary>
        protected void raise_OnSetRoomSharedContentsResultEvent(bool value0)
        {
            onSetRoomSharedContentsResult ls = m_onSetRoomSharedContentsResult;
            onSetRoomSharedContentsResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Passes bEnableVideoResult to OnEnableVideoResultEvent subscribers on the calling thread.
        /// </summary>
        public void OnEnableVideoResult(bool bEnableVideoResult)
        {
            onEnableVideoResult ls = m_onEnableVideoResult;
            onEnableVideoResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bEnableVideoResult);
            }
        }

        /// <summary>
        /// Same list as OnEnableVideoResult, invoked through the protected path.
        /// </summary>
        protected void raise_OnEnableVideoResultEvent(bool value0)
        {
            onEnableVideoResult ls = m_onEnableVideoResult;
            onEnableVideoResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Runs OnPauseMyVideoResultEvent handlers; pause and resume outcomes travel through
        /// separate fields and events.
        /// </summary>
        public void OnPauseMyVideoResult(bool bResult)
        {
            onPauseMyVideoResult ls = m_onPauseMyVideoResult;
            onPauseMyVideoResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Protected route to m_onPauseMyVideoResult.
        /// </summary>
        protected void raise_OnPauseMyVideoResultEvent(bool value0)
        {
            onPauseMyVideoResult ls = m_onPauseMyVideoResult;
            onPauseMyVideoResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Runs OnResumeMyVideoResultEvent handlers with bResult.
        /// </summary>
        public void OnResumeMyVideoResult(bool bResult)
        {
            onResumeMyVideoResult ls = m_onResumeMyVideoResult;
            onResumeMyVideoResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(bResult);
            }
        }

        /// <summary>
        /// Protected route to m_onResumeMyVideoResult with identical behavior.
        /// </summary>
        protected void raise_OnResumeMyVideoResultEvent(bool value0)
        {
            onResumeMyVideoResult ls = m_onResumeMyVideoResult;
            onResumeMyVideoResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Virtual, unlike the conference-only raise methods, so a subclass can change how
        /// IPlanetKitScreenShare peer-start notices are delivered; the base version invokes
        /// m_onPeerStartScreenShare with the peer's UserId.
        /// </summary>
        protected virtual void raise_OnPeerStartScreenShareEvent(UserId value0)
        {
            IPlanetKitScreenShare.onPeerStartScreenShare ls = m_onPeerStartScreenShare;
            IPlanetKitScreenShare.onPeerStartScreenShare callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Base delivery of a peer's screen-share stop; an override that does not call this base
        /// method keeps OnPeerStopScreenShareEvent handlers from running.
        /// </summary>
        protected virtual void raise_OnPeerStopScreenShareEvent(UserId value0)
        {
            IPlanetKitScreenShare.onPeerStopScreenShare ls = m_onPeerStopScreenShare;
            IPlanetKitScreenShare.onPeerStopScreenShare callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Unlike the audio and video On...Result methods, this one goes through the virtual raise
        /// method, so an override of raise_OnStartMyScreenShareResultEvent also applies to results
        /// entering here.
        /// </summary>
        public void OnStartMyScreenShareResult(bool bResult)
        {
            raise_OnStartMyScreenShareResultEvent(bResult);
        }

        /// <summary>
        /// Base behavior invokes the list stored behind OnStartMyScreenShareResultEvent; null means
        /// the result is dropped.
        /// </summary>
        protected virtual void raise_OnStartMyScreenShareResultEvent(bool value0)
        {
            IPlanetKitScreenShare.onStartMyScreenShareResult ls = m_onStartMyScreenShareResult;
            IPlanetKitScreenShare.onStartMyScreenShareResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Forwards to the virtual raise method, so the stop result follows any override a subclass
        /// provides.
        /// </summary>
        public void OnStopMyScreenShareResult(bool bResult)
        {
            raise_OnStopMyScreenShareResultEvent(bResult);
        }

        /// <summary>
        /// Base behavior invokes m_onStopMyScreenShareResult with the stop outcome.
        /// </summary>
        protected virtual void raise_OnStopMyScreenShareResultEvent(bool value0)
        {
            IPlanetKitScreenShare.onStopMyScreenShareResult ls = m_onStopMyScreenShareResult;
            IPlanetKitScreenShare.onStopMyScreenShareResult callbackListener;
            if (ls != null)
            {
                callbackListener = ls;
                callbackListener(value0);
            }
        }

        /// <summary>
        /// Stores the value without validation or any device call; GetUsingCamera returns whatever
        /// was stored last, or the field's default before any call.
        /// </summary>
        public void SetUsingCamera(CameraInfo cameraInfo)
        {
            m_usingCamera = cameraInfo;
        }

        public CameraInfo GetUsingCamera()
        {
            return m_usingCamera;
        }

        /// <summary>
        /// Forwards to the object VideoDeviceManager.GetInstance returns and hands its bool
        /// straight back; this class keeps no record of the chosen style, path or mirror flag.
        /// </summary>
        public bool SetBackgroundHideEffect(BackgroundVirtualStyle type, string path, bool isMirror)
        {
            return VideoDeviceManager.GetInstance().SetBackgroundHideEffect(type, path, isMirror);
        }

        /// <summary>
        /// Same forwarding as SetBackgroundHideEffect, but the callee's outcome is not returned, so
        /// a caller cannot tell from here whether the filter took effect.
        /// </summary>
        public void SetFilter(FilterStyle type, string path)
        {
            VideoDeviceManager.GetInstance().SetFilter(type, path);
        }

        /// <summary>
        /// Signature matches ResultCallBackDelegate (void*, bool); it hands the opaque pUserData
        /// pointer and the result, along with m_resultHandler, to Module1.DispatchConferenceResult.
        /// </summary>
        private unsafe void ResultCallBack(void* pUserData, bool bResult)
        {
            // The handler pointer is read into a local once, so the null test and the dispatch see
            // the same value.
            ConferenceResultHandler* resultHandler = m_resultHandler;
            // With no handler pointer stored, the result is dropped without any report.
            if (resultHandler != null)
            {
                Module1.DispatchConferenceResult(resultHandler, pUserData, bResult);
            }
        }

        /// <summary>
        /// Dispose(true) runs the managed cleanup path, then SuppressFinalize removes the object
        /// from the finalization queue so the runtime does not finalize it later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Destroy is reached only when disposing is true; a call with false does nothing in this
        /// class, and an override should call this base method to keep Destroy on the disposing
        /// path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Destroy();
            }
        }

        /// <summary>
        /// Native-callable shape for results: Cdecl calling convention, with the bool marshalled as
        /// one byte (U1), zero meaning false, instead of the default four-byte BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void ResultCallBackDelegate(void* pUserData, [MarshalAs(UnmanagedType.U1)] bool bResult);

        /// <summary>
        /// Native subscribe-result shape, in order: a BufferFrame pointer, a one-byte success flag,
        /// an ESubgroupSubscribeFailReason value and an opaque userData pointer, all Cdecl.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void SubscribeResultCallBackDelegate(BufferFrame* buffer, [MarshalAs(UnmanagedType.U1)] bool result, ESubgroupSubscribeFailReason failReason, void* userData);

        /// <summary>
        /// Same layout as the subscribe delegate except the reason type is
        /// ESubgroupUnsubscribeFailReason.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private unsafe delegate void UnsubscribeResultCallBackDelegate(BufferFrame* buffer, [MarshalAs(UnmanagedType.U1)] bool result, ESubgroupUnsubscribeFailReason failReason, void* userData);

        /// <summary>
        /// Delegate types for the public events below; each event's backing field has the matching
        /// type, and the raise_ method with the same stem invokes it.
        /// </summary>
        public delegate void onConferenceConnect();

        public delegate void onConferenceDisconnect(ConferenceDisconnectedParam pParam);

        public delegate void onPeerListUpdate(ConferencePeerUpdateParam pParam);

        public delegate void onPeerVideoUpdate(ConferenceVideoUpdateParam pParam);

        /// <summary>
        /// Two-argument callback; OnVideoEvent handlers must accept the frame first and the UserId
        /// second.
        /// </summary>
        public delegate void onVideo(SVideoFrame pVideoFrame, UserId userId);

        public delegate void onShortDataReceived(ShortDataParam pShortDataParam);

        /// <summary>
        /// Muted and unmuted use separate delegate types with the same List&lt;Peer&gt; shape, so
        /// one handler method can be attached to both events.
        /// </summary>
        public delegate void onPeersMicMuted(List<Peer> peerList);

        public delegate void onPeersMicUnmuted(List<Peer> peerList);

        /// <summary>
        /// This delegate type backs OnMuteRequestEvent and m_onMuteRequest; the type name differs
        /// from the event and field names.
        /// </summary>
        public delegate void OnMuteRequestResult(Peer peer, bool bEnableMute);

        /// <summary>
        /// Handlers receive a ConcurrentDictionary keyed by string with uint values.
        /// </summary>
        public delegate void onAudioDescriptionUpdate(ConcurrentDictionary<string, uint> speakingList);

        public delegate void onAudioGroupUpdate();

        /// <summary>
        /// userData is a string here, while the native subscribe delegate carries a void* userData.
        /// </summary>
        public delegate void onSubscribeSubGroupResult(bool result, string userData);

        public delegate void onUnSubscribeSubGroupResult(bool result, string userData);

        public delegate void onAudioTagSubGroupResult(bool result);

        public delegate void onAudioSendChangeSubGroupResult(bool result);

        public delegate void onAudioSendChangeMainRoomResult(bool result);

        public delegate void onEnableSubGroupAutoVolumeControl(bool result);

        public delegate void onDisableSubGroupAutoVolumeControl(bool result);

        /// <summary>
        /// Carries the shared contents as a string; its result counterpart,
        /// onSetRoomSharedContentsResult, carries only a bool.
        /// </summary>
        public delegate void onPeerSetRoomSharedContents(string data);

        public delegate void onSetRoomSharedContentsResult(bool result);

        public delegate void onEnableVideoResult(bool enableVideoResult);

        public delegate void onPauseMyVideoResult(bool bResult);

        public delegate void onResumeMyVideoResult(bool bResult);

        /// <summary>
        /// Virtual event for IPlanetKitScreenShare; both accessors lock the instance and publish a
        /// new invocation list with a compare-and-swap loop.
        /// </summary>
        public virtual event IPlanetKitScreenShare.onPeerStartScreenShare OnPeerStartScreenShareEvent
        {
            // MethodImplOptions.Synchronized makes the accessor take a lock on this instance, so
            // add and remove calls on the same object run one at a time.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Snapshot of the current invocation list; null when nothing is attached.
                IPlanetKitScreenShare.onPeerStartScreenShare onPeerStartScreenShare = this.m_onPeerStartScreenShare;
                IPlanetKitScreenShare.onPeerStartScreenShare left;
                do
                {
                    left = onPeerStartScreenShare;
                    // Delegate.Combine builds a new delegate and never alters the stored one, so a
                    // raise method holding the old snapshot keeps invoking the old list.
                    // Combine(null, A) gives A, and Combine(A, null) gives A.
                    IPlanetKitScreenShare.onPeerStartScreenShare value2 = (IPlanetKitScreenShare.onPeerStartScreenShare)Delegate.Combine(left, value);
                    // CompareExchange writes value2 only if the field still equals left and
                    // returns what it found. Trace: left = null, another writer stores B, the
                    // exchange returns B, the loop repeats with left = B and stores [B, A].
                    onPeerStartScreenShare = Interlocked.CompareExchange<IPlanetKitScreenShare.onPeerStartScreenShare>(ref this.m_onPeerStartScreenShare, value2, left);
                }
                while (onPeerStartScreenShare != left);
                // GC.KeepAlive(this) keeps this instance reachable up to this point of the
                // accessor.
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                // Removal starts from the same kind of snapshot as add, so the retry loop has a
                // value to compare against.
                IPlanetKitScreenShare.onPeerStartScreenShare onPeerStartScreenShare = this.m_onPeerStartScreenShare;
                IPlanetKitScreenShare.onPeerStartScreenShare left;
                do
                {
                    left = onPeerStartScreenShare;
                    // Delegate.Remove takes out the last occurrence of value's invocation list:
                    // Remove([A, B, A], A) gives [A, B]; a handler that is not attached leaves the
                    // list unchanged, and removing the only handler yields null.
                    IPlanetKitScreenShare.onPeerStartScreenShare value2 = (IPlanetKitScreenShare.onPeerStartScreenShare)Delegate.Remove(left, value);
                    // The exchange succeeds only if no other write happened since the snapshot;
                    // otherwise the loop retries against the newer list.
                    onPeerStartScreenShare = Interlocked.CompareExchange<IPlanetKitScreenShare.onPeerStartScreenShare>(ref this.m_onPeerStartScreenShare, value2, left);
                }
                while (onPeerStartScreenShare != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Virtual event for peer screen-share stops, built the same way as
        /// OnPeerStartScreenShareEvent.
        /// </summary>
        public virtual event IPlanetKitScreenShare.onPeerStopScreenShare OnPeerStopScreenShareEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                IPlanetKitScreenShare.onPeerStopScreenShare onPeerStopScreenShare = this.m_onPeerStopScreenShare;
                IPlanetKitScreenShare.onPeerStopScreenShare left;
                do
                {
                    left = onPeerStopScreenShare;
                    // Adding the same handler twice stores it twice: Combine(A, A) gives [A, A],
                    // and one remove later leaves [A], so it still runs once per raise.
                    IPlanetKitScreenShare.onPeerStopScreenShare value2 = (IPlanetKitScreenShare.onPeerStopScreenShare)Delegate.Combine(left, value);
                    // Because both accessors hold the instance lock, the exchange normally
                    // succeeds on the first pass; the loop still covers any write to the field
                    // made outside these accessors.
                    onPeerStopScreenShare = Interlocked.CompareExchange<IPlanetKitScreenShare.onPeerStopScreenShare>(ref this.m_onPeerStopScreenShare, value2, left);
                }
                while (onPeerStopScreenShare != left);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                IPlanetKitScreenShare.onPeerStopScreenShare onPeerStopScreenShare = this.m_onPeerStopScreenShare;
                IPlanetKitScreenShare.onPeerStopScreenShare left;
                do
                {
                    left = onPeerStopScreenShare;
                    // Removing with null leaves the list as it was, and the exchange then stores
                    // the same reference back.
                    IPlanetKitScreenShare.onPeerStopScreenShare value2 = (IPlanetKitScreenShare.onPeerStopScreenShare)Delegate.Remove(left, value);
                    onPeerStopScreenShare = Interlocked.CompareExchange<IPlanetKitScreenShare.onPeerStopScreenShare>(ref this.m_onPeerStopScreenShare, value2, left);
                }
                while (onPeerStopScreenShare != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Virtual event behind the start-my-screen-share result;
        /// raise_OnStartMyScreenShareResultEvent invokes what this accessor stores.
        /// </summary>
        public virtual event IPlanetKitScreenShare.onStartMyScreenShareResult OnStartMyScreenShareResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                IPlanetKitScreenShare.onStartMyScreenShareResult onStartMyScreenShareResult = this.m_onStartMyScreenShareResult;
                IPlanetKitScreenShare.onStartMyScreenShareResult left;
                do
                {
                    left = onStartMyScreenShareResult;
                    // The new list keeps the previous handlers in front, so earlier subscribers
                    // run first when the result is raised.
                    IPlanetKitScreenShare.onStartMyScreenShareResult value2 = (IPlanetKitScreenShare.onStartMyScreenShareResult)Delegate.Combine(left, value);
                    onStartMyScreenShareResult = Interlocked.CompareExchange<IPlanetKitScreenShare.onStartMyScreenShareResult>(ref this.m_onStartMyScreenShareResult, value2, left);
                }
                while (onStartMyScreenShareResult != left);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                IPlanetKitScreenShare.onStartMyScreenShareResult onStartMyScreenShareResult = this.m_onStartMyScreenShareResult;
                IPlanetKitScreenShare.onStartMyScreenShareResult left;
                do
                {
                    left = onStartMyScreenShareResult;
                    // If value is a multicast delegate, Remove looks for that whole sequence
                    // inside the list: Remove([A, B, C], [B, C]) gives [A], while Remove([A, B,
                    // C], [A, C]) changes nothing.
                    IPlanetKitScreenShare.onStartMyScreenShareResult value2 = (IPlanetKitScreenShare.onStartMyScreenShareResult)Delegate.Remove(left, value);
                    onStartMyScreenShareResult = Interlocked.CompareExchange<IPlanetKitScreenShare.onStartMyScreenShareResult>(ref this.m_onStartMyScreenShareResult, value2, left);
                }
                while (onStartMyScreenShareResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Virtual event behind the stop-my-screen-share result, with the same lock and
        /// compare-and-swap accessors.
        /// </summary>
        public virtual event IPlanetKitScreenShare.onStopMyScreenShareResult OnStopMyScreenShareResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                IPlanetKitScreenShare.onStopMyScreenShareResult onStopMyScreenShareResult = this.m_onStopMyScreenShareResult;
                IPlanetKitScreenShare.onStopMyScreenShareResult left;
                do
                {
                    left = onStopMyScreenShareResult;
                    IPlanetKitScreenShare.onStopMyScreenShareResult value2 = (IPlanetKitScreenShare.onStopMyScreenShareResult)Delegate.Combine(left, value);
                    onStopMyScreenShareResult = Interlocked.CompareExchange<IPlanetKitScreenShare.onStopMyScreenShareResult>(ref this.m_onStopMyScreenShareResult, value2, left);
                }
                while (onStopMyScreenShareResult != left);
                GC.KeepAlive(this);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                IPlanetKitScreenShare.onStopMyScreenShareResult onStopMyScreenShareResult = this.m_onStopMyScreenShareResult;
                IPlanetKitScreenShare.onStopMyScreenShareResult left;
                do
                {
                    left = onStopMyScreenShareResult;
                    IPlanetKitScreenShare.onStopMyScreenShareResult value2 = (IPlanetKitScreenShare.onStopMyScreenShareResult)Delegate.Remove(left, value);
                    onStopMyScreenShareResult = Interlocked.CompareExchange<IPlanetKitScreenShare.onStopMyScreenShareResult>(ref this.m_onStopMyScreenShareResult, value2, left);
                }
                while (onStopMyScreenShareResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Subscribers here run from raise_OnConferenceConnectEvent with no arguments.
        /// </summary>
        public event PlanetKitConferenceAPI.onConferenceConnect OnConferenceConnectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onConferenceConnect onConferenceConnect = this.m_onConferenceConnect;
                onConferenceConnect left;
                do
                {
                    left = onConferenceConnect;
                    // The cast is needed because Delegate.Combine returns the base Delegate type.
                    onConferenceConnect value2 = (onConferenceConnect)Delegate.Combine(left, value);
                    // The generic CompareExchange overload compares by reference, so a new but
                    // equal-looking delegate never counts as a match.
                    onConferenceConnect = Interlocked.CompareExchange<onConferenceConnect>(ref this.m_onConferenceConnect, value2, left);
                }
                while (onConferenceConnect != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onConferenceConnect onConferenceConnect = this.m_onConferenceConnect;
                onConferenceConnect left;
                do
                {
                    left = onConferenceConnect;
                    // Remove also returns the base Delegate type and needs the same cast before
                    // the exchange.
                    onConferenceConnect value2 = (onConferenceConnect)Delegate.Remove(left, value);
                    onConferenceConnect = Interlocked.CompareExchange<onConferenceConnect>(ref this.m_onConferenceConnect, value2, left);
                }
                while (onConferenceConnect != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers attached here receive the ConferenceDisconnectedParam passed to
        /// raise_OnConferenceDisconnectEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onConferenceDisconnect OnConferenceDisconnectEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onConferenceDisconnect onConferenceDisconnect = this.m_onConferenceDisconnect;
                onConferenceDisconnect left;
                do
                {
                    left = onConferenceDisconnect;
                    onConferenceDisconnect value2 = (onConferenceDisconnect)Delegate.Combine(left, value);
                    onConferenceDisconnect = Interlocked.CompareExchange<onConferenceDisconnect>(ref this.m_onConferenceDisconnect, value2, left);
                }
                while (onConferenceDisconnect != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onConferenceDisconnect onConferenceDisconnect = this.m_onConferenceDisconnect;
                onConferenceDisconnect left;
                do
                {
                    left = onConferenceDisconnect;
                    onConferenceDisconnect value2 = (onConferenceDisconnect)Delegate.Remove(left, value);
                    onConferenceDisconnect = Interlocked.CompareExchange<onConferenceDisconnect>(ref this.m_onConferenceDisconnect, value2, left);
                }
                while (onConferenceDisconnect != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Backs raise_OnPeerListUpdateEvent; a handler attached while a raise is running is picked
        /// up only by later raises.
        /// </summary>
        public event PlanetKitConferenceAPI.onPeerListUpdate OnPeerListUpdateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onPeerListUpdate onPeerListUpdate = this.m_onPeerListUpdate;
                onPeerListUpdate left;
                do
                {
                    left = onPeerListUpdate;
                    onPeerListUpdate value2 = (onPeerListUpdate)Delegate.Combine(left, value);
                    onPeerListUpdate = Interlocked.CompareExchange<onPeerListUpdate>(ref this.m_onPeerListUpdate, value2, left);
                }
                while (onPeerListUpdate != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onPeerListUpdate onPeerListUpdate = this.m_onPeerListUpdate;
                onPeerListUpdate left;
                do
                {
                    left = onPeerListUpdate;
                    onPeerListUpdate value2 = (onPeerListUpdate)Delegate.Remove(left, value);
                    onPeerListUpdate = Interlocked.CompareExchange<onPeerListUpdate>(ref this.m_onPeerListUpdate, value2, left);
                }
                while (onPeerListUpdate != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Subscribers receive ConferenceVideoUpdateParam values from raise_OnPeerVideoUpdateEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onPeerVideoUpdate OnPeerVideoUpdateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onPeerVideoUpdate onPeerVideoUpdate = this.m_onPeerVideoUpdate;
                onPeerVideoUpdate left;
                do
                {
                    left = onPeerVideoUpdate;
                    onPeerVideoUpdate value2 = (onPeerVideoUpdate)Delegate.Combine(left, value);
                    onPeerVideoUpdate = Interlocked.CompareExchange<onPeerVideoUpdate>(ref this.m_onPeerVideoUpdate, value2, left);
                }
                while (onPeerVideoUpdate != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onPeerVideoUpdate onPeerVideoUpdate = this.m_onPeerVideoUpdate;
                onPeerVideoUpdate left;
                do
                {
                    left = onPeerVideoUpdate;
                    onPeerVideoUpdate value2 = (onPeerVideoUpdate)Delegate.Remove(left, value);
                    onPeerVideoUpdate = Interlocked.CompareExchange<onPeerVideoUpdate>(ref this.m_onPeerVideoUpdate, value2, left);
                }
                while (onPeerVideoUpdate != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Each handler added here joins the list that raise_OnVideoEvent invokes for every frame
        /// it is given, so its running time adds to every such call.
        /// </summary>
        public event PlanetKitConferenceAPI.onVideo OnVideoEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onVideo onVideo = this.m_onVideo;
                onVideo left;
                do
                {
                    left = onVideo;
                    onVideo value2 = (onVideo)Delegate.Combine(left, value);
                    // The loop exits only when the exchange reports the snapshot it replaced,
                    // which guarantees value2 was built from the list actually stored.
                    onVideo = Interlocked.CompareExchange<onVideo>(ref this.m_onVideo, value2, left);
                }
                while (onVideo != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onVideo onVideo = this.m_onVideo;
                onVideo left;
                do
                {
                    left = onVideo;
                    onVideo value2 = (onVideo)Delegate.Remove(left, value);
                    onVideo = Interlocked.CompareExchange<onVideo>(ref this.m_onVideo, value2, left);
                }
                while (onVideo != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers receive ShortDataParam values from raise_OnShortDataReceivedEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onShortDataReceived OnShortDataReceivedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onShortDataReceived onShortDataReceived = this.m_onShortDataReceived;
                onShortDataReceived left;
                do
                {
                    left = onShortDataReceived;
                    onShortDataReceived value2 = (onShortDataReceived)Delegate.Combine(left, value);
                    onShortDataReceived = Interlocked.CompareExchange<onShortDataReceived>(ref this.m_onShortDataReceived, value2, left);
                }
                while (onShortDataReceived != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onShortDataReceived onShortDataReceived = this.m_onShortDataReceived;
                onShortDataReceived left;
                do
                {
                    left = onShortDataReceived;
                    onShortDataReceived value2 = (onShortDataReceived)Delegate.Remove(left, value);
                    onShortDataReceived = Interlocked.CompareExchange<onShortDataReceived>(ref this.m_onShortDataReceived, value2, left);
                }
                while (onShortDataReceived != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Backs the muted list notice; the unmuted notice has its own event,
        /// OnPeersMicUnmutedEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onPeersMicMuted OnPeersMicMutedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onPeersMicMuted onPeersMicMuted = this.m_onPeersMicMuted;
                onPeersMicMuted left;
                do
                {
                    left = onPeersMicMuted;
                    onPeersMicMuted value2 = (onPeersMicMuted)Delegate.Combine(left, value);
                    onPeersMicMuted = Interlocked.CompareExchange<onPeersMicMuted>(ref this.m_onPeersMicMuted, value2, left);
                }
                while (onPeersMicMuted != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onPeersMicMuted onPeersMicMuted = this.m_onPeersMicMuted;
                onPeersMicMuted left;
                do
                {
                    left = onPeersMicMuted;
                    onPeersMicMuted value2 = (onPeersMicMuted)Delegate.Remove(left, value);
                    onPeersMicMuted = Interlocked.CompareExchange<onPeersMicMuted>(ref this.m_onPeersMicMuted, value2, left);
                }
                while (onPeersMicMuted != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Backs the unmuted list notice delivered by raise_OnPeersMicUnmutedEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onPeersMicUnmuted OnPeersMicUnmutedEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onPeersMicUnmuted onPeersMicUnmuted = this.m_onPeersMicUnmuted;
                onPeersMicUnmuted left;
                do
                {
                    left = onPeersMicUnmuted;
                    onPeersMicUnmuted value2 = (onPeersMicUnmuted)Delegate.Combine(left, value);
                    onPeersMicUnmuted = Interlocked.CompareExchange<onPeersMicUnmuted>(ref this.m_onPeersMicUnmuted, value2, left);
                }
                while (onPeersMicUnmuted != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onPeersMicUnmuted onPeersMicUnmuted = this.m_onPeersMicUnmuted;
                onPeersMicUnmuted left;
                do
                {
                    left = onPeersMicUnmuted;
                    onPeersMicUnmuted value2 = (onPeersMicUnmuted)Delegate.Remove(left, value);
                    onPeersMicUnmuted = Interlocked.CompareExchange<onPeersMicUnmuted>(ref this.m_onPeersMicUnmuted, value2, left);
                }
                while (onPeersMicUnmuted != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Event name and field (m_onMuteRequest) differ from the delegate type name; the local
        /// below reuses the type name as a variable.
        /// </summary>
        public event PlanetKitConferenceAPI.OnMuteRequestResult OnMuteRequestEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                OnMuteRequestResult OnMuteRequestResult = this.m_onMuteRequest;
                OnMuteRequestResult left;
                do
                {
                    left = OnMuteRequestResult;
                    OnMuteRequestResult value2 = (OnMuteRequestResult)Delegate.Combine(left, value);
                    OnMuteRequestResult = Interlocked.CompareExchange<OnMuteRequestResult>(ref this.m_onMuteRequest, value2, left);
                }
                while (OnMuteRequestResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                OnMuteRequestResult OnMuteRequestResult = this.m_onMuteRequest;
                OnMuteRequestResult left;
                do
                {
                    left = OnMuteRequestResult;
                    OnMuteRequestResult value2 = (OnMuteRequestResult)Delegate.Remove(left, value);
                    OnMuteRequestResult = Interlocked.CompareExchange<OnMuteRequestResult>(ref this.m_onMuteRequest, value2, left);
                }
                while (OnMuteRequestResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers receive the ConcurrentDictionary&lt;string, uint&gt; passed to
        /// raise_OnAudioDescriptionUpdateEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onAudioDescriptionUpdate OnAudioDescriptionUpdateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onAudioDescriptionUpdate onAudioDescriptionUpdate = this.m_onAudioDescriptionUpdate;
                onAudioDescriptionUpdate left;
                do
                {
                    left = onAudioDescriptionUpdate;
                    onAudioDescriptionUpdate value2 = (onAudioDescriptionUpdate)Delegate.Combine(left, value);
                    onAudioDescriptionUpdate = Interlocked.CompareExchange<onAudioDescriptionUpdate>(ref this.m_onAudioDescriptionUpdate, value2, left);
                }
                while (onAudioDescriptionUpdate != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onAudioDescriptionUpdate onAudioDescriptionUpdate = this.m_onAudioDescriptionUpdate;
                onAudioDescriptionUpdate left;
                do
                {
                    left = onAudioDescriptionUpdate;
                    onAudioDescriptionUpdate value2 = (onAudioDescriptionUpdate)Delegate.Remove(left, value);
                    onAudioDescriptionUpdate = Interlocked.CompareExchange<onAudioDescriptionUpdate>(ref this.m_onAudioDescriptionUpdate, value2, left);
                }
                while (onAudioDescriptionUpdate != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Parameterless notice; subscribers are run by raise_OnAudioGroupUpdateEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onAudioGroupUpdate OnAudioGroupUpdateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onAudioGroupUpdate onAudioGroupUpdate = this.m_onAudioGroupUpdate;
                onAudioGroupUpdate left;
                do
                {
                    left = onAudioGroupUpdate;
                    onAudioGroupUpdate value2 = (onAudioGroupUpdate)Delegate.Combine(left, value);
                    onAudioGroupUpdate = Interlocked.CompareExchange<onAudioGroupUpdate>(ref this.m_onAudioGroupUpdate, value2, left);
                }
                while (onAudioGroupUpdate != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onAudioGroupUpdate onAudioGroupUpdate = this.m_onAudioGroupUpdate;
                onAudioGroupUpdate left;
                do
                {
                    left = onAudioGroupUpdate;
                    onAudioGroupUpdate value2 = (onAudioGroupUpdate)Delegate.Remove(left, value);
                    onAudioGroupUpdate = Interlocked.CompareExchange<onAudioGroupUpdate>(ref this.m_onAudioGroupUpdate, value2, left);
                }
                while (onAudioGroupUpdate != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Backs the shared-contents notice; handlers receive the string from
        /// raise_OnPeerSetRoomSharedContentsEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onPeerSetRoomSharedContents OnPeerSetRoomSharedContentsEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onPeerSetRoomSharedContents onPeerSetRoomSharedContents = this.m_onPeerSetRoomSharedContents;
                onPeerSetRoomSharedContents left;
                do
                {
                    left = onPeerSetRoomSharedContents;
                    onPeerSetRoomSharedContents value2 = (onPeerSetRoomSharedContents)Delegate.Combine(left, value);
                    onPeerSetRoomSharedContents = Interlocked.CompareExchange<onPeerSetRoomSharedContents>(ref this.m_onPeerSetRoomSharedContents, value2, left);
                }
                while (onPeerSetRoomSharedContents != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onPeerSetRoomSharedContents onPeerSetRoomSharedContents = this.m_onPeerSetRoomSharedContents;
                onPeerSetRoomSharedContents left;
                do
                {
                    left = onPeerSetRoomSharedContents;
                    onPeerSetRoomSharedContents value2 = (onPeerSetRoomSharedContents)Delegate.Remove(left, value);
                    onPeerSetRoomSharedContents = Interlocked.CompareExchange<onPeerSetRoomSharedContents>(ref this.m_onPeerSetRoomSharedContents, value2, left);
                }
                while (onPeerSetRoomSharedContents != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers receive (result, userData) from raise_OnSubscribeSubGroupResultEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onSubscribeSubGroupResult OnSubscribeSubGroupResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onSubscribeSubGroupResult onSubscribeSubGroupResult = this.m_onSubscribeSubGroupResult;
                onSubscribeSubGroupResult left;
                do
                {
                    left = onSubscribeSubGroupResult;
                    onSubscribeSubGroupResult value2 = (onSubscribeSubGroupResult)Delegate.Combine(left, value);
                    onSubscribeSubGroupResult = Interlocked.CompareExchange<onSubscribeSubGroupResult>(ref this.m_onSubscribeSubGroupResult, value2, left);
                }
                while (onSubscribeSubGroupResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onSubscribeSubGroupResult onSubscribeSubGroupResult = this.m_onSubscribeSubGroupResult;
                onSubscribeSubGroupResult left;
                do
                {
                    left = onSubscribeSubGroupResult;
                    onSubscribeSubGroupResult value2 = (onSubscribeSubGroupResult)Delegate.Remove(left, value);
                    onSubscribeSubGroupResult = Interlocked.CompareExchange<onSubscribeSubGroupResult>(ref this.m_onSubscribeSubGroupResult, value2, left);
                }
                while (onSubscribeSubGroupResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers receive (result, userData) from raise_OnUnSubscribeSubGroupResultEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onUnSubscribeSubGroupResult OnUnSubscribeSubGroupResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onUnSubscribeSubGroupResult onUnSubscribeSubGroupResult = this.m_onUnSubscribeSubGroupResult;
                onUnSubscribeSubGroupResult left;
                do
                {
                    left = onUnSubscribeSubGroupResult;
                    onUnSubscribeSubGroupResult value2 = (onUnSubscribeSubGroupResult)Delegate.Combine(left, value);
                    onUnSubscribeSubGroupResult = Interlocked.CompareExchange<onUnSubscribeSubGroupResult>(ref this.m_onUnSubscribeSubGroupResult, value2, left);
                }
                while (onUnSubscribeSubGroupResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onUnSubscribeSubGroupResult onUnSubscribeSubGroupResult = this.m_onUnSubscribeSubGroupResult;
                onUnSubscribeSubGroupResult left;
                do
                {
                    left = onUnSubscribeSubGroupResult;
                    onUnSubscribeSubGroupResult value2 = (onUnSubscribeSubGroupResult)Delegate.Remove(left, value);
                    onUnSubscribeSubGroupResult = Interlocked.CompareExchange<onUnSubscribeSubGroupResult>(ref this.m_onUnSubscribeSubGroupResult, value2, left);
                }
                while (onUnSubscribeSubGroupResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Its handlers can be run from two methods: the public OnAudioTagSubGroupResult and the
        /// protected raise_OnAudioTagSubGroupResultEvent.
        /// </summary>
        public event PlanetKitConferenceAPI.onAudioTagSubGroupResult OnAudioTagSubGroupResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onAudioTagSubGroupResult onAudioTagSubGroupResult = this.m_onAudioTagSubGroupResult;
                onAudioTagSubGroupResult left;
                do
                {
                    left = onAudioTagSubGroupResult;
                    onAudioTagSubGroupResult value2 = (onAudioTagSubGroupResult)Delegate.Combine(left, value);
                    onAudioTagSubGroupResult = Interlocked.CompareExchange<onAudioTagSubGroupResult>(ref this.m_onAudioTagSubGroupResult, value2, left);
                }
                while (onAudioTagSubGroupResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onAudioTagSubGroupResult onAudioTagSubGroupResult = this.m_onAudioTagSubGroupResult;
                onAudioTagSubGroupResult left;
                do
                {
                    left = onAudioTagSubGroupResult;
                    onAudioTagSubGroupResult value2 = (onAudioTagSubGroupResult)Delegate.Remove(left, value);
                    onAudioTagSubGroupResult = Interlocked.CompareExchange<onAudioTagSubGroupResult>(ref this.m_onAudioTagSubGroupResult, value2, left);
                }
                while (onAudioTagSubGroupResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnAudioSendChangeSubGroupResult and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onAudioSendChangeSubGroupResult OnAudioSendChangeSubGroupResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onAudioSendChangeSubGroupResult onAudioSendChangeSubGroupResult = this.m_onAudioSendChangeSubGroupResult;
                onAudioSendChangeSubGroupResult left;
                do
                {
                    left = onAudioSendChangeSubGroupResult;
                    onAudioSendChangeSubGroupResult value2 = (onAudioSendChangeSubGroupResult)Delegate.Combine(left, value);
                    onAudioSendChangeSubGroupResult = Interlocked.CompareExchange<onAudioSendChangeSubGroupResult>(ref this.m_onAudioSendChangeSubGroupResult, value2, left);
                }
                while (onAudioSendChangeSubGroupResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onAudioSendChangeSubGroupResult onAudioSendChangeSubGroupResult = this.m_onAudioSendChangeSubGroupResult;
                onAudioSendChangeSubGroupResult left;
                do
                {
                    left = onAudioSendChangeSubGroupResult;
                    onAudioSendChangeSubGroupResult value2 = (onAudioSendChangeSubGroupResult)Delegate.Remove(left, value);
                    onAudioSendChangeSubGroupResult = Interlocked.CompareExchange<onAudioSendChangeSubGroupResult>(ref this.m_onAudioSendChangeSubGroupResult, value2, left);
                }
                while (onAudioSendChangeSubGroupResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnAudioSendChangeMainRoomResult and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onAudioSendChangeMainRoomResult OnAudioSendChangeMainRoomResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onAudioSendChangeMainRoomResult onAudioSendChangeMainRoomResult = this.m_onAudioSendChangeMainRoomResult;
                onAudioSendChangeMainRoomResult left;
                do
                {
                    left = onAudioSendChangeMainRoomResult;
                    onAudioSendChangeMainRoomResult value2 = (onAudioSendChangeMainRoomResult)Delegate.Combine(left, value);
                    onAudioSendChangeMainRoomResult = Interlocked.CompareExchange<onAudioSendChangeMainRoomResult>(ref this.m_onAudioSendChangeMainRoomResult, value2, left);
                }
                while (onAudioSendChangeMainRoomResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onAudioSendChangeMainRoomResult onAudioSendChangeMainRoomResult = this.m_onAudioSendChangeMainRoomResult;
                onAudioSendChangeMainRoomResult left;
                do
                {
                    left = onAudioSendChangeMainRoomResult;
                    onAudioSendChangeMainRoomResult value2 = (onAudioSendChangeMainRoomResult)Delegate.Remove(left, value);
                    onAudioSendChangeMainRoomResult = Interlocked.CompareExchange<onAudioSendChangeMainRoomResult>(ref this.m_onAudioSendChangeMainRoomResult, value2, left);
                }
                while (onAudioSendChangeMainRoomResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnEnableSubGroupAutoVolumeControl and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onEnableSubGroupAutoVolumeControl OnEnableSubGroupAutoVolumeControlEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onEnableSubGroupAutoVolumeControl onEnableSubGroupAutoVolumeControl = this.m_onEnableSubGroupAutoVolumeControl;
                onEnableSubGroupAutoVolumeControl left;
                do
                {
                    left = onEnableSubGroupAutoVolumeControl;
                    onEnableSubGroupAutoVolumeControl value2 = (onEnableSubGroupAutoVolumeControl)Delegate.Combine(left, value);
                    onEnableSubGroupAutoVolumeControl = Interlocked.CompareExchange<onEnableSubGroupAutoVolumeControl>(ref this.m_onEnableSubGroupAutoVolumeControl, value2, left);
                }
                while (onEnableSubGroupAutoVolumeControl != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onEnableSubGroupAutoVolumeControl onEnableSubGroupAutoVolumeControl = this.m_onEnableSubGroupAutoVolumeControl;
                onEnableSubGroupAutoVolumeControl left;
                do
                {
                    left = onEnableSubGroupAutoVolumeControl;
                    onEnableSubGroupAutoVolumeControl value2 = (onEnableSubGroupAutoVolumeControl)Delegate.Remove(left, value);
                    onEnableSubGroupAutoVolumeControl = Interlocked.CompareExchange<onEnableSubGroupAutoVolumeControl>(ref this.m_onEnableSubGroupAutoVolumeControl, value2, left);
                }
                while (onEnableSubGroupAutoVolumeControl != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnDisableSubGroupAutoVolumeControl and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onDisableSubGroupAutoVolumeControl OnDisableSubGroupAutoVolumeControlEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onDisableSubGroupAutoVolumeControl onDisableSubGroupAutoVolumeControl = this.m_onDisableSubGroupAutoVolumeControl;
                onDisableSubGroupAutoVolumeControl left;
                do
                {
                    left = onDisableSubGroupAutoVolumeControl;
                    onDisableSubGroupAutoVolumeControl value2 = (onDisableSubGroupAutoVolumeControl)Delegate.Combine(left, value);
                    onDisableSubGroupAutoVolumeControl = Interlocked.CompareExchange<onDisableSubGroupAutoVolumeControl>(ref this.m_onDisableSubGroupAutoVolumeControl, value2, left);
                }
                while (onDisableSubGroupAutoVolumeControl != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onDisableSubGroupAutoVolumeControl onDisableSubGroupAutoVolumeControl = this.m_onDisableSubGroupAutoVolumeControl;
                onDisableSubGroupAutoVolumeControl left;
                do
                {
                    left = onDisableSubGroupAutoVolumeControl;
                    onDisableSubGroupAutoVolumeControl value2 = (onDisableSubGroupAutoVolumeControl)Delegate.Remove(left, value);
                    onDisableSubGroupAutoVolumeControl = Interlocked.CompareExchange<onDisableSubGroupAutoVolumeControl>(ref this.m_onDisableSubGroupAutoVolumeControl, value2, left);
                }
                while (onDisableSubGroupAutoVolumeControl != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnSetRoomSharedContentsResult and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onSetRoomSharedContentsResult OnSetRoomSharedContentsResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onSetRoomSharedContentsResult onSetRoomSharedContentsResult = this.m_onSetRoomSharedContentsResult;
                onSetRoomSharedContentsResult left;
                do
                {
                    left = onSetRoomSharedContentsResult;
                    onSetRoomSharedContentsResult value2 = (onSetRoomSharedContentsResult)Delegate.Combine(left, value);
                    onSetRoomSharedContentsResult = Interlocked.CompareExchange<onSetRoomSharedContentsResult>(ref this.m_onSetRoomSharedContentsResult, value2, left);
                }
                while (onSetRoomSharedContentsResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onSetRoomSharedContentsResult onSetRoomSharedContentsResult = this.m_onSetRoomSharedContentsResult;
                onSetRoomSharedContentsResult left;
                do
                {
                    left = onSetRoomSharedContentsResult;
                    onSetRoomSharedContentsResult value2 = (onSetRoomSharedContentsResult)Delegate.Remove(left, value);
                    onSetRoomSharedContentsResult = Interlocked.CompareExchange<onSetRoomSharedContentsResult>(ref this.m_onSetRoomSharedContentsResult, value2, left);
                }
                while (onSetRoomSharedContentsResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnEnableVideoResult and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onEnableVideoResult OnEnableVideoResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onEnableVideoResult onEnableVideoResult = this.m_onEnableVideoResult;
                onEnableVideoResult left;
                do
                {
                    left = onEnableVideoResult;
                    onEnableVideoResult value2 = (onEnableVideoResult)Delegate.Combine(left, value);
                    onEnableVideoResult = Interlocked.CompareExchange<onEnableVideoResult>(ref this.m_onEnableVideoResult, value2, left);
                }
                while (onEnableVideoResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onEnableVideoResult onEnableVideoResult = this.m_onEnableVideoResult;
                onEnableVideoResult left;
                do
                {
                    left = onEnableVideoResult;
                    onEnableVideoResult value2 = (onEnableVideoResult)Delegate.Remove(left, value);
                    onEnableVideoResult = Interlocked.CompareExchange<onEnableVideoResult>(ref this.m_onEnableVideoResult, value2, left);
                }
                while (onEnableVideoResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnPauseMyVideoResult and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onPauseMyVideoResult OnPauseMyVideoResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onPauseMyVideoResult onPauseMyVideoResult = this.m_onPauseMyVideoResult;
                onPauseMyVideoResult left;
                do
                {
                    left = onPauseMyVideoResult;
                    onPauseMyVideoResult value2 = (onPauseMyVideoResult)Delegate.Combine(left, value);
                    onPauseMyVideoResult = Interlocked.CompareExchange<onPauseMyVideoResult>(ref this.m_onPauseMyVideoResult, value2, left);
                }
                while (onPauseMyVideoResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onPauseMyVideoResult onPauseMyVideoResult = this.m_onPauseMyVideoResult;
                onPauseMyVideoResult left;
                do
                {
                    left = onPauseMyVideoResult;
                    onPauseMyVideoResult value2 = (onPauseMyVideoResult)Delegate.Remove(left, value);
                    onPauseMyVideoResult = Interlocked.CompareExchange<onPauseMyVideoResult>(ref this.m_onPauseMyVideoResult, value2, left);
                }
                while (onPauseMyVideoResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Handlers are run by both OnResumeMyVideoResult and its raise_ counterpart.
        /// </summary>
        public event PlanetKitConferenceAPI.onResumeMyVideoResult OnResumeMyVideoResultEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                onResumeMyVideoResult onResumeMyVideoResult = this.m_onResumeMyVideoResult;
                onResumeMyVideoResult left;
                do
                {
                    left = onResumeMyVideoResult;
                    onResumeMyVideoResult value2 = (onResumeMyVideoResult)Delegate.Combine(left, value);
                    onResumeMyVideoResult = Interlocked.CompareExchange<onResumeMyVideoResult>(ref this.m_onResumeMyVideoResult, value2, left);
                }
                while (onResumeMyVideoResult != left);
                GC.KeepAlive(this);
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                onResumeMyVideoResult onResumeMyVideoResult = this.m_onResumeMyVideoResult;
                onResumeMyVideoResult left;
                do
                {
                    left = onResumeMyVideoResult;
                    onResumeMyVideoResult value2 = (onResumeMyVideoResult)Delegate.Remove(left, value);
                    onResumeMyVideoResult = Interlocked.CompareExchange<onResumeMyVideoResult>(ref this.m_onResumeMyVideoResult, value2, left);
                }
                while (onResumeMyVideoResult != left);
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Backing fields for the events: each holds null or a combined invocation list, replaced
        /// as a whole by the accessors through CompareExchange and read by the matching raise or
        /// On...Result method.
        /// </summary>
        private onConferenceConnect m_onConferenceConnect;

        private onConferenceDisconnect m_onConferenceDisconnect;

        private onPeerListUpdate m_onPeerListUpdate;

        private onPeerVideoUpdate m_onPeerVideoUpdate;

        private onVideo m_onVideo;

        private onShortDataReceived m_onShortDataReceived;

        private onPeersMicMuted m_onPeersMicMuted;

        private onPeersMicUnmuted m_onPeersMicUnmuted;

        /// <summary>
        /// Field name follows the event, OnMuteRequestEvent, not the delegate type
        /// OnMuteRequestResult.
        /// </summary>
        private OnMuteRequestResult m_onMuteRequest;

        private onAudioDescriptionUpdate m_onAudioDescriptionUpdate;

        private onAudioGroupUpdate m_onAudioGroupUpdate;

        private onPeerSetRoomSharedContents m_onPeerSetRoomSharedContents;

        private onSubscribeSubGroupResult m_onSubscribeSubGroupResult;

        private onUnSubscribeSubGroupResult m_onUnSubscribeSubGroupResult;

        private onAudioTagSubGroupResult m_onAudioTagSubGroupResult;

        private onAudioSendChangeSubGroupResult m_onAudioSendChangeSubGroupResult;

        private onAudioSendChangeMainRoomResult m_onAudioSendChangeMainRoomResult;

        private onEnableSubGroupAutoVolumeControl m_onEnableSubGroupAutoVolumeControl;

        private onDisableSubGroupAutoVolumeControl m_onDisableSubGroupAutoVolumeControl;

        private onSetRoomSharedContentsResult m_onSetRoomSharedContentsResult;

        private onEnableVideoResult m_onEnableVideoResult;

        private onPauseMyVideoResult m_onPauseMyVideoResult;

        private onResumeMyVideoResult m_onResumeMyVideoResult;

        /// <summary>
        /// Screen-share fields use delegate types nested in IPlanetKitScreenShare and back the four
        /// virtual events.
        /// </summary>
        private IPlanetKitScreenShare.onPeerStartScreenShare m_onPeerStartScreenShare;

        private IPlanetKitScreenShare.onPeerStopScreenShare m_onPeerStopScreenShare;

        private IPlanetKitScreenShare.onStartMyScreenShareResult m_onStartMyScreenShareResult;

        private IPlanetKitScreenShare.onStopMyScreenShareResult m_onStopMyScreenShareResult;

        /// <summary>
        /// Raw native pointers are not tracked by the garbage collector; what they point to lives
        /// apart from this object's managed lifetime and is not released by collection of this
        /// object.
        /// </summary>
        private unsafe MessageCursor* m_planetConference;

        private unsafe MediaHint* m_subGroupManager;

        private unsafe MessageEnvelope* m_shareContentInterface;

        private SMyAudioDescription m_audioDescription;

        private unsafe VideoSession* m_eventDelegate;

        private unsafe AudioSession* m_videoReceiverDelegate;

        private unsafe ScreenShareSession* m_contentShareEventDelegate;

        /// <summary>
        /// ResultCallBack reads this pointer; while it is null, results passed to that method are
        /// dropped.
        /// </summary>
        private unsafe ConferenceResultHandler* m_resultHandler;

        /// <summary>
        /// GCHandle slots; a GCHandle keeps its target from being collected until Free is called,
        /// and each allocated handle must be freed once or it stays alive.
        /// </summary>
        private GCHandle gchCBFunction;

        private GCHandle gchCBFunction2;

        private GCHandle gchCBFunction3;

        private unsafe PeerHandle* m_myScreenShareReceiver;

        private PlanetKitConferenceJoinParam m_joinParam;

        /// <summary>
        /// Same ConcurrentDictionary&lt;string, uint&gt; type that onAudioDescriptionUpdate
        /// handlers receive; the type allows updates from several threads without an outside lock.
        /// </summary>
        private ConcurrentDictionary<string, uint> m_SpeakingList;

        /// <summary>
        /// Written by SetUsingCamera and returned by GetUsingCamera, with no other use in these
        /// members.
        /// </summary>
        private CameraInfo m_usingCamera;

        private unsafe SubgroupHandle* m_audioEffect;
    }
}
