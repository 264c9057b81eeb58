/*
 * Hosts the media area as a frame that switches between six page types on request.
 * MediaSwitchViewMessage messages registered through MessageManager are handled by handing the
 * switch to the dispatcher queue service. Each Show method then compares the requested type with
 * _currentView and navigates, without a transition animation, only when the two differ. The
 * constructor starts on TitleView. Release drops every registration for this control and then
 * sends a ReleaseMediaScreenView event through MessageManager.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;
using System;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Views.Sub.MediaScreen;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Views.Sub
{
    public sealed partial class MediaSwitchView : UserControl
    {
        private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        /// <summary>
        /// Type of the page currently shown. Repeated requests for the same type skip navigation
        /// because they are compared against this field.
        /// </summary>
        private MediaViewType _currentView;

        public MediaSwitchView()
        {
            this.InitializeComponent();
            MessageManager.Register<MediaSwitchViewMessage>(this, HandleMessage);

            //Default
            _currentView = MediaViewType.TitleView;
            // _currentView is set before this first navigation, so a TitleView message that
            // arrives while the title page is still shown is ignored. This navigation uses the
            // default transition, unlike the switches below.
            MediaView.Navigate(typeof(TitleView));
        }

        /// <summary>
        /// Every Show method follows the same pattern: return if the page is already shown, record
        /// the new type, navigate with SuppressNavigationTransitionInfo so the page swaps without
        /// animation, then log the switch.
        /// </summary>
        private void ShowTitleView()
        {
            if (_currentView == MediaViewType.TitleView)
            {
                return;
            }
            _currentView = MediaViewType.TitleView;
            MediaView.Navigate(typeof(TitleView), null, new SuppressNavigationTransitionInfo());
            Logger.Write(LogUtil.LogLevel.INFO, "Switch to title view");
        }

        private void ShowSpeakerView()
        {
            if (_currentView == MediaViewType.SpeakerView)
            {
                return;
            }
            _currentView = MediaViewType.SpeakerView;
            MediaView.Navigate(typeof(SpeakerView), null, new SuppressNavigationTransitionInfo());
            Logger.Write(LogUtil.LogLevel.INFO, "Switch to speaker view");
        }

        private void ShowSShareView()
        {
            if (_currentView == MediaViewType.SShareView)
            {
                return;
            }
            _currentView = MediaViewType.SShareView;
            MediaView.Navigate(typeof(SShareView), null, new SuppressNavigationTransitionInfo());
            Logger.Write(LogUtil.LogLevel.INFO, "Switch to sshare view");
        }

        private void ShowListLayout()
        {
            if (_currentView == MediaViewType.ListLayout)
            {
                return;
            }
            _currentView = MediaViewType.ListLayout;
            MediaView.Navigate(typeof(Sub.SSListView), null, new SuppressNavigationTransitionInfo());
            Logger.Write(LogUtil.LogLevel.INFO, "Switch to mini list view");
        }

        private void ShowSpeakerLayout()
        {
            if (_currentView == MediaViewType.SpeakerLayout)
            {
                return;
            }
            _currentView = MediaViewType.SpeakerLayout;
            MediaView.Navigate(typeof(Sub.SSSpeakerView), null, new SuppressNavigationTransitionInfo());
            Logger.Write(LogUtil.LogLevel.INFO, "Switch to mini speaker view");
        }

        private void MiniLayout()
        {
            if (_currentView == MediaViewType.MiniLayout)
            {
                return;
            }
            _currentView = MediaViewType.MiniLayout;
            MediaView.Navigate(typeof(Sub.SSMiniView), null, new SuppressNavigationTransitionInfo());
            Logger.Write(LogUtil.LogLevel.INFO, "Switch to single mini view");
        }

        private void HandleMessage(object recipient, MediaSwitchViewMessage message)
        {
            // The switch is handed to the dispatcher queue service, so the frame and _currentView
            // are updated through it rather than on the sender's thread.
            _dispatcherQueue.RunOnUIThread(() =>
            {
                switch (message.Type)
                {
                    case MediaViewType.TitleView:
                        ShowTitleView();
                        break;
                    case MediaViewType.SpeakerView:
                        ShowSpeakerView();
                        break;
                    case MediaViewType.SShareView:
                        ShowSShareView();
                        break;
                    case MediaViewType.ListLayout:
                        ShowListLayout();
                        break;
                    case MediaViewType.SpeakerLayout:
                        ShowSpeakerLayout();
                        break;
                    case MediaViewType.MiniLayout:
                        MiniLayout();
                        break;
                    // Unknown types leave the current page unchanged.
                    default:
                        break;
                }
            }, DispatcherQueuePriority.Normal);
        }

        private void Release(object sender, RoutedEventArgs e)
        {
            // Unregistering first means no further switch messages reach this control. The release
            // event is then sent on the calling thread with an empty payload.
            MessageManager.UnregisterAll(this);
            MessageManager.SendOnCurrentThread(new EventCenterMessage(EventMessageType.ReleaseMediaScreenView, ""));
        }
    }
}
