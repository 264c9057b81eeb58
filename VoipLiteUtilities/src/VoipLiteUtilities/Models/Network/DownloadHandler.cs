/*
 * Saves the body of a finished HTTP response to the path in the request's HttpHead. OnResponse
 * handles the Windows.Web.Http response type and OnResponse2 the System.Net.Http type. Both take
 * the same path: log, send non-200 responses to an error logger, check the save path, read the
 * body, then try to write the file up to five times. The two optional delegates given at
 * construction are the only way results leave the class: the response delegate receives the saved
 * path, the error delegate a status and a message.
 */
using System;
using System.Text;
using System.Net.Http;
using System.Net;
using System.Text.Json;
using VoipLiteUtilities.LogUtil;
using NeLo2API;
using System.IO;
using System.Threading;
using Windows.Web.Http;
using Windows.Storage.Streams;
using System.Runtime.InteropServices.WindowsRuntime;

namespace VoipLiteUtilities.Models.Network
{
    public class DownloadHandler : IResponseHandler
    {
        /// <summary>
        /// Called with the saved file path only once the file has been written and closed; may be
        /// null, since every call site uses a null-conditional invoke.
        /// </summary>
        private readonly Action<string> _responseDelegate;
        /// <summary>
        /// Receives a status and message from the non-200, non-success, empty-path and
        /// exhausted-retry branches; a null response or an empty body never reaches it.
        /// </summary>
        private readonly Action<HttpHead.RequestStatus, string> _errorDelegate;
        /// <summary>
        /// The loop runs i = 1 to 5 and sleeps after each failure, so five failed writes block for
        /// about 5 × 100 = 500 ms before giving up.
        /// </summary>
        private const int NumberOfRetries = 5;
        private const int DelayOnRetry = 100; // milliseconds

        public DownloadHandler(Action<string> responseDelegate = null, Action<HttpHead.RequestStatus, string> errorDelegate = null)
        {
            this._responseDelegate = responseDelegate;
            this._errorDelegate = errorDelegate;
        }

        
        /// <summary>
        /// Only status 200 goes on to be saved; any other code, other 2xx codes included, is passed
        /// to OnError. A null message is only logged, and neither delegate is called.
        /// </summary>
        public async void OnResponse(HttpHead head, Windows.Web.Http.HttpResponseMessage responseMsg)
        {
            if (responseMsg == null)
            {
                Logger.Write(LogLevel.ERROR, $"responseMsg is null, url: {head.Uri}");
                return;
            }

            Logger.Write(LogLevel.DEBUG, $"OnResponse {head.Uri} {responseMsg.StatusCode}");

            if (responseMsg.StatusCode != Windows.Web.Http.HttpStatusCode.Ok)
            {
                OnError(head, responseMsg);
                return;
            }

            if (!responseMsg.IsSuccessStatusCode)
            {
                _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Failed, "");
                return;
            }

            // Checked before the body is read, so no download bytes are read when there is no path
            // to save them to.
            if (string.IsNullOrEmpty(head.SaveFilePath))
            {
                _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Respose_Illage, "save path file empty");
                return;
            }
                        
            IBuffer result = await responseMsg.Content.ReadAsBufferAsync();
            // A null or zero-length body ends the method without calling either delegate.
            if (result != null && result.Length > 0)
            {
                for (int i = 1; i <= NumberOfRetries; ++i)
                {
                    try
                    {
                        // FileMode.Create truncates an existing file, so each attempt starts from
                        // an empty file. FileShare.None makes the open throw IOException while
                        // another handle holds the file, and the retry loop waits that out.
                        using (var fs = File.Open(head.SaveFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // AsStream is called inside the loop, so each attempt copies the
                            // buffer from its start.
                            result.AsStream().CopyTo(fs);
                        }
                        // Invoked after the using block, so the file is closed and complete.
                        _responseDelegate?.Invoke(head.SaveFilePath);
                        return;
                    }
                    catch (IOException ioEx)
                    {
                        Logger.Write(LogLevel.DEBUG, "Write file get IOException: " + ioEx.Message);
                        // Blocks the thread that resumed after the await for 100 ms before the
                        // next attempt.
                        Thread.Sleep(DelayOnRetry);
                    }
                    catch (UnauthorizedAccessException exNeedElevation)
                    {
                        Logger.Write(LogLevel.DEBUG, "Write file get UnauthorizedAccessException: " + exNeedElevation.Message);
                        Thread.Sleep(DelayOnRetry);
                    }
                }
                // Reached only after all five attempts threw IOException or
                // UnauthorizedAccessException; any other exception type leaves the loop on its
                // first throw.
                _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Complete, "Failed to save file!!!");
            }
        }

        /// <summary>
        /// Same flow as OnResponse, but the body arrives as a Stream. Its Length is read before
        /// writing, and it is rewound before each attempt.
        /// </summary>
        public async void OnResponse2(HttpHead head, System.Net.Http.HttpResponseMessage responseMsg)
        {
            if (responseMsg == null)
            {
                Logger.Write(LogLevel.ERROR, $"responseMsg is null, url: {head.Uri}");
                return;
            }

            Logger.Write(LogLevel.DEBUG, $"OnResponse2 {head.Uri} {responseMsg.StatusCode}");

            if (responseMsg.StatusCode != System.Net.HttpStatusCode.OK)
            {
                OnError2(head, responseMsg);
                return;
            }

            if (!responseMsg.IsSuccessStatusCode)
            {
                _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Failed, "");
                return;
            }

            if (string.IsNullOrEmpty(head.SaveFilePath))
            {
                _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Respose_Illage, "save path file empty");
                return;
            }
                        
            var result = await responseMsg.Content.ReadAsStreamAsync();
            if (result != null && result.Length > 0)
            {
                for (int i = 1; i <= NumberOfRetries; ++i)
                {
                    try
                    {
                        using (var fs = File.Open(head.SaveFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            // Rewound on each attempt, so a retry after a partial copy writes the
                            // whole body again.
                            result.Position = 0;
                            result.CopyTo(fs);
                        }
                        _responseDelegate?.Invoke(head.SaveFilePath);
                        return;
                    }
                    catch (IOException ioEx)
                    {
                        Logger.Write(LogLevel.DEBUG, "Write file get exception: " + ioEx);
                        Thread.Sleep(DelayOnRetry);
                    }
                    catch (UnauthorizedAccessException exNeedElevation)
                    {
                        Logger.Write(LogLevel.DEBUG, "Write file get UnauthorizedAccessException: " + exNeedElevation.Message);
                        Thread.Sleep(DelayOnRetry);
                    }
                }

                _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Complete, "Failed to save file!!!");
            }
        }

        /// <summary>
        /// Logs a warning with the status, URI, request id, every response header and the server
        /// IP, then reports Request_Failed with an empty message.
        /// </summary>
        private void OnError(HttpHead head, Windows.Web.Http.HttpResponseMessage responseMsg)
        {
            var sb = new StringBuilder();
            sb.Append($"DownloadHandler - Request completed, status [{responseMsg.StatusCode}]\n");
            sb.Append($"DownloadHandler - Client request: {head.Uri}\n");
            sb.Append($"DownloadHandler - Client request-id: {head.RequestID}\n");
            sb.Append("DownloadHandler - Server response header: \n");
            foreach (var item in responseMsg.Headers)
            {
                // Windows.Web.Http headers give each key a single string value, so it is logged as
                // is.
                string responseStr = item.Value;
                // A header whose key contains "set-cookie" in any letter case has its value
                // masked, so cookie values never reach the log.
                if (item.Key.Contains("set-cookie", StringComparison.OrdinalIgnoreCase))
                    responseStr = "******";

                sb.Append($"{item.Key} : {responseStr}\n");
            }
            sb.Append($"DownloadHandler - Server ip: {head.IP}\n");
            sb.Append($"DownloadHandler - Server response error: {responseMsg.Content}\n");

            Logger.Write(LogLevel.WARN, sb.ToString());
            _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Failed, "");
        }

        /// <summary>
        /// Builds the same warning for a System.Net.Http response. Header values there are lists,
        /// so two values "a" and "b" are logged as "a,b"; set-cookie values are masked as in
        /// OnError.
        /// </summary>
        private void OnError2(HttpHead head, System.Net.Http.HttpResponseMessage responseMsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append($"DownloadHandler - Request completed, status [{responseMsg.StatusCode}]\n");
            sb.Append($"DownloadHandler - Client request: {head.Uri}\n");
            sb.Append($"DownloadHandler - Client request-id: {head.RequestID}\n");
            sb.Append("DownloadHandler - Server response header: \n");
            foreach (var item in responseMsg.Headers)
            {
                string responseStr;
                if (item.Key.Contains("set-cookie", StringComparison.OrdinalIgnoreCase))
                    responseStr = "******";
                else
                    responseStr = string.Join(",", item.Value);

                sb.Append($"{item.Key} : {responseStr}\n");
            }
            sb.Append($"DownloadHandler - Server ip: {head.IP}\n");
            sb.Append($"DownloadHandler - Server response error: {responseMsg.Content}\n");

            Logger.Write(LogLevel.WARN, sb.ToString());
            _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Failed, "");
        }
    }
}
