/*
 * Drives the floating toolbar shown while screen sharing. It shows the shared window's name, or
 * the whiteboard title, plus an elapsed-time text refreshed every second, and it tracks whether
 * audio is shared. Share-module callbacks, timer ticks and EventCenter messages are moved to the
 * UI thread before they touch bound properties. Ending a share stops it in the share module,
 * closes this toolbar and, unless the whole call is ending, returns to the call view. Release
 * detaches the callback, timer and registrations.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using NeLo2API;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Views.Main;
using VoipLiteTransport.Services;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using WmeetAdapter;
using System;
using System.Threading.Tasks;
using VoipLiteApp.Services;
using VoipLiteApp.Models.ChatRoom;
using System.Threading;
using PlanetKitAPI;
using VoipLiteApp.Services.Messages;

namespace VoipLiteApp.ViewModels
{
    public class SShareToolBarViewModel : ObservableObject
    {
        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        private readonly ChatRoomManager _chatRoomManager = Ioc.Default.GetService<ChatRoomManager>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
        /// <summary>
        /// Fires at once and then every 1000 ms on a thread-pool thread; disposed in Release.
        /// </summary>
        private Timer _updateCallTimer;
        private string _sshareName;
        private string _sshareDescription;
        private bool _isAudioShare;
        private Visibility _audioShareIconVisibility;

        private Voip.Services.VOIP.SShare.IVoipShare _voipShare;
        /// <summary>
        /// Stays null when ChannelId is not a number, and UpdateCallTimer then does nothing.
        /// </summary>
        private ChatRoomInfo chatRoomInfo;

        public string SShareName { get => _sshareName; set => SetProperty(ref _sshareName, value); }

        public string SShareDescription { get => _sshareDescription; set => SetProperty(ref _sshareDescription, value); }

        /// <summary>
        /// This flag's setter does not call SetProperty itself; bindings see the change through
        /// AudioShareIconVisibility, which does.
        /// </summary>
        public bool IsAudioShare { get => _isAudioShare; set
            {
                _isAudioShare = value;
                if (_isAudioShare)
                {
                    AudioShareIconVisibility = Visibility.Visible;
                }
                else
                {
                    AudioShareIconVisibility = Visibility.Collapsed;
                }
            } }

        public Visibility AudioShareIconVisibility { get => _audioShareIconVisibility; set => SetProperty(ref _audioShareIconVisibility, value); }

        /// <summary>
        /// The handler shows a confirmation dialog, and EndSharing awaits the DialogResult it
        /// returns.
        /// </summary>
        public event Func<Task<DialogResult>> EndShareAlert;

        public SShareToolBarViewModel()
        {
            EventCenter.Register(this, HandleMessage, EventMessageType.EndVoipCall);
            EventCenter.Register(this, HandleMessage, EventMessageType.CloseWhiteBoardWindow);

            _voipShare = Voip.Services.VOIP.VoipService.Instance.GetSShareModule();
            // Release removes a new delegate for the same method and target, which C# delegate
            // equality treats as this same handler.
            _voipShare.WmeetCallBackEvent += new Voip.Services.VOIP.SShare.IVoipShare.WmmetCBDelegate(WmeetCallBack);

            IsAudioShare = _voipShare.IsAudioSharing();

            if (long.TryParse(_voipInfo.ChannelId, out long channelNo))
            {
                chatRoomInfo = _chatRoomManager.GetChatRoomInfo(channelNo);
            }

            // Ticks run off the UI thread, so each one is marshalled to the dispatcher before
            // bound properties change.
            _updateCallTimer = new Timer(state =>
            {
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    UpdateCallTimer();
                });
            }, null, 0, 1000);
        }

        /// <summary>
        /// The user ends the share here: a confirmation is asked for, the call keeps running, and
        /// the view switches back to the call.
        /// </summary>
        public async Task EndSShare()
        {
            await EndSharing(true, false);
        }

        public void Release()
        {
            _voipShare.WmeetCallBackEvent -= new Voip.Services.VOIP.SShare.IVoipShare.WmmetCBDelegate(WmeetCallBack);
            _updateCallTimer?.Dispose();
            EventCenter.Unregister(this, EventMessageType.EndVoipCall);
            EventCenter.Unregister(this, EventMessageType.CloseWhiteBoardWindow);
            EventCenter.Unregister(this, EventMessageType.ToggleAnnotation);
        }

        /// <summary>
        /// When showAlert is true, a handler must be attached to EndShareAlert, and any result
        /// other than Confirm returns without stopping the share. endVoip true skips the switch
        /// back to the call view.
        /// </summary>
        private async Task EndSharing(bool showAlert = true, bool endVoip = false)
        {
            if (showAlert)
            {
                var result = await EndShareAlert.Invoke();
                if (result != DialogResult.Confirm)
                {
                    return;
                }
            }

            _voipShare.StopShare();

            MessageManager.SendOnCurrentThread<MainViewMessage>(new MainViewMessage(MainViewActionType.CloseSShareToolBarView));

            if (!endVoip)
            {
                MessageManager.SendOnCurrentThread<VoipViewMessage>(new VoipViewMessage(VoipViewMessage.MessageType.SwitchToVoipView));
            }
        }

        private void WmeetCallBack(WmeetCallBackCodeAdt errorCode, string message)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                switch (errorCode)
                {
                    case WmeetCallBackCodeAdt.HEADSET_STATE_CHANGE:
                        IsAudioShare = _voipShare.IsAudioSharing();
                        break;
                    case WmeetCallBackCodeAdt.ECHO_DETECTION:
                        SwitchView();
                        break;
                }
            });
        }

        /// <summary>
        /// Unlike EndSharing, this neither stops the share nor asks for confirmation; it switches
        /// to the call view, then closes the toolbar.
        /// </summary>
        private void SwitchView()
        {
            Logger.Write(LogLevel.INFO, "SwitchView " + _voipInfo.ChannelId, ENeloErrorCode.ErrCode_None);
            MessageManager.SendOnCurrentThread<VoipViewMessage>(new VoipViewMessage()
            {
                Type = VoipViewMessage.MessageType.SwitchToVoipView,
            });
            MessageManager.SendOnCurrentThread<MainViewMessage>(new MainViewMessage(MainViewActionType.CloseSShareToolBarView));
        }

        /// <summary>
        /// GcStartTime is read as milliseconds since the Unix epoch and compared with the current
        /// time in whole seconds.
        /// </summary>
        private void UpdateCallTimer()
        {

            if (chatRoomInfo == null)
            {
                return;
            }

            string gcstartTimeStr = chatRoomInfo.MMExtraInfo.GcStartTime;
            // Despite the variable name, this holds whole seconds since the Unix epoch.
            long currentTimeInMilliseconds = (long)DateTime.UtcNow.Subtract(DateTime.UnixEpoch).TotalSeconds;
            long gcStartTime;

            // A missing or unparsable start is replaced by now in milliseconds and stored back, so
            // the first tick shows 00:00 and later ticks count from it.
            if (string.IsNullOrEmpty(gcstartTimeStr) || !long.TryParse(gcstartTimeStr, out gcStartTime))
            {
                gcStartTime = currentTimeInMilliseconds * 1000;
                chatRoomInfo.MMExtraInfo.GcStartTime = gcStartTime.ToString();
            }

            // Example: now = 5000 s and GcStartTime = "1000000" ms gives 5000 - 1000 = 4000 s,
            // shown as 01:06:40; 125 s would show as 02:05.
            currentTimeInMilliseconds -= gcStartTime / 1000;
            string time = "";
            TimeSpan elapsed = TimeSpan.FromSeconds(currentTimeInMilliseconds);
            if (elapsed.Hours > 0)
            {
                time = elapsed.ToString("hh\\:mm\\:ss");
            }
            else
            {
                time = elapsed.ToString("mm\\:ss");
            }

            string limitTime = chatRoomInfo.MMExtraInfo.LimitMin;
            var windowName = _voipShare.GetShareWindowName();

            if (_voipShare.IsWhiteBoardMode())
            {
                windowName = ResourceManager.GetValueByUid("v2_ss_whiteboard_title");
            }

            SShareName = windowName;
            // LimitMin is shown as it stands; for example, time 02:05 and limit "30" give "
            // (02:05) (30 min limit)".
            if (!string.IsNullOrEmpty(limitTime))
            {
                SShareDescription = $" ({time}) ({limitTime} min limit)";
            }
            else
            {
                SShareDescription = $" ({time})";
            }
        }

        /// <summary>
        /// EndVoipCall ends the share with no prompt and no view switch. CloseWhiteBoardWindow uses
        /// the defaults, so it prompts and, on Confirm, returns to the call view. Both calls run
        /// fire-and-forget.
        /// </summary>
        private void HandleMessage(object recipient, EventCenterMessage message)
        {
            switch (message.Type)
            {
                case EventMessageType.EndVoipCall:
                    {
                        _ = EndSharing(false, true);
                    }
                    break;
                case EventMessageType.CloseWhiteBoardWindow:
                    {
                        // toolBar 에서 switch버튼으로 종료한 경우는 ShareEnd 이벤트 받지 않으므로 종료 처리를 여기서 합니다.
                        _ = EndSharing();
                    }
                    break;
            }
        }
    }
}
