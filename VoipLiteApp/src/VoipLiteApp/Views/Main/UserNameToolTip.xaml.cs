/*
 * Shows a floating window with a user's avatar, name, logo and description, taken from a view
 * model created for one user id. Show rebuilds the view model only when the id changes. It
 * subscribes to the profile's PropertyChanged event and fills the controls. Then a background task
 * waits for the Loaded signal before showing the window, without activating it, on the UI thread.
 * Property changes update only the affected control. Closing releases the view model and resets
 * the id and loaded flag, so the next Show builds everything again.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Foundation.Collections;
using static WinUIEx.WindowExtensions;
using VoipLiteApp.Models;
using System.ComponentModel;
using VoipLiteApp.ViewModels;
using Microsoft.UI.Dispatching;
using System.Threading.Tasks;
using System.Threading;

namespace VoipLiteApp.Views.Main
{
    public sealed partial class UserNameToolTip : WindowBase
    {
        /// <summary>
        /// Guards _isLoaded: the Loaded handler pulses it and Show's background task waits on it.
        /// </summary>
        private object _syncLock = new object();
        bool _isLoaded = false;
        /// <summary>
        /// 0 means no user is loaded; it is reset on close, so the next Show always rebuilds.
        /// </summary>
        private long _userId = 0;
        private UserNameToolTipViewModel _viewModel;
        public UserNameToolTip():base(Microsoft.UI.Xaml.ElementTheme.Dark)
        {
            base.Title = WindowViewUtil.GetDefaultWindowTitle();
            this.InitializeComponent();
            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
            CustomWindow.IsBorderless = true;
        }

        private void UpdateUserProfile(ProfileUserInfoViewModel profile)
        {
            // A null profile leaves every control unchanged.
            if (profile is null)
            {
                return;
            }

            AvatarEllipse.Fill = new SolidColorBrush(profile.BrushAvatar);
            // The photo brush is replaced only when the file exists; otherwise the previous fill
            // stays. The image is decoded at 100x100 here.
            if (File.Exists(profile.PhotoPath))
            {
                ImageBrush imageBrush = new ImageBrush() 
                { 
                    ImageSource = new BitmapImage(new Uri(profile.PhotoPath, UriKind.Absolute)) 
                    { 
                        DecodePixelWidth = 100, 
                        DecodePixelHeight = 100 
                    }
                };
                AvatarPhoto.Fill = imageBrush;
            }

            AvatarPhoto.Visibility = profile.AvatarPhotoVisibility;
            AvatarTextBlock.Text = profile.AvatarLetter.ToString();
            AvatarEllipse.Visibility = profile.AvatarLetterVisibility;
            AvatarTextBlock.Visibility = profile.AvatarLetterVisibility;

            NameTextBlock.Text = profile.Name;
            LineLogo.Visibility = profile.LineLogoVisibility;
            UpdateDescriptionText(profile.Description);

            // 動態調整個人名稱的截斷
            UpdateNameTextTrim();
        }

        /// <summary>
        /// Calling again with the same id skips the rebuild and only shows the window again.
        /// </summary>
        public void Show(long userId)
        {
            // 判斷
            if (userId != _userId)
            {
                // Unsubscribes from the old profile and releases it before the new view model
                // replaces it.
                ReleaseVM();
                _viewModel = new UserNameToolTipViewModel(userId);
                _userId = userId;

                var profile = _viewModel.ProfileUser;
                if (profile != null)
                {
                    _viewModel.ProfileUser.PropertyChanged += ProfileUser_PropertyChanged;
                    UpdateUserProfile(_viewModel.ProfileUser);
                }
            }

            // The wait happens off the UI thread because the Loaded pulse comes from the UI
            // thread.
            Task.Run(() =>
            {
                lock (_syncLock)
                {
                    if (!_isLoaded)
                    {
                        System.Threading.Monitor.Wait(_syncLock);
                    }
                }

                base.DispatcherQueue.TryEnqueue(() =>
                {
                    // The window is topmost only while the share-host media view condition holds;
                    // this is checked again on every Show.
                    IsAlwaysOnTop = SSMediaViewUtils.IsShareHostMediaView();
                    this.AppWindow?.Show(false);
                });
            });
        }

        private void UserNameToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            lock (_syncLock)
            {
                _isLoaded = true;
                System.Threading.Monitor.PulseAll(_syncLock);
            }
        }

        /// <summary>
        /// Each case string must match a view model property name; other names are ignored. Photos
        /// are decoded at 200x200 here.
        /// </summary>
        private void ProfileUser_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = sender as ProfileUserInfoViewModel;
            if (viewModel is not null)
            {
                switch (e.PropertyName)
                {
                    case "BrushAvatar":
                        AvatarEllipse.Fill = new SolidColorBrush(viewModel.BrushAvatar);
                        break;
                    case "PhotoPath":
                        {
                            if (File.Exists(viewModel.PhotoPath))
                            {
                                ImageBrush imageBrush = new ImageBrush()
                                {
                                    ImageSource = new BitmapImage(new Uri(viewModel.PhotoPath, UriKind.Absolute))
                                    {
                                        DecodePixelWidth = 200,
                                        DecodePixelHeight = 200
                                    }
                                };
                                AvatarPhoto.Fill = imageBrush;
                            }
                            break;
                        }
                    case "AvatarLetter":
                        AvatarTextBlock.Text = viewModel.AvatarLetter.ToString();
                        break;
                    case "AvatarLetterVisibility":
                        AvatarTextBlock.Visibility = viewModel.AvatarLetterVisibility;
                        AvatarEllipse.Visibility = viewModel.AvatarLetterVisibility;
                        break;
                    case "AvatarPhotoVisibility":
                        AvatarPhoto.Visibility = viewModel.AvatarPhotoVisibility;
                        break;
                    case "LineLogoVisibility":
                        LineLogo.Visibility = viewModel.LineLogoVisibility;
                        // The logo's visibility changes how much width the name may take.
                        UpdateNameTextTrim();
                        break;
                    case "Name":
                        NameTextBlock.Text = viewModel.Name;
                        break;
                    case "Description":
                        UpdateDescriptionText(viewModel.Description);
                        break;
                }
            }
        }

        private void UserNameToolTip_Closed(object sender, WindowEventArgs args)
        {
            ReleaseVM();
            // With the flag cleared, the next Show waits for a new Loaded signal before showing.
            _isLoaded = false;
            _userId = 0;
        }

        /// <summary>
        /// Does nothing when there is no view model; otherwise it unsubscribes before releasing, so
        /// no handler stays attached.
        /// </summary>
        private void ReleaseVM()
        {
            if (_viewModel != null)
            {
                if (_viewModel.ProfileUser != null)
                {
                    _viewModel.ProfileUser.PropertyChanged -= ProfileUser_PropertyChanged;
                }
                _viewModel.Release();
                _viewModel = null;
            }
        }

        private void UpdateNameTextTrim()
        {
            if (LineLogo.Visibility == Visibility.Visible)
            {
                // 180 is the total width for name and logo; for example, a logo width of 20 with a
                // right margin of 4 leaves 156.
                NameTextBlock.MaxWidth = 180 - (LineLogo.Width + LineLogo.Margin.Right);
            }
            else
            {
                NameTextBlock.MaxWidth = 180;
            }
        }

        private void UpdateDescriptionText(string description)
        {
            // A null or empty description collapses the text block and leaves its previous text in
            // place.
            if (string.IsNullOrEmpty(description))
            {
                DescriptionTextBlock.Visibility = Visibility.Collapsed;
            }
            else
            {
                DescriptionTextBlock.Text = description;
                DescriptionTextBlock.Visibility = Visibility.Visible;
            }
        }
    }
}
