/*
 * Drives the shared VoipService.Instance through an outgoing call, an incoming call and a screen
 * share, with settings taken from the VoipInfo registered in Ioc.Default. xUnit builds a new
 * instance for each test, and its constructor registers handlers that turn the program's messages
 * into strings in _events. Expect then polls that queue until a given string appears. Each test
 * ends the call in finally because the singleton is shared, so a call left open would affect the
 * next test.
 */
using System.Collections.Concurrent;
using CommunityToolkit.Mvvm.DependencyInjection;
using PlanetKitAPI;
using Voip.Services.VOIP;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteUtilities.Models;
using Xunit;

namespace VoipLite.Tests
{
    /// <summary>
    /// VoipService and its single call driving PlanetKitAPI over the media SDK stand-in. A conference join
    /// can't run here: VoipConference names the user through ResourceManager, whose static
    /// WinUI DependencyProperty needs Windows (PlanetKitAPI's own tests cover the join).
    /// </summary>
    public class VoipServiceTests
    {
        /// <summary>
        /// Messages arrive on pool threads, so a ConcurrentQueue holds them; entries look like
        /// "EventType:Reason", "connected" or "view:Type:DisconnectCode".
        /// </summary>
        private readonly ConcurrentQueue<string> _events = new();

        public VoipServiceTests()
        {
            TestIoc.Ensure();
            // This instance is the recipient, so each test's registrations feed only that test's
            // own queue.
            MessageManager.Register<VoipEventMessage>(this, (r, m) => _events.Enqueue(m.EventType + ":" + m.Reason));
            MessageManager.Register<CallConnectedParam>(this, (r, m) => _events.Enqueue("connected"));
            MessageManager.Register<VoipViewMessage>(this, (r, m) => _events.Enqueue("view:" + m.Type + ":" + m.DisconnectCode));
        }

        /// <summary>The program's messages come on pool threads, in no set order.</summary>
        private void Expect(string message)
        {
            // Polls at most 100 × 50 ms = 5 s; the Assert.Contains after the loop reports the
            // failure if the message never came.
            for (int i = 0; i < 100 && !_events.Contains(message); i++)
                Thread.Sleep(50);
            Assert.Contains(message, _events);
        }

        /// <summary>
        /// Audio input and output are both used and switched on, so IsMicOn starts out true after
        /// connecting.
        /// </summary>
        private static VOIPDeviceOption AudioOn() => new()
        {
            isUseAudioInputDevice = true, isAudioInputDeviceOn = true, isUseAudioOutputDevice = true, isAudioOutputDeviceOn = true,
        };

        [Fact]
        public void SingleCall_DialConnectMuteAndEnd()
        {
            var voipInfo = Ioc.Default.GetService<VoipInfo>();
            voipInfo.UserId = "1001";
            // With an empty PeerId the first MakeCall must fail.
            voipInfo.PeerId = "";
            try
            {
                // Without a peer the SDK refuses to dial, and its reason reaches the program.
                Assert.False(VoipService.Instance.MakeCall(AudioOn()));
                Expect(VoipEventType.VOIPSingleCallResult + ":" + EStartFailReason.PLNK_KIT_START_FAIL_REASON_PEER_ID_IS_EMPTY);

                voipInfo.PeerId = "2002";
                Assert.True(VoipService.Instance.MakeCall(AudioOn()));
                // The state is InProgress as soon as MakeCall returns, before "connected" arrives.
                Assert.Equal(VoipStates.InProgress, VoipService.Instance.GetCallState());
                Expect("connected");
                Assert.True(VoipService.Instance.IsMicOn());
                Assert.True(VoipService.Instance.ToggleMic(false));
                Assert.False(VoipService.Instance.IsMicOn());
            }
            finally
            {
                // EndCall runs even after a failed assertion, so the singleton never stays in a
                // call.
                VoipService.Instance.EndCall();
            }
            // Ending normally sends an End message with reason NONE and a Disconnected view
            // message with NORMAL.
            Expect(VoipEventType.End + ":" + EStartFailReason.PLNK_START_FAIL_REASON_NONE);
            Expect("view:" + VoipViewMessage.MessageType.Disconnected + ":" + EDisconnectReason.PLNK_DISCONNECT_REASON_NORMAL);
        }

        [Fact]
        public void SingleCall_IncomingIsVerifiedThenAccepted()
        {
            var voipInfo = Ioc.Default.GetService<VoipInfo>();
            voipInfo.UserId = "1001";
            voipInfo.PeerId = "2002";
            try
            {
                // VerifyCall takes the call parameter string from the host and the caller's id;
                // the call connects only after AcceptCall.
                Assert.True(VoipService.Instance.VerifyCall(AudioOn(), "cc-param-from-host", "2002"));
                Thread.Sleep(200); // the user answers a moment later
                Assert.True(VoipService.Instance.AcceptCall(AudioOn()));
                Expect("connected");
                Assert.Equal(VoipStates.InProgress, VoipService.Instance.GetCallState());
            }
            finally
            {
                VoipService.Instance.EndCall();
            }
            Expect(VoipEventType.End + ":" + EStartFailReason.PLNK_START_FAIL_REASON_NONE);
        }

        [Fact]
        public void ScreenShare_StartAndStopDuringACall()
        {
            var voipInfo = Ioc.Default.GetService<VoipInfo>();
            voipInfo.UserId = "1001";
            voipInfo.PeerId = "2002";
            // The share engine starts for the call's room, which the program knows from the channel info.
            voipInfo.ChannelNo = 7001;
            ServiceTests.InsertChatRoom(new VoipLiteApp.Models.ChatRoom.ChatRoomInfo { ChannelNo = 7001 });
            var codes = new ConcurrentQueue<WmeetAdapter.WmeetCallBackCodeAdt>();
            try
            {
                Assert.True(VoipService.Instance.MakeCall(AudioOn()));
                Expect("connected");
                var share = VoipService.Instance.GetSShareModule();
                // Subscribing before StartShareScreen ensures the success code is not missed.
                share.WmeetCallBackEvent += (code, message) => codes.Enqueue(code);
                // Assert.Single requires exactly one shareable screen.
                var screen = Assert.Single(share.GetAllShareList());

                share.StartShareScreen(screen, false, WmeetAdapter.SSQualityAdt.SSQualityHigh);
                // The success code arrives asynchronously, so the test polls for up to 5 s.
                for (int i = 0; i < 100 && !codes.Contains(WmeetAdapter.WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_RESULT_SUCCESS); i++)
                    Thread.Sleep(50);
                Assert.Contains(WmeetAdapter.WmeetCallBackCodeAdt.CALLBACK_CODE_SHARE_RESULT_SUCCESS, codes);
                Assert.True(share.IsSharing());
                Assert.True(share.IsScreenShareMode());

                share.StopShare();
                // Stopping also completes asynchronously; IsSharing is polled for up to 5 s until
                // it turns false.
                for (int i = 0; i < 100 && share.IsSharing(); i++)
                    Thread.Sleep(50);
                Assert.False(share.IsSharing());
            }
            finally
            {
                VoipService.Instance.EndCall();
            }
            Expect(VoipEventType.End + ":" + EStartFailReason.PLNK_START_FAIL_REASON_NONE);
        }
    }
}
