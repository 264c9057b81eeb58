/*
 * Drives the PlanetKit wrappers (one-to-one call, conference, the Module1 result dispatch and the
 * video and audio device managers) through whole sequences and checks both return values and
 * raised events. Each test subscribes handlers that turn events into short strings in an EventLog,
 * then reads them back one at a time with Next. The order of the Next checks must therefore match
 * the exact order in which the wrapper raises events, and any extra event would shift every later
 * check. Calls and conferences are disposed by using at the end of each test.
 */
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using PlanetKitAPI;
using Xunit;

namespace VoipLite.Tests
{
    public class PlanetKitTests
    {
        /// <summary>Events in the order the wrapper raised them.</summary>
        private sealed class EventLog
        {
            /// <summary>
            /// BlockingCollection with no backing argument is a FIFO queue, so events raised on
            /// other threads are read in the order they were added.
            /// </summary>
            private readonly BlockingCollection<string> _events = new();
            public void Add(string e) => _events.Add(e);
            /// <summary>
            /// Waits up to 5000 ms; on timeout it returns "(timeout)", so a missing event fails the
            /// next Assert.Equal with a readable value instead of hanging the test.
            /// </summary>
            public string Next() => _events.TryTake(out var e, 5000) ? e : "(timeout)";
        }

        /// <summary>
        /// Both sides share service "svc" and region "KR" and differ only in the two ids, with the
        /// last flag set to true; the tests use this for outgoing dials.
        /// </summary>
        private static PlanetKitAPICallInitParam Dial(string me, string peer) => new(me, "svc", "KR", peer, "svc", "KR", "key", true);

        [Fact]
        public void Call_DialConnectRequestsAndEnd()
        {
            var log = new EventLog();
            using var call = new PlanetKitCallAPI();
            call.OnCallWaitAnswerEvent += () => log.Add("wait");
            call.OnCallConnectEvent += _ => log.Add("connected");
            call.OnCallDisconnectEvent += p => log.Add("end:" + p.GetReason());
            call.OnAudioDescriptionUpdateEvent += _ => log.Add("speaking");
            call.OnPauseMyVideoResultEvent += r => log.Add("pause:" + r);
            call.OnResumeMyVideoResultEvent += r => log.Add("resume:" + r);
            call.OnEnableVideoResultEvent += r => log.Add("enable:" + r);
            call.OnStartMyScreenShareResultEvent += r => log.Add("share:" + r);
            call.OnStopMyScreenShareResultEvent += r => log.Add("unshare:" + r);

            var reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
            // A video dial must raise "wait" before "connected"; the two Next calls fail if they
            // come in the other order.
            Assert.True(call.MakeCall(Dial("100", "200"), new VOIPDeviceOption { isVideoVOIP = true }, ref reason));
            Assert.Equal("wait", log.Next());
            Assert.Equal("connected", log.Next());
            // A second MakeCall while the first call is up returns false and sets reason through
            // the ref argument to ALREADY_EXIST.
            Assert.False(call.MakeCall(Dial("100", "300"), new VOIPDeviceOption(), ref reason));
            Assert.Equal(EStartFailReason.PLNK_START_FAIL_REASON_ALREADY_EXIST, reason);

            Assert.True(call.MuteMyAudio());
            Assert.True(call.IsMyAudioMuted());
            // Muting raises an audio description update, logged as "speaking", and it must be the
            // next event after the connect.
            Assert.Equal("speaking", log.Next());
            Assert.True(call.PauseMyVideo());
            Assert.Equal("pause:True", log.Next());
            Assert.True(call.IsMyVideoPaused());
            Assert.True(call.ResumeMyVideo());
            Assert.Equal("resume:True", log.Next());
            // No handler is attached for a disable result, so the next logged event after
            // re-enabling is "enable:True".
            Assert.True(call.DisableVideoSend());
            Assert.True(call.EnableVideoSend());
            Assert.Equal("enable:True", log.Next());

            var screen = new ScreenShareInfo(1, "Screen 1");
            // Starting a share before a capturer is chosen fails and raises no event; after
            // SetMyScreenShareCapturer the same call succeeds.
            Assert.False(call.StartMyScreenShare(screen));
            Assert.True(call.SetMyScreenShareCapturer(screen));
            Assert.True(call.StartMyScreenShare(screen));
            Assert.Equal("share:True", log.Next());
            Assert.True(call.StopMyScreenShare());
            Assert.Equal("unshare:True", log.Next());

            Assert.True(call.SendShortData("{\"code\":\"x\"}"));
            var statistics = new Statistics();
            // Statistics are filled through the ref argument: the video call reports video send,
            // while audio send BPS is 0.
            Assert.True(call.GetStatisticsInfo(ref statistics));
            Assert.True(statistics.HasVideoSend);
            Assert.Equal(0u, statistics.AudioSend.Network.BPS);

            call.End();
            Assert.Equal("end:" + EDisconnectReason.PLNK_DISCONNECT_REASON_NORMAL, log.Next());
            // After End, statistics can no longer be read, so the call returns false.
            Assert.False(call.GetStatisticsInfo(ref statistics));
        }

        [Fact]
        public void Call_IncomingIsVerifiedThenAccepted()
        {
            var log = new EventLog();
            using var call = new PlanetKitCallAPI();
            call.OnCallVerifiedEvent += _ => log.Add("verified");
            call.OnCallConnectEvent += _ => log.Add("connected");
            call.OnPauseMyVideoResultEvent += r => log.Add("pause:" + r);

            var reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
            // Accepting before any VerifyCall fails with NOT_INITIALIZED.
            Assert.False(call.AcceptCall(EMediaType.PLNK_MEDIA_TYPE_AUDIO, ref reason));
            Assert.Equal(EStartFailReason.PLNK_START_FAIL_REASON_NOT_INITIALIZED, reason);
            // An empty first id is refused with PEER_ID_IS_EMPTY, and no "verified" event is
            // logged, so the next Next still sees "verified" from the valid call.
            Assert.False(call.VerifyCall(new PlanetKitAPICallInitParam("", "svc", "KR", "100", "svc", "KR", "cc", false), new VOIPDeviceOption(), ref reason));
            Assert.Equal(EStartFailReason.PLNK_KIT_START_FAIL_REASON_PEER_ID_IS_EMPTY, reason);

            Assert.True(call.VerifyCall(new PlanetKitAPICallInitParam("200", "svc", "KR", "100", "svc", "KR", "cc", false), new VOIPDeviceOption(), ref reason));
            Assert.Equal("verified", log.Next());
            // Not connected yet: the SDK answers the request with a failure.
            Assert.True(call.PauseMyVideo());
            Assert.Equal("pause:False", log.Next());
            // Accepting with audio and video raises "connected" as the next logged event.
            Assert.True(call.AcceptCall(EMediaType.PLNK_MEDIA_TYPE_AUDIOVIDEO, ref reason));
            Assert.Equal("connected", log.Next());
        }

        [Fact]
        public void Conference_JoinPeersSubgroupsAndEnd()
        {
            var log = new EventLog();
            using var conference = new PlanetKitConferenceAPI();
            conference.OnConferenceConnectEvent += () => log.Add("connected");
            conference.OnPeerListUpdateEvent += p => log.Add("peers:" + string.Join(",", p.GetAddedPeer().Select(x => x.GetUserID().GetID() + "/" + x.GetDisplayName())) + "|" + p.GetSubgroup().GetSubgroupName());
            conference.OnSubscribeSubGroupResultEvent += (r, name) => log.Add("sub:" + name + ":" + r);
            conference.OnUnSubscribeSubGroupResultEvent += (r, name) => log.Add("unsub:" + name + ":" + r);
            conference.OnAudioTagSubGroupResultEvent += r => log.Add("tag:" + r);
            conference.OnSetRoomSharedContentsResultEvent += r => log.Add("contents:" + r);
            conference.OnPauseMyVideoResultEvent += r => log.Add("pause:" + r);
            conference.OnStartMyScreenShareResultEvent += r => log.Add("share:" + r);
            conference.OnConferenceDisconnectEvent += p => log.Add("end:" + p.GetReason());

            var reason = EStartFailReason.PLNK_START_FAIL_REASON_NONE;
            // An empty room id is refused with INVALID_ROOM_ID before any event is raised.
            var noRoom = new PlanetKitConferenceJoinParam("100", "svc", "KR", "", "svc", "key", IntPtr.Zero);
            Assert.False(conference.JoinConference(noRoom, ref reason));
            Assert.Equal(EStartFailReason.PLNK_START_FAIL_REASON_INVALID_ROOM_ID, reason);

            var param = new PlanetKitConferenceJoinParam("100", "svc", "KR", "room-1", "svc", "key", IntPtr.Zero);
            param.SetDisplayName("Me");
            Assert.True(conference.JoinConference(param, ref reason));
            Assert.Equal("connected", log.Next());
            // The peer list string is "added ids/display names|subgroup name"; after connecting,
            // the only added peer is the user itself ("100", named "Me" by SetDisplayName) and the
            // subgroup name is empty.
            Assert.Equal("peers:100/Me|", log.Next());

            // Audio tagging a subgroup returns false until it is subscribed, succeeds while
            // subscribed, and returns false again after unsubscribing.
            Assert.False(conference.AudioTagSubGroup("ko"));
            Assert.True(conference.SubscribeSubGroup("ko"));
            Assert.Equal("sub:ko:True", log.Next());
            Assert.True(conference.AudioTagSubGroup("ko"));
            Assert.Equal("tag:True", log.Next());
            Assert.True(conference.UnSubscribeSubGroup("ko"));
            Assert.Equal("unsub:ko:True", log.Next());
            Assert.False(conference.AudioTagSubGroup("ko"));

            Assert.True(conference.SetRoomSharedContents("{}"));
            Assert.Equal("contents:True", log.Next());
            Assert.True(conference.PauseMyVideo());
            Assert.Equal("pause:True", log.Next());
            var screen = new ScreenShareInfo(1, "Screen 1");
            Assert.True(conference.SetMyScreenShareCapturer(screen));
            Assert.True(conference.StartMyScreenShare(screen));
            Assert.Equal("share:True", log.Next());

            // Only id "100" is a known peer here, so "999" is refused; a second StopPeerVideo on
            // the same peer returns false.
            Assert.True(conference.RequestPeerVideo("100", EVideoResolution.PLNK_VIDEO_RESOLUTION_VGA));
            Assert.False(conference.RequestPeerVideo("999", EVideoResolution.PLNK_VIDEO_RESOLUTION_VGA));
            Assert.True(conference.StopPeerVideo("100"));
            Assert.False(conference.StopPeerVideo("100"));
            Assert.True(conference.SendShortDataToAllPeers("{\"code\":\"EndAllUser\"}"));

            conference.End();
            Assert.Equal("end:" + EDisconnectReason.PLNK_DISCONNECT_REASON_NORMAL, log.Next());
        }

        [Fact]
        public unsafe void Module1_DispatchesEveryResultCode()
        {
            var log = new EventLog();
            using var conference = new PlanetKitConferenceAPI();
            conference.OnEnableVideoResultEvent += r => log.Add("enable:" + r);
            conference.OnResumeMyVideoResultEvent += r => log.Add("resume:" + r);
            conference.OnPauseMyVideoResultEvent += r => log.Add("pause:" + r);
            conference.OnAudioTagSubGroupResultEvent += r => log.Add("tag:" + r);
            conference.OnAudioSendChangeSubGroupResultEvent += r => log.Add("sendsub:" + r);
            conference.OnAudioSendChangeMainRoomResultEvent += r => log.Add("sendmain:" + r);
            conference.OnEnableSubGroupAutoVolumeControlEvent += r => log.Add("autoon:" + r);
            conference.OnDisableSubGroupAutoVolumeControlEvent += r => log.Add("autooff:" + r);
            conference.OnSetRoomSharedContentsResultEvent += r => log.Add("contents:" + r);
            conference.OnStartMyScreenShareResultEvent += r => log.Add("share:" + r);
            conference.OnStopMyScreenShareResultEvent += r => log.Add("unshare:" + r);

            // Eight zeroed bytes serve as the handle slot; AllocConferenceHandle must write a
            // non-zero value into it.
            var slot = (NativeBlock8C*)NativeMemory.AllocZeroed(8);
            Module1.AllocConferenceHandle(slot);
            Assert.NotEqual(0L, *(long*)slot);
            // Dispatching before SetConferenceApi has nothing to raise on; any event it logged
            // would shift every later Next check.
            Module1.DispatchConferenceResult((ConferenceResultHandler*)slot, (void*)4, true);
            Module1.SetConferenceApi(slot, conference);
            var expected = new Dictionary<int, string>
            {
                [4] = "enable", [6] = "resume", [7] = "pause", [14] = "tag", [15] = "sendsub", [16] = "sendmain",
                [17] = "autoon", [18] = "autooff", [19] = "contents", [20] = "share", [21] = "unshare",
            };
            // Codes 3, 5, 8, 13 and 99 have no mapped event and must log nothing, or the first
            // Next in the next loop would not match.
            foreach (int code in new[] { 3, 5, 8, 13, 99 })
                Module1.DispatchConferenceResult((ConferenceResultHandler*)slot, (void*)code, true);
            foreach (var (code, name) in expected)
            {
                // The result flag follows parity, so 7 must log "pause:False" and 14 "tag:True";
                // each dispatch is checked at once, so dictionary order does not matter.
                Module1.DispatchConferenceResult((ConferenceResultHandler*)slot, (void*)code, code % 2 == 0);
                Assert.Equal(name + ":" + (code % 2 == 0), log.Next());
            }
            // Freeing the handle writes zero back into the slot, as the next assertion checks.
            Module1.FreeConferenceHandle(slot);
            Assert.Equal(0L, *(long*)slot);
            NativeMemory.Free(slot);

            var holder = (PlanetKit.ay*)NativeMemory.AllocZeroed(8);
            // With a zeroed holder and 0 as the second argument, ReleaseAyHandle returns the same
            // pointer and leaves its contents zero.
            Assert.True(Module1.ReleaseAyHandle(holder, 0) == holder);
            Assert.Equal(0L, *(long*)holder);
            NativeMemory.Free(holder);
        }

        [Fact]
        public void Devices_ListSelectAndPreview()
        {
            var video = VideoDeviceManager.GetInstance();
            Assert.True(video.IsHasCamera());
            // An unknown camera id at Init leaves index 0 selected.
            video.Init("missing-camera");
            video.GetCameraList(out var cameras, out int selected);
            Assert.Equal(0, selected);
            Assert.False(video.SelectCamera("missing-camera"));
            // Assert.Same checks that the selected camera is the same object as the list entry, so
            // the rotation set next is visible through cameras[0].
            Assert.True(video.SelectCamera(cameras[0].GetDeviceUid()));
            Assert.Same(cameras[0], video.GetSelectedCamera());
            Assert.True(video.StartCameraPreview());
            Assert.True(video.RotateCamera(270));
            Assert.Equal(EVideoRotation.PLNK_VIDEO_ROTATION_270, cameras[0].GetRotation());
            // Img_Blur with an empty path is refused, while plain Blur needs no path.
            Assert.False(video.SetBackgroundHideEffect(BackgroundVirtualStyle.Img_Blur, ""));
            Assert.True(video.SetBackgroundHideEffect(BackgroundVirtualStyle.Blur, ""));
            video.GetScreenList(out var screens, out _);
            Assert.True(video.SelectScreen(screens[0]));
            Assert.Same(screens[0], video.GetSelectedScreen());

            var audio = AudioDeviceManager.GetInstance();
            // An unknown mic id at Init falls back to MIC_DEFAULT_ID.
            audio.Init("gone-mic", null);
            Assert.Equal(AudioDeviceManager.MIC_DEFAULT_ID, audio.GetSelectedMicInfo().wszID);
            Assert.True(audio.GetMicList(out var mics));
            // The first list entry has the default mic's name, and mics[1] needs at least two
            // entries.
            Assert.Equal(audio.GetDefaultMicInfo().wszName, mics[0].wszName);
            Assert.True(audio.SelectMic(mics[1].wszID));
            Assert.Equal(mics[1].wszID, audio.GetSelectedMicInfo().wszID);
            // An unknown speaker is refused and the selection stays at SPEAKER_DEFAULT_ID.
            Assert.False(audio.SelectSpeaker("gone-speaker"));
            Assert.Equal(AudioDeviceManager.SPEAKER_DEFAULT_ID, audio.GetSelectedSpeakerInfo().wszID);
            float? level = null;
            audio.OnMicPreviewVolumeEvent += v => level = v;
            audio.StartMicPreview();
            // No wait comes between StartMicPreview and this check, so it passes only if the level
            // 0 is reported before StartMicPreview returns.
            Assert.Equal(0f, level);
        }
    }
}
