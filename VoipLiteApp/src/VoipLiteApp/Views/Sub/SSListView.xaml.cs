/*
 * Shows the screen-share list page by linking an SSListViewModel from the ViewModelManager to the
 * MediaListView control. The constructor registers for the ReleaseMediaScreenView message, starts
 * video and fills the view model with the title view model's media screen list. The navigation
 * overrides fetch the view model from the manager again and pass each event on to it. A release
 * message unregisters the page, turns off page caching, releases the list control and removes the
 * view model from the manager's cache.
 */
using Voip.Services.VOIP;
using Voip.Views.Sub;
using Voip.Views.Sub.MediaScreen;
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.ViewModels.Media;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace VoipLiteApp.Views.Sub
{
    public sealed partial class SSListView : Page
    {
        private ViewModelManager _viewModelManager = Ioc.Default.GetService<ViewModelManager>();

        internal SSListViewModel viewModel;

        public SSListView()
        {
            // This registration stays in place until Release removes it, and HandleMessage is the
            // only path that reaches Release.
            EventCenter.Register(this, HandleMessage, EventMessageType.ReleaseMediaScreenView);
            this.InitializeComponent();

            viewModel = _viewModelManager.GetViewModel<SSListViewModel>();
            viewModel.StartVideo();

            // If no TitleViewModel is returned, the null-conditional yields null, and that null
            // goes straight to InitMediaScreenList.
            List<IVideoScreen> screenList = _viewModelManager.GetViewModel<TitleViewModel>()?.GetMediaScreenList();
            viewModel.InitMediaScreenList(screenList);

            MediaListView.ViewModel = viewModel.ListView;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The view model is fetched again here instead of reusing the field, because Release
            // may have set the field to null.
            viewModel = _viewModelManager.GetViewModel<SSListViewModel>();
            viewModel.OnNavigatedTo();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            viewModel = _viewModelManager.GetViewModel<SSListViewModel>();
            viewModel.OnNavigatedFrom();
        }

        private void Release()
        {
            EventCenter.Unregister(this, EventMessageType.ReleaseMediaScreenView);

            // With caching disabled, the frame builds a new page instance on later navigation
            // instead of reusing this one.
            NavigationCacheMode = NavigationCacheMode.Disabled;

            MediaListView.Release();
            _viewModelManager.UnCacheViewModel(viewModel); viewModel = null;
        }

        private void HandleMessage(object a, EventCenterMessage message)
        {
            // Only ReleaseMediaScreenView starts cleanup, and any other message type is ignored.
            if (message.Type == VoipLiteApp.Services.EventCenter.EventMessageType.ReleaseMediaScreenView)
            {
                Release();
            }
        }
    }
}
