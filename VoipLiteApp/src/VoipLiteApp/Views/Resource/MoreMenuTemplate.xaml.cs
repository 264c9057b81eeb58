/*
 * Code-behind for a resource template whose click handler opens a button's menu flyout, anchored
 * to the clicked control.
 */
using CommunityToolkit.WinUI.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels;
using VoipLiteUtilities;
using Windows.System;

namespace VoipLiteApp.Views.Resource
{
    public sealed partial class MoreMenuTemplate
    {

        public MoreMenuTemplate()
        {
            this.InitializeComponent();
        }


        private void MoreBtn_Click(object sender, RoutedEventArgs e)
        {
            var MoreBtn = sender as CButton;

            if (MoreBtn == null)
            {
                return;
            }

            // Finds the first Button below the CButton in the visual tree; the flyout is read from
            // that inner button.
            var moreBtn = MoreBtn.FindChild<Button>();
            if (moreBtn == null)
            {
                return;
            }

            // A missing button or a flyout that isn't a MenuFlyout ends the handler without
            // showing anything.
            var moreMenuFlyout = moreBtn.Flyout as MenuFlyout;
            if (moreMenuFlyout == null)
            {
                return;
            }

            // The menu is positioned against the outer CButton, not the inner button.
            moreMenuFlyout.ShowAt(MoreBtn);
        }
    }
}
