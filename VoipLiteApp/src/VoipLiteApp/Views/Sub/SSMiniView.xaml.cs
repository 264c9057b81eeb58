/*
 * Code-behind for a page that only loads its XAML markup and keeps no state or handlers.
 */
using Voip.Services.VOIP;
using Voip.Views.Sub;
using Voip.Views.Sub.MediaScreen;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace VoipLiteApp.Views.Sub
{
    public sealed partial class SSMiniView : Page
    {
        public SSMiniView()
        {
            this.InitializeComponent();
        }
    }
}
