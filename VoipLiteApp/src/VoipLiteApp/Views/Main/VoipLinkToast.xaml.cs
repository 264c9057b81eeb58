/*
 * Shows a small, borderless, dark window with meeting-link details for the current call. The
 * constructor finds the chat room for the current channel and shows the SIP panel only for SIP
 * rooms that are not interpreter rooms. It also takes the meeting title from that room, pins the
 * window near the screen's top-left corner and blocks resizing. Once the content is laid out, the
 * window height is set to fit it.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Input;
using System;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Services;
using VoipLiteApp.Models;
using VoipLiteUtilities.Models;
using System.Xml.Schema;
using CommunityToolkit.WinUI.UI.Controls;
using static VoipLiteApp.Models.ChatRoom.ChatRoomInfo;
using Windows.UI.Notifications;
using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics;
using WinUIEx;
using Microsoft.UI.Xaml.Media;

// To learn more about WinUI, the WinUI project structure,
// and more about our project templates, see: http://aka.ms/winui-project-info.

namespace VoipLiteApp.Views.Main
{
    public sealed partial class VoipLinkToast : WindowBase
    {
        internal ChatRoomInfo chatRoomInfo;
        /// <summary>
        /// Both services are resolved from the container at field initialization, which runs before
        /// the constructor body that depends on them.
        /// </summary>
        internal VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();
        private readonly ChatRoomManager _chatRoomManager = Ioc.Default.GetService<ChatRoomManager>();
        public Action CopyMeetingInfoAction { get; set; }

        public string MeetingTitle { get; }

        public VoipLinkToast() : base(ElementTheme.Dark)
        {
            Title = WindowViewUtil.GetDefaultWindowTitle();
            InitializeComponent();
            CopyInfoBtnTxt.Text = ResourceManager.GetValueByUid("meeting_link_copy_menu");
            GuideTxt.Text = ResourceManager.GetValueByUid("meeting_link_first_join_guide");
            // If no room matches the channel, the result is null, MeetingTitle stays null and
            // SipInfo keeps its XAML visibility.
            chatRoomInfo = _chatRoomManager.GetChatRoomInfo(voipInfo.ChannelNo);
            if (chatRoomInfo != null)
            {
                //SIP인경우 보여주기
                if (chatRoomInfo.IsSipRoom() && !chatRoomInfo.IsInterpreterRoom())
                {
                    SipInfo.Visibility = Visibility.Visible;
                }
                else
                {
                    SipInfo.Visibility = Visibility.Collapsed;
                }
                MeetingTitle = chatRoomInfo.GetTitle(false, 0);
            }
            this.AppWindow.Move(new PointInt32(10, 10));
            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
            CustomWindow.IsBorderless = true;
        }

        private void VoipLinkToastContent_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs on Loaded because ActualHeight is only valid after layout; Item3 of the
            // border thickness is added so the content is not clipped.
            int borderSize = CustomWindow.GetWindowBorderThickness().Item3;
            this.Height = VoipLinkToastContent.ActualHeight + borderSize;
        }

        private void CloseIcon_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            this.Hide();
            base.Close();
        }

        private void CopyMeetingInfoBtn_Click(object sender, RoutedEventArgs e)
        {
            // The creator of the window supplies the copy behaviour; if none is assigned, the
            // click does nothing.
            CopyMeetingInfoAction?.Invoke();
        }
    }
}
