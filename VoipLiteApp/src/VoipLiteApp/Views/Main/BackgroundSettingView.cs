/*
 * Runs a fixed-size window, hidden from the task switchers, for choosing background images,
 * filters, mirroring and the Nvidia effect. It acts as a thin view over a
 * BackgroundSettingViewModel taken from the Ioc container. The constructor passes the window
 * handle to the view model and subscribes view methods to its callbacks; these show DialogBox
 * alerts or update the Nvidia checkbox. UI events such as list clicks and checkbox toggles go
 * straight to view model methods. On close, the drag area is detached, the view model gets
 * WindowClosed, and Release removes every subscription, stops binding tracking and nulls the view
 * model.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.WinUI.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using PlanetKitAPI;
using TransparentDragControl;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels;
using WinUIEx;

namespace VoipLiteApp.Views.Main
{
    public sealed partial class BackgroundSettingView : WindowBase
    {
        private readonly Microsoft.UI.Windowing.AppWindow _appWindow;
        /// <summary>
        /// Resolved once per window instance; the null-forgiving operator assumes the container has
        /// this view model registered. Release sets it to null, so the view model must not be used
        /// after the window has closed.
        /// </summary>
        internal ViewModels.BackgroundSettingViewModel viewModel = Ioc.Default.GetService<ViewModels.BackgroundSettingViewModel>()!;
        
        public BackgroundSettingView() : base(ElementTheme.Light)
        {
            Title = WindowViewUtil.GetDefaultWindowTitle();
            this.InitializeComponent();
            IsShownInSwitchers = false;
            // Only sets the checkbox's starting visibility from NVEffectManager. Later changes to
            // the Nvidia setting come through OnNvidiaEnableChanged.
            NvidiaCheckBox.Visibility = NVEffectManager.Ins().GetEnabled() ? Visibility.Visible : Visibility.Collapsed;
            // Taken after InitializeComponent so the view model has a native window handle for its
            // own use.
            viewModel.WindowHandle = WinUIEx.WindowExtensions.GetWindowHandle(this);
            viewModel.UserBackgroundImageExceedHandler += this.OpenDialog;
            viewModel.DeleteBackdropAlertHandler += this.OpenDeleteBackdropAlert;
            viewModel.NvidiaNotSupportedAlertHandler += this.OpenNvidiaNoSupportAlert;
            viewModel.NvidiaEnableAlertHandler += this.OpenNvidiaEnableAlert;
            viewModel.NvidiaNotSupportFilterAlertHandler += this.OpenNvidiaNotSupportFilterAlert;
            viewModel.NvidiaEnableChangedHandler += this.OnNvidiaEnableChanged;

            _appWindow = AppWindow;
            this.Closed += this.WindowClosed;
            TitleBar.Initialize(this, dragArea, ElementTheme.Dark);
            // Hides the window first and then closes it. Close raises Closed, which runs
            // WindowClosed and the cleanup.
            TitleBar.SetCloseAction(() =>
            {
                this.Hide();
                this.Close();
            });
            // Together with the two lines below, this keeps the window at one size with only the
            // custom close action.
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
            CustomWindow.IsResizable = false;
        }

        public void SetPosition(Windows.Graphics.PointInt32 pos)
        {
            _appWindow.Move(pos);
        }

        private void Release()
        {
            viewModel.UserBackgroundImageExceedHandler -= this.OpenDialog;
            viewModel.DeleteBackdropAlertHandler -= this.OpenDeleteBackdropAlert;
            viewModel.NvidiaNotSupportedAlertHandler -= this.OpenNvidiaNoSupportAlert;
            viewModel.NvidiaEnableAlertHandler -= this.OpenNvidiaEnableAlert;
            viewModel.NvidiaNotSupportFilterAlertHandler -= this.OpenNvidiaNotSupportFilterAlert;
            viewModel.NvidiaEnableChangedHandler -= this.OnNvidiaEnableChanged;
            // Stops compiled bindings from tracking changes, so they do not read from the view
            // model after the next line nulls it.
            Bindings.StopTracking();
            viewModel = null;
        }

        private readonly TransparentDrag dragArea = new();

        private void OpenDialog()
        {
            var dialog = new DialogBox(
                parent: this,
                style: DialogBox.Style.ConfirmOnly,
                content: ResourceManager.GetValueByUid("v2_video_call_bg_add_max_alert")
            );
            dialog.Show();
        }

        /// <summary>
        /// Awaits the dialog and returns its Result, so the view model can decide whether to delete
        /// the backdrop. Deleting the current background shows an extra description. Otherwise the
        /// description stays empty.
        /// </summary>
        private async Task<DialogResult> OpenDeleteBackdropAlert(bool isCurrentBg)
        {
            var message = "";
            var description = "";
            if (isCurrentBg)
            {
                message = ResourceManager.GetValueByUid("v2_video_call_bg_delete_alert2");
                description = ResourceManager.GetValueByUid("v2_video_call_bg_delete_alert2_desc");
            }
            else
            {
                message = ResourceManager.GetValueByUid("v2_video_call_bg_delete_alert1");
            }

            var dialog = new DialogBox(
                parent: this,
                style: DialogBox.Style.ConfirmAndCancelWithAlert,
                content: message,
                contentEx: description
            );
            await dialog.ShowAsync();

            return dialog.Result;
        }

        private void OpenNvidiaNoSupportAlert()
        {
            var dialog = new DialogBox(
                parent: this,
                style: DialogBox.Style.ConfirmOnly,
                content: ResourceManager.GetValueByUid("lab_nvidia_error_device_not_supported")
            );
            dialog.Show();
            // Show is not awaited, so the checkbox is unchecked while the dialog is still open.
            // This reverts the user's attempt to turn the effect on.
            NvidiaCheckBox.IsChecked = false;
        }

        private void OpenNvidiaEnableAlert(bool enable)
        {
            string message;
            if (enable)
            {
                message = ResourceManager.GetValueByUid("lab_nvidia_turn_on_warning");
            }
            else
            {
                message = ResourceManager.GetValueByUid("lab_nvidia_turn_off_warning");
            }
            var dialog = new DialogBox(
                parent: this,
                style: DialogBox.Style.ConfirmOnly,
                content: message
            );
            dialog.Show();
        }

        private void OpenNvidiaNotSupportFilterAlert()
        {
            var dialog = new DialogBox(
                parent: this,
                style: DialogBox.Style.ConfirmOnly,
                content: ResourceManager.GetValueByUid("lab_nvidia_filter_not_supported")
            );
            dialog.Show();
        }

        private void OnNvidiaEnableChanged(bool enable)
        {
            NvidiaCheckBox.Visibility = enable ? Visibility.Visible : Visibility.Collapsed;
            // Copies the checked state from viewModel.Nvidia after a visibility change, so the box
            // matches the stored setting.
            NvidiaCheckBox.IsChecked = viewModel.Nvidia;
        }

        private void WindowClosed(object sender, WindowEventArgs args)
        {
            // The drag area is detached, and the view model saves and lets go, before Release
            // clears the view model.
            dragArea.Dettach();
            viewModel.WindowClosed();
            Release();
        }

        private void SystemImage_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            // Shows an arrow cursor over a system image only while its DownloadBtn child is
            // visible.
            CGrid grid = sender as CGrid;
            CButton downloadBtn = grid.FindChild("DownloadBtn", StringComparison.Ordinal) as CButton;
            if (downloadBtn.Visibility == Visibility.Visible)
            {
                grid.ChangeCursor(InputSystemCursor.Create(InputSystemCursorShape.Arrow));
            }
        }

        private void ListImage_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e is null)
            {
                return;
            }
            // Each clicked item is treated as a BackgroundImage and passed to the view model's
            // selection logic. The background and filter lists work the same way.
            var item = (BackgroundImage)e.ClickedItem;
            viewModel.BackgroundItemSelected(item);
        }

        private void FilterImage_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (e is null)
            {
                return;
            }
            var item = (BackgroundImage)e.ClickedItem;
            viewModel.FilterItemSelected(item);
        }

        /// <summary>
        /// The mirror setting is changed through two separate handlers, one for checked and one for
        /// unchecked.
        /// </summary>
        private void MirrorCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            viewModel.MirrorChecked();
        }
        private void MirrorCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            viewModel.MirrorUnChecked();
        }

        private void UserImage_PointerEnter(object sender, PointerRoutedEventArgs e)
        {
            var grid = sender as UIElement;
            // A pointer enter caused by releasing the left button is ignored, so the remove button
            // is not revealed then. Otherwise the RemoveBtn descendant is shown if one is found.
            if (e.GetCurrentPoint(grid).Properties.PointerUpdateKind == PointerUpdateKind.LeftButtonReleased)
            {
                return;
            }
            var btn = grid.FindDescendant("RemoveBtn", StringComparison.Ordinal);
            if (btn != null)
                btn.Visibility = Visibility.Visible;
        }
    }
}
