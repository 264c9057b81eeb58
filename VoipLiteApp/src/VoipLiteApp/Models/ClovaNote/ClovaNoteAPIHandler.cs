/*
 * Receives HTTP responses of either the Windows.Web.Http or the System.Net.Http type, reads each
 * body as a string, logs the URL, status and body, and hands the numeric status code and body to a
 * callback given at construction. A null response is logged as an error, and the callback is not
 * called.
 */
using System;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models.Network;
using Windows.Web.Http;
using HttpResponseMessage = Windows.Web.Http.HttpResponseMessage;

namespace VoipLiteApp.Models.ClovaNote
{
    public class ClovaNoteAPIHandler : IResponseHandler
    {
        readonly Action<int, string> _responseDelegate;
        /// <summary>
        /// With no callback, the handler only logs responses.
        /// </summary>
        public ClovaNoteAPIHandler(Action<int, string> responseDelegate=null)
        {
            this._responseDelegate = responseDelegate;

        }

        /// <summary>
        /// Being async void, this method cannot be awaited by callers, so the callback may run
        /// after OnResponse has already returned.
        /// </summary>
        public async void OnResponse(HttpHead head, HttpResponseMessage response)
        {
            if (response == null)
            {
                Logger.Write(LogLevel.ERROR, $"OnResponse response is null, url: {head.Uri}");
                return;
            }
            
            var responseBody = await response.Content.ReadAsStringAsync();
            Logger.Write(LogLevel.INFO, $"OnResponse url: {head.Uri}, statusCode: {response.StatusCode} message:{responseBody}");
            _responseDelegate?.Invoke((int)response.StatusCode, responseBody);
        }
        public async void OnResponse2(HttpHead head, System.Net.Http.HttpResponseMessage response)
        {
            if (response == null)
            {
                Logger.Write(LogLevel.ERROR, $"OnResponse2 response is null, url: {head.Uri}");
                return;
            }

            var responseBody = await response.Content.ReadAsStringAsync();
            Logger.Write(LogLevel.INFO, $"OnResponse2 url: {head.Uri}, statusCode: {response.StatusCode} message:{responseBody}");
            _responseDelegate?.Invoke((int)response.StatusCode, responseBody);
        }
    }
}
