/*
 * Decides whether a participant row shows its extra mute buttons: they stay visible while the
 * pointer is over the row or the row's more menu is open. Menu state arrives through
 * PropertyChanged on the wrapped user-data view model, and the view calls the two pointer handlers
 * directly. Each side records its own flag, so when one condition ends the other still decides
 * visibility. Release must be called to detach the handler and release the inner view model.
 */
using VoipLiteApp.Models.Participant;
using Microsoft.UI.Xaml.Input;

namespace VoipLiteApp.ViewModels
{
    public class ParticipantItemViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        private bool _isMoreMenuOpened;
        private bool _isPointerEntered;
        private UserDataViewModel _userDataViewModel;
        public UserDataViewModel UserDataVM
        {
            get => _userDataViewModel;
            // The handler is detached from the old instance before the new one is stored, so a
            // replaced view model no longer drives this item. PropertyChanged is raised between
            // the detach and the attach.
            set
            {
                if (_userDataViewModel != null)
                {
                    _userDataViewModel.PropertyChanged -= UserDataVM_PropertyChanged;
                }

                _userDataViewModel = value;
                OnPropertyChanged();

                if (_userDataViewModel != null)
                {
                    _userDataViewModel.PropertyChanged += UserDataVM_PropertyChanged;
                }
            }
        }

        private bool _isShowMoreMuteButtons;
        public bool IsShowMoreMuteButtons
        {
            get { return _isShowMoreMuteButtons; }
            set { SetProperty(ref _isShowMoreMuteButtons, value); }
        }

        public string Name => UserDataVM.ProfileUserInfo.Name;
        public bool IsCNoteBot => UserDataVM.IsCNoteBot;

        public ParticipantItemViewModel(UserData userData)
        {
            UserDataVM = new UserDataViewModel(userData);
        }

        /// <summary>
        /// UserDataVM is always set by the constructor, so Release can dereference it directly.
        /// </summary>
        public void Release()
        {
            UserDataVM.PropertyChanged -= UserDataVM_PropertyChanged;
            UserDataVM.Release();
        }

        private void UserDataVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UserDataViewModel vm = sender as UserDataViewModel;
            if (vm != null)
            {
                if (e.PropertyName == nameof(UserDataViewModel.MoreMenuState))
                {
                    OnMoreMenuStateChanged(vm.MoreMenuState);
                }
            }
        }

        /// <summary>
        /// Example: the menu closes while the pointer is still over the row, so _isPointerEntered
        /// is true and the buttons stay shown.
        /// </summary>
        private void OnMoreMenuStateChanged(MoreMenuViewModel.EState state)
        {
            if (state == MoreMenuViewModel.EState.Opened)
            {
                IsShowMoreMuteButtons = true;
                _isMoreMenuOpened = true;
            }
            else
            {
                IsShowMoreMuteButtons = _isPointerEntered;
                _isMoreMenuOpened = false;
            }
        }

        /// <summary>
        /// Shows the buttons at once and records the hover, so a later menu close keeps them
        /// visible.
        /// </summary>
        public void ParticipantItem_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            IsShowMoreMuteButtons = true;
            _isPointerEntered = true;
        }

        public void ParticipantItem_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            // Hide more mute buttons unless the menu is opened
            IsShowMoreMuteButtons = _isMoreMenuOpened;
            _isPointerEntered = false;
        }
    }
}
