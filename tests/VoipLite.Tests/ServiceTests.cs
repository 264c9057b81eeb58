/*
 * Exercises the program's services as resolved from Ioc.Default, while playing the two parties
 * they talk to: the host process, on a named pipe, and the web servers, through a LocalHttp server
 * set as the program's proxy. ConnectProgramToTestHost has to run before HostReceives, because it
 * points the program's shared NamedPipeClient at the pipe name that HostReceives then serves. The
 * services resolved from Ioc are shared across tests, so each test sets the fields it reads, or
 * clears data first. Requests the program starts in the background are awaited inside the proxy's
 * using block, so they end while the local server still answers.
 */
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
        /// <summary>Points the program's pipe to the host at a new pipe of this machine and gives its name.</summary>
        internal static string ConnectProgramToTestHost()
        {
            // A new GUID per call, in "N" form (32 hex digits and no hyphens), keeps tests that
            // run together from opening the same pipe.
            string pipe = "OneAppHost_test_" + Guid.NewGuid().ToString("N");
            // Connect only takes the name and does not wait for a listener: HostReceives creates
            // the server end later, and the send is what opens the connection.
            Ioc.Default.GetService<NamedPipeClient>().Connect(pipe);
            return pipe;
        }

        /// <summary>Plays the host: takes one framed message from the program on a pipe of this machine.</summary>
        internal static VoipMessage HostReceives(string pipeName, Action send)
        {
            // One instance in byte mode; it exists before send runs, so the program's connect
            // attempt finds a listener.
            using var host = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);
            send();
            // Up to 10 seconds for the program to connect, because the action may hand the send to
            // another thread.
            Assert.True(host.WaitForConnectionAsync().Wait(10000));
            var received = new MemoryStream();
            // CopyTo returns only at end of stream, when the program closes its end, so one call
            // reads exactly one connection's message.
            host.CopyTo(received);
            // The bytes are the framed, masked form that UtilitiesTests takes apart; DecryptLogStr
            // turns them back into the message's JSON.
            return JsonSerializer.Deserialize<VoipMessage>(Utilities.DecryptLogStr(received.ToArray()));
        }

        /// <summary>
        /// Inserts a chat room as the program does: the member request that follows goes to a server
        /// of this machine and is waited for, so that it does not outlive the test.
        /// </summary>
        internal static void InsertChatRoom(ChatRoomInfo room)
        {
            // Whatever it is asked, this server answers with an empty JSON object, which is enough
            // for the member request to complete.
            using var server = LocalHttp.Json("{}");
            using (server.AsProgramProxy())
            {
                // Inserting a room starts its own /getChannelMembers request.
                Ioc.Default.GetService<ChatRoomManager>().InsertChatRoom(room.ChannelNo, room);
                // The wait has to come before the inner using ends, because the program's requests
                // stop reaching this server once the proxy is removed.
                server.WaitForRequests("/getChannelMembers");
            }
        }

        /// <summary>
        /// Each meeting state change is sent to the host as a "meeting_state" message, whose Data
        /// holds the state as nested JSON.
        /// </summary>
        [Fact]
        public void MeetingStateManager_TellsTheHostEachState()
        {
            TestIoc.Ensure();
            string pipe = ConnectProgramToTestHost();
            var voipInfo = Ioc.Default.GetService<VoipInfo>();
            // These are set on the shared VoipInfo, which MeetingStateManager reads when it builds
            // the state, so the channel "777" and video appear in it.
            voipInfo.ChannelId = "777";
            voipInfo.IsVideo = true;
            var states = Ioc.Default.GetService<MeetingStateManager>();

            var joining = HostReceives(pipe, states.JoiningConference);
            Assert.Equal("meeting_state", joining.Action);
            // Data is a JSON string inside the message, so it is parsed a second time.
            var state = JsonDocument.Parse(joining.Data).RootElement;
            Assert.Equal("777", state.GetProperty("ChannelId").GetString());
            Assert.Equal((int)VoipInfo.CallTypes.GroupCall, state.GetProperty("StateType").GetInt32());
            Assert.Equal((int)VoipInfo.ActionTypes.Dialing, state.GetProperty("ActionType").GetInt32());
            // IsVideo set to true above is what selects the video media type.
            Assert.Equal((int)PlanetKitAPI.EMediaType.PLNK_MEDIA_TYPE_VIDEO, state.GetProperty("MediaType").GetInt32());

            // The same pipe name can be reused because the previous server instance was disposed
            // when HostReceives returned.
            state = JsonDocument.Parse(HostReceives(pipe, states.CancelConference).Data).RootElement;
            // Cancelling resets both the call type and the action to None.
            Assert.Equal((int)VoipInfo.CallTypes.None, state.GetProperty("StateType").GetInt32());
            Assert.Equal((int)VoipInfo.ActionTypes.None, state.GetProperty("ActionType").GetInt32());
        }

        /// <summary>
        /// Background settings are saved per user and read back through LoadVOIPSetting, and the
        /// paid check reads DomainPlanCode.
        /// </summary>
        [Fact]
        public void VoipInfo_KeepsEachUsersSettingsAndReadsThePlanAsSent()
        {
            // A fresh VoipInfo rather than the Ioc one, so this test neither reads nor changes the
            // shared instance.
            var saved = new VoipInfo { UserId = "4001" };
            saved.BackgroundSetting.BackgroundType = PlanetKitAPI.BackgroundVirtualStyle.Img_Blur;
            saved.BackgroundSetting.BackgroundImagePath = "/tmp/beach.png";
            saved.BackgroundSetting.IsMirror = true;
            // Save and load use the UserId, which is why a second instance with the same id sees
            // these values.
            saved.SaveVOIPSetting();

            var loaded = new VoipInfo { UserId = "4001" };
            loaded.LoadVOIPSetting(VoipSettingType.UI);
            Assert.Equal(PlanetKitAPI.BackgroundVirtualStyle.Img_Blur, loaded.BackgroundSetting.BackgroundType);
            Assert.Equal("/tmp/beach.png", loaded.BackgroundSetting.BackgroundImagePath);
            Assert.True(loaded.BackgroundSetting.IsMirror);
            // SeletedType is never set here; loading a blur background type gives
            // BackgroundEffect.
            Assert.Equal(BackgroundSettingConfig.Type.BackgroundEffect, loaded.BackgroundSetting.SeletedType);

            // Another user id gets none of user 4001's values: BK_Default and a SeletedType of
            // None.
            var other = new VoipInfo { UserId = "4002" };
            other.LoadVOIPSetting(VoipSettingType.UI);
            Assert.Equal(PlanetKitAPI.BackgroundVirtualStyle.BK_Default, other.BackgroundSetting.BackgroundType);
            Assert.Equal(BackgroundSettingConfig.Type.None, other.BackgroundSetting.SeletedType);

            // Paid only on a plan code the host sent that is not the free plan.
            Assert.False(new VoipInfo().IsPaidUser());
            // The collection initializer adds to the existing DomainPlanCode list; FREE alone is
            // not a paid plan.
            Assert.False(new VoipInfo { DomainPlanCode = { "FREE" } }.IsPaidUser());
            // A code that is only whitespace counts as no code.
            Assert.False(new VoipInfo { DomainPlanCode = { " " } }.IsPaidUser());
            Assert.True(new VoipInfo { DomainPlanCode = { "STANDARD" } }.IsPaidUser());
        }

        /// <summary>
        /// Camera rotation is stored per device through StoreHelper, and a device choice goes to
        /// the host as "update_device".
        /// </summary>
        [Fact]
        public void DeviceManager_RemembersTheCameraTurnAndTellsTheHostOfAChoice()
        {
            TestIoc.Ensure();
            // The selected camera id has to be set before Init, because Init picks the selected
            // camera from VoipInfo.
            Ioc.Default.GetService<VoipInfo>().SelectedCameraId = "standin-camera-0";
            VoipLiteApp.Services.Voip.DeviceManager.Init();
            var camera = VoipLiteApp.Services.Voip.DeviceManager.VideoDeviceManager().GetSelectCameraInfo();
            Assert.Equal("standin-camera-0", camera.GetDeviceUid());

            // Each turn is 90 degrees, kept per camera for the next session, and wraps at 360.
            VoipLiteApp.Services.Voip.DeviceManager.ResetCameraRotation(ref camera);
            // RotateCamera reports success with true.
            Assert.True(VoipLiteApp.Services.Voip.DeviceManager.RotateCamera());
            Assert.True(VoipLiteApp.Services.Voip.DeviceManager.RotateCamera());
            // Two turns from zero give 180, and the value is read back through the store, not from
            // the device object.
            Assert.Equal(180, VoipLiteApp.Models.StoreHelper.GetCameraDeviceInfo(ref camera).Rotation);
            VoipLiteApp.Services.Voip.DeviceManager.RotateCamera();
            VoipLiteApp.Services.Voip.DeviceManager.RotateCamera();
            // Four turns in all give 360, which is stored as 0.
            Assert.Equal(0, VoipLiteApp.Models.StoreHelper.GetCameraDeviceInfo(ref camera).Rotation);

            // A new pipe name, so this message cannot be confused with an earlier connection.
            string pipe = ConnectProgramToTestHost();
            var message = HostReceives(pipe, () => VoipLiteApp.Services.Voip.DeviceManager.NotifyCallSettingUpdate("Mic", "standin-mic-0"));
            Assert.Equal("update_device", message.Action);
            // IncludeFields is needed because DeviceType and DeviceId are read as fields, and the
            // serializer skips fields by default.
            var device = JsonSerializer.Deserialize<DeviceInfo>(message.Data, new JsonSerializerOptions { IncludeFields = true });
            // Comparing tuples checks both values in one assertion.
            Assert.Equal(("Mic", "standin-mic-0"), (device.DeviceType, device.DeviceId));
        }

        /// <summary>
        /// Parse fills the room passed by ref and leaves it as it was when the input is of no use.
        /// </summary>
        [Fact]
        public void ChatRoomInfo_ParsesChannelInfoAndKeepsStateOnBadInput()
        {
            var room = new ChatRoomInfo();
            // The first form wraps the values in channelInfo.
            ChatRoomInfo.Parse("{\"channelInfo\":{\"channelNo\":4242,\"userCount\":3,\"title\":\"Weekly\",\"link\":\"https://meet.example/abc\",\"joined\":true}}", ref room);
            Assert.Equal(4242, room.ChannelNo);
            // ChannelId is the channel number as a string, derived during parsing.
            Assert.Equal("4242", room.ChannelId);
            Assert.Equal(3, room.UserCount);
            // title is stored as RealTitle and link as ShortMeetingLink.
            Assert.Equal("Weekly", room.RealTitle);
            Assert.Equal("https://meet.example/abc", room.ShortMeetingLink);
            Assert.True(room.IsJoined);

            // A pushed channel_info has no wrapper; a sync keeps the channel number already known.
            ChatRoomInfo.Parse("{\"channelNo\":1,\"userCount\":5}", ref room, true);
            // The pushed number 1 is ignored, so 4242 stays; userCount is taken, so it changes to
            // 5.
            Assert.Equal(4242, room.ChannelNo);
            Assert.Equal(5, room.UserCount);

            // A document without channel data and text that is not JSON both leave the room
            // unchanged, so UserCount is still 5.
            ChatRoomInfo.Parse("{\"other\":{}}", ref room);
            ChatRoomInfo.Parse("{not json", ref room);
            Assert.Equal(5, room.UserCount);
        }

        /// <summary>
        /// A peer added to the shared manager gets its profile from a POST to /listById, and the
        /// profile is also cached in the local DB.
        /// </summary>
        [Fact]
        public void ParticipantDataMgr_AddsPeersWithProfilesFromTheServerCachedInTheDb()
        {
            TestIoc.Ensure();
            // This handler answers by request line: /listById gets one profile for user 1001, and
            // every other request gets an empty object.
            using var server = new LocalHttp(line => (200, Encoding.UTF8.GetBytes(line.Contains("/listById")
                ? "[{\"userId\":1001,\"domainId\":5,\"name\":\"Kim\",\"email\":\"kim@example.com\"}]" : "{}")));
            using (server.AsProgramProxy())
            {
                var participants = Ioc.Default.GetService<ParticipantDataMgr>();
                // The manager is shared with other tests, so earlier participants are cleared
                // first.
                participants.ClearAllParticipantData();
                var updated = new ManualResetEventSlim();
                // The event may fire for other users as well, so only a list containing 1001
                // releases the wait.
                participants.ProfileUsersUpdate += list => { if (list.Any(p => p.UserNo == 1001)) updated.Set(); };

                participants.AddParticipantData(new UserData("1001") { VoipType = VoipType.GroupCall });
                // A second add with the same id and VoipType does not add an entry, because
                // entries are keyed by that pair.
                participants.AddParticipantData(new UserData("1001") { VoipType = VoipType.GroupCall });
                Assert.Equal(1, participants.GetPartipantsSize());
                // The profile arrives in the background, so the test waits for the update event
                // before reading the name.
                Assert.True(updated.Wait(10000));
                var key = Tuple.Create("1001", VoipType.GroupCall);
                Assert.Equal("Kim", participants.GetParticipantData(key).ProfileUserInfo.Name);
                Assert.Contains(server.RequestLines, l => l.StartsWith("POST") && l.Contains("/listById"));

                // A device flag is set on the entry found by id and VoipType.
                participants.UpdateUserDevice("1001", VoipType.GroupCall, MultiDevice.Mic, true);
                Assert.True(participants.GetParticipantData(key).IsMicOn);

                participants.DelUserData("1001", VoipType.GroupCall);
                // Once the entry is deleted, the lookup by key gives null.
                Assert.Null(participants.GetParticipantData(key));

                // Once the call's profiles are cleared, the profile comes back from the DB cache.
                participants.ClearAllParticipantData();
                // With the call's data cleared, the name can only come from the DB cache written
                // by the earlier profile fetch.
                Assert.Equal("Kim", participants.GetProfileUserInfo("1001").Name);
            }
        }

        /// <summary>
        /// The sticker catalogue is fetched from the server at Init, each package's detail is
        /// fetched too, accepted packages are written to the DB, and a later instance reads them
        /// back from there.
        /// </summary>
        [Fact]
        public void StickerManager_StoresTheCatalogueFromTheServerAndLoadsItFromTheDb()
        {
            TestIoc.Ensure();
            // The catalogue lists two packages; package 100 has an end date and package 200 has
            // none.
            string catalogue = "{\"proxies\":[{\"sticker\":\"https://proxy.example\"}],\"stickerPackages\":["
                + "{\"id\":\"100\",\"version\":\"1000001\",\"lastUpdateDate\":\"20260101000000\",\"endDate\":\"20991231000000\"},"
                + "{\"id\":\"200\",\"version\":\"1000001\",\"lastUpdateDate\":\"20260101000000\"}]}";
            using var server = new LocalHttp(line => (200, Encoding.UTF8.GetBytes(
                line.Contains("/v7/sticker/categories") ? catalogue
                // A detail without an end date is valid for a year from now; its flags reach its stickers.
                : line.Contains("/100/PC/productInfo.meta") ? "{\"id\":\"100\",\"version\":\"1000001\",\"lastUpdateDate\":\"20260101000000\",\"hasAnimation\":true,\"services\":[{\"message\":[\"works\"]},{\"message\":[\"worksat\"]}],\"stickers\":[{\"id\":\"1\",\"width\":80,\"height\":80}],\"title\":{\"en\":\"Cats\"}}"
                // A detail that its parser refuses is not stored.
                : line.Contains("/200/PC/productInfo.meta") ? "{\"id\":\"200\",\"required\":\"yes\"}"
                : "x")));
            using (server.AsProgramProxy())
            {
                Ioc.Default.GetService<VoipInfo>().UserId = "1001";
                // The DB file outlives the run, and a detail request still open when a run ends may be stored by then.
                foreach (string id in new[] { "100", "200" })
                    DBAPI.StoreHelperAdapter.RemoveStickerPackage(id, (int)VoipLiteApp.Models.Sticker.StickerPackageType.Sticker_Package);
                var stickers = Ioc.Default.GetService<StickerManager>();
                // A new temporary folder per run keeps this run's sticker files apart from earlier
                // runs.
                stickers.SetDataPath(Directory.CreateTempSubdirectory().FullName);
                // Init returns before the catalogue is stored, so the result is polled for below.
                stickers.Init();

                List<DBAPI.StickerPackageDataAdt> stored = null;
                // Up to 100 reads 100 ms apart, about 10 seconds, ending as soon as package 100
                // shows up in the DB.
                for (int i = 0; i < 100 && !(stored?.Any(p => p.strPkgID == "100") ?? false); i++, Thread.Sleep(100))
                    DBAPI.StoreHelperAdapter.GetStickerPackageList(out stored);
                // Assert.Single with a predicate fails if package 100 was stored more than once.
                var package = Assert.Single(stored, p => p.strPkgID == "100");
                Assert.Equal("1000001", package.strVersion);
                // Two service entries: normal, works and works-at bits, and no LINE bit.
                Assert.Equal(13, package.iService);
                // Package 200's detail is refused, so only package 100 reaches the DB.
                Assert.DoesNotContain(stored, p => p.strPkgID == "200");

                // A later start reads the catalogue back from the DB, for a room the works service shows it in.
                var chatRooms = Ioc.Default.GetService<ChatRoomManager>();
                // Room 555 is inserted so that the later instance can find the room it is asked
                // about.
                chatRooms.InsertChatRoom(555, new ChatRoomInfo { ChannelNo = 555 });
                // A new instance, not the Ioc one, so its catalogue can only come from what Init
                // loads.
                var later = new StickerManager();
                later.Init();
                var category = Assert.Single(later.GetAllStickerCategory(555, VoipLiteApp.Models.Sticker.StickerPackageType.Sticker_Package));
                Assert.Equal("100", category.Id);
                // The hasAnimation flag of the package detail reaches the package's first sticker.
                Assert.True(category.Stickers[0].IsAnimation());
                // Room 556 was never inserted, so no category is offered for it.
                Assert.Empty(later.GetAllStickerCategory(556, VoipLiteApp.Models.Sticker.StickerPackageType.Sticker_Package));

                // The later start's catalogue and detail requests and the room's member request run on; they end here,
                // not after the proxy is gone.
                server.WaitForRequests("/200/PC/productInfo.meta", 2);
                // The member request was started by the InsertChatRoom call for room 555.
                server.WaitForRequests("/getChannelMembers");
            }
        }

        /// <summary>
        /// The recording API asks for permission with a GET and passes the result and the language
        /// list to a callback; a record request reports the code in the reply body.
        /// </summary>
        [Fact]
        public void ClovaNoteAPI_AsksPermissionAndRequestsRecording()
        {
            // This handler answers by request line: /permission gets two recognition languages, a
            // line containing the meeting host gets a code body, and any other request gets 403.
            using var server = new LocalHttp(line => line.Contains("/permission")
                ? (200, Encoding.UTF8.GetBytes("{\"code\":0,\"contents\":{\"userPreferenceLanguage\":\"ko\",\"recognitionLanguage\":[{\"lang\":\"ko\"},{\"lang\":\"en\"}]}}"))
                : line.Contains("meet.example") ? (200, Encoding.UTF8.GetBytes("{\"code\":4002106}"))
                : (403, Encoding.UTF8.GetBytes("{\"code\":403}")));
            using (server.AsProgramProxy())
            {
                // MeetingUrl is sent with the record request, which is how the handler tells the
                // first record request from the second.
                var voipInfo = new VoipInfo { DomainId = "10", UserId = "1001", MeetingUrl = "https://meet.example/m/1" };
                var api = new VoipLiteApp.Services.ClovaNoteAPI(voipInfo);
                var permission = new TaskCompletionSource<(bool, List<VoipLiteApp.Models.ClovaNote.RecognitionLanguage>, string)>();
                // TrySetResult keeps a repeated callback from throwing.
                api.CheckRecordPermission((ok, languages, preferred) => permission.TrySetResult((ok, languages, preferred)));
                Assert.True(permission.Task.Wait(10000));
                var (permitted, languages, preferred) = permission.Task.Result;
                Assert.True(permitted);
                Assert.Equal(new[] { "ko", "en" }, languages.Select(l => l.Lang));
                Assert.Equal("ko", preferred);
                // Domain and user ids are part of the path, and provider is sent in the query.
                Assert.Contains(server.RequestLines, l => l.StartsWith("GET ") && l.Contains("/clovanote/domains/10/users/1001/permission?") && l.Contains("provider=WORKS"));

                var code = new TaskCompletionSource<int>();
                // The code from the reply body reaches the callback, here 4002106.
                api.RequestRecord("ko", c => code.TrySetResult(c));
                Assert.True(code.Task.Wait(10000));
                Assert.Equal(4002106, code.Task.Result);

                // A refusal still reports the service's code.
                voipInfo.MeetingUrl = "";
                // A TaskCompletionSource completes only once, so a new one is needed for the
                // second request.
                code = new TaskCompletionSource<int>();
                api.RequestRecord("ko", c => code.TrySetResult(c));
                Assert.True(code.Task.Wait(10000));
                // With an empty URL the request line no longer matches the meeting host, so the
                // handler answers 403, and that body code is what reaches the callback.
                Assert.Equal(403, code.Task.Result);
            }
        }
    }
}
