/*
 * Holds one interpreter's profile and interpreted language pair for binding. The constructor
 * resolves the profile from live participant data, then from the locally stored profile, then from
 * a generated default, so ProfileUser is set once construction ends. The pair is stored as raw
 * codes and exposed again through InterpretedLanguagePairUI as display names looked up in
 * ChatRoomManager.
 */
using System;
using System.Reflection.Metadata;
using Microsoft.UI.Xaml;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.ViewModels;

namespace VoipLiteApp.ViewModels
{
    public class InterpreterDataViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        private ProfileUserInfoViewModel _profileUser = null;
        private int _interpreterIndex = 0;
        private Tuple<string, string> _interpretedLanguagePair = null;

        private readonly VoipLiteApp.Models.Participant.ParticipantDataMgr _participantDataMgr = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.Participant.ParticipantDataMgr>();
        private readonly VoipLiteApp.Models.Participant.ProfileManagerImpl _profileManagerImpl = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.Participant.ProfileManagerImpl>();
        private readonly VoipLiteApp.Models.ChatRoom.ChatRoomManager _chatRoomMgr = CommunityToolkit.Mvvm.DependencyInjection.Ioc.Default.GetService<VoipLiteApp.Models.ChatRoom.ChatRoomManager>();

        public ProfileUserInfoViewModel ProfileUser
        {
            get { return _profileUser; }
            set { SetProperty(ref _profileUser, value); }
        }

        public string Name
        {
            get { return _profileUser.Name; }
        }

        public int InterpreterIndex
        {
            get { return _interpreterIndex; }
            set { SetProperty(ref _interpreterIndex, value); }
        }

        /// <summary>
        /// Computed on each read from InterpretedLanguagePair, so it has no backing field and is
        /// refreshed only through the notification raised by that property's setter. A null pair
        /// yields two empty strings, so bindings always get a non-null tuple.
        /// </summary>
        public Tuple<string, string> InterpretedLanguagePairUI
        {
            get 
            {
                if ( InterpretedLanguagePair == null )
                    return new Tuple<string, string>("", "");

                // 일단, 리스트로 관리하지 않고, Item1과 Item2를 사용하도록 한다.
                return new Tuple<string, string>(_chatRoomMgr.GetAutoTranslateName(InterpretedLanguagePair.Item1), _chatRoomMgr.GetAutoTranslateName(InterpretedLanguagePair.Item2));
            }
        }

        public Tuple<string, string> InterpretedLanguagePair
        {
            get { return _interpretedLanguagePair; }
            set {
                SetProperty(ref _interpretedLanguagePair, value); 
                // Needed because InterpretedLanguagePairUI is derived; without this notification
                // the displayed names would stay as they were after the pair changes. It is raised
                // even when SetProperty found the value unchanged.
                OnPropertyChanged("InterpretedLanguagePairUI"); 
            }
        }


        public InterpreterDataViewModel(long userId)
        {
            InitProfileUserViewModel(userId);
        }

        /// <summary>
        /// Lookup order matters: participant data first, then LoadProfileLocal, then
        /// ProfileManagerImpl.CreateDefaultProfile, so a user absent from both stores still gets a
        /// view model.
        /// </summary>
        private void InitProfileUserViewModel(long userId)
        {
            ProfileUserInfo model = _participantDataMgr.FindProfileUserInfo(userId);
            if (model != null)
            {
                ProfileUser = new ProfileUserInfoViewModel(model);
            }
            else
            {
                ProfileUserInfo profileUserInfo = _profileManagerImpl.LoadProfileLocal(userId);
                if (profileUserInfo != null)
                {
                    ProfileUser = new ProfileUserInfoViewModel(profileUserInfo);
                }
                else
                {
                    ProfileUser = new ProfileUserInfoViewModel(ProfileManagerImpl.CreateDefaultProfile(userId));
                }
            }
          
        }

        /// <summary>
        /// Swaps in a bare view model built from the user number only, so it has no model
        /// subscription and none of the model-derived fields. The name, avatar letter visibility
        /// and photo are then set by hand.
        /// </summary>
        public void SetProfileUnable()
        {
            ProfileUser = new ProfileUserInfoViewModel(ProfileUser.Model.UserNo);
            ProfileUser.Name = ResourceManager.GetValueByUid("interpreter_unable_verify_info");
            ProfileUser.AvatarLetterVisibility = Visibility.Visible;
            ProfileUser.PhotoPath = System.IO.Path.GetFullPath("Assets/profile_50_friend.png");
        }
    }
}
