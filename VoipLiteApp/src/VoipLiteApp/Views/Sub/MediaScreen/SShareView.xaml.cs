/*
 * Hosts the screen-share video page. The constructor registers for the release message, takes the
 * shared SShareViewModel from the view model manager, starts its video and gives it the media
 * screen list from the title view model. Navigation events are forwarded to the view model. A
 * ReleaseMediaScreenView message runs Release, which tears the page's bindings and cached view
 * model down.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.ViewModels;
using VoipLiteApp.ViewModels.Media;

namespace VoipLiteApp.Views.Sub.MediaScreen
{
    public sealed partial class SShareView : Page
    {
        /// <summary>
        /// subview ViewModel 클래스
        /// </summary>
        private SShareViewModel? _viewModel = null;

        /// <summary>
        /// Resolved once from the app-wide service container; the page gets and gives up its view
        /// model through this manager rather than creating one.
        /// </summary>
        private readonly ViewModelManager _viewModelManager = Ioc.Default.GetService<ViewModelManager>();

        public SShareView()
        {
            // Registered before InitializeComponent so the release message is handled for the
            // page's whole life; Release removes this registration.
            VoipLiteApp.Services.EventCenter.EventCenter.Register(this, HandleMessage, EventMessageType.ReleaseMediaScreenView);
            this.InitializeComponent();
            _viewModel = _viewModelManager.GetViewModel<SShareViewModel>();
            _viewModel.StartVideo();

            // If no TitleViewModel is returned, the null-conditional yields null and that null is
            // passed on as the list.
            var mediaScreenList = _viewModelManager.GetViewModel<TitleViewModel>()?.GetMediaScreenList();
            _viewModel.InitMediaScreenList(mediaScreenList);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Fetched again on each navigation instead of relying on the field, which Release sets
            // to null.
            _viewModel = _viewModelManager.GetViewModel<SShareViewModel>();
            _viewModel.OnNavigatedTo();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            _viewModel = _viewModelManager.GetViewModel<SShareViewModel>();
            _viewModel.OnNavigatedFrom();
        }

        private void Release()
        {
            VoipLiteApp.Services.EventCenter.EventCenter.Unregister(this, EventMessageType.ReleaseMediaScreenView);

            // 화면이 언로드되어 사라질 때 호출됨
            NavigationCacheMode = Microsoft.UI.Xaml.Navigation.NavigationCacheMode.Disabled;
            Bindings.StopTracking();
            // Removes the view model from the manager's cache, then clears the field so the size
            // handlers below skip their calls.
            _viewModelManager.UnCacheViewModel(_viewModel);
            _viewModel = null!;
        }

        /// <summary>
        /// Only the release message type is acted on; any other type falls through the switch
        /// without effect.
        /// </summary>
        private void HandleMessage(object _, EventCenterMessage message)
        {
            switch (message.Type)
            {
                case EventMessageType.ReleaseMediaScreenView:
                    Release();
                    break;
            }
        }


        private void MainScreen_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The null-conditional means size changes arriving after Release are ignored.
            _viewModel?.MainViewSizeChanged(e.NewSize.Width, e.NewSize.Height);
        }

        private void SubVideoGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _viewModel?.SubViewSizeChanged(e.NewSize.Width, e.NewSize.Height);
        }

    }
}
