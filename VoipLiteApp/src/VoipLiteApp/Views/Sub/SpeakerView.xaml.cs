/*
 * Shows a speaker layout in which the main speaker view sits beside a clickable list of media
 * screens. The constructor sets the auto-switch label text, gets the SpeakerViewModel, starts
 * video, fills in the screen list, turns automatic switching on and connects the list's view model
 * and click handler. Clicking a call or share item turns automatic switching off and makes that
 * item's user the speaker. Navigating to the page refreshes the whiteboard snapshot while screen
 * share is in whiteboard mode. A ReleaseMediaScreenView message clears the registration, the
 * bindings, the list control and the cached view model.
 */
using Voip.Services.VOIP;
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
using Microsoft.UI.Xaml.Input;

namespace VoipLiteApp.Views.Sub
{
    public sealed partial class SpeakerView : Page
    {
        private ViewModelManager _viewModelManager = Ioc.Default.GetService<ViewModelManager>();

        internal SpeakerViewModel viewModel;

        public SpeakerView()
        {
            EventCenter.Register(this, HandleMessage, EventMessageType.ReleaseMediaScreenView);

            this.InitializeComponent();

            // The label text is looked up from resources by its uid.
            AutoSwitchTextBlock.Text = ResourceManager.GetValueByUid("v2_call_speaker_auto_switch_btn");

            viewModel = _viewModelManager.GetViewModel<SpeakerViewModel>();
            viewModel.StartVideo();

            List<IVideoScreen> screenList = _viewModelManager.GetViewModel<TitleViewModel>()?.GetMediaScreenList();
            viewModel.InitMediaScreenList(screenList);
            // Automatic switching starts on for each new page instance, and in this file only a
            // list click turns it off.
            viewModel.AutoSwitchChecked = true;
            MediaListView.ViewModel = viewModel.ListView;
            // The handler is stored in a property on MediaListView instead of being attached as a
            // XAML event.
            MediaListView.ItemClick = ListView_ItemClick;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            viewModel = _viewModelManager.GetViewModel<SpeakerViewModel>();
            viewModel.OnNavigatedTo();

            // The snapshot is refreshed on every navigation to the page, but only while the share
            // module reports whiteboard mode.
            if(VoipService.Instance.GetSShareModule().IsWhiteBoardMode())
            {
                WhiteBoardView.GetInstance().RefreshSnapShot();
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            viewModel = _viewModelManager.GetViewModel<SpeakerViewModel>();
            viewModel.OnNavigatedFrom();
        }

        private void Release()
        {
            EventCenter.Unregister(this, EventMessageType.ReleaseMediaScreenView);

            NavigationCacheMode = NavigationCacheMode.Disabled;
            // Stopping the compiled bindings keeps them from updating against a view model that is
            // about to be released.
            Bindings.StopTracking();

            MediaListView.Release();
            _viewModelManager.UnCacheViewModel(viewModel); viewModel = null;
        }

        private void HandleMessage(object a, EventCenterMessage message)
        {
            if (message.Type == VoipLiteApp.Services.EventCenter.EventMessageType.ReleaseMediaScreenView)
            {
                Release();
            }
        }

        private void ListView_ItemClick(object sender, ItemClickEventArgs e)
        {
            if(null == e)
            {
                return;
            }

            // Call items and share items are handled the same way: AutoSwitchChecked is cleared,
            // then the item's UserId is passed to UpdateSpeakerView. Clicked items of any other
            // type do nothing.
            CallVideoScreenViewModel item = e.ClickedItem as CallVideoScreenViewModel;
            if (null != item)
            {
                viewModel.AutoSwitchChecked = false;
                viewModel.UpdateSpeakerView(item.UserId);
                return;
            }

            ViewModels.ScreenShare.ShareVideoScreenViewModel shareItem = e.ClickedItem as ViewModels.ScreenShare.ShareVideoScreenViewModel;
            if (null != shareItem)
            {
                viewModel.AutoSwitchChecked = false;
                viewModel.UpdateSpeakerView(shareItem.UserId);
                return;
            }
        }

        private void SpeakerViewGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The null-conditional covers the time after Release has cleared viewModel, and it
            // forwards the grid's new width and height to the speaker view.
            viewModel?.SpeakerView.ListViewSizeChanged(e.NewSize.Width, e.NewSize.Height);
        }
    }
}
