using Microsoft.UI.Xaml;
using Windows.Graphics;
using WinUIEx;

namespace VoipLiteApp.Views.Main.Conference
{
    /// <summary>Where the invite window goes beside, or inside, the conference window.</summary>
    public sealed partial class ConferenceView
    {
        /// <summary>Whether the invite window is placed inside this window while it is full screen.</summary>
        private bool InPDFWindow;

        private bool __isFullScreen => FullscreenHnd.IsFullscreen();

        /// <summary>The invite window is as tall as this window, in device-independent pixels.</summary>
        private int GenerateInviteViewHeight(int inviteViewWidth)
        {
            return (int)Math.Round(AppWindow.Size.Height / (this.GetDpiForWindow() / 96.0));
        }

        /// <summary>Places the invite window on top, along the right edge inside this full-screen window.</summary>
        private void SetInvitePDFWindow()
        {
            var window = _windowMng.GetWindow<InviteView>();
            if (window == null)
            {
                return;
            }
            int width = (int)Math.Round(ContentConst.InviteViewWidth * this.GetDpiForWindow() / 96.0);
            PointInt32 position = AppWindow.Position;
            SizeInt32 size = AppWindow.Size;
            window.AppWindow.MoveAndResize(new RectInt32(position.X + size.Width - width, position.Y, width, size.Height));
            window.SetIsAlwaysOnTop(true);
            window.Activate();
            InPDFWindow = true;
        }
    }

    /// <summary>The invite content is hidden when the invite is opened from the screen-share view.</summary>
    public static class InviteViewContentVisibilityConverter
    {
        public static object Convert(object value, Type targetType, object parameter, string language)
        {
            return value is true ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
