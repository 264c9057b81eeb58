using System.Text.Json;
using System.Text.Json.Nodes;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.ViewModels;
using VoipLiteTransport.Services;
using VoipLiteUtilities.Models;
using Xunit;

namespace VoipLite.Tests
{
    /// <summary>
    /// View models whose jobs run without WinUI. MainViewModel starts Windows' network-list COM
    /// server in its constructor, and the call view models name things through ResourceManager,
    /// whose static WinUI DependencyProperty needs Windows; neither runs on Linux.
    /// </summary>
    public class ViewModelTests
    {
        [Fact]
        public void InviteViewModel_SendsTheSelectedMembersToTheHost()
        {
            TestIoc.Ensure();
            string pipe = ServiceTests.ConnectProgramToTestHost();
            var voipInfo = Ioc.Default.GetService<VoipInfo>();
            voipInfo.ChannelNo = 901;
            var room = new ChatRoomInfo { ChannelNo = 901 };
            room.ProfileMembersDict[2002] = new ProfileUserInfo { UserNo = 2002, Name = "Lee", IsJoin = true };
            room.ProfileMembersDict[2003] = new ProfileUserInfo { UserNo = 2003, Name = "Park", IsJoin = false };
            ServiceTests.InsertChatRoom(room);

            var invite = new InviteViewModel();
            try
            {
                // Members who have not joined the channel are not offered.
                Assert.Equal(new long[] { 2002 }, invite.ProfileUserVMDict.Keys);
                Assert.False(invite.IsSendInviteEnable);
                invite.ProfileUserVMDict[2002].IsSelected = true;
                Assert.True(invite.IsSendInviteEnable);

                // In a video meeting the invite tells the host mode "v".
                voipInfo.IsVideo = true;
                ServiceTests.HostReceives(pipe, Ioc.Default.GetService<VoipLiteApp.Services.MeetingStateManager>().JoiningConference);
                var message = ServiceTests.HostReceives(pipe, invite.SendInvite);
                Assert.Equal("send_group_call_message", message.Action);
                var data = JsonDocument.Parse(message.Data).RootElement;
                Assert.Equal(901, data.GetProperty("ChannelId").GetInt64());
                var extra = JsonDocument.Parse(data.GetProperty("ExtraJson").GetString()).RootElement;
                Assert.Equal("invite", extra.GetProperty("Type").GetString());
                Assert.Equal("v", extra.GetProperty("Mode").GetString());
                var user = Assert.Single(extra.GetProperty("UserInfoList").EnumerateArray());
                Assert.Equal(2002, user.GetProperty("UserNo").GetInt64());
            }
            finally
            {
                invite.Release();
            }
        }

        [Fact]
        public void ParticipantsViewModel_ListsPeopleByNameThenBots()
        {
            TestIoc.Ensure();
            using var server = LocalHttp.Json("[{\"userId\":3001,\"name\":\"Yoon\"},{\"userId\":3002,\"name\":\"Ahn\"}]");
            using var proxy = server.AsProgramProxy();
            var participants = Ioc.Default.GetService<ParticipantDataMgr>();
            participants.ClearAllParticipantData();
            // Profiles met before are in the DB cache; one not cached would be named through ResourceManager.
            new ProfileUserInfo { UserNo = 3001, Name = "Yoon" }.CacheToLocalData();
            new ProfileUserInfo { UserNo = 3002, Name = "Ahn" }.CacheToLocalData();
            var list = new ParticipantsViewModel();
            try
            {
                var updated = new ManualResetEventSlim();
                participants.ProfileUsersUpdate += _ => updated.Set();
                participants.AddParticipantDataList(new List<UserData>
                {
                    new("3009") { VoipType = VoipType.GroupCall, IsCNoteBot = true, UserName = "Bot" },
                    new("3001") { VoipType = VoipType.GroupCall },
                    new("3002") { VoipType = VoipType.GroupCall },
                });
                Assert.True(updated.Wait(10000));
                Assert.Equal(new[] { "Ahn", "Yoon", "Bot" }, Names(list, 3));

                // In a joined link meeting with others present, Invite is hidden and Copy shows in its place.
                var voipInfo = Ioc.Default.GetService<VoipInfo>();
                voipInfo.ChannelNo = 7101;
                voipInfo.IsChatRoomVisible = true;
                var link = new LinkMeeting();
                link.SetCategory((long)LinkMeeting.LinkCategory.Internal);
                ServiceTests.InsertChatRoom(new ChatRoomInfo { ChannelNo = 7101, IsJoined = true, LinkMeetingCtx = link });
                Assert.Equal(Microsoft.UI.Xaml.Visibility.Collapsed, list.InviteBtnVisibility);
                Assert.Equal(Microsoft.UI.Xaml.Visibility.Visible, list.CopyBtnVisibility);

                participants.DelUserData("3002", VoipType.GroupCall);
                Assert.Equal(new[] { "Yoon", "Bot" }, Names(list, 2));
            }
            finally
            {
                list.Release();
                participants.ClearAllParticipantData();
            }
        }

        [Fact]
        public void SystemBackgroundImage_AFailedDownloadCanBeClickedAgain()
        {
            TestIoc.Ensure();
            using var cdn = new LocalHttp(_ => (404, Array.Empty<byte>()));
            using var proxy = cdn.AsProgramProxy();
            // A tile as BackgroundSettingViewModel makes it from the CDN's list.
            var tile = new SystemBackgroundImage();
            tile.Init(JsonNode.Parse("{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"originPath\":\"http://cdn.voiplite.test/bg.png\"}").AsObject(), BackgroundImage.BackgroundType);
            tile.DownloadClicked();
            cdn.WaitForRequests("/bg.png");
            for (int i = 0; i < 100 && tile.IsDownloading; i++)
                Thread.Sleep(100);
            Assert.False(tile.IsDownloading);
            Assert.True(tile.NeedDownload);

            // A tile whose origin is no URL ends its download at once.
            var broken = new SystemBackgroundImage();
            broken.Init(JsonNode.Parse("{\"id\":\"" + Guid.NewGuid().ToString("N") + "\",\"originPath\":\"bg.png\"}").AsObject(), BackgroundImage.BackgroundType);
            broken.DownloadClicked();
            Assert.False(broken.IsDownloading);
        }

        /// <summary>
        /// The list as shown once it holds <paramref name="count"/> rows: ParticipantDataMgr posts
        /// its changes to the thread that built it, so they reach the list a moment later.
        /// </summary>
        private static string[] Names(ParticipantsViewModel list, int count)
        {
            string[] names = null;
            for (int i = 0; i < 100 && names?.Length != count; i++, Thread.Sleep(50))
            {
                try { names = list.AdvancedParticipantView.Cast<ParticipantItemViewModel>().Select(p => p.Name).ToArray(); }
                catch (InvalidOperationException) { }
            }
            return names;
        }
    }
}
