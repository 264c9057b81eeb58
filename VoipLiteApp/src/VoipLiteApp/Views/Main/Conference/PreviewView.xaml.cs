/*
 * Hosts the pre-join preview window for a call: it builds a PreviewViewModel, wires window,
 * messenger and event-center handlers, and lets outside code switch to video, activate, query
 * state or close the window. Init queues the view model's setup at low dispatcher priority and
 * then completes _isVMInit, and the async operations await that task before touching the view
 * model. Closing is coordinated through _syncLock so Close only runs after the content has loaded.
 * Alerts are tracked in _previewAlert under _alertLock, so a repeated alert updates the pending
 * dialog instead of opening a second one.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using System;
using System.Threading;
using System.Threading.Tasks;
using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using Microsoft.UI.Xaml.Controls;
using WinUIEx;
using VoipLiteApp.Views.Sub.Conference;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services.EventCenter;
using NeLo2API;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using EventMessageType = VoipLiteApp.Services.EventCenter.EventMessageType;
using VoipLiteApp.Views.Main.Conference;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace VoipLiteApp.Views.Main.Conference
{
    public sealed partial class PreviewView : WindowBase
    {
        /// <summary>
        /// Created in the constructor and set to null by the finalizer.
        /// </summary>
        internal PreviewViewModel viewModel;

        /// <summary>
        /// Guards _isLoaded; DoActionClose waits on it and PreviewViewContentLoaded pulses it.
        /// </summary>
        private readonly object _syncLock = new object();
        private readonly TransparentDragControl.TransparentDrag dragArea = new();
        private readonly WindowManager _windowMng = Ioc.Default.GetService<WindowManager>();
        /// <summary>
        /// Completed when the view-model setup queued by Init has run; methods awaiting it stay
        /// suspended until then, and never resume if Init is never called.
        /// </summary>
        private readonly TaskCompletionSource<bool> _isVMInit = new TaskCompletionSource<bool>();
        /// <summary>
        /// Serializes access to _previewAlert between the alert handler and the async dialog path.
        /// </summary>
        private readonly object _alertLock = new object();

        private bool _isLoaded;
        /// <summary>
        /// Set by SwitchToVideo, passed to the view model on close, then reset.
        /// </summary>
        private bool _isSwitchToVideo;

        /// <summary>
        /// The alert being built or shown; null means no alert is pending.
        /// </summary>
        private DialogBox _previewAlert;
        public PreviewView() : base(ElementTheme.Dark)
        {
            viewModel = new PreviewViewModel();
            // The close callback is installed only when the view model has none yet.
            if (viewModel.CloseAction == null)
            {
                viewModel.CloseAction = new Action(DoActionClose);
            }

            this.Title = ResourceManager.GetValueByUid("v2_group_call_join_pu_title");

            this.InitializeComponent();
            ((Grid)base.Content).Loaded += PreviewViewContentLoaded;
            // Closed runs OnClosedPreviewView, which does the view-model teardown and
            // unregistration.
            this.Closed += OnClosedPreviewView;
            // These subscriptions are removed again in Release.
            MessageManager.Register<MainViewMessage>(this, HandleBackgroundlEventMessage);
            MessageManager.Register<ShowAlert>(this, HandlePreviewViewShowAlertMessage);
            EventCenter.Register(this, HandleMessage, EventMessageType.ShowGuestWaiting);
            TitleBar.Initialize(this, dragArea, ElementTheme.Dark);
            // The title-bar close button hides first and then closes, which raises Closed.
            TitleBar.SetCloseAction(() => { this.Hide(); this.Close(); });
            // The window is centered only when the view model reports video in the conference.
            if (viewModel.IsVideoInConference())
            {
                CenterScreen();
            }

            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
        }
        public void Init(bool disableAlert = false)
        {
            previewToolbarView.Init(disableAlert);
            // Setup runs later at low priority on the UI queue, after the toolbar init. Init
            // should run once, since SetResult throws on an already completed source.
            DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
            {
                viewModel.Init();
                viewModel.InitDevice();
                _isVMInit.SetResult(true);
            });
        }

        private void PreviewViewContentLoaded(object sender, RoutedEventArgs e)
        {
            lock (_syncLock)
            {
                _isLoaded = true;
                Monitor.PulseAll(_syncLock);
            }
        }

        /// <summary>
        /// Hides at once but defers Close: a pool thread blocks on _syncLock until the content's
        /// Loaded handler has pulsed it, then marshals Close back to the UI thread.
        /// </summary>
        private void DoActionClose()
        {
            this.Hide();

            Task.Run(() =>
            {
                lock (_syncLock)
                {
                    // If Loaded has already run, the wait is skipped; otherwise PulseAll in
                    // PreviewViewContentLoaded wakes it.
                    if (!_isLoaded)
                    {
                        Monitor.Wait(_syncLock);
                    }
                }
                _dispatcherQueue.RunOnUIThread(() =>
                {
                    this.Close();
                });
            });
        }

        ~PreviewView()
        {
            viewModel = null;
        }

        public async Task SwitchToVideo()
        {
            await _isVMInit.Task;

            _isSwitchToVideo = true;

            previewToolbarView.SwitchToVideo();
            viewModel.SwitchToVideo();

        }

        /// <summary>
        /// Brings this window to the front only when it belongs to the given channel number.
        /// </summary>
        public async Task CheckChannelNo(long channelNo)
        {
            await _isVMInit.Task;
            if (viewModel.ChannelNo == channelNo)
                WindowManager.ActiveWindow(this);
        }

        public async Task CheckStartConference()
        {
            await _isVMInit.Task;

            // The window is activated when the view model's check returns false.
            if (!viewModel.CheckStartConference())
            {
                WindowManager.ActiveWindow(this);
            }
        }
        public void Release()
        {
            MessageManager.UnregisterAll(this);
            EventCenter.Unregister(this, EventMessageType.All);
            previewToolbarView.Release();
        }


        /// <summary>
        /// Waits for setup, detaches the drag area, and tells the view model whether video was
        /// switched on. It then clears the flag and unregisters all handlers through Release.
        /// </summary>
        private async void OnClosedPreviewView(object sender, WindowEventArgs args)
        {
            Logger.Write(LogLevel.INFO, $"Preview View OnClosedPreviewView");
            await _isVMInit.Task;
            dragArea.Dettach();
            viewModel?.OnClosedPreviewView(_isSwitchToVideo);
            _isSwitchToVideo = false;
            Release(); 
        }

        public async Task CloseDueToVoipStarted()
        {
            Logger.Write(LogLevel.INFO, $"Preview View CloseDueToVoipStarted");
            await _isVMInit.Task;
            viewModel.CloseDueToVoipStarted();
        }

        public async Task EnableVideoInConference()
        {
            // Unregistering happens before the await, so no alert or guest-waiting message reaches
            // this window once video is being enabled.
            Release();
            await _isVMInit.Task;
            viewModel?.EnableVideoInConference();
        }

        public async Task<VoipState> GetVoipState()
        {
            await _isVMInit.Task;
            return viewModel.ConferenceState;
        }

        private void HandleBackgroundlEventMessage(object recipient, MainViewMessage message)
        {
            // The window-manager work is queued onto this window's dispatcher. A create request
            // activates the background settings view and moves it to this window's position; a
            // close request closes it.
            DispatcherQueue.TryEnqueue(() =>
            {
                if (message.ActionType == MainViewActionType.CreateBackgroundSettingView)
                {
                    _windowMng.ActiveWindow<BackgroundSettingView>();
                    _windowMng.MoveWindow<BackgroundSettingView>(this.AppWindow.Position);
                }
                else if (message.ActionType == MainViewActionType.CloseBackgroundSettingView)
                {
                    _windowMng.Close<BackgroundSettingView>();
                }
            });
        }


        public void HandleMessage(object recipient, EventCenterMessage message)
        {
            // Only ShowGuestWaiting is acted on; other event types are ignored.
            if (message.Type == EventMessageType.ShowGuestWaiting)
            {
                ShowGuestWaiting();
            }
        }

        private void ShowGuestWaiting()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                this.GuestWaitingMask.Visibility = Visibility.Visible;
            });
        }
        private void HandlePreviewViewShowAlertMessage(object recipient, ShowAlert message)
        {
            // Alerts not meant for the preview are ignored.
            if (message.IsPreview == false)
            {
                return;
            }

            _dispatcherQueue.RunOnUIThread(() =>
            {
                lock (_alertLock)
                {
                    // While an alert is pending, only its text and extra content are replaced and
                    // nothing new is shown.
                    if (_previewAlert != null)
                    {
                        _previewAlert.SetText(message.Message, message.ContentEx);
                        return;
                    }
                    else
                    {
                        _previewAlert = new(this, message.Style, message.Message, message.IsCenterScreen, message.IsTopMost, message.DisableParent, message.ContentEx);
                        _previewAlert.SetConfirmButtonText(message.ConfirmButtonText);
                        _previewAlert.SetCancelButtonText(message.CancelButtonText);
                    }
                }

                // Async alerts keep _previewAlert set until ShowPreviewViewDialogAsync finishes,
                // so alerts arriving meanwhile update the open dialog. Sync alerts clear it right
                // after Show.
                if (message.Asyn)
                {
                    ShowPreviewViewDialogAsync(message.TaskToDo);
                }
                else
                {
                    lock (_alertLock)
                    {
                        _previewAlert?.Show();
                        _previewAlert = null;
                    }
                }

            });
        }

        /// <summary>
        /// Shows the pending alert and, once it closes with any result other than Nothing, acts on
        /// the sub-task. For example, AskCamPermisson with a confirmed dialog opens the Windows
        /// camera privacy settings page.
        /// </summary>
        private async Task ShowPreviewViewDialogAsync(SubTask subTask)
        {
            lock (_alertLock)
            {
                if (_previewAlert == null)
                {
                    return;
                }
            }

            await _previewAlert.ShowAsync();

            if (subTask != SubTask.DoNothing && _previewAlert.Result != DialogResult.Nothing)
            {
                if (subTask == SubTask.AskMicPermisson)
                {
                    var _ = await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-microphone"));
                }
                else if (subTask == SubTask.AskCamPermisson)
                {
                    var _ = await Windows.System.Launcher.LaunchUriAsync(new Uri("ms-settings:privacy-webcam"));
                }
            }

            // Clearing the field lets the next alert build a fresh dialog.
            lock (_alertLock)
            {
                _previewAlert = null;
            }
        }

        /// <summary>
        /// Forwards the new display size to the view model; resize events that arrive before setup
        /// wait on _isVMInit.
        /// </summary>
        private async void DisplaySizeChanged(object sender, SizeChangedEventArgs e)
        {
            await _isVMInit.Task;
            viewModel.ResizeVideoScreen(e.NewSize.Width, e.NewSize.Height);
        }

        private void BackgroundEffectBtn_Click(object sender, RoutedEventArgs e)
        {
            viewModel.BackgroundSettingClicked();
        }
    }
}
