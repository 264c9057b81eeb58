using VoipLiteApp.Models.ClovaNote;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;

namespace VoipLiteApp.Services;

/// <summary>
/// Wraps the two note-taking service calls; results arrive through callbacks on whatever thread the
/// HTTP layer uses, not the UI thread.
/// </summary>
public class ClovaNoteAPI
{
    private readonly VoipInfo _voipInfo;

    public ClovaNoteAPI(VoipInfo voipInfo)
    {
        _voipInfo = voipInfo;
    }

    public void CheckRecordPermission(Action<bool, List<RecognitionLanguage>?, string?> onResult)
    {
        var url = MessageApi.ClovaNoteRecordPermissionApi(_voipInfo.DomainId, _voipInfo.UserId);
        // The service expects its own language codes, so the app language key is mapped by
        // GetAppLang rather than passed through.
        var parameters = new Dictionary<string, string> { { "provider", "WORKS" }, { "lang", GetAppLang() } };
        var fullUrl = Utilities.BuildUrlWithQueryString(url, parameters);

        HttpHead httpHead = new HttpHead();
        // On an invalid URL the method returns without calling onResult, so callers must not wait
        // on a result in that case.
        if (!httpHead.TryCreateUri(fullUrl))
        {
            Logger.Write(LogLevel.ERROR, "ClovaNoteAPI CheckRecordPermission invalid url: " + fullUrl + " ");
            return;
        }

        httpHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_GET;

        // The request id header reuses the HttpHead's own RequestID so client and server logs can
        // be matched.
        httpHead.AppendHeaders = new List<Tuple<string, string>> { new Tuple<string, string>("CUSTOM-note-request-id", httpHead.RequestID) };
        var appendHeaderStr = string.Join(", ", httpHead.AppendHeaders.Select(h => h.Item1 + "=" + h.Item2));

        Logger.Write(LogLevel.INFO, "ClovaNoteAPI CheckRecordPermission request appendHeaders: " + appendHeaderStr + ", url: " + fullUrl);
        HttpRequest.SendApiRequestAsync(httpHead, new ClovaNoteAPIHandler((status, message) =>
        {
            Logger.Write(status == 200 ? LogLevel.INFO : LogLevel.WARN, $"ClovaNoteAPI CheckRecordPermission response status: {status} message:{message}");
            // A body that fails to parse gets no callback at all; a parsed body always gets one,
            // even on a non-200 status.
            if (JsonUtil.TryParseJson(message, out PermissionResponse? response) && response != null)
            {
                // Permission needs both HTTP 200 and service code 0; languages are still passed on
                // when not permitted and may be null.
                var permitted = status == 200 && response!.Code == 0;
                var recognitionLanguages = response!.Contents?.RecognitionLanguages;
                var userPreferenceLanguage = response!.Contents?.UserPreferenceLanguage;

                onResult?.Invoke(permitted, recognitionLanguages, userPreferenceLanguage);
            }
            else
            {
                Logger.Write(LogLevel.ERROR, "ClovaNoteAPI CheckRecordPermission parse response fail!");
            }
        }));
    }


    public void RequestRecord(string language, Action<int> onResult)
    {
        var url = MessageApi.ClovaNoteRecordRequestApi(_voipInfo.DomainId, _voipInfo.UserId);
        var parameters = new Dictionary<string, string>
        {
            { "videoMeetingUrl", _voipInfo.MeetingUrl }, { "recognitionLanguage", language }
        };
        var fullUrl = Utilities.BuildUrlWithQueryString(url, parameters);

        HttpHead httpHead = new HttpHead();
        // As with the permission check, an invalid URL ends the call with no onResult.
        if (!httpHead.TryCreateUri(fullUrl))
        {
            Logger.Write(LogLevel.ERROR, "ClovaNoteAPI RequestRecord invalid url: " + fullUrl + " ");
            return;
        }

        httpHead.VerbType = HttpHead.VerbTypes.VERB_TYPE_POST;

        httpHead.AppendHeaders = new List<Tuple<string, string>>
        {
            new Tuple<string, string>("CUSTOM-note-request-id", httpHead.RequestID),
            new Tuple<string, string>("accept-language", LiteAppEnv.AcceptLanguage)
        };
        var appendHeaderStr = string.Join(", ", httpHead.AppendHeaders.Select(h => h.Item1 + "=" + h.Item2));
        Logger.Write(LogLevel.INFO, "ClovaNoteAPI RequestRecord request appendHeaders: " + appendHeaderStr + ", url: " + fullUrl);
        HttpRequest.SendApiRequestAsync(httpHead, new ClovaNoteAPIHandler((status, message) =>
        {
            Logger.Write(status == 200 ? LogLevel.INFO : LogLevel.WARN, $"ClovaNoteAPI RequestRecord response status: {status} message:{message}");
            if (JsonUtil.TryParseJson(message, out RecordResponse? response) && response != null)
            {
                // Only the service code is reported; a non-zero code maps to user text through
                // GetRecordErrorMessage.
                onResult?.Invoke(response!.Code);
            }
            else
            {
                Logger.Write(LogLevel.ERROR, "ClovaNoteAPI RequestRecord parse response fail!");
            }
        }));
    }

    private static string GetAppLang()
    {
        // Any language key not listed, including an unset one, falls back to English.
        return AppLanguage.CurrentLanguage switch
        {
            "LangMessageKo" => "ko",
            "LangMessageJa" => "ja",
            "LangMessageCn" => "zh-cn",
            "LangMessageTw" => "zh-tw",
            _ => "en",
        };
    }

    /// <summary>
    /// Returns empty title and description for codes not listed, including success; a title with an
    /// empty description is shown as a toast rather than an alert.
    /// </summary>
    public static (string, string) GetRecordErrorMessage(int errorCode)
    {
        var errorTitle = "";
        var errorDesc = "";
        switch (errorCode)
        {
            // Error will display toast
            case 4002106: // Number of simultaneous meetings exceeded the limit
            case 4000000: // Invalid parameter
                errorTitle = ResourceManager.GetValueByUid("menu_create_group_temporary_error");
                break;
            // Show alert tilte: "Couldn't join”, desc: “Meeting is already in progress with notetaker”:
            case 4002101: // Already video meeting notetaker execution.
                errorTitle = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert1_title");
                errorDesc = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert1_desc");
                break;
            // Show alert title: "Couldn't join”, desc: “You don’t have permission to access this recording service”:
            case 4030000: // Invalid HMAC(CFS)Access denied. The account has no permission for this service
            case 4032113: // The account has no permission for this service
            case 4032114: // Not authorized for a clova note service (clova note's authentication / authorization)
            case 4032119: // Not authorized for a clova note service (clova note's authentication / authorization)
            case 4040000: // Note is already requested.
                errorTitle = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert2_title");
                errorDesc = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert2_desc");
                break;
            // Show alert title: "Couldn't join”, desc: “Notetaker failed to join”:
            case 4002105: // Notetaker limit exceeds
                errorTitle = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert3_title");
                errorDesc = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert3_desc");
                break;
            // Show Notetaker could not be joined. Please try joining again later. alert
            case 5000000:
            case 5002101: // Failed to parse video meeting link
            case 5002102: // Video meeting authentication failed (e.g. close to meeting start time or meeting end time)
            case 5002103: // Failed to join video meeting
                errorTitle = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert4_title");
                errorDesc = ResourceManager.GetValueByUid("voip_cnote_join_fail_alert4_desc");
                break;
        }

        return (errorTitle, errorDesc);
    }
}
