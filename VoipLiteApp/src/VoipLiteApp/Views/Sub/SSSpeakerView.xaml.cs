/*
 * Drives a speaker video page: the constructor takes the view model from the shared manager,
 * starts video and passes it the media screen list from the title view model. Navigating to the
 * page requests videos and starts rendering, and navigating away stops rendering. A
 * ReleaseMediaScreenView event tears the page down.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.ViewModels;
using VoipLiteApp.ViewModels.Media;

namespace VoipLiteApp.Views.Sub
{

    public sealed partial class SSSpeakerView : Page
    {
        internal SSSpeakerViewModel viewModel;

        private ViewModelManager _viewModelManager = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<ViewModelManager>();

        public SSSpeakerView()
        {
            EventCenter.Register(this, HandleMessage, EventMessageType.ReleaseMediaScreenView);

            InitializeComponent();

            this.viewModel = _viewModelManager.GetViewModel<SSSpeakerViewModel>();
            viewModel.StartVideo();

            // If the manager has no title view model, null is passed on as the screen list.
            List<IVideoScreen> mediaViews = _viewModelManager.GetViewModel<TitleViewModel>()?.GetMediaScreenList();
            this.viewModel.InitMediaScreenList(mediaViews);
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The field is fetched again from the manager on each navigation, so it uses whatever
            // instance the manager returns then.
            viewModel = _viewModelManager.GetViewModel<SSSpeakerViewModel>();

            viewModel.RequestVideos();
            viewModel.StartRender();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            viewModel = _viewModelManager.GetViewModel<SSSpeakerViewModel>();
            viewModel.StopRender();
        }

        private void Release()
        {
            EventCenter.Unregister(this, EventMessageType.ReleaseMediaScreenView);

            // With caching disabled, the frame builds a fresh page instead of reusing this one.
            NavigationCacheMode = NavigationCacheMode.Disabled;
            Bindings.StopTracking();

            // This runs before the field is cleared, because the field holds the instance to
            // uncache.
            _viewModelManager.UnCacheViewModel(viewModel);
            this.viewModel = null;
        }

        private void HandleMessage(object a, EventCenterMessage message)
        {
            if (message.Type == EventMessageType.ReleaseMediaScreenView)
            {
                Release();
            }
        }


        /// <summary>
        /// Gridのサイズが変更された時実行される。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [SuppressMessage("Style", "IDE0060:未使用のパラメーターを削除します", Justification = "<保留中>")]
        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Runs only while viewModel is set; a resize after Release is ignored.
            this.viewModel?.SpeakerView.ListViewSizeChanged(e.NewSize.Width, e.NewSize.Height);
        }
    }
}
