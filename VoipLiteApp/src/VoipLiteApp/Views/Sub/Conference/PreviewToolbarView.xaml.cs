/*
 * A WinUI user control that mirrors a preview toolbar view model's camera, microphone and speaker
 * state onto three check boxes. Init queues the view model's own setup on the dispatcher and
 * completes a one-shot task, and the Loaded handler, Release and SwitchToVideo await that task
 * before touching the view model. Each box is checked when its device is off and enabled when the
 * device exists. Release detaches the handlers and drops the view model.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;
using VoipLiteApp.ViewModels;
using VoipLiteUtilities;

namespace VoipLiteApp.Views.Sub.Conference;

public sealed partial class PreviewToolbarView: UserControl
{
    internal PreviewToolbarViewModel viewModel = new PreviewToolbarViewModel();
    /// <summary>
    /// Completed only by Init's dispatcher callback, so awaiting members wait until Init has been
    /// called and that callback has run.
    /// </summary>
    private readonly TaskCompletionSource<bool> _isVMInit = new TaskCompletionSource<bool>();

    public PreviewToolbarView()
    {
        this.InitializeComponent();
        (this.Content as FrameworkElement).Loaded += PreviewToolbarView_Loaded;
    }

    public void Init(bool disableAlert = false)
    {
        viewModel.DisableAlert = disableAlert;
        DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
                                                                 {
                                                                     viewModel.Init();
                                                                     _isVMInit.SetResult(true);
                                                                 });
    }

    public async Task Release()
    {
        (this.Content as FrameworkElement).Loaded -= PreviewToolbarView_Loaded;
        // Waiting here keeps Release from nulling the view model before Init's queued callback
        // uses it.
        await _isVMInit.Task;
        if (viewModel != null)
        {
            viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            viewModel.Release();
            viewModel = null;
        }
    }

    public async Task SwitchToVideo()
    {
        await _isVMInit.Task;
        viewModel.SwitchToVideo();
    }

    private async void PreviewToolbarView_Loaded(object sender, RoutedEventArgs e)
    {
        await _isVMInit.Task;
        // Covers Release having finished before this handler resumed.
        if (viewModel != null)
        {
            viewModel.XamlRoot = Content.XamlRoot;
            viewModel.InitCamera();
            viewModel.InitMic();
            viewModel.InitSpeaker();
            // Inverted on purpose: with IsVideoOn true the box is unchecked, since checked means
            // the camera is off.
            CameraCheckBox.IsChecked = !viewModel.IsVideoOn;
            CameraCheckBox.IsEnabled = viewModel.IsHasCamera;
            MicCheckBox.IsChecked = !viewModel.IsMicOn;
            MicCheckBox.IsEnabled = viewModel.IsHasMic;
            SpeakerCheckBox.IsChecked = !viewModel.IsSpeakerOn;
            SpeakerCheckBox.IsEnabled = viewModel.IsHasSpeaker;
            // Subscribed only after the initial sync, so later view model changes keep the boxes
            // current.
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (sender is PreviewToolbarViewModel)
        {
            if (e.PropertyName == "IsVideoOn")
                CameraCheckBox.IsChecked = !viewModel.IsVideoOn;
            else if (e.PropertyName == "IsHasCamera")
                CameraCheckBox.IsEnabled = viewModel.IsHasCamera;
            else if (e.PropertyName == "IsMicOn")
                MicCheckBox.IsChecked = !viewModel.IsMicOn;
            else if (e.PropertyName == "IsHasMic")
                MicCheckBox.IsEnabled = viewModel.IsHasMic;
            else if (e.PropertyName == "IsSpeakerOn")
                SpeakerCheckBox.IsChecked = !viewModel.IsSpeakerOn;
            else if (e.PropertyName == "IsHasSpeaker")
                SpeakerCheckBox.IsEnabled = viewModel.IsHasSpeaker;
        }
    }

    private void MicCheckBox_Click(object sender, RoutedEventArgs e)
    {
        // Click is raised after the box toggles, so a checked box means the user asked to mute.
        if (MicCheckBox.IsChecked.Value)
        {
            viewModel.MuteMicro();
        }
        else
        {
            viewModel.UnmuteMicro();
        }
    }
}
