/*
 * Connects native call and conference objects to managed API objects. Each native block keeps a
 * GCHandle, stored as a 64-bit integer in its first 8 bytes. Alloc*Handle creates an empty handle,
 * Set* attaches the managed object, Get* reads it back, and Free*Handle releases it and zeroes the
 * slot, so the order is Alloc, Set, any number of Gets, then Free. The Dispatch* methods read an
 * integer tag carried in the user-data pointer and route each result to one notification method on
 * the attached call or conference object. Release*Handle and the screen-share frame handlers pass
 * a stored native pointer to dsh, dse, dsb or dry and then clear the slot.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;

internal unsafe partial class Module1
{
	/// <summary>
	/// Imports the native operator_delete with the cdecl convention. The second argument is a size
	/// in bytes, and the Release*Handle methods pass 8, the size of the one pointer slot they free.
	/// SuppressUnmanagedCodeSecurity skips the runtime's security stack walk on each call.
	/// </summary>
	[DllImport("PlanetKitAPI", EntryPoint = "operator_delete", CallingConvention = CallingConvention.Cdecl)]
	[System.Security.SuppressUnmanagedCodeSecurity()]
	internal static extern void delete(void* p0, ulong p1);

	/// <summary>
	/// Treats s as an 8-byte slot that holds a native pointer. It can hand that pointer to dsh, and
	/// it can free the slot itself. It returns s in both cases so callers can chain.
	/// </summary>
	internal static unsafe void* ReleaseAyHandle(PlanetKit.ay* s, uint A_0)
	{
		// Reads the slot as a raw 64-bit value; zero means there is nothing to pass on.
		ulong t = (ulong)(*((long*)(s)));
		// Zeroing the slot after the call means a second call skips dsh rather than passing the
		// same pointer again.
		if (t != 0) {
			dsh((void*)t);
			*((long*)(s)) = 0;
		}
		// Bit 0 of A_0 chooses whether the 8-byte block itself is deleted. For example, A_0 = 1
		// passes the pointer on and frees s, while A_0 = 0 or 2 only passes the pointer on and
		// leaves s allocated.
		if ((A_0 & 1U) != 0) {
			delete((void*)s, 8UL);
		}
		return (void*)s;
	}

	/// <summary>
	/// Same steps as ReleaseAyHandle, but the stored pointer goes to dse.
	/// </summary>
	internal static unsafe void* ReleaseAzHandle(PlanetKit.az* s, uint A_0)
	{
		ulong t = (ulong)(*((long*)(s)));
		if (t != 0) {
			dse((void*)t);
			*((long*)(s)) = 0;
		}
		if ((A_0 & 1U) != 0) {
			delete((void*)s, 8UL);
		}
		return (void*)s;
	}

	/// <summary>
	/// Same steps as ReleaseAyHandle, but the stored pointer goes to dsb.
	/// </summary>
	internal static unsafe void* ReleaseBaHandle(PlanetKit.ba* s, uint A_0)
	{
		ulong t = (ulong)(*((long*)(s)));
		if (t != 0) {
			dsb((void*)t);
			*((long*)(s)) = 0;
		}
		if ((A_0 & 1U) != 0) {
			delete((void*)s, 8UL);
		}
		return (void*)s;
	}

	/// <summary>
	/// Same steps as ReleaseAyHandle, but the stored pointer goes to dry. The screen-share frame
	/// handlers below clear their user-ID slot with the same call.
	/// </summary>
	internal static unsafe void* ReleaseBbHandle(PlanetKit.bb* s, uint A_0)
	{
		ulong t = (ulong)(*((long*)(s)));
		if (t != 0) {
			dry((void*)t);
			*((long*)(s)) = 0;
		}
		if ((A_0 & 1U) != 0) {
			delete((void*)s, 8UL);
		}
		return (void*)s;
	}

	/// <summary>
	/// Rebuilds the GCHandle from the slot and casts its target. The result is null between
	/// AllocAudioManagerHandle and the first SetAudioDeviceManager.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PlanetKitAPI.AudioDeviceManager GetAudioDeviceManager(msclr.cp* s)
	{
		// GCHandle.FromIntPtr throws InvalidOperationException on a zero value, so this must not
		// run before Alloc or after Free, because Free zeroes the slot.
		return (PlanetKitAPI.AudioDeviceManager)GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe msclr.cp* SetAudioDeviceManager(msclr.cp* s, PlanetKitAPI.AudioDeviceManager t)
	{
		// Changes the target of the existing handle, so no new handle is allocated and the slot
		// value stays the same. Passing null detaches the manager, and later Gets then return
		// null.
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((long*)(s))));
		handle.Target = t;
		return s;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeAudioManagerHandle(msclr.cp* s)
	{
		// Frees the handle first and then zeroes the slot, so later Get or Set calls fail in
		// FromIntPtr instead of using a freed handle.
		GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Free();
		*((long*)(s)) = 0;
	}

	/// <summary>
	/// Allocates a normal (unpinned) handle with a null target. Once Set gives it a target, it
	/// keeps that object alive until Free runs.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe msclr.cp* AllocAudioManagerHandle(msclr.cp* s)
	{
		*((long*)(s)) = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return s;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeAudioHandle(NativeBlock8A* s)
	{
		GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Free();
		*((long*)(s)) = 0;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal static unsafe NativeBlock8A* AllocAudioHandle(NativeBlock8A* s)
	{
		*((long*)(s)) = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return s;
	}

	/// <summary>
	/// Routes a completed native request to the call API object. The request kind travels as a
	/// small integer cast to the user-data pointer.
	/// </summary>
	internal static unsafe void DispatchCallResult(CallResultHandler* s, void* pUserData, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		// Truncates the pointer to int and uses it as the tag. Tags outside 4–11 fall through the
		// switch and do nothing.
		switch ((int)(nint)pUserData) {
		case 4:
		{
			// The null check covers the time before SetCallApi runs or after it is set to null,
			// when GetCallApi returns null.
			if (GetCallApi((NativeBlock8B*)s) != null) {
				GetCallApi((NativeBlock8B*)s).OnMuteMyAudioResult(bResult);
			}
		}
		break;
		case 5:
		{
		}
		break;
		case 6:
		{
			// Tags 6–9 go through the Log* helpers, which write an info log line and then forward
			// the result, except disable-video, which only logs.
			LogResumeVideoResult(s, bResult);
		}
		break;
		case 7:
		{
			LogPauseVideoResult(s, bResult);
		}
		break;
		case 8:
		{
			LogEnableVideoResult(s, bResult);
		}
		break;
		case 9:
		{
			LogDisableVideoResult(s, bResult);
		}
		break;
		// For example, pUserData equal to (void*)10 with bResult true calls
		// OnStartMyScreenShareResult(true).
		case 10:
		{
			if (GetCallApi((NativeBlock8B*)s) != null) {
				GetCallApi((NativeBlock8B*)s).OnStartMyScreenShareResult(bResult);
			}
		}
		break;
		case 11:
		{
			if (GetCallApi((NativeBlock8B*)s) != null) {
				GetCallApi((NativeBlock8B*)s).OnStopMyScreenShareResult(bResult);
			}
		}
		break;
		}
	}

	internal static unsafe void IgnoreSendResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bSentResult)
	{
	}

	/// <summary>
	/// Logging happens inside the null check, so nothing is logged when no call API object is
	/// attached. string.Format puts "Succeed" or "Failed" into the message.
	/// </summary>
	internal static unsafe void LogEnableVideoResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetCallApi((NativeBlock8B*)s) != null) {
			WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("{0} to enable video in voip call.", bResult ? "Succeed" : "Failed"));
			GetCallApi((NativeBlock8B*)s).OnEnableVideoResult(bResult);
		}
	}

	/// <summary>
	/// Logs without looking up the call API object, so it writes a line even before SetCallApi. The
	/// result is not forwarded.
	/// </summary>
	internal static unsafe void LogDisableVideoResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("{0} to disable video in voip call.", bResult ? "Succeed" : "Failed"));
	}

	internal static unsafe void IgnoreCallResult1(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
	}

	internal static unsafe void IgnoreCallResult2(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
	}

	/// <summary>
	/// Gives the same result as tag 4 in DispatchCallResult, but as a separate entry point with no
	/// tag.
	/// </summary>
	internal static unsafe void NotifyMuteAudioResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetCallApi((NativeBlock8B*)s) != null) {
			GetCallApi((NativeBlock8B*)s).OnMuteMyAudioResult(bResult);
		}
	}

	internal static unsafe void IgnoreCallResult3(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
	}

	/// <summary>
	/// Logs the pause outcome, then calls OnPauseMyVideoResult. Both steps are skipped when no API
	/// object is attached.
	/// </summary>
	internal static unsafe void LogPauseVideoResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetCallApi((NativeBlock8B*)s) != null) {
			WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("Pause my video in voip call result: {0}.", bResult ? "Succeed" : "Failed"));
			GetCallApi((NativeBlock8B*)s).OnPauseMyVideoResult(bResult);
		}
	}

	/// <summary>
	/// Logs the resume outcome, then calls OnResumeMyVideoResult. Both steps are skipped when no
	/// API object is attached.
	/// </summary>
	internal static unsafe void LogResumeVideoResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetCallApi((NativeBlock8B*)s) != null) {
			WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("Resume my video in voip call result: {0}.", bResult ? "Succeed" : "Failed"));
			GetCallApi((NativeBlock8B*)s).OnResumeMyVideoResult(bResult);
		}
	}

	internal static unsafe void IgnoreCallResult4(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
	}

	internal static unsafe void IgnoreCallResult5(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
	}

	internal static unsafe void IgnoreCallResult6(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
	}

	internal static unsafe void IgnoreCallResult7(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
	}

	/// <summary>
	/// Same forwarding as tag 10 in DispatchCallResult.
	/// </summary>
	internal static unsafe void NotifyStartScreenShareResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetCallApi((NativeBlock8B*)s) != null) {
			GetCallApi((NativeBlock8B*)s).OnStartMyScreenShareResult(bResult);
		}
	}

	/// <summary>
	/// Same forwarding as tag 11 in DispatchCallResult.
	/// </summary>
	internal static unsafe void NotifyStopScreenShareResult(CallResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetCallApi((NativeBlock8B*)s) != null) {
			GetCallApi((NativeBlock8B*)s).OnStopMyScreenShareResult(bResult);
		}
	}

	/// <summary>
	/// Casts the handle target to PlanetKitCallAPI. Dispatch and the Log* methods cast
	/// CallResultHandler* to this block type, so the handler's first 8 bytes must hold the handle
	/// from AllocCallHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PlanetKitAPI.PlanetKitCallAPI GetCallApi(NativeBlock8B* s)
	{
		return (PlanetKitAPI.PlanetKitCallAPI)GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Target;
	}

	/// <summary>
	/// Changes the target in place. The slot value stays valid across Sets.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe NativeBlock8B* SetCallApi(NativeBlock8B* s, PlanetKitAPI.PlanetKitCallAPI t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((long*)(s))));
		handle.Target = t;
		return s;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot. Later result callbacks on this block would then throw
	/// in FromIntPtr.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeCallHandle(NativeBlock8B* s)
	{
		GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Free();
		*((long*)(s)) = 0;
	}

	/// <summary>
	/// Stores a fresh null-target handle. SetCallApi must follow before results can be forwarded.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe NativeBlock8B* AllocCallHandle(NativeBlock8B* s)
	{
		*((long*)(s)) = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return s;
	}

	/// <summary>
	/// Conference counterpart of DispatchCallResult. It uses tags 2–21 and reads the conference API
	/// object from the handler's first 8 bytes.
	/// </summary>
	internal static unsafe void DispatchConferenceResult(ConferenceResultHandler* s, void* pUserData, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		switch ((int)(nint)pUserData) {
		case 2:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnMuteMyAudioResult(bResult);
			}
		}
		break;
		// Tags 3 and 8 through 13 match a case but do nothing, and values outside 2–21 match no
		// case.
		case 3:
		{
		}
		break;
		case 4:
		{
			LogConferenceEnableVideo(s, bResult);
		}
		break;
		case 5:
		{
			LogConferenceDisableVideo(s, bResult);
		}
		break;
		case 6:
		{
			LogConferenceResumeVideo(s, bResult);
		}
		break;
		case 7:
		{
			LogConferencePauseVideo(s, bResult);
		}
		break;
		case 8:
		{
		}
		break;
		case 9:
		{
		}
		break;
		case 10:
		{
		}
		break;
		case 11:
		{
		}
		break;
		case 12:
		{
		}
		break;
		case 13:
		{
		}
		break;
		// For example, pUserData equal to (void*)15 with bResult false calls
		// OnAudioSendChangeSubGroupResult(false).
		case 14:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnAudioTagSubGroupResult(bResult);
			}
		}
		break;
		case 15:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnAudioSendChangeSubGroupResult(bResult);
			}
		}
		break;
		case 16:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnAudioSendChangeMainRoomResult(bResult);
			}
		}
		break;
		case 17:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnEnableSubGroupAutoVolumeControl(bResult);
			}
		}
		break;
		case 18:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnDisableSubGroupAutoVolumeControl(bResult);
			}
		}
		break;
		case 19:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnSetRoomSharedContentsResult(bResult);
			}
		}
		break;
		case 20:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnStartMyScreenShareResult(bResult);
			}
		}
		break;
		case 21:
		{
			if (GetConferenceApi((NativeBlock8C*)s) != null) {
				GetConferenceApi((NativeBlock8C*)s).OnStopMyScreenShareResult(bResult);
			}
		}
		break;
		}
	}

	internal static unsafe void NotifyConferenceMuteAudio(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnMuteMyAudioResult(bResult);
		}
	}

	/// <summary>
	/// Logs the enable-video outcome for a conference, then calls OnEnableVideoResult. Both steps
	/// are skipped when no API object is attached.
	/// </summary>
	internal static unsafe void LogConferenceEnableVideo(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("{0} to enable video in voip conference.", bResult ? "Succeed" : "Failed"));
			GetConferenceApi((NativeBlock8C*)s).OnEnableVideoResult(bResult);
		}
	}

	/// <summary>
	/// Logs only when a conference API object is attached, and forwards nothing.
	/// </summary>
	internal static unsafe void LogConferenceDisableVideo(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("{0} to disable video in voip conference.", bResult ? "Succeed" : "Failed"));
		}
	}

	/// <summary>
	/// Logs the conference pause outcome, then calls OnPauseMyVideoResult.
	/// </summary>
	internal static unsafe void LogConferencePauseVideo(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("Pause my video in voip conference result: {0}.", bResult ? "Succeed" : "Failed"));
			GetConferenceApi((NativeBlock8C*)s).OnPauseMyVideoResult(bResult);
		}
	}

	/// <summary>
	/// Logs the conference resume outcome, then calls OnResumeMyVideoResult.
	/// </summary>
	internal static unsafe void LogConferenceResumeVideo(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			WLoggerBase.Write(WLogLevel.LL_INFO, string.Format("Resume my video in voip conference result: {0}.", bResult ? "Succeed" : "Failed"));
			GetConferenceApi((NativeBlock8C*)s).OnResumeMyVideoResult(bResult);
		}
	}

	/// <summary>
	/// Gives the same result as tag 14 in DispatchConferenceResult. The Notify* methods that follow
	/// match tags 15–21 in the same way.
	/// </summary>
	internal static unsafe void NotifyConferenceAudioTagSubgroup(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnAudioTagSubGroupResult(bResult);
		}
	}

	internal static unsafe void NotifyConferenceAudioSendSubgroup(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnAudioSendChangeSubGroupResult(bResult);
		}
	}

	internal static unsafe void NotifyConferenceAudioSendMainRoom(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnAudioSendChangeMainRoomResult(bResult);
		}
	}

	internal static unsafe void NotifyConferenceEnableAutoVolume(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnEnableSubGroupAutoVolumeControl(bResult);
		}
	}

	internal static unsafe void NotifyConferenceDisableAutoVolume(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnDisableSubGroupAutoVolumeControl(bResult);
		}
	}

	internal static unsafe void NotifyConferenceSetSharedContents(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnSetRoomSharedContentsResult(bResult);
		}
	}

	internal static unsafe void NotifyConferenceStartScreenShare(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnStartMyScreenShareResult(bResult);
		}
	}

	internal static unsafe void NotifyConferenceStopScreenShare(ConferenceResultHandler* s, [MarshalAs(UnmanagedType.U1)] bool bResult)
	{
		if (GetConferenceApi((NativeBlock8C*)s) != null) {
			GetConferenceApi((NativeBlock8C*)s).OnStopMyScreenShareResult(bResult);
		}
	}

	/// <summary>
	/// Casts the handle target to PlanetKitConferenceAPI. The result is null until SetConferenceApi
	/// attaches an object.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PlanetKitAPI.PlanetKitConferenceAPI GetConferenceApi(NativeBlock8C* s)
	{
		return (PlanetKitAPI.PlanetKitConferenceAPI)GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Target;
	}

	/// <summary>
	/// Changes the target in place without allocating a new handle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe NativeBlock8C* SetConferenceApi(NativeBlock8C* s, PlanetKitAPI.PlanetKitConferenceAPI t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((long*)(s))));
		handle.Target = t;
		return s;
	}

	/// <summary>
	/// Frees the handle and zeroes the slot, so the next GetConferenceApi throws rather than
	/// reading a freed handle.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void FreeConferenceHandle(NativeBlock8C* s)
	{
		GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Free();
		*((long*)(s)) = 0;
	}

	/// <summary>
	/// Stores a fresh null-target handle that SetConferenceApi fills in later.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe NativeBlock8C* AllocConferenceHandle(NativeBlock8C* s)
	{
		*((long*)(s)) = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return s;
	}

	internal static unsafe void SetAudioEffectEnabled(NVAudioEffect* s, [MarshalAs(UnmanagedType.U1)] bool A_0)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsAudioEffectEnabled(NVAudioEffect* s)
	{
		return false;
	}

	internal static unsafe void ProcessAudioEffect(NVAudioEffect* s, PlanetKit.SAudioData* pAudioData)
	{
	}

	/// <summary>
	/// Reads neither s nor pVideoFrame. It only passes the user-ID slot's pointer to dry and clears
	/// it, and never deletes the slot, unlike ReleaseBbHandle with bit 0 set.
	/// </summary>
	internal static unsafe void OnScreenShareVideoFrame(ScreenShareVideoReceiver* s, PlanetKit.SVideoFrame* pVideoFrame, PlanetKit.bb* pUserID)
	{
		ulong t = (ulong)(*((long*)(pUserID)));
		if (t != 0) {
			dry((void*)t);
			*((long*)(pUserID)) = 0;
		}
	}

	internal static unsafe void OnDataSessionEvent(ConferenceEventDelegate* s, PlanetKit.ax* strSubgroupName, uint nStreamId, PlanetKit.EDataSessionType eType)
	{
	}

	/// <summary>
	/// Converts s to a null-terminated UTF-8 copy in COM task memory and gives it to eeb along with
	/// os. A null s gives a zero pointer.
	/// </summary>
	internal static unsafe void CopyToNativeString(string s, std.js* os)
	{
		sbyte* ascii = (sbyte*)(void*)System.Runtime.InteropServices.Marshal.StringToCoTaskMemUTF8(s);

		try {
			// The buffer belongs to this method and is used only for the length of this call.
			Module1.eeb(os, ascii);
		}
		finally {
			// Frees the buffer in finally, so it is released even if eeb throws. FreeCoTaskMem
			// ignores a zero pointer.
			System.Runtime.InteropServices.Marshal.FreeCoTaskMem(new IntPtr(ascii));
		}
	}

	/// <summary>
	/// Same user-ID clearing as OnScreenShareVideoFrame, and the frame is not read.
	/// </summary>
	internal static unsafe void OnMyScreenShareFrame(MyScreenShareReceiver* s, PlanetKit.SVideoFrame* pVideoFrame, PlanetKit.bb* pUserID)
	{
		ulong t = (ulong)(*((long*)(pUserID)));
		if (t != 0) {
			dry((void*)t);
			*((long*)(pUserID)) = 0;
		}
	}

	/// <summary>
	/// Same user-ID clearing as OnScreenShareVideoFrame, and the frame is not read.
	/// </summary>
	internal static unsafe void OnPeerScreenShareFrame(PeerScreenShareReceiver* s, PlanetKit.SVideoFrame* pVideoFrame, PlanetKit.bb* pUserID)
	{
		ulong t = (ulong)(*((long*)(pUserID)));
		if (t != 0) {
			dry((void*)t);
			*((long*)(pUserID)) = 0;
		}
	}

	/// <summary>
	/// Second way to reach an AudioDeviceManager, through NativeBlock8A. The slot layout is the
	/// same, so this block needs AllocAudioHandle before any Get or Set.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PlanetKitAPI.AudioDeviceManager GetAudioManagerRef(NativeBlock8A* s)
	{
		return (PlanetKitAPI.AudioDeviceManager)GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe NativeBlock8A* SetAudioManagerRef(NativeBlock8A* s, PlanetKitAPI.AudioDeviceManager t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((long*)(s))));
		handle.Target = t;
		return s;
	}

	/// <summary>
	/// Reads the VideoDeviceManager from a NativeBlock8D slot. The handle must come from
	/// AllocVideoHandle.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PlanetKitAPI.VideoDeviceManager GetVideoDeviceManager(NativeBlock8D* s)
	{
		return (PlanetKitAPI.VideoDeviceManager)GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe NativeBlock8D* SetVideoDeviceManager(NativeBlock8D* s, PlanetKitAPI.VideoDeviceManager t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((long*)(s))));
		handle.Target = t;
		return s;
	}

	/// <summary>
	/// Reads a VideoDeviceManager through the ww pointer type. It uses the same first-8-bytes
	/// handle layout as the other accessors.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe PlanetKitAPI.VideoDeviceManager GetVideoManagerRef(msclr.ww* s)
	{
		return (PlanetKitAPI.VideoDeviceManager)GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Target;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe msclr.ww* SetVideoManagerRef(msclr.ww* s, PlanetKitAPI.VideoDeviceManager t)
	{
		GCHandle handle = GCHandle.FromIntPtr(new IntPtr(*((long*)(s))));
		handle.Target = t;
		return s;
	}

	internal static unsafe void SetBackgroundStyle(NVVideoEffect* s, PlanetKitAPI.BackgroundVirtualStyle style, std.js* path)
	{
	}

	internal static unsafe PlanetKit.SVideoFrame* ProcessVideoFrame(NVVideoEffect* s, PlanetKit.SVideoFrame* pVideoFrame)
	{
		return pVideoFrame;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool RegisterVideoDelegate(NVVideoEffect* s, PlanetKit.IVideoInterceptorDelegate* pDelegate)
	{
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsVideoEffectAvailable(NVVideoEffect* s)
	{
		return true;
	}

	/// <summary>
	/// Frees the video handle and zeroes the slot, so GetVideoDeviceManager throws afterwards.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeVideoHandle(NativeBlock8D* s)
	{
		GCHandle.FromIntPtr(new IntPtr(*((long*)(s)))).Free();
		*((long*)(s)) = 0;
	}

	/// <summary>
	/// Stores a fresh null-target handle, and GetVideoDeviceManager returns null until
	/// SetVideoDeviceManager runs.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe NativeBlock8D* AllocVideoHandle(NativeBlock8D* s)
	{
		*((long*)(s)) = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
		return s;
	}
}
