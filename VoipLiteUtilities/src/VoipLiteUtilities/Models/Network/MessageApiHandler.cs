/*
 * Interprets HTTP responses from either Windows.Web.Http or System.Net.Http and routes each one to
 * one of two caller callbacks. A non-200 status is logged with its headers, with cookie values
 * masked, and reported as Request_Failed. A 200 body is parsed as JSON; a body that is not JSON
 * becomes Request_Respose_Illage. Otherwise the first key found among code, returnCode and message
 * is mapped to success, unauthorized or empty, and only success reaches the response callback. An
 * unauthorized result also posts a logout_host message through the named pipe client.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteTransport.Services;
using VoipLiteUtilities.LogUtil;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace VoipLiteUtilities.Models.Network;

/// <summary>
/// HttpManager 의 콜백 함수에 대한 처리, NeloLogManagerAPI 에서 사용함
/// </summary>
public class MessageApiHandler : IResponseHandler
{
    private readonly Action<string> _responseDelegate;
    private readonly Action<HttpHead.RequestStatus, string> _errorDelegate;
    /// <summary>
    /// Resolved from the default service provider when the handler is created. GetService yields
    /// null if nothing is registered, and the logout post is then skipped.
    /// </summary>
    private readonly NamedPipeClient _transportClient = Ioc.Default.GetService<NamedPipeClient>();

    /// <param name="responseDelegate">서버에서 결과를 받았을 경우 호출</param>
    /// <param name="errorDelegate">실패 했을때 호출</param>
    public MessageApiHandler(
        Action<string> responseDelegate = null,
        Action<HttpHead.RequestStatus, string> errorDelegate = null)
    {
        // Both callbacks are optional; when one is null, that outcome is dropped without notice.
        _responseDelegate = responseDelegate;
        _errorDelegate = errorDelegate;
    }

    /// <inheritdoc />
    public async void OnResponse(HttpHead head, Windows.Web.Http.HttpResponseMessage responseMsg)
    {
        if (responseMsg == null)
        {
            Logger.Write(LogLevel.ERROR, $"responseMsg is null, url: {head.Uri}");

            return;
        }

        Logger.Write(LogLevel.DEBUG, $"OnResponse {head.Uri} {responseMsg.StatusCode}");

        // Only exactly 200 continues; other 2xx codes, such as 204, also take the error path.
        if (responseMsg.StatusCode != Windows.Web.Http.HttpStatusCode.Ok)
        {
            OnError(head, responseMsg);

            return;
        }

        if (!responseMsg.IsSuccessStatusCode)
        {
            Logger.Write(LogLevel.ERROR, "MessageAPIHandler IsSuccessStatusCode false");
        }

        string responseBody = await responseMsg.Content.ReadAsStringAsync();
        // An empty body or a body that is not JSON comes back as null, because parsing the literal
        // null yields a null node.
        JsonNode jToken = ParseStringToJToken(responseBody);

        if (jToken == null)
        {
            _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Respose_Illage, responseBody);
            return;
        }

        // This status never changes, so every non-success body reaches the error callback as
        // Request_Complete, which keeps it distinct from Request_Failed for a bad HTTP status.
        var requestStatus = HttpHead.RequestStatus.Request_Complete;
        // Starts as success, so an object with none of the three keys, or a non-empty array,
        // counts as success.
        string result = "success";

        if (jToken is JsonObject jsonObject)
        {
            // Keys are checked in this order, and only the first one found decides. For example,
            // {"code":"X","message":"Unauthorized"} maps code to empty, so it goes to the error
            // callback with no logout.
            if (jsonObject.ContainsKey("code"))
            {
                result = DecodeResponseKeyCode(jsonObject["code"]);
            }
            else if (jsonObject.ContainsKey("returnCode"))
            {
                result = DecodeResponseKeyReturnCode(jsonObject["returnCode"]);
            }
            else if (jsonObject.ContainsKey("message"))
            {
                result = DecodeResponseKeyMessage(jsonObject["message"]);
            }
        }
        else if (jToken is JsonArray jsonArray)
        {
            if (jsonArray.Any())
            {
                //현재 프로토콜에서 이 케이스는 없음, 전송시 헤더를 JSON 타입으로 하면 이 타입으로 방식을 서버에서 처리하는 듯..
                Logger.Write(LogLevel.DEBUG, "MessageAPIHandler OnResponse jToken is array");
            }
            else
            {
                // An empty array is the only array that fails.
                result = "unsuccess";
            }
        }

        if (result == "success")
        {
            _responseDelegate?.Invoke(responseBody);
        }
        else
        {
            _errorDelegate?.Invoke(requestStatus, responseBody);
        }

        //Note:Send the the 'logout' request pipe message to viewmodel.
        if (result == "unauthorized")
        {
            // Runs after the error callback. For example, {"returnCode":90} first invokes the
            // error callback with the body and then posts logout_host.
            _transportClient?.PostMessage("", "logout_host");
        }
    }

    /// <summary>
    /// PPTOv2 spec에 정의된 코드를 기반으로 응답 결과를 변환함 (해당 스펙은 NELO에서 미지원)
    /// </summary>
    /// <param name="jToken">응답 결과</param>
    /// <returns></returns>
    private static string DecodeResponseKeyCode(JsonNode jToken)
    {
        // Matching uses the node's text form, so both the JSON string "200" and the number 200
        // match.
        var jTokenStr = jToken?.ToString();

        if (string.IsNullOrEmpty(jTokenStr))
        {
            // Null or empty nodes map to empty, which the caller treats as failure.
            return "";
        }

        switch (jTokenStr)
        {
            //MSN에 사용되어있는 코드...
            case "SUCCESS":
            case "200":
                return "success";
            case "AUCENTICATION_FAIL":
                return "unauthorized";
            default:
                return "";
        }
    }

    /// <summary>
    /// NELO 응답 코드 [run:0, retryRequired: 30, invalidInputsFormat: 20, unauthorized: 90]
    /// </summary>
    /// <param name="jToken"></param>
    /// <returns></returns>
    private static string DecodeResponseKeyReturnCode(JsonNode jToken)
    {
        var jTokenStr = jToken?.ToString();

        if (string.IsNullOrEmpty(jTokenStr))
        {
            return "";
        }

        // Example: 0 gives success and 90 gives unauthorized. Any other code, such as 30, gives
        // empty and goes to the error callback.
        switch (jTokenStr)
        {
            case "0":
                return "success";
            case "90":
                return "unauthorized";
            default:
                return "";
        }
    }

    private static string DecodeResponseKeyMessage(JsonNode jToken)
    {
        var jTokenStr = jToken?.ToString();

        if (string.IsNullOrEmpty(jTokenStr))
        {
            return "";
        }

        // This is an exact, case-sensitive match; any other message, including "unauthorized" in
        // lowercase, maps to empty and fails.
        if (jTokenStr == "Unauthorized")
        {
            return "unauthorized";
        }

        return "";
    }

    /// <summary>
    /// API 응답을 파싱함
    /// </summary>
    /// <param name="strInput"></param>
    /// <returns></returns>
    private static JsonNode ParseStringToJToken(string strInput)
    {
        if (string.IsNullOrWhiteSpace(strInput))
        {
            // JsonNode.Parse of the literal null returns a null node, so every rejected input in
            // this method yields null to the caller.
            return JsonNode.Parse("null");
        }

        strInput = strInput.Trim();

        // Only text that, once trimmed, is wrapped in braces or brackets is parsed; a bare number
        // or quoted string is rejected as null.
        if ((strInput.StartsWith("{") && strInput.EndsWith("}")) || //For object
            (strInput.StartsWith("[") && strInput.EndsWith("]"))) //For array
        {
            try
            {
                // Malformed text that passes the bracket check, such as {abc}, throws and is
                // caught below.
                return JsonNode.Parse(strInput);
            }
            catch (JsonException jex)
            {
                //Exception in parsing json
                Console.WriteLine(jex.Message);

                return JsonNode.Parse("null");
            }
            catch (Exception ex) //some other exception
            {
                Console.WriteLine(ex.ToString());

                return JsonNode.Parse("null");
            }
        }

        return JsonNode.Parse("null");
    }

    private void OnError(HttpHead head, Windows.Web.Http.HttpResponseMessage responseMsg)
    {
        var sb = new StringBuilder();
        sb.Append($"MessageAPIHandler - Request completed, status [{responseMsg.StatusCode}]\n");
        sb.Append($"MessageAPIHandler - Client request: {head.Uri}\n");
        sb.Append($"MessageAPIHandler - Client request-id: {head.RequestID}\n");

        sb.Append("MessageAPIHandler - Server response header: \n");
        foreach (var k in responseMsg.Headers)
        {
            var val = k.Value;
            // Set-cookie values are replaced before logging so cookie contents are not written to
            // the log.
            if (k.Key.Contains("set-cookie", StringComparison.OrdinalIgnoreCase))
            {
                val = "******";
            }

            sb.Append($"{k.Key} : {val}\n");
        }

        sb.Append($"MessageAPIHandler - Server ip: {head.IP}\n");
        sb.Append($"MessageAPIHandler - Server response error: {responseMsg.Content}\n");

        Logger.Write(LogLevel.WARN, sb.ToString());
        // The body is not passed on; the error callback receives an empty string.
        _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Failed, "");
    }

    private void OnError2(HttpHead head, System.Net.Http.HttpResponseMessage responseMsg)
    {
        var sb = new StringBuilder();
        sb.Append($"MessageAPIHandler - Request completed, status [{responseMsg.StatusCode}]\n");
        sb.Append($"MessageAPIHandler - Client request: {head.Uri}\n");
        sb.Append($"MessageAPIHandler - Client request-id: {head.RequestID}\n");

        sb.Append("MessageAPIHandler - Server response header: \n");
        foreach (var k in responseMsg.Headers)
        {
            string v;
            if (k.Key.Contains("set-cookie", StringComparison.OrdinalIgnoreCase))
            {
                v = "******";
            }
            else {
                // In System.Net.Http, each header can hold several values, which are joined here
                // with commas.
                v = string.Join(",", k.Value);
            }

            sb.Append($"{k.Key} : {v}\n");
        }

        sb.Append($"MessageAPIHandler - Server ip: {head.IP}\n");
        sb.Append($"MessageAPIHandler - Server response error: {responseMsg.Content}\n");

        Logger.Write(LogLevel.WARN, sb.ToString());
        _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Failed, "");
    }


    /// <inheritdoc/>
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
            Logger.Write(LogLevel.ERROR, "MessageAPIHandler IsSuccessStatusCode false");
        }

        var responseBody = await responseMsg.Content.ReadAsStringAsync();
        JsonNode jToken = ParseStringToJToken(responseBody);

        if (jToken == null)
        {
            // As in OnResponse, a body that is not JSON is passed along with
            // Request_Respose_Illage.
            _errorDelegate?.Invoke(HttpHead.RequestStatus.Request_Respose_Illage, responseBody);
            return;
        }

        var requestStatus = HttpHead.RequestStatus.Request_Complete;
        string result = "success";

        if (jToken is JsonObject jsonObject)
        {
            if (jsonObject.ContainsKey("code"))
            {
                result = DecodeResponseKeyCode(jsonObject["code"]);
            }
            else if (jsonObject.ContainsKey("returnCode"))
            {
                result = DecodeResponseKeyReturnCode(jsonObject["returnCode"]);
            }
            else if (jsonObject.ContainsKey("message"))
            {
                result = DecodeResponseKeyMessage(jsonObject["message"]);
            }
        }
        else if (jToken is JsonArray jsonArray)
        {
            if (jsonArray.Any())
            {
                //현재 프로토콜에서 이 케이스는 없음, 전송시 헤더를 JSON 타입으로 하면 이 타입으로 방식을 서버에서 처리하는 듯..
                Logger.Write(LogLevel.DEBUG, "MessageAPIHandler OnResponse jToken is array");
            }
            else
            {
                result = "unsuccess";
            }
        }

        if (result == "success")
        {
            _responseDelegate?.Invoke(responseBody);
        }
        else
        {
            _errorDelegate?.Invoke(requestStatus, responseBody);
        }

        //Note:Send the the 'logout' request pipe message to viewmodel.
        if (result == "unauthorized")
        {
            // Here too, the logout post follows the callback and depends on the same decoded
            // result.
            _transportClient?.PostMessage("", "logout_host");
        }
    }
}
