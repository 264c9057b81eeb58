/*
 * Shows short call notifications ("toasts") in one of two modes: by toggling named XAML elements
 * inside a parent window and hiding them with one-shot timers, or by opening separate Toast
 * windows stacked above the parent's lower-left corner (or the screen's). Public methods build a
 * localized message from ResourceManager, fill its placeholders and hand the display work to the
 * UI thread through the dispatcher queue. Join and leave notices are counted while a minor toast
 * is up, and one combined message is shown when that toast closes. Reactions go into an observable
 * collection capped at six items; in window mode, six reaction windows mirror that collection.
 * Release undoes the constructor's subscriptions and closes every window.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VoipLiteApp.Models.Participant;
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Timers;
using WinUIEx;
using VoipLiteApp.Views.Main;
using VoipLiteApp.Models;
using VoipLiteApp.Services.EventCenter;
using System.Collections.ObjectModel;
using VoipLiteApp.ViewModels;
using System.Collections.Specialized;
using VoipLiteUtilities.Models;
using Voip.Services.VOIP;
using CommunityToolkit.Mvvm.Messaging;

namespace VoipLiteApp.Services {
    /// <summary>
    /// Owns the toast state for a single parent window (or none). The constructor's mode choice
    /// decides which fields are used: the three timers in XAML mode, or the current-toast windows
    /// and parent events in window mode.
    /// </summary>
    public class ToastManager {
        #region declare variables
        /// <summary>
        /// Minor, normal and priority each have one slot, so a new toast of a type replaces the old
        /// one. kReaction is only used for the corner reaction windows and is ignored by the XAML
        /// path.
        /// </summary>
        public enum ToastType { kReaction, kMinor, kNormal, kPriority };

        private readonly ParticipantDataMgr _participantMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        private readonly VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();

        /// <summary>
        /// Either hosts the named XAML toast elements or is the anchor for toast windows. When it
        /// is null, toasts always use their own windows, positioned against the primary display's
        /// work area.
        /// </summary>
        private WinUIEx.WindowEx? _toastParent;
        /// <summary>
        /// Set by the parent's Closed event in window mode, so positioning falls back to the screen
        /// work area instead of reading a closed window's geometry.
        /// </summary>
        private bool _isToastParentClosed;

        /// <summary>
        /// Only the latest window of each type is kept here. ShowToastCustomFromWindow force-closes
        /// the previous one before storing the new one.
        /// </summary>
        private VoipLiteApp.Views.Main.Toast? _currentMinorToast;
        private VoipLiteApp.Views.Main.Toast? _currentNormalToast;
        private VoipLiteApp.Views.Main.Toast? _currentPriorityToast;

        /// <summary>
        /// Fixed pool of reaction windows, created once. Index 0 is the highest on screen and the
        /// last index sits nearest the screen corner.
        /// </summary>
        private readonly List<VoipLiteApp.Views.Main.Toast> _reactionToasts = new List<Toast>();
        /// <summary>
        /// Backing list for the reaction window pool. Its CollectionChanged handler redraws every
        /// window on each change.
        /// </summary>
        private readonly ObservableCollection<ReactionToastItem> _reactionToastItems = new ObservableCollection<ReactionToastItem>();
        private const int MaxReactionToastCount = 6;

        /// <summary>
        /// Created only in XAML mode, with AutoReset off so each Start raises Elapsed once. Elapsed
        /// runs off the UI thread, so the handlers marshal back before touching controls.
        /// </summary>
        private System.Timers.Timer? _minorToastTimer;
        private System.Timers.Timer? _normalToastTimer;
        private System.Timers.Timer? _priorityToastTimer;

        /// <summary>
        /// True while a minor toast is on screen. UserIn and UserOut only queue a display when it
        /// is false; otherwise their counts wait for ShowCacheToast.
        /// </summary>
        private bool _isMinorToasting = false;

        /// <summary>
        /// Holds the most recent joiner's display name and the number of joins since the last join
        /// toast. Three quick joins ending with "Ann" give ("Ann", 3), which is shown as "Ann" plus
        /// 2 others.
        /// </summary>
        private Tuple<string, int> _userInInfo = new Tuple<string, int>("", 0);
        /// <summary>
        /// Same scheme as _userInInfo, for leaves.
        /// </summary>
        private Tuple<string, int> _userOutInfo = new Tuple<string, int>("", 0);

        /// <summary>
        /// Ids of joiners whose profile name was missing or the localized unknown placeholder.
        /// ProfileUsersUpdated retries them. Both sides take _listLock.
        /// </summary>
        private readonly List<string> _userInDelayUpdateList = new List<string>();
        private readonly object _listLock = new object();

        private readonly bool _useToastWindow;
        private readonly IDispatcherQueue? _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        #endregion

        #region interface methods
        /// <summary>
        /// In window mode the parent's events are hooked so toasts follow it. In XAML mode the
        /// three timers are built instead. Either way, profile updates are subscribed so deferred
        /// joins can be announced.
        /// </summary>
        public ToastManager(WinUIEx.WindowEx? parent, bool useToastWindow = false) { 
            _toastParent = parent;
            _useToastWindow = useToastWindow;
            
            if (_useToastWindow) {
                _isToastParentClosed = false;
                RegisterToastParentEvent();
                
            }
            else {
                _minorToastTimer = new System.Timers.Timer { AutoReset = false };
                _normalToastTimer = new System.Timers.Timer { AutoReset = false };
                _priorityToastTimer = new System.Timers.Timer { AutoReset = false };
                RegisterToastTimerEvent();
            }
            
            // Must be matched by the unsubscribe in Release, or this manager would keep receiving
            // profile updates after it is released.
            _participantMgr.ProfileUsersUpdate += ProfileUsersUpdated;

            // The corner reaction windows and the reaction-enable subscription are only created
            // without a parent or with a separate toast window; otherwise, reactions go into the
            // collection the caller passes to ShowReactionToast.
            if (parent == null || _useToastWindow) {
                // The windows must exist before UpdateReactionToastsPosition runs, because each
                // position is computed from the pool's size and window heights.
                for(int i = 0; i < MaxReactionToastCount; i++) {
                    _reactionToasts.Add(new Toast(ToastType.kReaction));
                }
                UpdateReactionToastsPosition();

                _reactionToastItems.CollectionChanged += ReactionToastCollectionChanged;
                // Lets a switch that disables reactions clear the reactions that are on screen.
                EventCenter.EventCenter.Register(this, OnVoipReactionEnableChanged, EventMessageType.VoipReactionEnableChanged);
            }
        }

        /// <summary>
        /// Parent events must be unhooked before _toastParent is nulled below, because the unhook
        /// methods do nothing when the parent is null. The handler removal comes before clearing
        /// the reaction list so that clearing does not redraw windows that were just closed.
        /// </summary>
        public void Release() {
            if (_useToastWindow) {UnregisterToastParentEvent();}
            else {UnregisterToastTimerEvent();}
            
            _participantMgr.ProfileUsersUpdate -= ProfileUsersUpdated;
            _toastParent = null;
            _currentMinorToast?.ForceClose(); 
            _currentMinorToast = null;
            _currentNormalToast?.ForceClose(); 
            _currentNormalToast = null;
            _currentPriorityToast?.ForceClose(); 
            _currentPriorityToast = null;
            // Each timer is disposed and nulled. Later Elapsed callbacks find null and skip Stop
            // through the null-conditional call.
            _minorToastTimer?.Dispose(); _minorToastTimer = null;
            _normalToastTimer?.Dispose(); _normalToastTimer = null;
            _priorityToastTimer?.Dispose(); _priorityToastTimer = null;

            _reactionToastItems.CollectionChanged -= ReactionToastCollectionChanged;
            _reactionToasts.ForEach(t => { t?.ForceClose(); });
            _reactionToasts.Clear();
            _reactionToastItems.Clear();
            EventCenter.EventCenter.Unregister(this, EventMessageType.VoipReactionEnableChanged);
        }

        public void CopyLink(bool showInCenter = false) {
            // showInCenter selects the CenterToast element in XAML mode or a centered window in
            // window mode. Otherwise the text goes to the regular minor slot.
            _dispatcherQueue.RunOnUIThread(() => {
                if (showInCenter) { ShowToastInCenter(ResourceManager.GetValueByUid("meeting_link_copy"), 3000, ToastType.kMinor); }
                else { ShowToast(ResourceManager.GetValueByUid("meeting_link_copy"), 3000, ToastType.kMinor); }
            });
        }

        public void SwitchFullScreen() {
            _dispatcherQueue.RunOnUIThread(() => {
                // This is the only caller that passes hasImage = true, which makes
                // TopCenterToastImageGrid visible in XAML mode.
                ShowToastInTopCenter(ResourceManager.GetValueByUid("Tooltip_full_screen_end"), 3000, ToastType.kMinor, true);
            });
        }

        public void SpeakerAutoSwitch(bool on) {
            _dispatcherQueue.RunOnUIThread(() => {
                if (on) { ShowToast(ResourceManager.GetValueByUid("v2_call_speaker_auto_switch_on_desc"), 3000, ToastType.kMinor); }
                else { ShowToast(ResourceManager.GetValueByUid("v2_call_speaker_auto_switch_off_desc"), 3000, ToastType.kMinor); }
            });
        }

        public void ScreenMaxMinimize(bool max) {
            _dispatcherQueue.RunOnUIThread(() => {
                if (max) { ShowToastInTopCenter(ResourceManager.GetValueByUid("ss_screen_extension_fail"), 3000, ToastType.kMinor); }
                else { ShowToastInTopCenter(ResourceManager.GetValueByUid("ss_screen_contraction_fail"), 3000, ToastType.kMinor); }
            });
        }

        public void ScreenShareStart() {
            // The host's name and the mode check run on the calling thread; only the display is
            // marshalled. If no profile matches the host, Name is null.
            var hostUserNo = VoipService.Instance.GetSShareModule().GetCurrentShareHostNo();
            var userName = VoipLiteUtilities.Utilities.TruncateIfTooLong(_participantMgr.GetProfileUserInfo(hostUserNo.ToString())?.Name, 20, "...");
            string msg = VoipService.Instance.GetSShareModule().IsScreenShareMode() ? ResourceManager.GetValueByUid("ss_who_start_screen_sharing") : ResourceManager.GetValueByUid("ss_who_start_whiteboard");
            // string.Replace replaces every "%s". With a null name, every "%s" is removed.
            msg = msg.Replace("%s", userName);
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(msg, 3000, ToastType.kMinor); });
        }

        public void ScreenShareStop(string shareHostName, bool isWhiteboardMode = false) {
            var userName = VoipLiteUtilities.Utilities.TruncateIfTooLong(shareHostName, 20, "...");
            string msg = isWhiteboardMode ? ResourceManager.GetValueByUid("ss_who_end_whiteboard") : ResourceManager.GetValueByUid("ss_who_exit_screen_sharing");
            msg = msg.Replace("%s", userName);
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(msg, 3000, ToastType.kMinor); });
        }

        public void EditPermissionWhiteBoardChanged(string userId, bool canEdit) {
            string msg = canEdit ? ResourceManager.GetValueByUid("ss_whiteboard_viewer_edit_on") : ResourceManager.GetValueByUid("ss_whiteboard_viewer_edit_off");
            // A missing profile gives a null name, so Replace deletes the placeholder and the
            // message has no name in it.
            string userName = _participantMgr.GetProfileUserInfo(userId)?.Name;
            msg = msg.Replace("%s", userName);
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(msg, 3000, ToastType.kMinor); });
        }

        public void ShareHostChange(string userName, bool isScreenShareMode) {
            string msg = isScreenShareMode ? ResourceManager.GetValueByUid("ss_who_start_screen_sharing") : ResourceManager.GetValueByUid("ss_who_start_whiteboard");
            msg = msg.Replace("%s", userName);
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(msg, 3000, ToastType.kMinor); });
        }

        public void OnMuteRequest(string userName, string peerName) {
            string msg = ResourceManager.GetValueByUid("v2_group_call_participants_mute_member_toast");
            // The template has two "%s" slots. The regex with count 1 fills only the first slot
            // with peerName, and string.Replace then fills what is left with the trimmed userName.
            // For example, "%s by %s" with peer "Bo" and user " Al " becomes "Bo by Al".
            Regex regex = new Regex(Regex.Escape("%s"));
            msg = regex.Replace(msg, peerName, 1);
            msg = msg.Replace("%s", userName.Trim());
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(msg, 3000, ToastType.kMinor); });
        }

        public void InterpreterUseSShare() {
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(ResourceManager.GetValueByUid("interpreter_ss_alert1"), 3000, ToastType.kMinor); });
        }

        public void CancelInterpreter() {
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(ResourceManager.GetValueByUid("interpreter_cancel_toast"), 3000, ToastType.kMinor); });
        }

        public void OutOfMemory() {
            // A duration of -1 marks the toast as persistent. In XAML mode that stops the priority
            // timer and shows the close icon instead of hiding the toast after a delay.
            _dispatcherQueue.RunOnUIThread(() => { ShowToast(ResourceManager.GetValueByUid("v2_voip_device_out_of_memory_toast"), -1, ToastType.kPriority); });
        }

        public void SpeakingWhenMute() {
            _dispatcherQueue.RunOnUIThread(() => { ShowToastInCenter(ResourceManager.GetValueByUid("v2_group_call_btn_mic_off_tooltip2"), 3000, ToastType.kMinor); });
        }

        /// <summary>
        /// A join with no usable name is parked in _userInDelayUpdateList and announced only when a
        /// later profile update supplies the name. An id already in the list is not added again.
        /// </summary>
        public void UserIn(string userId) {
            var userName = _participantMgr.GetProfileUserInfo(userId)?.Name;
            if (string.IsNullOrEmpty(userName) || userName == ResourceManager.GetValueByUid("chat_voip_unknown")) {
                lock (_listLock) {
                    if (!_userInDelayUpdateList.Contains(userId)) { _userInDelayUpdateList.Add(userId); }
                }
                return;
            }
            // Only the latest name is kept; the count keeps growing until ShowUserInToast resets
            // it.
            var displayName = VoipLiteUtilities.Utilities.TruncateIfTooLong(userName, 30, "...");
            _userInInfo = new Tuple<string, int>(displayName, _userInInfo.Item2 + 1);
            // This flag is read on the calling thread. If a minor toast is showing, the join stays
            // counted in _userInInfo and ShowCacheToast announces it when that toast closes.
            if (!_isMinorToasting) { _dispatcherQueue.RunOnUIThread(() => { ShowUserInToast(); }); }
        }

        /// <summary>
        /// Anything that is not UserData is ignored. A non-empty leave reason is shown as-is and is
        /// not added to the leave count.
        /// </summary>
        public void UserOut(object sender) {
            UserData? userData = sender as UserData;
            if (userData == null) { return; }
            if (!string.IsNullOrEmpty(userData.GetLeaveReason())) {
                _dispatcherQueue.RunOnUIThread(() => { ShowToast(userData.GetLeaveReason(), 3000, ToastType.kMinor); });
                return;
            }

            // Leaves with no profile name are dropped silently and are not counted.
            if (userData.ProfileUserInfo == null || userData.ProfileUserInfo.Name == null) { return; }
            var displayName = VoipLiteUtilities.Utilities.TruncateIfTooLong(userData.ProfileUserInfo.Name, 30, "...");
            _userOutInfo = new Tuple<string, int>(displayName, _userOutInfo.Item2 + 1);
            if (!_isMinorToasting) { _dispatcherQueue.RunOnUIThread(() => { ShowUserOutToast(); }); }
        }

        /// <summary>
        /// Nothing is shown while reactions are disabled. In window mode or without a parent, the
        /// internal collection that drives the corner windows is used. Otherwise the caller's
        /// collection is used, and if it is null nothing is added.
        /// </summary>
        public void ShowReactionToast(string userId, ReactionData reactionData, ObservableCollection<ReactionToastItem>? collection = null) {
            if (!_voipInfo.IsVoipReactionEnable) { return; }
            if (_useToastWindow || _toastParent == null) { ShowReactionToast_(userId, reactionData, _reactionToastItems); }
            else { ShowReactionToast_(userId, reactionData, collection); }
        }

        public void ShowTimeRemainingToast(long remainingTime) {
            // Unlike the other public methods, this calls ShowToast on the caller's thread, so
            // callers must already be on the UI thread.
            ShowToast(ResourceManager.GetValueByUid("v2_free_group_call_remaining_toast").Replace("%s", remainingTime.ToString()), 3000, ToastType.kMinor);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Runs entirely on the UI thread so the collection and each item's timer are changed from
        /// one thread.
        /// </summary>
        private void ShowReactionToast_(string userId, ReactionData reactionData, ObservableCollection<ReactionToastItem>? collection) {
            _dispatcherQueue.RunOnUIThread(() => {
                //only show complete sticker.
                if (reactionData.Type == ReactionType.Sticker && !reactionData.IsOn) { return; }

                #region find old item
                //check same item
                if (CheckOldToastItem(userId, reactionData, collection)) {
                    // CheckOldToastItem returns true only when the match is the last item, so [^1]
                    // is that same item. Restarting its timer extends its display instead of
                    // adding a duplicate.
                    collection?[^1].StartTimer();
                    return;
                }
                #endregion

                #region new item

                //creat new item
                ReactionToastItem toastItem = new ReactionToastItem(userId, reactionData);

                //Show toast
                if (collection?.Count >= MaxReactionToastCount) { RemoveToastItem(collection[0], collection); }
                collection?.Add(toastItem);

                // The timer starts before its handler is attached. The handler later removes this
                // same item from the collection it was added to.
                toastItem.StartTimer();
                toastItem.SetTimerEventHandler(() => {
                    RemoveToastItem(toastItem, collection);
                });
                #endregion
            });
        }

        /// <summary>
        /// Matches on both UserId and PhotoPath and stops at the first match. If the match is the
        /// newest item, it reports true so the caller only restarts its timer. Otherwise it removes
        /// the match and reports false, so a fresh item goes to the end. For example, with
        /// [A:heart, B:smile], another A:heart removes the first item and the caller appends
        /// A:heart, giving [B:smile, A:heart].
        /// </summary>
        private bool CheckOldToastItem(string userId, ReactionData reactionData, ObservableCollection<ReactionToastItem>? collection) { 
            var haveOld = false; 
            if (collection == null) { return haveOld; }
            
            foreach (var reactionToastItem in collection) {
                if (reactionToastItem.UserId != userId) { continue; }
                if (reactionToastItem.ReactionData.PhotoPath != reactionData.PhotoPath) { continue; }

                // Only this branch sets true, so a match anywhere other than the end always leads
                // to removal.
                if (collection.IndexOf(reactionToastItem) == (collection.Count - 1)) { haveOld = true; break; }

                RemoveToastItem(reactionToastItem, collection);
                break;
            }

            return haveOld;
        }

        /// <summary>
        /// The item's timer is released before the item leaves the collection, so a removed item is
        /// not left with a live timer.
        /// </summary>
        private void RemoveToastItem(ReactionToastItem item, ObservableCollection<ReactionToastItem> collection) {
            _dispatcherQueue.RunOnUIThread(() => { 
                item.ReleaseTimer();
                collection.Remove(item); 
            });
        }

        /// <summary>
        /// Aligns the items to the bottom of the window pool. With 6 windows and 2 items, diff is
        /// 4, so windows 0 to 3 are hidden, window 4 shows item 0 and window 5 shows item 1. The
        /// newest reaction therefore always lands in the last window, nearest the screen corner.
        /// Every window is rewritten on each change.
        /// </summary>
        private void ReactionToastCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { //sender = _reactionToastItems
            var diff = _reactionToasts.Count - _reactionToastItems.Count;
            for (var i = 0; i < _reactionToasts.Count; i++) {
                if (i < diff) { _reactionToasts[i].HideReactionToast(); }
                else {
                    var userName = _reactionToastItems[i - diff].UserName;
                    var photoPath = _reactionToastItems[i - diff].ReactionData.PhotoPath;
                    _reactionToasts[i].SetReactionToastData(userName, photoPath);
                    _reactionToasts[i].ShowReactionToast();
                }
            }
        }

        /// <summary>
        /// Moves each reaction window to the slot computed for its index. Also called at the end of
        /// UpdateToastPosition, so reactions move whenever the regular toasts change.
        /// </summary>
        private void UpdateReactionToastsPosition() {
            for (var i = 0; i < _reactionToasts.Count; i++) {
                var position = CalculateReactionToastPosition(i);
                _reactionToasts[i].AppWindow?.Move(new Windows.Graphics.PointInt32(position.Item1, position.Item2));
            }
        }

        /// <summary>
        /// Adds (height of window[index] + 5) once for each window from the last index down to
        /// index, so the offset grows toward index 0. With six windows 60 tall, index 5 adds 65 and
        /// index 0 adds 390. The slot then sits that far above the work area's height minus 20, and
        /// also above the stacked non-centered toast heights that GetToastPaddingHeight(kMinor)
        /// returns. x is fixed at 20.
        /// </summary>
        private Tuple<int, int> CalculateReactionToastPosition(int index) {
            var totalWindowHeight = 0;
            for (var i = _reactionToasts.Count - 1; i >= index; i--) {
                totalWindowHeight += _reactionToasts[index].AppWindow.Size.Height + 5;
            }

            var screenSize =  Microsoft.UI.Windowing.DisplayArea.Primary.WorkArea;
            var xPosition = 20;
            var yPosition = screenSize.Height - 20 - (totalWindowHeight + GetToastPaddingHeight(ToastType.kMinor));

            return new Tuple<int, int>(xPosition, yPosition);
        }

        /// <summary>
        /// The handler only acts on a change to disabled. Clearing the internal collection makes
        /// ReactionToastCollectionChanged hide every reaction window. A caller-supplied collection
        /// is not touched.
        /// </summary>
        private void OnVoipReactionEnableChanged(object a, EventCenterMessage msg) {
            _dispatcherQueue.RunOnUIThread(() => {
                if (_voipInfo.IsVoipReactionEnable) { return; }
                _reactionToastItems.Clear();
            });
        }

        /// <summary>
        /// Called with the updated profiles. Each deferred id found in the list is passed back to
        /// UserIn and then removed, even if its name is still missing; UserIn's Contains check
        /// stops it being re-added. As a result, each parked join gets one retry. UserIn takes
        /// _listLock again, which works because C# locks are re-entrant on the same thread.
        /// </summary>
        private void ProfileUsersUpdated(List<ProfileUserInfo> profileList) {
            lock (_listLock) {
                if (_userInDelayUpdateList.Count == 0) { return; }
                foreach (var item in profileList) {
                    // The lookup relies on UserNo's string form matching the ids that UserIn
                    // received.
                    var userId = item.UserNo.ToString();
                    if (!_userInDelayUpdateList.Contains(userId)) { continue; }
                    UserIn(userId);
                    _userInDelayUpdateList.Remove(userId);
                }
            }
        }

        /// <summary>
        /// With a count of 1 the single-join text is used. With more, "%s" becomes the latest name
        /// and "%ld" becomes the number of other joiners; 4 joins ending with "Kim" give Kim plus
        /// 3. The tuple is reset even when the count was 0, so nothing is announced twice.
        /// </summary>
        private void ShowUserInToast() {
            if (_userInInfo.Item2 == 1) { ShowToast(ResourceManager.GetValueByUid("window_groupcall_join_call").Replace("%s", _userInInfo.Item1), 3000, ToastType.kMinor); }
            else if (_userInInfo.Item2 > 1) { ShowToast(ResourceManager.GetValueByUid("window_groupcall_join_call_multi").Replace("%s", _userInInfo.Item1).Replace("%ld", (_userInInfo.Item2 - 1).ToString()), 3000, ToastType.kMinor); }
            _userInInfo = new Tuple<string, int>("", 0);
        }

        private void ShowUserOutToast() {
            if (_userOutInfo.Item2 == 1) { ShowToast(ResourceManager.GetValueByUid("window_groupcall_quit_call").Replace("%s", _userOutInfo.Item1), 3000, ToastType.kMinor); }
            else if (_userOutInfo.Item2 > 1) { ShowToast(ResourceManager.GetValueByUid("window_groupcall_quit_call_multi").Replace("%s", _userOutInfo.Item1).Replace("%ld", (_userOutInfo.Item2 - 1).ToString()), 3000, ToastType.kMinor); }
            _userOutInfo = new Tuple<string, int>("", 0);
        }

        /// <summary>
        /// Shows at most one summary per call. Joins win when they are at least as many as leaves.
        /// For example, with in=2 and out=3 the leave summary is shown, and the joins wait until
        /// the next minor toast closes and calls this again.
        /// </summary>
        private void ShowCacheToast() {
            if (_userInInfo.Item2 >= _userOutInfo.Item2 && _userInInfo.Item2 > 0) { _dispatcherQueue.RunOnUIThread(() => { ShowUserInToast(); }); }
            else if (_userOutInfo.Item2 > 0) { _dispatcherQueue.RunOnUIThread(() => { ShowUserOutToast(); }); }
        }

        /// <summary>
        /// In XAML mode this fills the TopCenterToast elements and hides them after a fixed 3000 ms
        /// from a new timer created on each call, so the duration and type arguments are used only
        /// in window mode. In window mode hasImage is not passed on, and the toast opens as a
        /// centered window.
        /// </summary>
        private void ShowToastInTopCenter(string msg, int duration = 3000, ToastType type = ToastType.kMinor, bool hasImage = false) {
            if (!_useToastWindow && (_toastParent is not null)) {
                var toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("TopCenterToast");
                var toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("TopCenterToastText");
                var toastImageGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("TopCenterToastImageGrid");
                
                if (toastGrid is not null && toastText is not null && toastImageGrid is not null) {
                    toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
                    toastText.Text = msg;
                    toastImageGrid.Visibility = hasImage ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
                    System.Timers.Timer singleShotTimer = new System.Timers.Timer { AutoReset = false, Interval = 3000 };
                    singleShotTimer.Start();
                    // Elapsed runs on a thread-pool thread, so the hide is marshalled to the UI
                    // thread. The timer disposes itself there after one firing.
                    singleShotTimer.Elapsed += (sender, e) => {
                        _dispatcherQueue.RunOnUIThread(() => {
                            toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                            toastText.Text = "";
                            singleShotTimer.Stop();
                            singleShotTimer.Dispose();
                            singleShotTimer = null;
                        });
                    };
                }
            } else {
                ShowToastCustomFromWindow(msg, duration, true, type);
            }
        }

        /// <summary>
        /// Same scheme as ShowToastInTopCenter, using the CenterToast elements and no image. In
        /// window mode it also opens a centered window.
        /// </summary>
        private void ShowToastInCenter(string msg, int duration = 3000, ToastType type = ToastType.kMinor) {
            if (!_useToastWindow && (_toastParent is not null)) {
                var toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("CenterToast");
                var toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("CenterToastText");
                
                if (toastGrid is not null && toastText is not null) {
                    toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
                    toastText.Text = msg;
                    System.Timers.Timer singleShotTimer = new System.Timers.Timer { AutoReset = false, Interval = 3000 };
                    singleShotTimer.Start();
                    singleShotTimer.Elapsed += (sender, e) => {
                        _dispatcherQueue.RunOnUIThread(() => {
                            toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                            toastText.Text = "";
                            singleShotTimer.Stop();
                            singleShotTimer.Dispose();
                            singleShotTimer = null;
                        });
                    };
                }
            } else {
                ShowToastCustomFromWindow(msg, duration, true, type);
            }
        }

        /// <summary>
        /// Routing rule shared by most public methods: XAML elements when a parent exists and
        /// window mode is off, otherwise a separate bottom-left stacked window.
        /// </summary>
        private void ShowToast(string msg, int duration = 3000, ToastType type = ToastType.kMinor) {
            if (!_useToastWindow && (_toastParent is not null)) {
                ShowToastFromXAMLParent(msg, duration, type);
            } else {
                ShowToastCustomFromWindow(msg, duration, false, type);
            }
        }

        /// <summary>
        /// Picks the element set and timer for the type; kReaction matches no branch, so the nulls
        /// make it return early. For minor toasts, _isMinorToasting is set before the lookup and
        /// reset if the lookup fails, so a missing element does not block join and leave notices
        /// forever.
        /// </summary>
        private void ShowToastFromXAMLParent(string msg, int duration, ToastType type) {
            Microsoft.UI.Xaml.Controls.Grid? toastGrid = null;
            Microsoft.UI.Xaml.Controls.TextBlock? toastText = null;
            VoipLiteApp.Views.CFontIcon? toastCloseIcon = null;
            System.Timers.Timer? toastTimer = null;

            if (type == ToastType.kMinor) {
                toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("MinorToast");
                toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("MinorToastText");
                toastCloseIcon = _toastParent.FindUIControl<VoipLiteApp.Views.CFontIcon>("MinorToastCloseIcon");
                toastTimer = _minorToastTimer;
                _isMinorToasting = true;
            } else if (type == ToastManager.ToastType.kNormal) {
                toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("NormalToast");
                toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("NormalToastText");
                toastCloseIcon = _toastParent.FindUIControl<VoipLiteApp.Views.CFontIcon>("NormalToastCloseIcon");
                toastTimer = _normalToastTimer;
            } else if (type == ToastManager.ToastType.kPriority) {
                toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("PriorityToast");
                toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("PriorityToastText");
                toastCloseIcon = _toastParent.FindUIControl<VoipLiteApp.Views.CFontIcon>("PriorityToastCloseIcon");
                toastTimer = _priorityToastTimer;
            }

            if ((toastGrid is null) || (toastText is null) || 
                (toastCloseIcon is null) || (toastTimer is null)) {
                if (type == ToastManager.ToastType.kMinor) { _isMinorToasting = false; }
                return;
            }

            toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
            toastText.Text = msg;
            // System.Timers.Timer only accepts a positive Interval. A positive duration restarts
            // the countdown (Stop then Start), so a repeated toast of the same type gets its full
            // time. A non-positive duration keeps the toast up and reveals the close icon.
            if (duration > 0) {
                toastTimer.Interval = duration;
                toastTimer.Stop();
                toastTimer.Start();
            } else {
                toastTimer.Stop();
                toastCloseIcon.Visibility = Microsoft.UI.Xaml.Visibility.Visible;
            }
        }

        /// <summary>
        /// The null checks matter because the timers exist only in XAML mode.
        /// </summary>
        private void RegisterToastTimerEvent() {
            if (_minorToastTimer != null) { _minorToastTimer.Elapsed += MinorToastTimer_Elapsed; }
            if (_normalToastTimer != null) { _normalToastTimer.Elapsed += NormalToastTimer_Elapsed; }
            if (_priorityToastTimer != null) { _priorityToastTimer.Elapsed += PriorityToastTimer_Elapsed; }
        }

        private void UnregisterToastTimerEvent() {
            if (_minorToastTimer != null) { _minorToastTimer.Elapsed -= MinorToastTimer_Elapsed; }
            if (_normalToastTimer != null) { _normalToastTimer.Elapsed -= NormalToastTimer_Elapsed; }
            if (_priorityToastTimer != null) { _priorityToastTimer.Elapsed -= PriorityToastTimer_Elapsed; }
        }

        /// <summary>
        /// Hides the minor element on the UI thread and clears _isMinorToasting. It then calls
        /// ShowCacheToast, which announces the joins or leaves counted while this toast was up.
        /// </summary>
        private void MinorToastTimer_Elapsed(object sender, ElapsedEventArgs e) {
            _dispatcherQueue.RunOnUIThread(() => {
                var toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("MinorToast");
                var toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("MinorToastText");
                if (toastGrid is not null && toastText is not null) {
                    toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                    toastText.Text = "";
                }
                _minorToastTimer?.Stop();
                _isMinorToasting = false;
                ShowCacheToast();
            });
        }

        /// <summary>
        /// Normal toasts have no cached follow-up, so this only hides the element.
        /// </summary>
        private void NormalToastTimer_Elapsed(object sender, ElapsedEventArgs e) {
            _dispatcherQueue.RunOnUIThread(() => {
                var toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("NormalToast");
                var toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("NormalToastText");
                if (toastGrid is not null && toastText is not null) {
                    toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                    toastText.Text = "";
                }
                _normalToastTimer?.Stop();
            });
        }

        private void PriorityToastTimer_Elapsed(object sender, ElapsedEventArgs e) {
            _dispatcherQueue.RunOnUIThread(() => {
                var toastGrid = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.Grid>("PriorityToast");
                var toastText = _toastParent.FindUIControl<Microsoft.UI.Xaml.Controls.TextBlock>("PriorityToastText");
                if (toastGrid is not null && toastText is not null) {
                    toastGrid.Visibility = Microsoft.UI.Xaml.Visibility.Collapsed;
                    toastText.Text = "";
                }
                _priorityToastTimer?.Stop();
            });
        }

        /// <summary>
        /// Each call opens a new window and force-closes the previous one of the same type, so at
        /// most one window per type is tracked. The window is shown without activation only after
        /// its content loads, because its size is needed for positioning. Then every toast is
        /// restacked. On close, the stack is recalculated so the remaining toasts move down.
        /// </summary>
        private void ShowToastCustomFromWindow(string msg, int duration, bool showInCenter, ToastType type) {
            Toast toast = new Toast(msg, duration, showInCenter, type);
            if (type == ToastType.kMinor) {
                if (_currentMinorToast is not null) {
                    _currentMinorToast.ForceClose();
                    // Cleared here because the replaced toast is gone. ContentLoaded on the new
                    // window sets the flag again.
                    _isMinorToasting = false;
                }
                _currentMinorToast = toast;
                _currentMinorToast.ContentLoaded = () =>
                {
                    _currentMinorToast?.AppWindow?.Show(false);
                    UpdateToastPosition();
                    _isMinorToasting = true;
                };
                _currentMinorToast.Closed += (sender, args) =>
                {
                    UpdateToastPosition();
                    _isMinorToasting = false;
                    // Closing a minor window is the window-mode point where waiting join and leave
                    // counts are announced, matching MinorToastTimer_Elapsed in XAML mode.
                    ShowCacheToast();
                };
            } else if (type == ToastType.kNormal) {
                if (_currentNormalToast is not null) { _currentNormalToast.ForceClose(); }
                _currentNormalToast = toast;
                _currentNormalToast.ContentLoaded = () =>
                {
                    _currentNormalToast?.AppWindow?.Show(false);
                    UpdateToastPosition();
                };
                _currentNormalToast.Closed += (sender, args) =>
                {
                    UpdateToastPosition();
                };
            } else if (type == ToastType.kPriority) {
                if (_currentPriorityToast is not null) { _currentPriorityToast.ForceClose(); }
                _currentPriorityToast = toast;
                _currentPriorityToast.ContentLoaded = () =>
                {
                    _currentPriorityToast?.AppWindow?.Show(false);
                    UpdateToastPosition();
                };
                _currentPriorityToast.Closed += (sender, args) =>
                {
                    UpdateToastPosition();
                };
            }
        }

        /// <summary>
        /// Repositions every open toast and reapplies its z-order, then moves the reaction windows.
        /// Runs after any toast opens or closes and when the parent moves or resizes.
        /// </summary>
        private void UpdateToastPosition() {
            #region Minor Toast
            if (_currentMinorToast is not null && !_currentMinorToast.IsClosed) {
                var x  = CalculateToastPosition(ToastType.kMinor).Item1;
                var y = CalculateToastPosition(ToastType.kMinor).Item2;
                _currentMinorToast?.AppWindow?.Move(new Windows.Graphics.PointInt32(x, y));
                UpdateToastZOrder(ToastType.kMinor);
            }
            #endregion

            #region Normal Toast
            if (_currentNormalToast is not null && !_currentNormalToast.IsClosed) { 
                var x = CalculateToastPosition(ToastType.kNormal).Item1;
                var y = CalculateToastPosition(ToastType.kNormal).Item2;
                _currentNormalToast?.AppWindow?.Move(new Windows.Graphics.PointInt32(x, y));
                UpdateToastZOrder(ToastType.kNormal);
            }
            #endregion

            #region Priority Toast
            if (_currentPriorityToast is not null && !_currentPriorityToast.IsClosed) {
                var x = CalculateToastPosition(ToastType.kPriority).Item1;
                var y = CalculateToastPosition(ToastType.kPriority).Item2;
                _currentPriorityToast?.AppWindow?.Move(new Windows.Graphics.PointInt32(x, y));
                UpdateToastZOrder(ToastType.kPriority);
            }
            #endregion

            UpdateReactionToastsPosition();
        }

        /// <summary>
        /// A centered toast is centered horizontally over the parent, or over the work area if the
        /// parent is missing or closed. Its height counts as 0 in GetToastHeight, so with the
        /// parent at (100,50), a size of 800x600 and a toast 300 wide, it lands at (350, 350).
        /// Stacked toasts start 20 px in from the parent's left edge and at the parent's bottom
        /// minus 95, or at screen height minus 20, and are raised by GetToastPaddingHeight.
        /// </summary>
        private Tuple<int, int> CalculateToastPosition(ToastType type) {

            var screenSize = Microsoft.UI.Windowing.DisplayArea.Primary.WorkArea;
            var xPosition = 0;
            var yPosition = 0;

            if (IsToastShowInCenter(type)) {
                if (_toastParent is not null && !_isToastParentClosed) {
                    xPosition = _toastParent.AppWindow.Position.X + (_toastParent.AppWindow.Size.Width - GetToastWidth(type)) / 2;
                    yPosition = _toastParent.AppWindow.Position.Y + (_toastParent.AppWindow.Size.Height - GetToastHeight(type)) / 2;
                } else {
                    xPosition = (screenSize.Width - GetToastWidth(type)) / 2;
                    yPosition = (screenSize.Height - GetToastHeight(type)) / 2;
                }
            } else {
                var xOffset = 0;
                var yOffset = 0;
                if (_toastParent is not null && !_isToastParentClosed) {
                    xOffset = _toastParent.AppWindow.Position.X + 20;
                    yOffset = _toastParent.AppWindow.Position.Y + _toastParent.AppWindow.Size.Height - 95;
                } else {
                    xOffset = 20;
                    yOffset = screenSize.Height - 20;
                }
                xPosition = xOffset;
                // For example, with yOffset 555 and open stacked toasts of height 40 (minor) and
                // 50 (priority), the minor toast goes to 465 and the priority toast to 505, so
                // priority sits lowest and minor sits on top of it.
                yPosition = yOffset - GetToastPaddingHeight(type);
            }

            return new Tuple<int, int>(xPosition, yPosition);
        }

        /// <summary>
        /// Without a parent the toast is pinned always-on-top. With a parent, both window handles
        /// are passed to NativeHelper.SetWindowZOrder.
        /// </summary>
        private void UpdateToastZOrder(ToastType type) {
            Toast? toast = null;
            if (type == ToastType.kMinor) {
                toast = _currentMinorToast;
            } else if (type == ToastType.kNormal) {
                toast = _currentNormalToast;
            } else if (type == ToastType.kPriority) {
                toast = _currentPriorityToast;
            }

            if (toast != null) {
                if (_toastParent is null) { toast.SetIsAlwaysOnTop(true); }
                else { NativeHelper.SetWindowZOrder(_toastParent.GetWindowHandle(), toast.GetWindowHandle()); }
            }
        }

        /// <summary>
        /// Returns 0 when the slot is empty or its window has closed, so a centered position then
        /// uses the full parent or screen width.
        /// </summary>
        private int GetToastWidth(ToastType type) {
            if (type == ToastType.kMinor && _currentMinorToast != null) {
                if (!_currentMinorToast.IsClosed) { return _currentMinorToast.AppWindow.Size.Width; }
                else { return 0; }
            } else if (type == ToastType.kNormal && _currentNormalToast != null) {
                if (!_currentNormalToast.IsClosed) { return _currentNormalToast.AppWindow.Size.Width; }
                else { return 0; }
            } else if (type == ToastType.kPriority && _currentPriorityToast != null) {
                if (!_currentPriorityToast.IsClosed) { return _currentPriorityToast.AppWindow.Size.Width; }
                else { return 0; }
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 for centered toasts as well as missing or closed ones, so a centered toast
        /// never pushes the stacked toasts upward.
        /// </summary>
        private int GetToastHeight(ToastType type) {
            if (type == ToastType.kMinor && _currentMinorToast != null && !IsToastShowInCenter(ToastType.kMinor)) {
                if (!_currentMinorToast.IsClosed) { return _currentMinorToast.AppWindow.Size.Height; }
                else { return 0; }
            } else if (type == ToastType.kNormal && _currentNormalToast != null && !IsToastShowInCenter(ToastType.kNormal)) {
                if (!_currentNormalToast.IsClosed) { return _currentNormalToast.AppWindow.Size.Height; }
                else { return 0; }
            } else if (type == ToastType.kPriority && _currentPriorityToast != null && !IsToastShowInCenter(ToastType.kPriority)) {
                if (!_currentPriorityToast.IsClosed) { return _currentPriorityToast.AppWindow.Size.Height; }
                else { return 0; }
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Each type is raised by its own height plus the heights of every type stacked below it.
        /// Priority is lowest, then normal, then minor; for kReaction this returns 0.
        /// </summary>
        private int GetToastPaddingHeight(ToastType type) {
            if (type == ToastType.kMinor) {
                return GetToastHeight(ToastType.kMinor) + GetToastHeight(ToastType.kNormal) + GetToastHeight(ToastType.kPriority);
            } else if (type == ToastType.kNormal) {
                return GetToastHeight(ToastType.kNormal) + GetToastHeight(ToastType.kPriority);
            } else if (type == ToastType.kPriority) {
                return GetToastHeight(ToastType.kPriority);
            } else {
                return 0;
            }
        }

        /// <summary>
        /// An empty slot counts as not centered, which puts it on the stacked path, where its
        /// height is 0.
        /// </summary>
        private bool IsToastShowInCenter(ToastType type) {
            if (type == ToastType.kMinor && _currentMinorToast != null) {
                return _currentMinorToast.IsShowInCenter;
            } else if (type == ToastType.kNormal && _currentNormalToast != null) {
                return _currentNormalToast.IsShowInCenter;
            } else if (type == ToastType.kPriority && _currentPriorityToast != null) {
                return _currentPriorityToast.IsShowInCenter;
            } else {
                return false;
            }
        }

        /// <summary>
        /// Only hooked in window mode. Moves and resizes restack the toasts, activation reapplies
        /// z-order, and Closed switches positioning to the screen.
        /// </summary>
        private void RegisterToastParentEvent() {
            if (_toastParent is not null) {
                _toastParent.PositionChanged += ToastParent_PositionChanged;
                _toastParent.SizeChanged += ToastParent_SizeChanged;
                _toastParent.Activated += ToastParent_Activated;
                _toastParent.Closed += ToastParent_Closed;
            }
        }

        private void UnregisterToastParentEvent() {
            if (_toastParent is not null) {
                _toastParent.PositionChanged -= ToastParent_PositionChanged;
                _toastParent.SizeChanged -= ToastParent_SizeChanged;
                _toastParent.Activated -= ToastParent_Activated;
                _toastParent.Closed -= ToastParent_Closed;
            }
        }

        private void ToastParent_SizeChanged(object sender, Microsoft.UI.Xaml.WindowSizeChangedEventArgs args) {
            UpdateToastPosition();
        }

        private void ToastParent_PositionChanged(object? sender, Windows.Graphics.PointInt32 e) {
            UpdateToastPosition();
        }

        /// <summary>
        /// Reapplied for every type because activating the parent can change window stacking;
        /// UpdateToastZOrder skips empty slots.
        /// </summary>
        private void ToastParent_Activated(object sender, Microsoft.UI.Xaml.WindowActivatedEventArgs args) {
            UpdateToastZOrder(ToastType.kMinor);
            UpdateToastZOrder(ToastType.kNormal);
            UpdateToastZOrder(ToastType.kPriority);
        }

        private void ToastParent_Closed(object sender, Microsoft.UI.Xaml.WindowEventArgs args) {
            _isToastParentClosed = true;
        }
        #endregion
    }
}
