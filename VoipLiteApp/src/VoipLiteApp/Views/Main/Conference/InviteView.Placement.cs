using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using VoipLiteApp.Models;
using VoipLiteApp.Services;
using Windows.Graphics;
using WinUIEx;

namespace VoipLiteApp.Views.Main.Conference
{
    /// <summary>The invite window's placement beside the conference window, and what it shows.</summary>
    public sealed partial class InviteView
    {
        /// <summary>How the invite window is placed: following the main window, or inside it in full screen.</summary>
        public enum WindowPin
        {
            FollowMainWindow = 0,
            FullScreen = 1,
        }

        private WindowBase _mainWindow;

        /// <summary>Sizes the window and puts it against the right side of the parent.</summary>
        public void Rightside(WindowBase parent, int width, int height)
        {
            _mainWindow = parent;
            double scale = parent.GetDpiForWindow() / 96.0;
            PointInt32 position = parent.AppWindow.Position;
            AppWindow.MoveAndResize(new RectInt32(position.X + parent.AppWindow.Size.Width, position.Y,
                (int)Math.Round(width * scale), (int)Math.Round(height * scale)));
        }

        public void SetCursor(WindowManager.WindowCursorType cursorType)
        {
            const int IDC_ARROW = 32512, IDC_SIZEWE = 32644;
            NativeHelper.SetCursorW(NativeHelper.LoadCursorW(IntPtr.Zero,
                cursorType == WindowManager.WindowCursorType.SizeWestEast ? IDC_SIZEWE : IDC_ARROW));
        }

        public void SetContentVisibility(Visibility visibility)
        {
            ParticipantListView.Visibility = visibility;
        }

        /// <summary>Shows the meeting's id and passcode under the title; nothing when there are none.</summary>
        public void SetVoipIdAndPasscode(string callInfo)
        {
            InviteViewTitleBarContent.Children.Clear();
            if (!string.IsNullOrEmpty(callInfo))
            {
                InviteViewTitleBarContent.Children.Add(new TextBlock { Text = callInfo, VerticalAlignment = VerticalAlignment.Center });
            }
        }

        /// <summary>While the user shares the screen, the meeting info is shown in this window.</summary>
        public void SetShareInfo(string callInfo, bool isShareHostView)
        {
            if (isShareHostView)
            {
                SetVoipIdAndPasscode(callInfo);
            }
        }

        public WindowPin GetWindowPin()
        {
            return _mainWindow != null && _mainWindow.CustomWindow.IsFullscreen() ? WindowPin.FullScreen : WindowPin.FollowMainWindow;
        }

        /// <summary>Shows the window beside the main window and keeps it there while the main window moves.</summary>
        public void ShowInterlockingWithMainWindow(WindowBase mainWindow)
        {
            _mainWindow = mainWindow;
            mainWindow.AppWindow.Changed += MainWindow_Changed;
            Closed += (s, e) => mainWindow.AppWindow.Changed -= MainWindow_Changed;
            this.Show();
            Activate();
        }

        private void MainWindow_Changed(AppWindow sender, AppWindowChangedEventArgs args)
        {
            if (args.DidPositionChange || args.DidSizeChange)
            {
                AppWindow.Move(new PointInt32(sender.Position.X + sender.Size.Width, sender.Position.Y));
            }
        }
    }
}
