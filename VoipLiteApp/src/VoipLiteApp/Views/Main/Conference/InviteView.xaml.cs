/*
 * A fixed-size invitation window lists participants and lets the user toggle each one's selection
 * by clicking it, open a profile from an entry, and send the invitation through its view model.
 * The close button, Send and Cancel each hide and then close the window. The Closed handler then
 * releases the view model and detaches itself.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using WinRT.Interop;
using WinUIEx;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Services;
using CustomWindowLib;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Views.Main.Conference
{
    public sealed partial class InviteView : WindowBase
    {
        /// <summary>
        /// Released in InviteView_Closed, so this view model's lifetime ends with the window.
        /// </summary>
        internal InviteViewModel ViewModel = new();
        private readonly TransparentDragControl.TransparentDrag _dragArea = new();
        public InviteView() : base(ElementTheme.Light)
        {
            this.InitializeComponent();
            this.Title = ResourceManager.GetValueByUid("popup_groupcall_non_participant");
            // The title bar uses the dark theme even though the window base was given the light
            // theme.
            TitleBar.Initialize(this, _dragArea, ElementTheme.Dark);
            TitleBar.SetCloseAction(() =>
            {
                this.Hide();
                Close();
            });
            this.Closed += InviteView_Closed;
            TextSend.Text = ResourceManager.GetValueByUid("re_notify_send");
            TextCancel.Text = ResourceManager.GetValueByUid("btn_cancel");
            // Make the size of window fixed
            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
        }
        private void InviteView_Closed(object sender, WindowEventArgs args)
        {
            ViewModel.Release();
            ((InviteView)sender).Closed -= InviteView_Closed;

            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "InviteView_Closed handle later");
        }

        private void ShowPersonalProfile(object sender, RoutedEventArgs e)
        {
            // The clicked grid's Tag is expected to hold the email, and a null Tag throws here.
            string email = ((CGrid)sender).Tag.ToString();
            nint hwnd = WindowNative.GetWindowHandle(this);
            ViewModel.ShowPersonalProfile(email, hwnd);
        }
        private void SendInvite_Click(object sender, RoutedEventArgs e)
        {
            // The invite is sent before Close, so the view model is still unreleased when
            // SendInvite runs.
            ViewModel.SendInvite();
            this.Hide();
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
            Close();
        }

        public void AlignBaseOnParentWindow(WindowBase wParent)
        {
            WindowViewUtil.AlignBaseOnParentWindow(this, wParent);
        }

        private void ParticipantListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "ParticipantListView_ItemClick");

            // Items of any other type are ignored. Each click flips IsSelected, so clicking the
            // same entry twice deselects it.
            if (e.ClickedItem is ProfileUserInfoViewModel profileSelected)
            {
                LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG, "profileSelected Name: " + profileSelected.Name);
                profileSelected.IsSelected = !profileSelected.IsSelected;
            }
        }
    }
}
