/*
 * Sends API GET and POST requests described by an HttpHead and hands each response, or null after
 * every retry has failed, to an IResponseHandler. When no proxy server is configured, requests go
 * through Windows.Web.Http: GetRequest and PostRequest build an HttpBaseProtocolFilter client and
 * retry through SendRequest. When a proxy server is set, GetRequest2 and PostRequest2 build a
 * System.Net.Http client whose handler carries the proxy and cookies, and retry through
 * SendRequest2. The cookie string and proxy settings are static and read anew for each request.
 * Cookies and the app headers go only to hosts that match the domain suffix list.
 */
using NeLo2API;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Windows.Foundation;
using Windows.Web.Http;
using Windows.Storage.Streams;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Security.Authentication;
using System.Net.Http;
using System.Text.Json;
using Windows.Web.Http.Filters;
using VoipLiteTransport.Services;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteUtilities.Models.Network
{
    public static class HttpRequest
    {
        /// <summary>
        /// Holds the raw cookie string exactly as last assigned. It stays null until something sets
        /// Cookie, so the getter can return null even though it is declared as string.
        /// </summary>
        private static string? _cookie;
        /// <summary>
        /// Read for each request to choose between the Windows.Web.Http path and the
        /// System.Net.Http proxy path. Its backing field starts as a new ProxyInfo, so it is
        /// non-null unless a caller assigns null.
        /// </summary>
        public static ProxyInfo? ProxyInfomation
        {
            get { return _proxyInfomation; }
            set { _proxyInfomation = value; }
        }
        public static string Cookie
        {
            get { return _cookie; }
            set
            {
                // The raw string is kept for request building, which re-parses it each time. The
                // parsed pairs below feed only GetCookieValue.
                _cookie = value;
                if (!string.IsNullOrEmpty(_cookie))
                {
                    // Example: "a=1; b=2;; c" splits into "a=1", " b=2" and " c", because the
                    // empty piece is dropped. "c" has no '=' and is ignored, which leaves a→1 and
                    // b→2. Splitting at the first '=' keeps "k=v=w" as key k with value "v=w".
                    var cookieValues = _cookie.Trim().Split(';', StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in cookieValues)
                    {
                        if (!string.IsNullOrEmpty(item))
                        {
                            var index = item.IndexOf("=");
                            // An index of 0 means an empty key, such as "=x". Such pieces are
                            // skipped, as are pieces with no '=' at all.
                            if (index > 0)
                            {
                                var cookieKey = item.Substring(0, index).Trim();
                                var cookieValue = item.Substring(index + 1).Trim();
                                // Assigning a new non-empty string merges into the existing pairs:
                                // repeated keys are overwritten and older keys stay. Only a null
                                // or empty assignment clears the dictionary.
                                _cookies[cookieKey] = cookieValue;
                            }
                        }
                    }
                }
                else
                    _cookies.Clear();
            }
        }

        /// <summary>
        /// Looks up a value parsed by the Cookie setter, with case-sensitive keys. An unknown key
        /// gives an empty string, not null.
        /// </summary>
        public static string GetCookieValue(string key)
        {
            if (_cookies.ContainsKey(key))
            {
                return _cookies[key];
            }

            return "";
        }

        /// <summary>
        /// Sends a plain GET with no cookies or app headers, outside the proxy setting. It returns
        /// the URI recorded on the response's request message. It returns null for empty input, a
        /// non-http(s) or relative URI, or when every attempt fails.
        /// </summary>
        public static async Task<Uri> RequestGetUri(string uri, int maxRetries = 5, int timeout = 10000)
        {
            if (string.IsNullOrEmpty(uri))
            {
                Logger.Write(LogLevel.ERROR, "RequestGetUri: uri is null");
                return null;
            }

            if (Uri.TryCreate(uri, UriKind.Absolute, out Uri uriResult) == false
                || (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps) == false)
            {
                Logger.Write(LogLevel.ERROR, $"RequestGetUri: invalid uri {uri}");
                return null;
            }

            HttpBaseProtocolFilter filter = new HttpBaseProtocolFilter();
            // Allows the filter to negotiate up to HTTP/2.
            filter.MaxVersion = HttpVersion.Http20;

            using (Windows.Web.Http.HttpClient httpClient = new Windows.Web.Http.HttpClient(filter))
            {
                // SendRequest applies the timeout value to each attempt.
                var response = await SendRequest(() => httpClient.GetAsync(new Uri(uri)), uri, maxRetries, timeout);
                // SendRequest returns null after exhausting its retries, and the null-conditional
                // chain turns that into a null result instead of an exception.
                var location = response?.RequestMessage?.RequestUri;

                return location;
            }
        }

        /// <summary>
        /// Returns at once, and the request runs on a thread-pool task. A verb other than GET or
        /// POST matches no case, so nothing is sent and the handler is never called.
        /// </summary>
        public static void SendApiRequestAsync(HttpHead header, IResponseHandler responseHandler, int maxRetries = 5, int timeout = 10000)
        {
            Logger.Write(LogLevel.DEBUG, $"HttpRequest SendApiRequestAsync");
            Task.Run(async () =>
            {
                // With no proxy server, the Windows.Web.Http path is used. Otherwise the
                // System.Net.Http path is used, because only that path calls PrepareProxy to
                // attach the proxy.
                if (string.IsNullOrEmpty(ProxyInfomation?.ProxyServer))
                {
                    switch (header.VerbType)
                    {
                        case HttpHead.VerbTypes.VERB_TYPE_GET:
                            await GetRequest(header, responseHandler, maxRetries, timeout);
                            break;
                        case HttpHead.VerbTypes.VERB_TYPE_POST:
                            await PostRequest(header, responseHandler, maxRetries, timeout);
                            break;
                    }
                }
                else
                {
                    switch (header.VerbType)
                    {
                        case HttpHead.VerbTypes.VERB_TYPE_GET:
                            await GetRequest2(header, responseHandler, maxRetries, timeout);
                            break;
                        case HttpHead.VerbTypes.VERB_TYPE_POST:
                            await PostRequest2(header, responseHandler, maxRetries, timeout);
                            break;
                    }
                }
            });
        }

        /// <summary>
        /// Runs the same dispatch as SendApiRequestAsync, but blocks the calling thread until the
        /// request and the handler callback have finished.
        /// </summary>
        public static void SendApiRequestSync(HttpHead header, IResponseHandler responseHandler, int maxRetries = 5, int timeout = 10000)
        {
            Logger.Write(LogLevel.DEBUG, $"HttpRequest SendApiRequestSync");
            Task.Run(async () =>
            {
                if (string.IsNullOrEmpty(ProxyInfomation?.ProxyServer))
                {
                    switch (header.VerbType)
                    {
                        case HttpHead.VerbTypes.VERB_TYPE_GET:
                            await GetRequest(header, responseHandler, maxRetries, timeout);
                            break;
                        case HttpHead.VerbTypes.VERB_TYPE_POST:
                            await PostRequest(header, responseHandler, maxRetries, timeout);
                            break;
                    }
                }
                else
                {
                    switch (header.VerbType)
                    {
                        case HttpHead.VerbTypes.VERB_TYPE_GET:
                            await GetRequest2(header, responseHandler, maxRetries, timeout);
                            break;
                        case HttpHead.VerbTypes.VERB_TYPE_POST:
                            await PostRequest2(header, responseHandler, maxRetries, timeout);
                            break;
                    }
                }
            }).Wait();
        }

        /// <summary>
        /// Loads the cookie string into the filter's cookie manager only for whitelisted hosts. The
        /// returned flag tells the caller whether to skip PrepareHeader as well.
        /// </summary>
        private static bool PrepareCookies(HttpHead header, ref HttpCookieManager cookieManager)
        {
            var shouldSkipCookie = ShouldSkipCookie(header);
            if (!shouldSkipCookie && !string.IsNullOrEmpty(Cookie))
            {
                CreateCookieContainer(header.Uri, Cookie, ref cookieManager);
            }

            return shouldSkipCookie;
        }

        /// <summary>
        /// The System.Net.Http twin of PrepareHeader. The shown callers run it only when
        /// ShouldSkipCookie is false, so the inner whitelist branch always runs from them.
        /// </summary>
        private static void PrepareHeader2(ref System.Net.Http.HttpClient client, HttpHead header)
        {
            client.DefaultRequestHeaders.Add("host", header.Host);

            if (!string.IsNullOrEmpty(LiteAppEnv.UserAgent))
            {
                // TryAddWithoutValidation accepts a user-agent value even if it does not parse as
                // standard product tokens.
                client.DefaultRequestHeaders.TryAddWithoutValidation("user-agent", LiteAppEnv.UserAgent);
            }

            var skipCookie = ShouldSkipCookie(header);
            if (skipCookie == false)
            {
                if (!string.IsNullOrEmpty(LiteAppEnv.DeviceLanguage))
                {
                    client.DefaultRequestHeaders.Add("device-language", LiteAppEnv.DeviceLanguage);
                }
                client.DefaultRequestHeaders.Add("x-request-id", header.RequestID);

                if (!string.IsNullOrEmpty(LiteAppEnv.ApiVersion))
                {
                    // Sends the API version as x-ocn. When it is empty, the request still goes out
                    // without it and only an error is logged.
                    client.DefaultRequestHeaders.Add("x-ocn", LiteAppEnv.ApiVersion);
                }
                else
                {
                    Logger.Write(LogLevel.ERROR, $"ApiVersion x-ocn is invalid");
                }

                client.DefaultRequestHeaders.Add("accept-encoding", "gzip");
                client.DefaultRequestHeaders.Add("charsets", "utf-8");
            }

            // Caller-supplied headers are added after the standard ones, so they sit alongside
            // them rather than replacing them.
            if (header.AppendHeaders != null)
            {
                foreach (var t in header.AppendHeaders)
                {
                    client.DefaultRequestHeaders.Add(t.Item1, t.Item2);
                }
            }

            // Stamps If-Modified-Since with the time the headers were prepared.
            client.DefaultRequestHeaders.IfModifiedSince = DateTime.Now;
        }

        /// <summary>
        /// Builds the default headers on a Windows.Web.Http client. Host, user-agent and
        /// AppendHeaders are added whenever the method runs. The device-language, request-id,
        /// x-ocn, gzip and charset headers are added only for whitelisted hosts.
        /// </summary>
        private static void PrepareHeader(ref Windows.Web.Http.HttpClient client, HttpHead header)
        {
            client.DefaultRequestHeaders.Add("host", header.Host);

            if (!string.IsNullOrEmpty(LiteAppEnv.UserAgent))
            {
                client.DefaultRequestHeaders.TryAdd("user-agent", LiteAppEnv.UserAgent);
            }

            var skipCookie = ShouldSkipCookie(header);
            if (skipCookie == false)
            {
                if (!string.IsNullOrEmpty(LiteAppEnv.DeviceLanguage))
                {
                    client.DefaultRequestHeaders.Add("device-language", LiteAppEnv.DeviceLanguage);
                }
                client.DefaultRequestHeaders.Add("x-request-id", header.RequestID);

                if (!string.IsNullOrEmpty(LiteAppEnv.ApiVersion))
                {
                    client.DefaultRequestHeaders.Add("x-ocn", LiteAppEnv.ApiVersion);
                }
                else
                {
                    Logger.Write(LogLevel.ERROR, $"ApiVersion x-ocn is invalid");
                }

                client.DefaultRequestHeaders.Add("accept-encoding", "gzip");
                client.DefaultRequestHeaders.Add("charsets", "utf-8");
            }

            if (header.AppendHeaders != null)
            {
                foreach (var t in header.AppendHeaders)
                {
                    client.DefaultRequestHeaders.Add(t.Item1, t.Item2);
                }
            }

            client.DefaultRequestHeaders.IfModifiedSince = DateTime.Now;
        }

        /// <summary>
        /// Uses one filter and client for a single GET with retries, then passes the possibly null
        /// response to the handler's OnResponse.
        /// </summary>
        private static async Task GetRequest(HttpHead header, IResponseHandler responseHandler, int maxRetries, int timeout)
        {
            Logger.Write(LogLevel.DEBUG, $"HttpRequest GetRequest");
            HttpBaseProtocolFilter filter = new HttpBaseProtocolFilter();
            // In alpha and stage environments, the filter ignores untrusted, name-mismatch,
            // expired and incomplete-chain certificate results. Other environments keep the
            // filter's default checks.
            if (LiteAppEnv.IsEnvAlpha() || LiteAppEnv.IsEnvStage())
            {
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.Untrusted);
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.InvalidName);
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.Expired);
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.IncompleteChain);
            }
            filter.MaxVersion = HttpVersion.Http20;
            // The filter's own cookie manager is filled, so cookies travel with requests made
            // through this filter's client.
            var cookieManager = filter.CookieManager;
            var skipCookie = PrepareCookies(header, ref cookieManager);
            var client = new Windows.Web.Http.HttpClient(filter);
            // For a host outside the whitelist, no headers at all are set, including host,
            // user-agent and AppendHeaders.
            if (!skipCookie)
            {
                PrepareHeader(ref client, header);
            }

            // The client has no timeout of its own, so SendRequest cancels each attempt through a
            // token.
            var response = await SendRequest(() => client.GetAsync(header.Uri), header.Uri?.ToString(), maxRetries, timeout);
            responseHandler?.OnResponse(header, response);
        }

        /// <summary>
        /// Handles a GET through the proxy-capable System.Net.Http path. The handler decompresses
        /// gzip and deflate and is limited to TLS 1.2. The response goes to OnResponse2.
        /// </summary>
        private static async Task GetRequest2(HttpHead header, IResponseHandler responseHandler, int maxRetries, int timeout)
        {
            Logger.Write(LogLevel.DEBUG, $"HttpRequest GetRequest2");
            var handler = new HttpClientHandler()
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
                SslProtocols = System.Security.Authentication.SslProtocols.Tls12
            };

            if (LiteAppEnv.IsEnvAlpha() || LiteAppEnv.IsEnvStage())
            {
                // In alpha and stage environments, this callback accepts every server certificate
                // and logs a warning when validation reported errors.
                handler.ServerCertificateCustomValidationCallback =
                    (System.Net.Http.HttpRequestMessage message, X509Certificate2? cert, X509Chain? chain, SslPolicyErrors errors) =>
                    {
                        if (errors != SslPolicyErrors.None)
                        {
                            Logger.Write(LogLevel.WARN, $"GetRequest2: SSL validation error bypassed for {header.Uri}: {errors}");
                        }
                        return true;
                    };
            }

            // Cookies and the proxy are placed on the handler before the HttpClient is built
            // around it.
            var skipCookie = PrepareCookies2(header, ref handler);
            PrepareProxy(ref handler);
            // The client's Timeout applies to each attempt, and disposeHandler ties the handler's
            // lifetime to the client.
            var client = new System.Net.Http.HttpClient(handler, disposeHandler: true) { Timeout = TimeSpan.FromMilliseconds(timeout) };
            if (!skipCookie)
            {
                PrepareHeader2(ref client, header);
            }
            // On timeout, System.Net.Http raises TaskCanceledException, which SendRequest2 logs
            // before retrying.
            var response = await SendRequest2(() => client.GetAsync(header.Uri), header.Uri?.ToString(), maxRetries, timeout);
            responseHandler?.OnResponse2(header, response);
        }

        /// <summary>
        /// Mirrors PrepareCookies for HttpClientHandler. When no container is built, the handler
        /// keeps its default cookie container.
        /// </summary>
        private static bool PrepareCookies2(HttpHead header, ref HttpClientHandler handler)
        {
            var shouldSkipCookie = ShouldSkipCookie(header);
            if (!shouldSkipCookie && !string.IsNullOrEmpty(Cookie))
            {
                var cookieContainer = CreateCookieContainer2(header.Uri, Cookie);

                if (cookieContainer != null)
                {
                    handler.CookieContainer = cookieContainer;
                }
            }

            return shouldSkipCookie;
        }

        /// <summary>
        /// Attaches a WebProxy when a proxy server is configured. An unparsable address or any
        /// exception leaves the handler without this proxy, and the request is still sent.
        /// </summary>
        private static void PrepareProxy(ref HttpClientHandler handler)
        {
            if (!string.IsNullOrEmpty(ProxyInfomation?.ProxyServer))
            {
                try
                {
                    var proxyUri = ProxyInfomation?.ProxyServer;
                    switch (ProxyInfomation?.ProxyType)
                    {
                        case ProxyInfo.ProxyTypeEnum.HTTP:
                            if (!proxyUri.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                                !proxyUri.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                            {
                                proxyUri = "http://" + proxyUri;
                            }
                            break;
                        case ProxyInfo.ProxyTypeEnum.SOCKS5:
                            if (!proxyUri.StartsWith("socks5://", StringComparison.OrdinalIgnoreCase))
                            {
                                proxyUri = "socks5://" + proxyUri;
                            }
                            break;
                    }

                    if (Uri.TryCreate(proxyUri, UriKind.Absolute, out Uri? uriResult) == false)
                    {
                        Logger.Write(LogLevel.ERROR, $"PrepareProxy: invalid uri {proxyUri}");
                        return;
                    }

                    var proxy = new System.Net.WebProxy
                    {
                        Address = new Uri(proxyUri),
                        BypassProxyOnLocal = false,
                        UseDefaultCredentials = false
                    };
                    // Credentials are set only when both user name and password are non-empty.
                    // Otherwise the proxy is used without authentication.
                    if (!string.IsNullOrEmpty(ProxyInfomation?.UserName) && !string.IsNullOrEmpty(ProxyInfomation?.Password))
                    {
                        proxy.Credentials = new System.Net.NetworkCredential(ProxyInfomation?.UserName, ProxyInfomation?.Password);
                    }
                    // The proxy is assigned last, so an exception earlier in the block never
                    // leaves a half-built proxy on the handler.
                    handler.Proxy = proxy;
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.ERROR, $"PrepareProxy Exception: {ex}, " + $" uri: {ProxyInfomation?.ProxyServer}");
                }
            }
        }

        /// <summary>
        /// POST on the Windows.Web.Http path. It uses the same filter, cookie and header setup as
        /// GetRequest, plus a JSON body.
        /// </summary>
        private static async Task PostRequest(HttpHead header, IResponseHandler responseHandler, int maxRetries, int timeout)
        {
            Logger.Write(LogLevel.DEBUG, $"HttpRequest PostRequest {header.Uri}");
            HttpBaseProtocolFilter filter = new HttpBaseProtocolFilter();
            if (LiteAppEnv.IsEnvAlpha() || LiteAppEnv.IsEnvStage())
            {
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.Untrusted);
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.InvalidName);
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.Expired);
                filter.IgnorableServerCertificateErrors.Add(Windows.Security.Cryptography.Certificates.ChainValidationResult.IncompleteChain);
            }

            filter.MaxVersion = HttpVersion.Http20;
            var cookieManager = filter.CookieManager;
            var skipCookie = PrepareCookies(header, ref cookieManager);
            var client = new Windows.Web.Http.HttpClient(filter);
            if (!skipCookie)
            {
                PrepareHeader(ref client, header);
            }

            var serializeOption = new JsonSerializerOptions();
            // IncludeFields makes public fields of the payload serialize alongside its properties.
            // A null payload becomes the JSON text "null".
            serializeOption.IncludeFields = true;
            var payLoad = JsonSerializer.Serialize(header.PayLoad, serializeOption);

            HttpStringContent httpContent = new HttpStringContent(payLoad, Windows.Storage.Streams.UnicodeEncoding.Utf8);
            // The content type is set explicitly, because HttpStringContent would otherwise label
            // the body as plain text.
            httpContent.Headers.ContentType = new Windows.Web.Http.Headers.HttpMediaTypeHeaderValue("application/json");
            // The same content object is handed to every retry attempt made by SendRequest.
            var response = await SendRequest(() => client.PostAsync(header.Uri, httpContent), header.Uri?.ToString(), maxRetries, timeout);

            responseHandler?.OnResponse(header, response);
        }

        /// <summary>
        /// POST on the System.Net.Http proxy path. The handler, certificate, cookie and proxy setup
        /// match GetRequest2, and the response goes to OnResponse2.
        /// </summary>
        private static async Task PostRequest2(HttpHead header, IResponseHandler responseHandler, int maxRetries, int timeout)
        {
            Logger.Write(LogLevel.DEBUG, $"HttpRequest PostRequest2");
            var handler = new HttpClientHandler()
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
                SslProtocols = System.Security.Authentication.SslProtocols.Tls12
            };

            if (LiteAppEnv.IsEnvAlpha() || LiteAppEnv.IsEnvStage())
            {
                handler.ServerCertificateCustomValidationCallback =
                    (System.Net.Http.HttpRequestMessage message, X509Certificate2? cert, X509Chain? chain, SslPolicyErrors errors) =>
                    {
                        if (errors != SslPolicyErrors.None)
                        {
                            Logger.Write(LogLevel.WARN, $"PostRequest2: SSL validation error bypassed for {header.Uri}: {errors}");
                        }
                        return true;
                    };
            }

            var skipCookie = PrepareCookies2(header, ref handler);
            PrepareProxy(ref handler);
            var client = new System.Net.Http.HttpClient(handler, disposeHandler: true) { Timeout = TimeSpan.FromMilliseconds(timeout) };
            if (!skipCookie)
            {
                PrepareHeader2(ref client, header);
            }

            var serializeOption = new JsonSerializerOptions();
            serializeOption.IncludeFields = true;
            var payLoad = JsonSerializer.Serialize(header.PayLoad, serializeOption);

            // This StringContent constructor sets both UTF-8 encoding and the application/json
            // media type.
            var content = new StringContent(payLoad, Encoding.UTF8, "application/json");

            var response = await SendRequest2(() => client.PostAsync(header.Uri, content), header.Uri?.ToString(), maxRetries, timeout);

            responseHandler?.OnResponse2(header, response);
        }

        /// <summary>
        /// Builds a System.Net container for the request URI, using the same parsing rules as the
        /// Cookie setter. It returns null when the URI or the cookie string is missing.
        /// </summary>
        private static System.Net.CookieContainer? CreateCookieContainer2(Uri? address, string? cookie)
        {
            if (address == null || string.IsNullOrEmpty(cookie))
                return null;

            var cookieContainer = new System.Net.CookieContainer();
            var cookieValues = cookie.Trim().Split(';', StringSplitOptions.RemoveEmptyEntries);
            foreach (var value in cookieValues)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var index = value.IndexOf("=");
                    if (index <= 0) continue;
                    var cookieKey = value.Substring(0, index).Trim();
                    var cookieValue = value.Substring(index + 1).Trim();
                    var netCookie = new System.Net.Cookie(cookieKey, cookieValue);
                    // Adding with the URI lets the container take each cookie's domain and path
                    // from that address.
                    cookieContainer.Add(address, netCookie);
                }
            }

            return cookieContainer;
        }

        /// <summary>
        /// Writes each parsed pair into the filter's cookie manager, using the same parsing rules
        /// as the Cookie setter. A missing URI or an empty string adds nothing.
        /// </summary>
        private static void CreateCookieContainer(Uri? address, string? cookie, ref HttpCookieManager cookieManager)
        {
            if (address == null || string.IsNullOrEmpty(cookie)) return;

            var cookieValues = cookie.Trim().Split(';', StringSplitOptions.RemoveEmptyEntries);
            foreach (var value in cookieValues)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var index = value.IndexOf("=");
                    if (index <= 0) continue;
                    var cookieKey = value.Substring(0, index).Trim();
                    var cookieValue = value.Substring(index + 1).Trim();
                    var httpCookie = new HttpCookie(cookieKey, address.Host, address.AbsolutePath);
                    httpCookie.Value = cookieValue;
                    cookieManager.SetCookie(httpCookie);
                }
            }
        }

        /// <summary>
        /// Public parser that turns a cookie string into a collection with no domain attached. A
        /// null or empty input yields an empty collection, not null.
        /// </summary>
        public static System.Net.CookieCollection CreateCookieCollection(string? cookie)
        {
            var cookieContainer = new System.Net.CookieCollection();
            if (string.IsNullOrEmpty(cookie))
                return cookieContainer;

            var cookieValues = cookie.Trim().Split(';', StringSplitOptions.RemoveEmptyEntries);
            foreach (var value in cookieValues)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    var index = value.IndexOf("=");
                    if (index <= 0) continue;
                    var cookieKey = value.Substring(0, index).Trim();
                    var cookieValue = value.Substring(index + 1).Trim();
                    var netCookie = new System.Net.Cookie(cookieKey, cookieValue);
                    cookieContainer.Add(netCookie);
                }
            }

            return cookieContainer;
        }

        /// <summary>
        /// Host suffixes that receive cookies and the app headers. ShouldSkipCookie matches entries
        /// by plain string suffix.
        /// </summary>
        private static List<string> _domainWhiteList = new List<string>()
        {
            "company-one.example",
            "company-two.example",
            "company-two-net.example",
            "company-three.example"
        };
        /// <summary>
        /// Returns false only when the request host ends with a listed entry. An empty host, or a
        /// host matching no entry, returns true, and that skips both cookies and headers.
        /// </summary>
        private static bool ShouldSkipCookie(HttpHead header)
        {
            var host = header.Host;
            if (string.IsNullOrEmpty(host))
                return true;

            if (_domainWhiteList.Any(domain => host.EndsWith(domain)))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Retries up to maxRetries times and cancels each attempt after timeout milliseconds. For
        /// example, with 5 and 10000 the worst case is five 10-second attempts, each followed by a
        /// 1-second pause, about 55 seconds before it returns null.
        /// </summary>
        private static async Task<Windows.Web.Http.HttpResponseMessage?> SendRequest(Func<IAsyncOperationWithProgress<Windows.Web.Http.HttpResponseMessage, HttpProgress>> sendRequest, string uri, int maxRetries = 5, int timeout = 5000)
        {
            Windows.Web.Http.HttpResponseMessage? resp = null;

            // With maxRetries of zero or less, the loop never runs and the method returns null
            // without sending anything.
            for (int i = 1; i <= maxRetries; i++)
            {
                try
                {
                    using var cts = new CancellationTokenSource(timeout);
                    // AsTask with the token converts the WinRT operation, and the token cancels
                    // it, which shows up as TaskCanceledException.
                    var response = await sendRequest().AsTask(cts.Token);
                    resp = response;
                    break;
                }
                catch (TaskCanceledException)
                {
                    Logger.Write(LogLevel.ERROR, $"SendRequest timeout: {timeout},  uri: {uri}, tryCount: {i}");
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.ERROR, $"SendRequest Exception: {ex},  uri: {uri}, tryCount: {i}");
                }
                // The pause runs only after a failed attempt, the last one included. A success
                // leaves the loop through break before reaching it.
                Thread.Sleep(1000);
            }

            return resp;
        }

        /// <summary>
        /// Same retry rules as SendRequest, for System.Net.Http. The caller's client applies the
        /// timeout to each attempt.
        /// </summary>
        private static async Task<System.Net.Http.HttpResponseMessage?> SendRequest2(Func<Task<System.Net.Http.HttpResponseMessage>> sendRequest, string uri, int maxRetries = 5, int timeout = 5000)
        {
            System.Net.Http.HttpResponseMessage? resp = null;

            for (int i = 1; i <= maxRetries; i++)
            {
                try
                {
                    // There is no per-attempt token here. Cancellation comes only from the
                    // client's Timeout, so the timeout parameter appears only in the log text.
                    var response = await sendRequest();
                    resp = response;
                    break;
                }
                catch (TaskCanceledException)
                {
                    Logger.Write(LogLevel.ERROR, $"SendRequest2 timeout: {timeout},  uri: {uri}, tryCount: {i}");
                }
                catch (Exception ex)
                {
                    Logger.Write(LogLevel.ERROR, $"SendRequest2 Exception: {ex},  uri: {uri}, tryCount: {i}");
                }
                // Pauses the current thread for one second between failed attempts, including
                // after the last one.
                Thread.Sleep(1000);
            }

            return resp;
        }

        #region ProxyInfo

        /// <summary>
        /// Backing field for ProxyInfomation, initialized so that reads of ProxyServer do not start
        /// from a null reference.
        /// </summary>
        private static ProxyInfo? _proxyInfomation = new ProxyInfo();
        #endregion

        /// <summary>
        /// Shared by the Cookie setter and GetCookieValue. It is never cleared when a new non-empty
        /// string is set.
        /// </summary>
        private static Dictionary<string, string> _cookies = new Dictionary<string, string>();

    }
}
