/*
 * Wraps the profile of one participant, found in the participant data by the user number converted
 * to a string, for a name tooltip, and lets the caller release it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Models.Participant;

namespace VoipLiteApp.ViewModels
{
    public class UserNameToolTipViewModel : ObservableObject
    {
        private ProfileUserInfoViewModel _profileUser;
        private readonly ParticipantDataMgr _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>();

        public UserNameToolTipViewModel(long userID)
        {
            ProfileUser = new ProfileUserInfoViewModel(_participantDataMgr.GetProfileUserInfo(userID.ToString()), true, true);
        }
        public ProfileUserInfoViewModel ProfileUser
        {
            get => _profileUser;
            set => SetProperty(ref _profileUser, value);
        }

        /// <summary>
        /// Releases the profile view model and clears the reference. A second call finds null and
        /// only clears it again.
        /// </summary>
        public void Release()
        {
            if (ProfileUser != null)
            {
                ProfileUser.Release();
            }

            ProfileUser = null;
        }
    }
}
