/*
 * Window in which the user picks what to share, driven by a SelectSShareWndViewModel through three
 * events: it asks for an error dialog, asks to hide the window, or reports that thumbnails are
 * ready. The constructor sets up the window but does not activate it; activation happens only
 * after the thumbnail event, marshalled to the UI thread. List clicks pass the chosen thumbnail to
 * the view model. Closing detaches the drag area and unsubscribes from the view model.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using TransparentDragControl;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels;
using Windows.ApplicationModel.Core;
using Windows.UI;
using WinRT.Interop;

namespace VoipLiteApp.Views.Main.SShare
{
    public sealed partial class SelectSShareView : WindowBase
    {
        /// <summary>
        /// Not readonly because Release sets it to null once the window has closed.
        /// </summary>
        private SelectSShareWndViewModel _viewModel = new SelectSShareWndViewModel();
        /// <summary>
        /// Resolved from the default Ioc container when the window is constructed; the
        /// null-forgiving operator assumes the service is registered.
        /// </summary>
        private readonly ParticipantDataMgr _participantMgr = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<ParticipantDataMgr>()!;
        private readonly TransparentDrag dragArea = new TransparentDrag();

        // ------------------------------------------------------------
        // Constructors
        // ------------------------------------------------------------
        // Public
        public SelectSShareView() : base(ElementTheme.Light)
        {
            this.InitializeComponent();

            Title = ResourceManager.GetValueByUid("ss_choose_screen_sharing") as string;

            Closed += WindowClosed;

            this.TitleBar.Initialize(this /* when compiled, self reference is needed */, dragArea, ElementTheme.Dark);
            // Hides the window, then closes it, which raises Closed and so runs WindowClosed.
            this.TitleBar.SetCloseAction(() => {
                WinUIEx.WindowExtensions.Hide(this);
                this.Close();
            });

            _viewModel.DialogAlert += DialogAlert;
            _viewModel.HideWindow += HideWindow;
            // The window stays hidden until this event fires and OnInitialized calls Activate.
            _viewModel.OnInitThumbNailFinish += OnInitThumbNailFinish;

            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
        }

        private void OnInitThumbNailFinish()
        {
            // Window activation and dialogs must run on the UI thread, so the call is queued there
            // at high priority.
            _dispatcherQueue.RunOnUIThread(() => {
                OnInitialized();
            }, DispatcherQueuePriority.High);
        }

        private void OnInitialized()
        {
            Activate();

            if (SSMediaViewUtils.IsShareHostMediaView()) {
                CenterScreen();
            }

            if (_participantMgr.IsExternalDeviceInParticipantsList()) {
                var dialogBox = new DialogBox(this, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid("v2_ss_host_poly_alert_text") as string, false, false, true);
                // The dialog is not awaited, so OnInitialized returns without waiting for it.
                _ = dialogBox.ShowAsync();
            }
        }

        private void HideWindow()
        {
            WinUIEx.WindowExtensions.Hide(this);
        }

        private void Release()
        {
            _viewModel.DialogAlert -= DialogAlert;
            _viewModel.HideWindow -= HideWindow;
            _viewModel.OnInitThumbNailFinish -= OnInitThumbNailFinish;
            Bindings.StopTracking();
            // Drops the view model reference after its events are unsubscribed and binding
            // tracking has stopped.
            _viewModel = null!;
        }

        private void WindowClosed(object sender, WindowEventArgs args)
        {
            dragArea.Dettach();
            Release();
        }

        private async Task<DialogResult> DialogAlert()
        {
            var dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid("v2_ss_error_host_start_not_activate_windows") as string, false, false, true);
            // The dialog result is returned to the view model that raised DialogAlert.
            return await dialog.ShowAsync();
        }

        private void ListSShare_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e is null) return;

            // The cast assumes every list item is a SShareThumbNailViewModel; any other item type
            // throws InvalidCastException.
            var shareItem = (SShareThumbNailViewModel)e.ClickedItem;
            _viewModel.ItemSelected(shareItem);
        }
    }
}
