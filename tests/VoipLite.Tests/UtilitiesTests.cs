/*
 * Tests for the utility layer: the pipe client's frame format and connect timeout, HTTP calls and
 * downloads sent through a LocalHttp proxy, the JSON helpers, the named task queues, environment
 * naming and local log output. The HTTP tests first call TestIoc.Ensure. They send to made-up
 * hosts, which reach the local server only while AsProgramProxy is in force. The environment test
 * changes static settings, and it sets a fixed environment again in its finally block.
 */
using System.IO.Pipes;
using System.Text;
using System.Text.Json;
using NeLo2API;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;
using VoipLiteUtilities.Service;
using Xunit;

namespace VoipLite.Tests
{
    /// <summary>
    /// Each test makes its own objects or gives its names a GUID suffix, so tests do not share
    /// pipes, folders or files.
    /// </summary>
    public class UtilitiesTests
    {
        [Fact]
        public void NamedPipeClient_FramesMessageForHost()
        {
            string pipeName = "OneAppHost_test_" + Guid.NewGuid().ToString("N");
            // The server end exists before Connect, so the post can connect as soon as it is sent.
            using var host = new NamedPipeServerStream(pipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Byte);
            var client = new NamedPipeClient();
            client.Connect(pipeName);
            // The arguments are the data first and then the action, as the assertions below show.
            client.PostMessage("{\"a\":1}", "voiplite_ready");

            Assert.True(host.WaitForConnectionAsync().Wait(10000));
            var received = new MemoryStream();
            host.CopyTo(received);
            // Stops the client's transport thread once the frame has been read.
            client.CancelJoinTransportThread();
            byte[] frame = received.ToArray();

            // The first four bytes give the payload length and do not count the 5-byte header: a
            // 40-byte payload makes a 45-byte frame whose length field is 40.
            Assert.Equal(frame.Length - 5, BitConverter.ToInt32(frame, 0));
            // The fifth byte is the mask, and each payload byte is XORed with it, so XORing them
            // again gives the UTF-8 JSON back.
            Assert.Equal(0xA1, frame[4]);
            string json = Encoding.UTF8.GetString(frame.Skip(5).Select(b => (byte)(b ^ 0xA1)).ToArray());
            var message = JsonSerializer.Deserialize<VoipMessage>(json);
            Assert.Equal("voiplite_ready", message.Action);
            Assert.Equal("{\"a\":1}", message.Data);
            Assert.Equal(json, Utilities.DecryptLogStr(frame));
            // A frame with only a length field and no mask byte decodes to an empty string.
            Assert.Equal("", Utilities.DecryptLogStr(new byte[] { 1, 0, 0, 0 }));

            // With no host listening, a send gives up after its connect timeout and frees its thread.
            var lonely = new NamedPipeClient();
            lonely.Connect("OneAppHost_test_" + Guid.NewGuid().ToString("N"));
            // SendMessage blocks until it connects or gives up, so it runs on the thread pool
            // where its end can be timed.
            var send = Task.Run(() => lonely.SendMessage(new VoipMessage { Action = "voiplite_ready" }));
            // 15 seconds is enough for the connect timeout to pass and the task to end.
            Assert.True(((IAsyncResult)send).AsyncWaitHandle.WaitOne(15000));
            // A faulted task wraps the error in an AggregateException, so the TimeoutException is
            // its inner exception.
            Assert.IsType<TimeoutException>(send.Exception?.InnerException);
            lonely.CancelJoinTransportThread();
        }

        /// <summary>
        /// SendApiRequestSync reports through MessageApiHandler: either the success callback with
        /// the body, or the failure callback with a status and the body.
        /// </summary>
        [Fact]
        public void HttpRequest_ProxyPath_ReportsSuccessAndServerErrors()
        {
            using var unanswered = new ManualResetEventSlim();
            // The handler's order matters: /fail gets 500, /unanswered holds its thread until the
            // gate opens or 30 seconds pass, /denied gets a 200 with an error code in the body,
            // and anything else gets a result of ok.
            using var server = new LocalHttp(line => line.Contains("/fail") ? (500, Array.Empty<byte>())
                : line.Contains("/unanswered") && unanswered.Wait(30000) ? (200, Array.Empty<byte>())
                : line.Contains("/denied") ? (200, Encoding.UTF8.GetBytes("{\"code\":\"unauthorized\"}"))
                : (200, Encoding.UTF8.GetBytes("{\"result\":\"ok\"}")));
            TestIoc.Ensure();
            using (server.AsProgramProxy())
            {
                string Send(string path, HttpHead.VerbTypes verb, out HttpHead.RequestStatus? status)
                {
                    // The payload appears as JSON in the POST body, as the recorded request line
                    // shows at the end.
                    var head = new HttpHead { VerbType = verb, PayLoad = new Dictionary<string, string> { ["k"] = "v" } };
                    Assert.True(head.TryCreateUri("http://api.voiplite.test" + path));
                    string body = null;
                    HttpHead.RequestStatus? failed = null;
                    var done = new ManualResetEventSlim();
                    // Both callbacks set the event; only the failure callback sets the status, so
                    // a null status means success.
                    HttpRequest.SendApiRequestSync(head, new MessageApiHandler(r => { body = r; done.Set(); }, (s, r) => { failed = s; body = r; done.Set(); }), 1, 5000);
                    Assert.True(done.Wait(10000));
                    status = failed;
                    return body;
                }

                Assert.Contains("ok", Send("/get", HttpHead.VerbTypes.VERB_TYPE_GET, out var s1));
                Assert.Null(s1);
                Send("/post", HttpHead.VerbTypes.VERB_TYPE_POST, out var s2);
                Assert.Null(s2);
                Send("/fail", HttpHead.VerbTypes.VERB_TYPE_GET, out var s3);
                // An HTTP 500 ends in the failure callback with Request_Failed.
                Assert.Equal(HttpHead.RequestStatus.Request_Failed, s3);
                Send("/denied", HttpHead.VerbTypes.VERB_TYPE_GET, out var s4);
                // A 200 whose body carries an error code still ends in the failure callback, but
                // with the status Request_Complete.
                Assert.Equal(HttpHead.RequestStatus.Request_Complete, s4);

                // A server that takes the request and never answers: the call ends after its timeout.
                var unansweredHead = new HttpHead { VerbType = HttpHead.VerbTypes.VERB_TYPE_GET };
                Assert.True(unansweredHead.TryCreateUri("http://api.voiplite.test/unanswered"));
                var watch = System.Diagnostics.Stopwatch.StartNew();
                HttpRequest.SendApiRequestSync(unansweredHead, new MessageApiHandler(r => { }, (s, r) => { }), 1, 500);
                // The call must return well before the server's 30-second hold ends.
                Assert.InRange(watch.ElapsedMilliseconds, 0, 5000);
                // Opens the gate so the held server thread can answer and finish.
                unanswered.Set();
                // Requests sent through a proxy carry the full absolute URL in the request line.
                Assert.Contains(server.RequestLines, l => l.StartsWith("GET http://api.voiplite.test/get"));
                Assert.Contains(server.RequestLines, l => l.StartsWith("POST http://api.voiplite.test/post") && l.Contains("\"k\":\"v\""));
            }
        }

        /// <summary>
        /// The success callback receives the saved path, and the file is measured inside that
        /// callback, so it must be fully written before success fires.
        /// </summary>
        [Fact]
        public void DownloadHandler_FileIsCompleteWhenSuccessFires()
        {
            // 100 bytes, with values 0 to 99.
            var payload = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            using var server = new LocalHttp(_ => (200, payload));
            using var proxy = server.AsProgramProxy();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".bin");
            try
            {
                var head = new HttpHead { VerbType = HttpHead.VerbTypes.VERB_TYPE_GET, SaveFilePath = path };
                head.TryCreateUri("http://files.voiplite.test/sticker.png");
                long seen = -1;
                var done = new ManualResetEventSlim();
                HttpRequest.SendApiRequestSync(head, new DownloadHandler(p => { seen = new FileInfo(p).Length; done.Set(); }, (s, m) => done.Set()), 1, 5000);
                Assert.True(done.Wait(10000));
                Assert.Equal(100, seen);
                Assert.Equal(payload, File.ReadAllBytes(path));
            }
            finally
            {
                // The file is deleted even when an assertion fails.
                File.Delete(path);
            }
        }

        /// <summary>
        /// The type of the default value picks the type GetValue converts to, and the default comes
        /// back whenever a value is missing or cannot be converted.
        /// </summary>
        [Fact]
        public void JsonUtil_ReadsValuesAndFallsBack()
        {
            var root = JsonDocument.Parse("{\"n\":\"42\",\"m\":7,\"b\":true,\"s\":\"x\",\"bad\":\"z\"}").RootElement;
            // The string "42" is converted to a long, just as the number 7 is below.
            Assert.Equal(42, JsonUtil.GetValue(0L, ref root, "n"));
            Assert.Equal(7, JsonUtil.GetValue(0L, ref root, "m"));
            bool found = true;
            // "z" cannot be read as a long, so the default -1 is returned and the callback is
            // given false.
            Assert.Equal(-1, JsonUtil.GetValue(-1L, ref root, "bad", (ok, _) => found = ok));
            Assert.False(found);
            Assert.True(JsonUtil.GetValue(false, ref root, "b"));
            Assert.Equal("x", JsonUtil.GetValue("", ref root, "s"));
            Assert.Equal("d", JsonUtil.GetValue("d", ref root, "missing"));
            Assert.True(JsonUtil.TryParseJson("{\"Action\":\"login\"}", out VoipMessage msg));
            Assert.Equal("login", msg.Action);
            // The text "null" parses to no object, which TryParseJson treats as failure.
            Assert.False(JsonUtil.TryParseJson("null", out VoipMessage _));
            Assert.False(JsonUtil.TryParseJson("{oops", out VoipMessage _));
        }

        /// <summary>
        /// Jobs in a named queue run one at a time in the order queued; a job that throws does not
        /// stop the ones after it.
        /// </summary>
        [Fact]
        public void TaskQueue_RunsJobsInOrderPastFailures()
        {
            var queue = TaskQueue.GetInstance("test-order");
            var order = new List<int>();
            var done = new TaskCompletionSource();
            for (int i = 0; i < 5; i++)
            {
                int n = i;
                queue.EnqueueTask(async () =>
                {
                    // The delays shrink from 5 ms to 1 ms, so jobs running side by side would
                    // finish in reverse order; the order 0 to 4 shows they ran one after another.
                    await Task.Delay(5 - n);
                    lock (order) order.Add(n);
                    // Job 2 throws, and jobs 3 and 4 still run.
                    if (n == 2) throw new InvalidOperationException();
                    if (n == 4) done.SetResult();
                });
            }
            Assert.True(done.Task.Wait(10000));
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, order);
            // Asking for the same name gives the same instance.
            Assert.Same(queue, TaskQueue.GetInstance("test-order"));

            // A job runs outside the queue's lock: while it works, another thread can queue the next job.
            var other = TaskQueue.GetInstance("test-lock");
            var queuedMeanwhile = new TaskCompletionSource<bool>();
            other.EnqueueTask(() =>
            {
                // The second job is queued from another thread while the first is still running;
                // if the queue held its lock during a job, this wait would run out and give false.
                queuedMeanwhile.SetResult(Task.Run(() => other.EnqueueTask(() => Task.CompletedTask)).Wait(5000));
                return Task.CompletedTask;
            });
            Assert.True(queuedMeanwhile.Task.Wait(10000) && queuedMeanwhile.Task.Result);
        }

        [Fact]
        public void LiteAppEnv_NamesPipesAndServers()
        {
            try
            {
                // An empty AppVersion is accepted.
                LiteAppEnv.InitLiteEnv(new AppInfo { Target = "evraro", AppVersion = "" }, new Hosts { ServerType = "cb" });
                // The host's pipe name is the prefix, then the short brand and the environment
                // string, joined by underscores.
                Assert.Equal("OneAppHost_lw_cb", "OneAppHost_" + LiteAppEnv.GetBrandSimplify() + "_" + LiteAppEnv.GetAppEnvStr());
                Assert.Equal("https://alice.cloudoffice.example/talk", ServerConfig.ApiServer);
                // An unknown server type gives the cb environment.
                LiteAppEnv.InitLiteEnv(new AppInfo { Target = "works" }, new Hosts { ServerType = "unknown" });
                Assert.Equal("ncs_cb", LiteAppEnv.GetBrandSimplify() + "_" + LiteAppEnv.GetAppEnvStr());
                Assert.Equal("https://alice.intranet.example/talk", ServerConfig.ApiServer);
            }
            finally
            {
                // A fixed environment is set again, so later tests do not see the values this test
                // set.
                LiteAppEnv.InitLiteEnv(new AppInfo { Target = "naverworks" }, new Hosts { ServerType = "stage" });
            }
        }

        [Fact]
        public void Logger_SendsThroughNeloToLocalFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "voiplite-log-" + Guid.NewGuid().ToString("N"));
            // A new folder per run, so Single finds exactly the one file this call writes.
            Logger.LogPath = folder;
            Logger.InitNelo();
            Logger.SendLog2Nelo("hello nelo", ENelo_Log_Level.NELO_LOG_INFO, ENeloErrorCode.ErrCode_None, true);
            // The test reads the file as soon as the call returns, so it relies on the log being
            // written to disk by then.
            string file = Directory.GetFiles(folder).Single();
            Assert.Contains("hello nelo", File.ReadAllText(file));
        }
    }
}
