/*
 * Runs the pre-connection window of a one-to-one audio call, for both an outgoing call and an
 * incoming one. The constructor creates the view model and queues device setup on the dispatcher
 * at low priority. Finishing that setup completes _isVMInit, and every public call action (make,
 * verify, accept, hang up, connect) awaits it first. Messages drive the rest of the flow: a
 * connected-call message starts the conference, then closes and releases this window, while call
 * result and error events are passed on as MainViewMessage notifications. ReleaseSingleCallLaunch
 * sets audioViewModel to null, so members that dereference it must not run after it.
 */
using CommunityToolkit.Mvvm.Messaging;
using CustomWindowLib;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using NeLo2API;
using PlanetKitAPI;
using System;
using System.Threading.Tasks;
using VoipLiteApp.ViewModels;

using VoipLiteUtilities.LogUtil;
using System.Collections.Concurrent;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteUtilities;
using VoipLiteApp.Services.Converters;
using System.Runtime.InteropServices;
using Microsoft.Graphics.Canvas.UI.Xaml;
using Windows.Foundation;
using Windows.System;
using DispatcherQueuePriority = Microsoft.UI.Dispatching.DispatcherQueuePriority;
using WinUIEx;
using Microsoft.UI;

namespace VoipLiteApp.Views.Main.SingleCall;

public sealed partial class AudioSingleLaunchView : SinglePreviewBase
{
    internal AudioSingleLaunchViewModel? audioViewModel;

    /// <summary>
    /// Completed exactly once, by the queued InitDevice work in the constructor, so awaiting it
    /// guarantees the device is set up.
    /// </summary>
    private readonly TaskCompletionSource<bool> _isVMInit = new TaskCompletionSource<bool>();

    private readonly TransparentDragControl.TransparentDrag dragArea = new();

    public AudioSingleLaunchView()
    {
        audioViewModel = new AudioSingleLaunchViewModel();
        this.InitializeComponent();

        CenterScreen();


        // Sets a close action only when the view model has none, so an existing action is kept;
        // this one hides the window before closing it.
        if (audioViewModel.CloseAction == null)
        {
            audioViewModel.CloseAction = () =>
            {
                this.Hide();
                this.Close();
            };
        }
        audioViewModel.Initialize();
        
        // Device setup is queued instead of run inline, so the constructor finishes and the window
        // activates first; callers awaiting _isVMInit wait until this item runs.
        this.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
        {
            audioViewModel.InitDevice();
            _isVMInit.SetResult(true);
        });

       
        this.Closed += OnCloseAudioSingle;
        
        MessageManager.Register<CallConnectedParam>(this, HandleCallConnectMessage);
        MessageManager.Register<VoipEventMessage>(this, HandleAudioCallEventMessage);
        MessageManager.Register<MainViewMessage>(this, HandleActionMessage);
        TitleBar.Initialize(this, dragArea, ElementTheme.Dark);
        TitleBar.SetCloseAction(OnBtnCloseClicked);
        this.Activate();

        // Not awaited, so the constructor carries on while the permission dialog may still be
        // open.
        _ = ShowNoDevicePermissionAlert();
        CustomWindow.IsResizable = false;
        CustomWindow.IsMaximizable = false;
        CustomWindow.IsMinimizable = false;
    }

    private async Task ShowNoDevicePermissionAlert()
    {
        if (!DeviceManager.CheckMicPermission())
        {
            this.audioViewModel!.MicroPermissionDisabled();

            // A confirm-only dialog; any result other than Nothing opens the Windows microphone
            // privacy settings page.
            DialogBox dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid("call_access_error_mic_win"), false, false, true);
            dialog.SetConfirmButtonText(ResourceManager.GetValueByUid("com_access_sytem_link"));
            await dialog.ShowAsync();
            if (dialog.Result != DialogResult.Nothing)
            {
                await Launcher.LaunchUriAsync(new Uri(@"ms-settings:privacy-microphone"));
            }
            dialog = null;
        }
        else
        {
            return;
        }
    }

    public void InitInfo(long channelId, long userId)
    {
        audioViewModel!.InitInfo(channelId, userId);
    }

    public void SetIsReceivingCall(bool isReceiving)
    {
        this.audioViewModel!.IsReceiving = isReceiving;
        // An outgoing call hides the two-button grid and uses the connecting title, and an
        // incoming call hides the one-button grid and uses the receiving title; the title bar text
        // then copies whichever title was set.
        if (!isReceiving)
        {
            // 오디오통화 음성통화 전화걸기
            Grid2Btn.Visibility = Visibility.Collapsed;
            this.Title = ResourceManager.GetValueByUid("ss_audio_connecting");
        }
        else
        {
            // 오디오통화 음성통화 수신
            Grid1Btn.Visibility = Visibility.Collapsed;
            this.Title = ResourceManager.GetValueByUid("ss_receive_audio");
        }
        this.TitleBarContentTxt.Text = this.Title;
    }

    public async Task MakeAudioCall()
    {
        await _isVMInit.Task;
        // The call is placed on a thread-pool thread, so this method returns once the work is
        // queued, not once the call is placed.
        _ = Task.Run(() =>
        {
            this.audioViewModel!.VoipInfo.m_HwndSingleCallDialling = this.GetWindowHandle();
            this.audioViewModel.InitCallInfo(false);
            this.audioViewModel.MakeCall();
        });
    }

    public async Task VerifyAudioCall(string ccParam, string peerId)
    {
        await _isVMInit.Task;
        this.audioViewModel!.InitCallInfo(false);
        this.audioViewModel.VerifyCall(ccParam, peerId);
        // Here the window handle is stored after VerifyCall, while MakeAudioCall stores it before
        // MakeCall.
        this.audioViewModel!.VoipInfo.m_HwndSingleCallDialling = this.GetWindowHandle();
    }

    public async Task AcceptAudioCall()
    {
        await _isVMInit.Task;
        this.audioViewModel!.AcceptCall();
    }

    public override async Task HangUpCall()
    {
        await _isVMInit.Task;
        this.audioViewModel!.EndCall();
    }

    public override void ReleaseSingleCallLaunch()
    {
        // Handlers are unregistered before the view model is released and nulled, so no later
        // message reaches a null view model.
        MessageManager.UnregisterAll(this);

        audioViewModel!.Release();
        audioViewModel = null;
        // 아래 로직이 없을 경우 Change Converter를 하여도 UI가 갱신되지 않는 경우가 있었음
        Bindings!.StopTracking();
    }
    private void HandleCallConnectMessage(object recipient, CallConnectedParam message)
    {
        // The message is handled on the UI thread. ConnectAudioCall is not awaited: if _isVMInit
        // has already completed, it starts the conference and closes and releases this window
        // before CreateAudioSingleCallView is sent.
        this._dispatcherQueue.RunOnUIThread(() =>
        {

            _ = ConnectAudioCall();
            MessageManager.Send(new MainViewMessage(MainViewActionType.CreateAudioSingleCallView));

        }, DispatcherQueuePriority.Normal);
    }

    /// <summary>
    /// Release runs last because OnCloseAudioSingle dereferences audioViewModel, which
    /// ReleaseSingleCallLaunch sets to null.
    /// </summary>
    public async Task ConnectAudioCall()
    {
        await _isVMInit.Task;
        this.audioViewModel!.StartConference();
        this.Hide();
        this.Close();
        this.ReleaseSingleCallLaunch();
    }

    protected override void ReportVOIPDisconnectedParam(EDisconnectReason endReason)
    {

        
        VoipLiteUtilities.LogUtil.Logger.Write(LogLevel.INFO,
            $"ReportVOIPDisconnectedParam channel id {this.audioViewModel!.ChannelId()}", ENeloErrorCode.ErrCode_None);
        
        // Turns the disconnect reason into display text and throws the out value away; the result
        // goes out with the reason in the disconnected message.
        string stringResource = VoipCodeConverter.ConvertVOIPCode(endReason, out _, false);
        MessageManager.Send(new MainViewMessage(MainViewActionType.ReceivePlanetKitAudioSingleCallDisconnected, endReason, stringResource));
    }

    private void HandleAudioCallEventMessage(object recipient, VoipEventMessage message)
    {
        // Only the single-call result and error events are handled and any other event type is
        // ignored; a failure sends both reason and text, an error sends only the error.
        if (message.EventType == VoipEventType.VOIPSingleCallResult)
        {
            string stringResource = VoipCodeConverter.ConvertVOIPCode(message.Reason);
            MessageManager.Send(new MainViewMessage(MainViewActionType.ReceivePlanetKitAudioSingleCallFailed, message.Reason, stringResource));
        }
        else if (message.EventType == VoipEventType.VOIPSingleCallError)
        {
            MessageManager.Send(new MainViewMessage(MainViewActionType.ReceiveAudioSingleCallError, message.Error));
        }


    }

    private void EndBtn_Click(object sender, RoutedEventArgs e)
    {
        _ = this.HangUpCall();
    }

    private void AcceptBtn_Click(object sender, RoutedEventArgs e)
    {
        _ = this.AcceptAudioCall();
    }

    private void OnCloseAudioSingle(object sender, WindowEventArgs args)
    {
        // Tells the view model the window closed, then detaches the transparent drag area given to
        // the title bar in the constructor.
        this.audioViewModel!.OnClosed();
        this.dragArea.Dettach();
    }
    
    private void HandleActionMessage(object recipient, MainViewMessage message)
    {
        this.DispatcherQueue.TryEnqueue(() =>
        {
            // Only opening the call settings or call guide view matters here, and only while an
            // incoming call is ringing, when the window stops staying above other windows.
            if (message.ActionType == MainViewActionType.OpenCallSettingView ||
                message.ActionType == MainViewActionType.OpenCallGuideView)
            {
                // 수신 통화중일때만 AlwaysOnTop 제거
                if (this.audioViewModel!.IsReceiving)
                {
                    if (this.IsAlwaysOnTop)
                    {
                        this.SetIsAlwaysOnTop(false);
                    }
                }
            }
        });



    }
}
