using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;
using Xunit;

namespace VoipLite.Tests
{
    /// <summary>The program's models and services, joined through its own Ioc registration.</summary>
    public class ServiceTests
    {
        /// <summary>Plays the host: takes one framed message from the program on a pipe of this machine.</summary>
        internal static VoipMessage HostReceives(string pipeName, Action send)
        {
            using var host = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);
            send();
            Assert.True(host.WaitForConnectionAsync().Wait(10000));
            var received = new MemoryStream();
            host.CopyTo(received);
            return JsonSerializer.Deserialize<VoipMessage>(Utilities.DecryptLogStr(received.ToArray()));
        }

        [Fact]
        public void MeetingStateManager_TellsTheHostEachState()
        {
            TestIoc.Ensure();
            string pipe = "OneAppHost_test_" + Guid.NewGuid().ToString("N");
            Ioc.Default.GetService<NamedPipeClient>().Connect(pipe);
            var voipInfo = Ioc.Default.GetService<VoipInfo>();
            voipInfo.ChannelId = "777";
            voipInfo.IsVideo = true;
            var states = Ioc.Default.GetService<MeetingStateManager>();

            var joining = HostReceives(pipe, states.JoiningConference);
            Assert.Equal("meeting_state", joining.Action);
            var state = JsonDocument.Parse(joining.Data).RootElement;
            Assert.Equal("777", state.GetProperty("ChannelId").GetString());
            Assert.Equal((int)VoipInfo.CallTypes.GroupCall, state.GetProperty("StateType").GetInt32());
            Assert.Equal((int)VoipInfo.ActionTypes.Dialing, state.GetProperty("ActionType").GetInt32());
            Assert.Equal((int)PlanetKitAPI.EMediaType.PLNK_MEDIA_TYPE_VIDEO, state.GetProperty("MediaType").GetInt32());

            state = JsonDocument.Parse(HostReceives(pipe, states.CancelConference).Data).RootElement;
            Assert.Equal((int)VoipInfo.CallTypes.None, state.GetProperty("StateType").GetInt32());
            Assert.Equal((int)VoipInfo.ActionTypes.None, state.GetProperty("ActionType").GetInt32());
        }

        [Fact]
        public void ChatRoomInfo_ParsesChannelInfoAndKeepsStateOnBadInput()
        {
            var room = new ChatRoomInfo();
            ChatRoomInfo.Parse("{\"channelInfo\":{\"channelNo\":4242,\"userCount\":3,\"title\":\"Weekly\",\"link\":\"https://meet.example/abc\",\"joined\":true}}", ref room);
            Assert.Equal(4242, room.ChannelNo);
            Assert.Equal("4242", room.ChannelId);
            Assert.Equal(3, room.UserCount);
            Assert.Equal("Weekly", room.RealTitle);
            Assert.Equal("https://meet.example/abc", room.ShortMeetingLink);
            Assert.True(room.IsJoined);

            // A pushed channel_info has no wrapper; a sync keeps the channel number already known.
            ChatRoomInfo.Parse("{\"channelNo\":1,\"userCount\":5}", ref room, true);
            Assert.Equal(4242, room.ChannelNo);
            Assert.Equal(5, room.UserCount);

            ChatRoomInfo.Parse("{\"other\":{}}", ref room);
            ChatRoomInfo.Parse("{not json", ref room);
            Assert.Equal(5, room.UserCount);
        }

        [Fact]
        public void ParticipantDataMgr_AddsPeersWithProfilesFromTheServerCachedInTheDb()
        {
            TestIoc.Ensure();
            using var server = new LocalHttp(line => (200, Encoding.UTF8.GetBytes(line.Contains("/listById")
                ? "[{\"userId\":1001,\"domainId\":5,\"name\":\"Kim\",\"email\":\"kim@example.com\"}]" : "{}")));
            var saved = HttpRequest.ProxyInfomation;
            HttpRequest.ProxyInfomation = new ProxyInfo { ProxyServer = server.Url, ProxyType = ProxyInfo.ProxyTypeEnum.HTTP };
            try
            {
                var participants = Ioc.Default.GetService<ParticipantDataMgr>();
                participants.ClearAllParticipantData();
                var updated = new ManualResetEventSlim();
                participants.ProfileUsersUpdate += list => { if (list.Any(p => p.UserNo == 1001)) updated.Set(); };

                participants.AddParticipantData(new UserData("1001") { VoipType = VoipType.GroupCall });
                participants.AddParticipantData(new UserData("1001") { VoipType = VoipType.GroupCall });
                Assert.Equal(1, participants.GetPartipantsSize());
                Assert.True(updated.Wait(10000));
                var key = Tuple.Create("1001", VoipType.GroupCall);
                Assert.Equal("Kim", participants.GetParticipantData(key).ProfileUserInfo.Name);
                Assert.Contains(server.RequestLines, l => l.StartsWith("POST") && l.Contains("/listById"));

                participants.UpdateUserDevice("1001", VoipType.GroupCall, MultiDevice.Mic, true);
                Assert.True(participants.GetParticipantData(key).IsMicOn);

                participants.DelUserData("1001", VoipType.GroupCall);
                Assert.Null(participants.GetParticipantData(key));

                // Once the call's profiles are cleared, the profile comes back from the DB cache.
                participants.ClearAllParticipantData();
                Assert.Equal("Kim", participants.GetProfileUserInfo("1001").Name);
            }
            finally
            {
                HttpRequest.ProxyInfomation = saved;
            }
        }
    }
}
