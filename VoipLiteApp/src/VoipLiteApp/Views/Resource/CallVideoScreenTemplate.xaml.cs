/*
 * Shows a floating user-name tooltip window while the pointer moves over a name text block in the
 * call video templates. The first move gets the WindowManager from the Ioc container and creates
 * the tooltip window, which stays in a field until its Closed event clears it. Each move then
 * finds the conference window, or else the single-call window, and converts the name panel's
 * bottom-left corner into screen pixels. The tooltip is then shown and moved to that point.
 * Leaving the name hides the tooltip but keeps the window.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using WinUIEx;
using Windows.Foundation;
using Windows.Graphics;
using System.Runtime.InteropServices.WindowsRuntime;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Views.Main;
using VoipLiteApp.Views.Main.Conference;
using VoipLiteApp.Views.Main.SingleCall;

namespace VoipLiteApp.Views.Resource
{
    public sealed partial class CallVideoScreenTemplate : ResourceDictionary
    {
        private UserNameToolTip? _userNameToolTip;
        private WindowManager? _windowMng;

        public CallVideoScreenTemplate()
        {
            this.InitializeComponent();
        }

        private void UserName_PointerMoved(object sender, PointerRoutedEventArgs e)
        {
            if (_userNameToolTip == null)
            {
                _windowMng = Ioc.Default.GetService<WindowManager>()!;
                _userNameToolTip = _windowMng!.Init<UserNameToolTip>();
                _userNameToolTip.Closed += UserNameToolTip_Closed;
            }

            // Any sender that is not a tagged TextBlock inside a StackPanel with a XamlRoot leaves
            // the tooltip untouched.
            if (sender is not TextBlock userName)
            {
                return;
            }

            if (userName.Tag is null)
            {
                return;
            }

            if (userName.Parent is not StackPanel textPanel)
            {
                return;
            }

            if (textPanel.XamlRoot is null)
            {
                return;
            }

            WindowBase? curWindow = _windowMng!.GetWindow<ConferenceView>();
            if (curWindow is null)
            {
                curWindow = _windowMng.GetWindow<SingleCallView>();
                if (curWindow?.AppWindow is null)
                {
                    return;
                }
            }

            var (titleHeight, borderThickness, _) = curWindow.CustomWindow.GetWindowBorderThickness();
            var windowX = curWindow.AppWindow.Position.X;
            var windowY = curWindow.AppWindow.Position.Y;
            // The side border offsets the position except in full screen, and the title-bar height
            // is added only when maximized.
            if (!curWindow.IsFullScreen)
            {
                windowX += borderThickness;
            }
            if (curWindow.IsMaximized)
            {
                windowY += titleHeight;
            }

            // Takes the point just below the panel, in window-content units, before scaling.
            var point = textPanel.TransformToVisual(curWindow.Content).TransformPoint(new Point(0, textPanel.ActualSize.Y));
            // For example, X 10 at scale 1.5 in a window at X 100 gives 115 pixels, before the
            // border offset.
            var posX = point.X * textPanel.XamlRoot.RasterizationScale + windowX;
            var posY = point.Y * textPanel.XamlRoot.RasterizationScale + windowY;

            // The tag's boxed long is passed to Show to pick the user.
            _userNameToolTip?.Show((long) userName.Tag);
            _userNameToolTip?.AppWindow?.Move(new PointInt32
            {
                X = (int) posX,
                Y = (int) posY
            });
        }

        private void UserNameToolTip_Closed(object sender, WindowEventArgs args)
        {
            if (_userNameToolTip != null)
            {
                _userNameToolTip.Closed -= UserNameToolTip_Closed;
                // Clearing the field lets the next pointer move create a new tooltip window.
                _userNameToolTip = null;
            }
        }

        private void UserName_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            DispatcherQueue.TryEnqueue(() => _userNameToolTip?.Hide());
        }
    }
}
