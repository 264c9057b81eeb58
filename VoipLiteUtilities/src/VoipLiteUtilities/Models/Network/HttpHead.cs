/*
 * Describes one HTTP request for the network handlers: verb, target URI and its resolved IP, extra
 * headers, payload, cookie and timeout flags, and the file paths for upload and for saving
 * downloads. TryCreateUri sets the URI and resolves the IP in one step, and the constructor
 * generates a request id for each instance.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Collections.Generic;
using VoipLiteUtilities.LogUtil;
using NeLo2API;
using System.Net;

namespace VoipLiteUtilities.Models.Network
{
    public class HttpHead
    {
        /// <summary>
        /// UrlEncode percent-encodes only these characters.
        /// </summary>
        private static readonly string reservedCharacters = "!#$&'()*+,/:;=?@[]";

        public enum VerbTypes {
            VERB_TYPE_GET,
            VERB_TYPE_POST
        }

        public enum RequestStatus {
            Request_Created,
            Request_Runing,
            Request_Pending,
            Request_Failed,
            Request_Timeout,
            Request_Incomplete,
            Request_Complete,
            Request_Respose_Illage,
        }

        public HttpHead() {
            IsUpdateCookie = false;
            IsKeepCookie = false;
            IsUseTimeOut = true;
            TimeOut = 0;
            // A new GUID for each instance; the private setter keeps it fixed for the life of the
            // request.
            RequestID = Guid.NewGuid().ToString();
        }

        public VerbTypes VerbType { get; set; }
        /// <summary>
        /// Setting Uri directly does not update IP; only TryCreateUri does.
        /// </summary>
        public Uri Uri { get; set; }
        public IPAddress IP { get; private set; }
        public string Host { get { 
                return Uri?.Host ?? string.Empty; 
            } 
        }
        public List<Tuple<string, string>> AppendHeaders { get; set; }
        public string RequestID { get; private set; }
        public object PayLoad { get; set; }
        public bool IsKeepCookie { get; set; }
        public bool IsUpdateCookie { get; set; }
        public string SaveFilePath { get; set; }
        public string UploadFilePath { get; set; }
        public bool IsUseHttp2 { get; set; }
        public bool IsUseTimeOut { get; set; }
        public int TimeOut { get; set; }

        public bool TryCreateUri(string uri) {
            if (string.IsNullOrEmpty(uri))
                return false;

            bool created = Uri.TryCreate(uri, UriKind.Absolute, out var uriResult)
                                        && (uriResult.Scheme == Uri.UriSchemeHttp
                                        || uriResult.Scheme == Uri.UriSchemeHttps);
            if(created) {
                Uri = uriResult;
                SetIpAddress();
            }
            return created;
        }

        /// <summary>
        /// Writes each reserved character as "%" plus its char code in two uppercase hex digits:
        /// "a&amp;b c" becomes "a%26b c", and the space stays as is. Null or empty input gives an
        /// empty string.
        /// </summary>
        public static string UrlEncode(string value) {
            if (string.IsNullOrEmpty(value))
                return string.Empty;        

            var sb = new System.Text.StringBuilder();
            foreach (var symbol in value) {
                if (reservedCharacters.Contains(symbol))
                    sb.AppendFormat("%{0:X2}", (int)symbol);
                else
                    sb.Append(symbol);
            }                        

            return sb.ToString();
        }

        private void SetIpAddress() {
            if(Uri != null) {
                try {
                    // Takes the first address DNS returns. A failed lookup or an empty result
                    // array throws, is logged, and leaves IP unchanged (null if it was never set).
                    IP = Dns.GetHostAddresses(Uri.Host)[0];
                } catch (Exception e) {
                    Logger.Write(LogLevel.ERROR, "Cannot set ip address from domain: " + e.Message);
                }
            }
        }
    }
}
