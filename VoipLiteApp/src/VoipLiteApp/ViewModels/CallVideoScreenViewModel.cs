/*
 * Drives one participant tile in a video call by binding to that user's UserData in
 * ParticipantDataMgr and mirroring its pin, video and mic flags onto the screen. When no entry
 * exists yet, a placeholder UserData is used and the screen listens to UserDictChanged until an
 * Add brings the real entry, which then replaces the placeholder. When UserId equals
 * AppUtilities.GetWriterNo(), video and mic come from voipInfo and are echoed to the toolbar
 * unless this is the preview window. Release must be called to detach both event subscriptions.
 */
namespace VoipLiteApp.ViewModels;

using VoipAppUtilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services.Messages;
using CommunityToolkit.Mvvm.DependencyInjection;

using VoipLiteUtilities.Models;
using VoipLiteUtilities;
using VoipLiteApp.ViewModels.Media;
using VoipLiteApp.Services;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;

/// <summary>
/// The screen of the user model for a video call.
/// </summary>
public class CallVideoScreenViewModel : VideoScreenViewModel
{
    private UserDataViewModel _userDataViewModel;
    private bool _isPreviewWindow;
    /// <summary>
    /// This flag and _isPointerEntered together decide the more/mute buttons: each handler checks
    /// the other flag before collapsing them.
    /// </summary>
    private bool _isMoreMenuOpened;
    private bool _isPointerEntered;

    /// <summary>
    /// Border radius of the videoscreen
    /// </summary>
    private double _cornerRadius = default;
    public double CornerRadius
    {
        get => _cornerRadius;
        set => SetProperty(ref _cornerRadius, value);
    }
    /// <summary>
    /// Visibility of the screen more and mute button
    /// </summary>
    private Visibility _moreMuteButtonsVisibility = Visibility.Collapsed;
    private readonly ParticipantDataMgr? _participantDataMgr;
    public CallVideoScreenViewModel(string userId, bool isPreviewWindow = false) : base(userId)
    {
        // Resolved before Init runs, because Init reads UserDataDict from it straight away.
        _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
        Init(userId, isPreviewWindow);
    }

    /// <summary>
    /// Create a video screen from a video frame.
    /// </summary>
    /// <param name="video">Video frame.</param>
    public CallVideoScreenViewModel(IVideoScreen video) : base(video)
    {
        _participantDataMgr = Ioc.Default.GetService<ParticipantDataMgr>()!;
        Init(video.UserId, false);
    }

    private void Init(string userId, bool isPreviewWindow)
    {
        IsPreviewWindow = isPreviewWindow;
        // Check if exist
        var key = _participantDataMgr.UserDataDict.Keys.FirstOrDefault(x => x.Item1 == userId);
        if (key != null)
        {
            _participantDataMgr.UserDataDict.TryGetValue(key, out UserData? data);
            // Going through the UserDataVM setter also hooks OnUserPropertyChanged on the new view
            // model.
            UserDataVM = new UserDataViewModel(data);
            UpdateStatus();
        }
        else
        {
            UserDataVM = new UserDataViewModel(new UserData(userId));
            // Subscribes only when the entry is missing; AddUserData unsubscribes once the real
            // entry arrives.
            _participantDataMgr.UserDictChanged += OnUserDictChanged;
        }
        ViewType = VideoViewType.VideoCall;
        if (isPreviewWindow)
        {
            // Preview tiles get square corners, and call tiles get a radius of 4.
            CornerRadius = 0;
        }
        else
        {
            CornerRadius = 4;
        }
    }

    private void UpdateStatus()
    {
        IsCNoteBot = UserDataVM.IsCNoteBot;
        var isMe = UserId == AppUtilities.GetWriterNo();

        // For the GetWriterNo user, camera and mic state are read from voipInfo instead of the
        // participant data.
        IsVideoOn = isMe ? voipInfo.IsVideoOn : UserDataVM.IsVideoOn;
        IsMicOn = isMe ? voipInfo.IsMicOn : UserDataVM.IsMicOn;
        IsPin = UserDataVM.IsPin;
        if (!IsPreviewWindow && isMe)
        {
            // Sent only for the GetWriterNo tile outside the preview, passing the current camera,
            // mic and speaker values in ValueMessage.
            MessageManager.SendOnCurrentThread(new ToolbarViewMessage { Type = ToolbarViewMessage.MessageType.ToggleCameraReturn, ObjectMessage = true, ValueMessage = IsVideoOn });
            MessageManager.SendOnCurrentThread(new ToolbarViewMessage { Type = ToolbarViewMessage.MessageType.ToggleMicReturn, ObjectMessage = true, ValueMessage = IsMicOn });
            MessageManager.SendOnCurrentThread(new ToolbarViewMessage { Type = ToolbarViewMessage.MessageType.ToggleSpeakerReturn, ObjectMessage = true, ValueMessage = voipInfo.IsSpeakerOn });
        }
    }

    /// <summary>
    /// Forwards only IsPin, IsVideoOn, IsMicOn and MoreMenuState; any other property change is
    /// ignored.
    /// </summary>
    private void OnUserPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        UserDataViewModel? vm = sender as UserDataViewModel;
        if (vm == null)
        {
            return;
        }
        if (e.PropertyName == nameof(UserDataVM.IsPin))
        {
            IsPin = vm.IsPin;
            return;
        }
        if (e.PropertyName == nameof(UserDataVM.IsVideoOn))
        {
            IsVideoOn = vm.IsVideoOn;
            return;
        }
        if (e.PropertyName == nameof(UserDataVM.IsMicOn))
        {
            IsMicOn = vm.IsMicOn;
            return;
        }
        if (e.PropertyName == nameof(UserDataVM.MoreMenuState))
        {
            OnMoreMenuStateChanged(vm.MoreMenuState);
            return;
        }
    }

    private void OnMoreMenuStateChanged(MoreMenuViewModel.EState state)
    {
        if (state == MoreMenuViewModel.EState.Opened)
        {
            MoreMuteButtonsVisibility = Visibility.Visible;
            _isMoreMenuOpened = true;
        }
        else
        {
            // When the menu closes while the pointer is still over the tile, _isPointerEntered is
            // true, so the buttons stay visible.
            MoreMuteButtonsVisibility = _isPointerEntered ? Visibility.Visible : Visibility.Collapsed;
            _isMoreMenuOpened = false;
        }
    }

    public void ScreenPanel_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        MoreMuteButtonsVisibility = Visibility.Visible;
        _isPointerEntered = true;
    }

    public void ScreenPanel_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        // When the pointer leaves while the more menu is open, the buttons stay visible until
        // OnMoreMenuStateChanged closes them.
        MoreMuteButtonsVisibility = _isMoreMenuOpened ?
            Visibility.Visible : Visibility.Collapsed;
        _isPointerEntered = false;
    }

    public override void Release()
    {
        // Removing a handler that was never added has no effect, so this is fine when Init found
        // the entry right away.
        _participantDataMgr.UserDictChanged -= OnUserDictChanged;
        // Detached before Release so the released view model can no longer push changes into this
        // screen.
        UserDataVM.PropertyChanged -= OnUserPropertyChanged;
        UserDataVM.Release();
        base.Release();
    }

    /// <summary>
    /// Get/ Set IsPreviewWindow of this CallVideoScreen
    /// </summary>
    public bool IsPreviewWindow
    {
        get => _isPreviewWindow;
        set => SetProperty(ref _isPreviewWindow, value);
    }

    /// <summary>
    /// Get/ Set visibility of more and mute button
    /// </summary>
    public Visibility MoreMuteButtonsVisibility
    {
        get => _moreMuteButtonsVisibility;
        set => SetProperty(ref _moreMuteButtonsVisibility, value);
    }

    /// <summary>
    /// Get/ Set UserDataViewModel of this CallVideoScreen
    /// </summary>
    public UserDataViewModel UserDataVM
    {
        get => _userDataViewModel;
        set
        {
            // Moves the PropertyChanged handler from the old view model to the new one, so only
            // the current one drives this screen; the old one is not released here.
            if (_userDataViewModel != null)
            {
                _userDataViewModel.PropertyChanged -= OnUserPropertyChanged;
            }
            _userDataViewModel = value;
            OnPropertyChanged();
            if (_userDataViewModel != null)
            {
                _userDataViewModel.PropertyChanged += OnUserPropertyChanged;
            }
        }
    }
    private void AddUserData(List<Tuple<string, VoipType>> listKey)
    {
        foreach (var key in listKey)
        {
            // Matches on user id only, in the same way as the key lookup in Init.
            if (UserDataVM.UserId == key.Item1)
            {
                if (_participantDataMgr.UserDataDict.TryGetValue(key, out UserData? data))
                {
                    // The placeholder view model is released explicitly, because the UserDataVM
                    // setter only unhooks it.
                    UserDataVM.Release();
                    UserDataVM = new UserDataViewModel(data);
                    // Re-reads all flags from the new data, because the placeholder's values may
                    // be stale.
                    UpdateStatus();
                    _participantDataMgr.UserDictChanged -= OnUserDictChanged;
                    // Stops after the first matching key, once the handler is detached.
                    break;
                }
            }
        }
    }
    private void OnUserDictChanged(List<Tuple<string, VoipType>> listKey, System.Collections.Specialized.NotifyCollectionChangedAction action, object sender)
    {
        // The work is posted to the UI thread because it replaces UserDataVM and sets bound
        // properties.
        _dispatcherQueue.RunOnUIThread(() =>
        {
            switch (action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    AddUserData(listKey);
                    break;
                // Actions other than Add are ignored, since this screen only waits for its own
                // entry to appear.
                default:
                    break;
            }
        }, Microsoft.UI.Dispatching.DispatcherQueuePriority.Normal);
    }
}
