using VoipLiteUtilities.Models;

namespace VoipLiteApp.Services.Converters
{
    /// <summary>
    /// Maps call-ending and call-start failure reasons from the calling SDK to localized
    /// user-facing messages.
    /// </summary>
    public static class VoipCodeConverter
    {
        /// <summary>
        /// Returns an empty string for reasons with no case here, and for a timeout when isCaller
        /// is false; an empty result means no message is shown. isAlertFirst defaults to true and
        /// is cleared only by the cases that set it false.
        /// </summary>
        public static string ConvertVOIPCode(PlanetKitAPI.EDisconnectReason reason, out bool isAlertFirst, bool isCaller = false)
        {
            isAlertFirst = true;
            string defMsg = "";
            switch (reason)
            {
                case PlanetKitAPI.EDisconnectReason.EPeerPhoneCall:
                    defMsg = ResourceManager.GetValueByUid("call_error_peer_phone_call");
                    break;

                // Device and sign-out or app-close reasons all share the internal-error text.
                case PlanetKitAPI.EDisconnectReason.EVideoDeviceError:
                case PlanetKitAPI.EDisconnectReason.EVoiceDeviceError:
                case PlanetKitAPI.EDisconnectReason.ESignOutWWhileLogin:
                case PlanetKitAPI.EDisconnectReason.ECloseApp:
                    defMsg = ResourceManager.GetValueByUid("call_error_internal_error");
                    break;

                case PlanetKitAPI.EDisconnectReason.EInternalBadVoiceDevice:
                    defMsg = ResourceManager.GetValueByUid("call_error_audio_poor");
                    break;

                case PlanetKitAPI.EDisconnectReason.EPeerBusy:
                    // The busy resource is a format string; its "%s" placeholder is filled with
                    // the fixed word "Peer".
                    defMsg = ResourceManager.GetValueByUid("call_error_busy_format").Replace("%s", "Peer");
                    // Repeats the default set at the top; leaving it keeps the busy case true even
                    // if the default changes.
                    isAlertFirst = true;
                    break;

                // Only the caller sees a no-answer message on timeout; for the callee the result
                // stays empty, and isAlertFirst keeps its default of true.
                case PlanetKitAPI.EDisconnectReason.ETimeout:
                    //tc 캘러가 아니라면 시스템 메시지를 출력하지 않아야함
                    if (isCaller)
                    {
                        defMsg = ResourceManager.GetValueByUid("call_error_noanwser");
                        isAlertFirst = false;
                    }
                    break;

                case PlanetKitAPI.EDisconnectReason.EPeerOnOtherCall:
                    defMsg = ResourceManager.GetValueByUid("call_error_already_got_a_call");
                    break;

                case PlanetKitAPI.EDisconnectReason.ESignInRequired:
                    defMsg = ResourceManager.GetValueByUid("call_error_voipcall_otherdeviceuse");
                    isAlertFirst = false;
                    break;

                case PlanetKitAPI.EDisconnectReason.ECalleeDeviceAnswered:
                    defMsg = ResourceManager.GetValueByUid("call_error_multidev_answer");
                    isAlertFirst = false;
                    break;

                case PlanetKitAPI.EDisconnectReason.ECalleeDeviceRejected:
                    defMsg = ResourceManager.GetValueByUid("call_error_multidev_decline");
                    break;

                case PlanetKitAPI.EDisconnectReason.ENetworkError:
                    defMsg = ResourceManager.GetValueByUid("call_error_network");
                    break;

                case PlanetKitAPI.EDisconnectReason.EMaxCallTimeExceeded:
                    defMsg = ResourceManager.GetValueByUid("call_error_maxcall_time_exceeded");
                    break;

                case PlanetKitAPI.EDisconnectReason.ECalleeDeviceLocked:
                    defMsg = ResourceManager.GetValueByUid("call_error_screen_lock");
                    isAlertFirst = false;
                    break;

                case PlanetKitAPI.EDisconnectReason.EProxyError:
                    defMsg = ResourceManager.GetValueByUid("call_error_system_error");
                    break;

                // 서버쪽 에러코드 통일
                case PlanetKitAPI.EDisconnectReason.ENetworkChanged:
                case PlanetKitAPI.EDisconnectReason.ENetworkLost:
                case PlanetKitAPI.EDisconnectReason.ESignOutWStart:
                case PlanetKitAPI.EDisconnectReason.ESignOutWAccept:
                case PlanetKitAPI.EDisconnectReason.EDisconnectAll:
                case PlanetKitAPI.EDisconnectReason.ESdkError:
                case PlanetKitAPI.EDisconnectReason.EInternalAssertError:
                case PlanetKitAPI.EDisconnectReason.ENetworkConnTimeout:
                case PlanetKitAPI.EDisconnectReason.ENetworkBadPacket:
                    defMsg = ResourceManager.GetValueByUid("call_error_system_error");
                    break;

                case PlanetKitAPI.EDisconnectReason.EIsDisconnected:
                    defMsg = ResourceManager.GetValueByUid("call_error_already_disconnected");
                    break;

                case PlanetKitAPI.EDisconnectReason.ENetworkUnstable:
                    defMsg = ResourceManager.GetValueByUid("call_error_network_unstable_ing");
                    break;

                case PlanetKitAPI.EDisconnectReason.EDeviceSleepMode:
                    defMsg = ResourceManager.GetValueByUid("call_error_os_sleepmode");
                    break;

                case PlanetKitAPI.EDisconnectReason.EExceedInviteLimit:
                    defMsg = ResourceManager.GetValueByUid("popup_groupcall_exceed_number");
                    break;

                case PlanetKitAPI.EDisconnectReason.EAProxyFailKickOut:
                    defMsg = ResourceManager.GetValueByUid("call_error_alone_kick_out");
                    break;

                case PlanetKitAPI.EDisconnectReason.EJoinWNotFoundRoom:
                    defMsg = ResourceManager.GetValueByUid("call_error_room_not_found");
                    break;

                case PlanetKitAPI.EDisconnectReason.ENewAccessKick:
                    defMsg = ResourceManager.GetValueByUid("call_error_another_join_try");
                    break;

                // Maintenance and server-busy share one message, so the user cannot tell them
                // apart.
                case PlanetKitAPI.EDisconnectReason.EServerUnderMaintenance:
                case PlanetKitAPI.EDisconnectReason.EServerBusy:
                    defMsg = ResourceManager.GetValueByUid("call_error_maintenance_error");
                    break;

                // All HTTP/2 failure reasons, including unlisted statuses grouped as Other, share
                // one service error message.
                case PlanetKitAPI.EDisconnectReason.EHttp2_400:
                case PlanetKitAPI.EDisconnectReason.EHttp2_401:
                case PlanetKitAPI.EDisconnectReason.EHttp2_Other:
                    defMsg = ResourceManager.GetValueByUid("call_error_servicehttp_error");
                    break;

                case PlanetKitAPI.EDisconnectReason.EUnSupportedCallType:
                    defMsg = ResourceManager.GetValueByUid("com_unsupported_alert");
                    break;
            }

            // empty string은 alert하지 않음
            if (!string.IsNullOrEmpty(defMsg))
            {
                // stage/alpha 에서는 원본 코드 출력 #12573
                if (LiteAppEnv.IsEnvStage() || LiteAppEnv.IsEnvAlpha())
                {
                    // Appends the numeric reason code on stage and alpha environments, so a
                    // peer-busy reason there yields the busy text followed by "(code)". Done only
                    // for non-empty messages so a suppressed reason stays empty.
                    defMsg += "(" + (int)reason + ")";
                }
            }
            return defMsg;
        }

        /// <summary>
        /// Unlike the disconnect overload, this one never returns an empty message: any reason not
        /// listed falls to the default "call not available" text. No environment code suffix is
        /// added here.
        /// </summary>
        public static string ConvertVOIPCode(PlanetKitAPI.EStartFailReason reason)
        {
            string defMsg;
            switch (reason)
            {
                case PlanetKitAPI.EStartFailReason.EMicDisconnect:
                    defMsg = ResourceManager.GetValueByUid("call_error_mic_disconnect");
                    break;

                case PlanetKitAPI.EStartFailReason.ESpeakerDisconnect:
                    defMsg = ResourceManager.GetValueByUid("call_error_audio_output_device_fail");
                    break;
                case PlanetKitAPI.EStartFailReason.ECameraDisconnect:
                    defMsg = ResourceManager.GetValueByUid("call_error_video_camera_device_fail");
                    break;

                // Configuration, SDK, network and generic device failures at start are all
                // reported as the same system error.
                case PlanetKitAPI.EStartFailReason.EInvalidParameter:
                case PlanetKitAPI.EStartFailReason.EInvalidUserId:
                case PlanetKitAPI.EStartFailReason.EInvalidServiceId:
                case PlanetKitAPI.EStartFailReason.EInvalidApiKey:
                case PlanetKitAPI.EStartFailReason.EInvalidCallType:
                case PlanetKitAPI.EStartFailReason.ENotInitialized:
                case PlanetKitAPI.EStartFailReason.EAlreadyExists:
                case PlanetKitAPI.EStartFailReason.EMemoryError:
                case PlanetKitAPI.EStartFailReason.ETooManyCalls:
                case PlanetKitAPI.EStartFailReason.EInternalError:
                case PlanetKitAPI.EStartFailReason.ENetworkBad:
                case PlanetKitAPI.EStartFailReason.ESdkError:
                case PlanetKitAPI.EStartFailReason.EInternalAssertError:
                case PlanetKitAPI.EStartFailReason.ENetworkConnTimeout:
                case PlanetKitAPI.EStartFailReason.ENetworkBadPacket:
                case PlanetKitAPI.EStartFailReason.EAudioDeviceError:
                case PlanetKitAPI.EStartFailReason.EVideoDeviceError:
                {
                    defMsg = ResourceManager.GetValueByUid("call_error_system_error");
                }
                break;

                default:
                    defMsg = ResourceManager.GetValueByUid("call_error_not_available_call");
                    break;
            }

            return defMsg;
        }
    }
}
