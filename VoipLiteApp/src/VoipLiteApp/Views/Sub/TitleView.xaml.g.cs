namespace VoipLiteApp.Views.Sub
{
    public sealed partial class TitleView : global::Microsoft.UI.Xaml.Controls.Page
    {
        internal global::VoipLiteApp.ViewModels.TitleViewModel viewModel;

        private VoipLiteApp.Services.ViewModelManager _viewModelManager = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Services.ViewModelManager>();
        private System.Collections.Generic.List<CommunityToolkit.WinUI.UI.Controls.UniformGrid> _screensPanel = new System.Collections.Generic.List<CommunityToolkit.WinUI.UI.Controls.UniformGrid>();

        public TitleView()
        {
            VoipLiteApp.Services.EventCenter.EventCenter.Register(this, (o, message) => HandleMessage(o, message), VoipLiteApp.Services.EventCenter.EventMessageType.ReleaseMediaScreenView);

            viewModel = _viewModelManager.GetViewModel<VoipLiteApp.ViewModels.TitleViewModel>();
            if (viewModel.UpdateLayoutRowAndCol == null)
            {
                viewModel.UpdateLayoutRowAndCol = UpdateLayoutRowAndCol;
            }

            this.InitializeComponent();
        }

        protected override void OnNavigatedTo(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            viewModel = _viewModelManager.GetViewModel<VoipLiteApp.ViewModels.TitleViewModel>();
            viewModel.OnNavigatedTo();
        }

        protected override void OnNavigatedFrom(Microsoft.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            viewModel = _viewModelManager.GetViewModel<VoipLiteApp.ViewModels.TitleViewModel>();
            viewModel.OnNavigatedFrom();
        }

        private void ScreensPanel_Loaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var panel = sender as CommunityToolkit.WinUI.UI.Controls.UniformGrid;
            if (_screensPanel.Contains(panel))
            {
                return;
            }

            this.Gallery.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);
            _screensPanel.Add(panel);
            VoipLiteUtilities.LogUtil.Logger.Write(VoipLiteUtilities.LogUtil.LogLevel.INFO, "ScreensPanel ready");

            if (viewModel != null)
            {
                viewModel.ColumnSpacing = _screensPanel[_screensPanel.Count - 1].ColumnSpacing;
                viewModel.RowSpacing = _screensPanel[_screensPanel.Count - 1].RowSpacing;
                viewModel.RefreshPageLayout();
            }
        }

        private void ScreensPanel_UnLoaded(object sender, Microsoft.UI.Xaml.RoutedEventArgs e)
        {
            var panel = sender as CommunityToolkit.WinUI.UI.Controls.UniformGrid;
            _screensPanel.Remove(panel);

            this.Gallery.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);
        }

        private void UpdateLayoutRowAndCol(int numRow, int numCol, int pageIdx)
        {
            if (_screensPanel.Count > pageIdx)
            {
                _screensPanel[pageIdx].Rows = numRow;
                _screensPanel[pageIdx].Columns = numCol;
            }
        }

        private void SelectedPipPagerIndexChanged(Microsoft.UI.Xaml.Controls.PipsPager sender, Microsoft.UI.Xaml.Controls.PipsPagerSelectedIndexChangedEventArgs args)
        {
            this.Gallery.Focus(Microsoft.UI.Xaml.FocusState.Programmatic);
        }

        private void Release()
        {
            VoipLiteApp.Services.EventCenter.EventCenter.Unregister(this, VoipLiteApp.Services.EventCenter.EventMessageType.ReleaseMediaScreenView);
            NavigationCacheMode = Microsoft.UI.Xaml.Navigation.NavigationCacheMode.Disabled;
            _viewModelManager.UnCacheViewModel(viewModel);
            viewModel = null;

            this.Bindings.StopTracking();
        }

        private void HandleMessage(object o, VoipLiteApp.Services.EventCenter.EventCenterMessage message)
		{
            if (message.Type == VoipLiteApp.Services.EventCenter.EventMessageType.ReleaseMediaScreenView)
            {
                Release();
            }
        }

        private void Grid_PointerWheelChanged(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void Gallery_SizeChanged(object sender, Microsoft.UI.Xaml.SizeChangedEventArgs e)
        {
            viewModel?.ContainerSizeChanged(e.NewSize.Width, e.NewSize.Height);
        }
    }
}
