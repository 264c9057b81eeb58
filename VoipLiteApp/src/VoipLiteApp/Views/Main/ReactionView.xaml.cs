/*
 * Hosts the reaction view model in a dark, non-maximizable, non-minimizable window whose
 * resizability and size the view model sets through two callbacks. Closing from the title bar
 * hides and then closes the window, and the Closed handler releases the view model, detaches the
 * drag area and stops binding tracking. On content load the view model is notified, and only the
 * share host view centers and activates the window.
 */
using WinUIEx;

namespace VoipLiteApp.Views.Main
{
    public sealed partial class ReactionView : global::VoipLiteApp.Views.Main.WindowBase
    {
        internal VoipLiteApp.ViewModels.ReactionViewModel ViewModel = new VoipLiteApp.ViewModels.ReactionViewModel();
        private readonly TransparentDragControl.TransparentDrag _dragArea = new TransparentDragControl.TransparentDrag();

        public ReactionView() : base(Microsoft.UI.Xaml.ElementTheme.Dark)
        {
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
            this.InitializeComponent();
            base.Title = VoipLiteApp.Services.ResourceManager.GetValueByUid("lab_voip_reaction_title");
            this.TitleBar.Initialize(this, _dragArea, Microsoft.UI.Xaml.ElementTheme.Dark);
            this.TitleBar.SetCloseAction(() => {
                this.Hide();
                Close();
            });
            Closed += WindowClosed;

            ViewModel.SetWindowResizableAction = isResizable =>
            {
                IsResizable = isResizable;
            };
            ViewModel.SetWindowSizeAction = (width, height) =>
            {
                // Each minimum is set equal to its size, so the window cannot be shrunk below what
                // the view model requested.
                MinWidth = width;
                Width = width;
                MinHeight = height;
                Height = height;
            };
        }

        private void WindowClosed(object sender, Microsoft.UI.Xaml.WindowEventArgs args)
        {
            ViewModel.Release();
            // Pairs with the drag area handed to the title bar in the constructor.
            _dragArea.Dettach();

            Bindings.StopTracking();
        }

        private void WindowContentLoaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            ViewModel.WindowContentLoaded();

            // Share window에서만
            if (SSMediaViewUtils.IsShareHostMediaView())
            {
                CenterScreen();
                Activate();
            }
        }
    }
}
