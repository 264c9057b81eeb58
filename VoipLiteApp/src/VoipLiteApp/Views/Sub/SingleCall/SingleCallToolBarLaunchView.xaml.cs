/*
 * Shows call toolbar buttons that forward clicks to host-supplied actions, and a camera-off
 * checkbox kept in step with the view model. The constructor queues the view model's Init at low
 * dispatcher priority. The Loaded handler waits for Init to finish, then initialises the camera,
 * microphone and speaker and subscribes to changes. Release removes those subscriptions and
 * releases the view model.
 */
using System;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using VoipLiteApp.ViewModels;

namespace VoipLiteApp.Views.Sub.SingleCall;

public sealed partial class SingleCallToolBarLaunchView : UserControl
{
    public Action EndCall { get; set; }
    public Action AcceptCall { get; set; }

    internal SingleCallToolBarLaunchViewModel viewModel = new();

    /// <summary>
    /// This is completed once Init has run, so the Loaded handler cannot touch the devices before
    /// the view model is initialised, even if Loaded fires first.
    /// </summary>
    private readonly TaskCompletionSource<bool> _isVMInit = new();

    public SingleCallToolBarLaunchView()
    {
        InitializeComponent();

        ((FrameworkElement)Content).Loaded += SingleCallToolBarLaunchView_Loaded;

        DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
            {
                viewModel.Init();
                _isVMInit.SetResult(true);
            });
    }

    public void Release()
    {
        ((FrameworkElement)Content).Loaded -= SingleCallToolBarLaunchView_Loaded;
        viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        viewModel?.Release();
    }

    public void HideAcceptButton()
    {
        AcceptBtn.Visibility = Visibility.Collapsed;
        // When only ending is offered, the end button is relabelled with the localized call_end
        // text.
        EndBtn.Content = Services.ResourceManager.GetValueByUid("call_end");
    }

    public void HideCameraOffCheckbox()
    {
        CamereOffChk.Visibility = Visibility.Collapsed;
    }

    private void EndBtn_Click(object sender, RoutedEventArgs e)
    {
        EndCall?.Invoke();
    }

    private void AcceptBtn_Click(object sender, RoutedEventArgs e)
    {
        AcceptCall?.Invoke();
    }

    private async void SingleCallToolBarLaunchView_Loaded(object sender, RoutedEventArgs e)
    {
        await _isVMInit.Task;

        if (viewModel is not null)
        {
            viewModel.XamlRoot = Content.XamlRoot;

            viewModel.InitCamera();

            viewModel.InitMic();

            viewModel.InitSpeaker();

            // The checkbox means camera off, so it shows the inverse of IsVideoOn, and it is
            // disabled when no camera is present.
            CamereOffChk.IsChecked = !viewModel.IsVideoOn;
            CamereOffChk.IsEnabled = viewModel.IsHasCamera;

            // The subscription comes after the initial sync, so later IsVideoOn and IsHasCamera
            // changes keep the checkbox current.
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }
    }

    private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (sender)
        {
            case SingleCallToolBarLaunchViewModel:
            {
                if (e.PropertyName is "IsVideoOn")
                {
                    CamereOffChk.IsChecked = !viewModel.IsVideoOn;
                }
                else if (e.PropertyName is "IsHasCamera")
                {
                    CamereOffChk.IsEnabled = viewModel.IsHasCamera;
                }
            }
                break;
        }
    }

    /// <summary>
    /// This routed-event overload forwards to the public Release.
    /// </summary>
    private void Release(object sender, RoutedEventArgs e)
    {
        Release();
    }

    private void CamereOffChk_Click(object sender, RoutedEventArgs e)
    {
        // Checking the box stops the camera, and unchecking it restarts the camera with the
        // argument true.
        if (CamereOffChk.IsChecked.Value)
            viewModel.StopCamera();
        else
            viewModel.StartCamera(true);
    }
}
