/*
 * Turns call-kit failure codes into localized user messages. One overload maps a call's disconnect
 * reason and also reports whether the alert should be shown first; the other maps the reason a
 * call failed to start. Both look up text by resource key through ResourceManager, and many
 * reasons share one generic system-error message. The disconnect overload returns an empty string
 * for reasons it does not list, and in stage or alpha environments it appends the numeric reason
 * code to any non-empty message.
 */
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Services.Converters
{
    public static class VoipCodeConverter
    {
        /// <summary>
        /// Maps a disconnect reason to message text and sets isAlertFirst. That flag starts true
        /// and is set false only for no-answer as caller, multi-device in use, multi-device answer
        /// and screen lock. isCaller matters only for the no-answer case; for example,
        /// MULTIDEV_ANSWER yields the multi-device answer text with isAlertFirst false.
        /// </summary>
        public static string ConvertVOIPCode(PlanetKitAPI.EDisconnectReason reason, out bool isAlertFirst, bool isCaller = false)
        {
            // Assigned before the switch because an out parameter must be set on every path,
            // including reasons with no case.
            isAlertFirst = true;
            // Stays empty for any reason without a case, so the caller gets an empty string and
            // the environment suffix below is skipped.
            string defMsg = "";
            switch (reason)
            {
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_CELL_CALL:
                    defMsg = ResourceManager.GetValueByUid("call_error_peer_phone_call");
                    break;

                // Device, logoff and app-destroy reasons all show the internal error text rather
                // than a device-specific message.
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_VIDEO_DEVICE_ERROR:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_AUDIO_TX_NO_SRC:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SYSTEM_LOGOFF:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_APP_DESTROY:
                    defMsg = ResourceManager.GetValueByUid("call_error_internal_error");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_BAD_VOICE_DEVICE:
                    defMsg = ResourceManager.GetValueByUid("call_error_audio_poor");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_BUSY:
                    // Fills the %s placeholder in the busy template with the fixed word Peer, not
                    // a name.
                    defMsg = ResourceManager.GetValueByUid("call_error_busy_format").Replace("%s", "Peer");
                    isAlertFirst = true;
                    break;

                // For a callee this case leaves the message empty, so no alert text is produced;
                // only the caller gets the no-answer text, with isAlertFirst false.
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_NOANSWER:
                    //tc 캘러가 아니라면 시스템 메시지를 출력하지 않아야함
                    if (isCaller)
                    {
                        defMsg = ResourceManager.GetValueByUid("call_error_noanwser");
                        isAlertFirst = false;
                    }
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_ALREADY_GOT_A_CALL:
                    defMsg = ResourceManager.GetValueByUid("call_error_already_got_a_call");
                    break;

                // Of the three multi-device cases, in-use and answer clear isAlertFirst, while
                // decline leaves it true.
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_MULTIDEV_IN_USE:
                    defMsg = ResourceManager.GetValueByUid("call_error_voipcall_otherdeviceuse");
                    isAlertFirst = false;
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_MULTIDEV_ANSWER:
                    defMsg = ResourceManager.GetValueByUid("call_error_multidev_answer");
                    isAlertFirst = false;
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_MULTIDEV_DECLINE:
                    defMsg = ResourceManager.GetValueByUid("call_error_multidev_decline");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_NETWORK_ERROR:
                    defMsg = ResourceManager.GetValueByUid("call_error_network");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_MAX_CALL_TIME_EXCEEDED:
                    defMsg = ResourceManager.GetValueByUid("call_error_maxcall_time_exceeded");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_DESKTOP_SCREEN_LOCKED:
                    defMsg = ResourceManager.GetValueByUid("call_error_screen_lock");
                    isAlertFirst = false;
                    break;

                // An HTTP connect failure shares the generic system error text with the group of
                // server-side reasons below.
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_HTTP_CONNECT_FAIL:
                    defMsg = ResourceManager.GetValueByUid("call_error_system_error");
                    break;

                // 서버쪽 에러코드 통일
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_NETWORK_CHANGED:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_UNAVAILABLE_NETWORK:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_AUTH_ERROR:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SIGN_OUT_WHILE_ACCEPT:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_DISCONNECT_ALL:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_INTERNAL_KIT_ERROR:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_INTERNAL_ERROR:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_HTTP_CONNECTION_TIME_OUT:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_MTU_EXCEEDED:
                    defMsg = ResourceManager.GetValueByUid("call_error_system_error");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_RELEASED_CALL:
                    defMsg = ResourceManager.GetValueByUid("call_error_already_disconnected");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_NETWORK_UNSTABLE:
                    defMsg = ResourceManager.GetValueByUid("call_error_network_unstable_ing");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SYSTEM_SLEEP:
                    defMsg = ResourceManager.GetValueByUid("call_error_os_sleepmode");
                    break;

                // A full room reuses the group-call popup text about exceeding the participant
                // number.
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_ROOM_IS_FULL:
                    defMsg = ResourceManager.GetValueByUid("popup_groupcall_exceed_number");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_ALONE_KICK_OUT:
                    defMsg = ResourceManager.GetValueByUid("call_error_alone_kick_out");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_ROOM_NOT_FOUND:
                    defMsg = ResourceManager.GetValueByUid("call_error_room_not_found");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_ANOTHER_INSTANCE_TRY_TO_JOIN:
                    defMsg = ResourceManager.GetValueByUid("call_error_another_join_try");
                    break;

                // Maintenance and service-busy both show the same maintenance message.
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_MAINTENANCE:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_BUSY:
                    defMsg = ResourceManager.GetValueByUid("call_error_maintenance_error");
                    break;

                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_HTTP_INVALID_URL:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_ACCESS_TOKEN_ERROR:
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_HTTP_ERROR:
                    defMsg = ResourceManager.GetValueByUid("call_error_servicehttp_error");
                    break;

                // An incompatible kit version maps to the general unsupported-alert key rather
                // than a call_error key.
                case PlanetKitAPI.EDisconnectReason.PLNK_DISCONNECT_REASON_SERVICE_INCOMPATIBLE_PLANETKIT_VER:
                    defMsg = ResourceManager.GetValueByUid("com_unsupported_alert");
                    break;
            }

            // empty string은 alert하지 않음
            if (!string.IsNullOrEmpty(defMsg))
            {
                // stage/alpha 에서는 원본 코드 출력
                if (LiteAppEnv.IsEnvStage() || LiteAppEnv.IsEnvAlpha())
                {
                    // Appends the enum's integer value in parentheses. For example, a reason whose
                    // value is 7 turns message M into M(7); empty messages never get the suffix.
                    defMsg += "(" + (int)reason + ")";
                }
            }
            return defMsg;
        }

        /// <summary>
        /// Maps a start failure reason to message text. Unlike the disconnect overload it has a
        /// default case, so every reason gets a resource lookup, and no environment suffix is
        /// added.
        /// </summary>
        public static string ConvertVOIPCode(PlanetKitAPI.EStartFailReason reason)
        {
            string defMsg;
            switch (reason)
            {
                case PlanetKitAPI.EStartFailReason.PLNK_KIT_START_FAIL_REASON_AUDIO_INPUT_DEVICE_FAIL:
                    defMsg = ResourceManager.GetValueByUid("call_error_mic_disconnect");
                    break;

                case PlanetKitAPI.EStartFailReason.PLNK_KIT_START_FAIL_REASON_AUDIO_OUTPUT_DEVICE_FAIL:
                    defMsg = ResourceManager.GetValueByUid("call_error_audio_output_device_fail");
                    break;
                case PlanetKitAPI.EStartFailReason.PLNK_KIT_START_FAIL_REASON_VIDEO_CAPTURER_FAIL:
                    defMsg = ResourceManager.GetValueByUid("call_error_video_camera_device_fail");
                    break;

                // Parameter, initialization, internal, network and generic device failures all
                // collapse into the single system error message. Only audio input, audio output
                // and video capturer failures get device-specific text.
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_INVALID_PARAM:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_INVALID_USER_ID:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_INVALID_SERVICE_ID:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_INVALID_API_KEY:
                case PlanetKitAPI.EStartFailReason.PLNK_KIT_START_FAIL_REASON_INVALID_PARAM:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_NOT_INITIALIZED:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_ALREADY_EXIST:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_MEM_ERR:
                case PlanetKitAPI.EStartFailReason.PLNK_KIT_START_FAIL_REASON_OTHER_CONFERENCE_IS_ALREADY_EXIST:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_INTERNAL:
                case PlanetKitAPI.EStartFailReason.PLNK_KIT_START_FAIL_REASON_NOT_READY:
                case PlanetKitAPI.EStartFailReason.PLNK_KIT_START_FAIL_REASON_CORE_LIBRARY_FAILED:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_DECODE_CALL_PARAM:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_NETWORK_CONN_TIMEOUT:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_NETWORK_BAD_PACKET:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_AUDIO_DEVICE_ERROR:
                case PlanetKitAPI.EStartFailReason.PLNK_START_FAIL_REASON_VIDEO_DEVICE_ERROR:
                {
                    defMsg = ResourceManager.GetValueByUid("call_error_system_error");
                }
                break;

                default:
                    // Any reason not listed above falls back to the call-not-available message.
                    defMsg = ResourceManager.GetValueByUid("call_error_not_available_call");
                    break;
            }

            return defMsg;
        }
    }
}
