/*
 * Hosts the in-call toolbar: it mirrors the shared VoipToolBarViewModel's camera, mic and speaker
 * state onto toggle buttons and turns button presses into view-model calls or messages. SetView
 * picks a layout for a single call, a conference or a screen share, and stores that mode in
 * _viewType, which later steers the share callback and the flyout glyphs. Each device flyout is
 * rebuilt every time it opens from the device manager's current list, and the More menu gets a
 * fresh interpreter submenu on each open. When the share-host media view is active, pointer
 * handlers separate a drag of the toolbar from a click. EventCenter messages for language, unread
 * count, annotation and reaction changes are queued onto the UI thread, and Release removes the
 * subscriptions the constructor added.
 */
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.WinUI.UI;
using CustomWindowLib;
using NeLo2API;
using PlanetKitAPI;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Views.Main;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Windows.Foundation;
using WmeetAdapter;
using LogLevel = VoipLiteUtilities.LogUtil.LogLevel;
using Utilities = VoipLiteUtilities.Utilities;
using Voip.Services.VOIP;


namespace VoipLiteApp.Views.Sub;

public sealed partial class VoipToolBar : UserControl
{
    #region FIELDS

    public Action EndCall { get; set; }
    
    /// <summary>
    /// Shared call state resolved from the IoC container; the call type and channel id read here
    /// drive the visibility rules and log lines below.
    /// </summary>
    private VoipInfo _voipInfo = Ioc.Default.GetService<VoipInfo>();
    
    /// <summary>
    /// Hosts get true when any toolbar flyout or the mic tooltip opens and false when it closes, so
    /// they can react to an open popup.
    /// </summary>
    public delegate void NotifyFlyOutOnOffEventHandler(object host, bool openFlag);
    public event NotifyFlyOutOnOffEventHandler FlyoutStateChanged;
    private readonly ViewModelManager _vmManager = Ioc.Default.GetService<ViewModelManager>();

    /// <summary>
    /// The same instance is shared through ViewModelManager; Release sets it to null, after which
    /// no handler here may run.
    /// </summary>
    internal VoipToolBarViewModel viewModel;

    /// <summary>
    /// Built once in the constructor and reused, so the camera flyout can remove exactly these
    /// instances before adding them again.
    /// </summary>
    private readonly MenuFlyoutSeparator _BGEffectSeparator;
    private readonly MenuFlyoutItem _screenEffectItem;


    // Devices Flyouts
    private Dictionary<string, ToggleMenuFlyoutItem> _cameraMenuItems = new();
    /// <summary>
    /// Each device dictionary maps a device id to the item created for it on the last open, so the
    /// next open can remove those generated items without touching the items declared in XAML.
    /// </summary>
    private Dictionary<string, ToggleMenuFlyoutItem> _micMenuItems = new();
    private Dictionary<string, ToggleMenuFlyoutItem> _speakerMenuItems = new();
    
    /// <summary>
    /// Shown at the top of a device flyout only when the device manager reports no such device.
    /// </summary>
    private readonly MenuFlyoutItem _noCameraItem;
    private readonly MenuFlyoutItem _noMicItem;
    private readonly MenuFlyoutItem _noSpeakerItem;
    
    
    // S-Share
    private ViewType _viewType;
    /// <summary>
    /// Read from GridToolBar resources in the constructor; a missing key leaves the field null and
    /// items fall back to their default style.
    /// </summary>
    private readonly Style _toggleMenuFlyoutItemStyle;
    private readonly Style _toolbarMenuFlyoutItemStyle;
    private readonly Style _toolbarMenuFlyoutSubItemStyle;
    private readonly Style _toolbarMenuSeparatorStyle;
    
    // MoreBtnMenuFlyout
    private int _moreMenuItemCountInit;
    
    /// <summary>
    /// True between the mic flyout's Opened and Closed events; MicToolTip_Closed reads it so it
    /// does not report a closed state while that flyout is still open.
    /// </summary>
    private bool _isMicFlyoutOpened = false;

    /// <summary>
    /// Drag tracking for the share-host view: set on a left-button press, and marked as a drag when
    /// the pointer then moves with the button held.
    /// </summary>
    private bool _isPressed = false;
    private bool _isDragged = false;

    /// <summary>
    /// Last window-relative pointer position, used to ignore move events that did not move the
    /// pointer.
    /// </summary>
    private Point _currentPointerPos;

    private readonly SolidColorBrush _checkedColor = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 21, 126, 251));
    
    /// <summary>
    /// Layout mode handed to SetView; it decides which buttons show and how the flyout glyphs
    /// toggle.
    /// </summary>
    public enum ViewType
    {
        Conference,
        SingleCall,
        SShare
    }
    #endregion

    #region Life Cycle

    /// <summary>
    /// The view model is assigned before InitializeComponent, so it is already set while the XAML
    /// markup loads. Styles are read before the menu items are built because each item keeps the
    /// style value it had when it was created.
    /// </summary>
    public VoipToolBar()
    {
        viewModel = _vmManager.GetViewModel<VoipToolBarViewModel>();
        InitializeComponent();

        // Keeps the three toggle buttons in step with the view model; Release removes this handler
        // again.
        viewModel.PropertyChanged += ViewModel_PropertyChanged;
        
        EventCenter.Register(this, HandleMessageConferToolBar, EventMessageType.DisplayLanguageChanged);
        EventCenter.Register(this, HandleMessageConferToolBar, EventMessageType.UpdateUnreadMsgCount);
        EventCenter.Register(this, HandleMessageConferToolBar, EventMessageType.AnnotationEnableChanged);
        EventCenter.Register(this, HandleMessageConferToolBar, EventMessageType.VoipReactionEnableChanged);

        // Share start and stop callbacks show or hide the share menu button, but only while in
        // SShare view.
        VoipService.Instance.GetSShareModule().WmeetCallBackEvent += WmeetCallBack;
        
        (Content as Grid).Loaded += OnLoadedConferenceTB;
        
        if (GridToolBar.Resources.TryGetValue("ToolBarMenuFlyoutItemStyle", out var result))
        {
            _toolbarMenuFlyoutItemStyle = result as Style;
        }
        if (GridToolBar.Resources.TryGetValue("ToolBarMenuFlyoutSubItemStyle", out var subResult))
        {
            _toolbarMenuFlyoutSubItemStyle = subResult as Style;
        }
        if (GridToolBar.Resources.TryGetValue("CustomToggleMenuFlyoutItemStyle", out var toggleResult))
        {
            _toggleMenuFlyoutItemStyle = toggleResult as Style;
        }
        if (GridToolBar.Resources.TryGetValue("ToolBarMenuFlyoutSeparator", out var separatorResult))
        {
            _toolbarMenuSeparatorStyle = separatorResult as Style;
        }

        // These items are made in code instead of XAML so the device flyouts can insert and remove
        // them as the device list changes.
        _BGEffectSeparator = new MenuFlyoutSeparator
        {
            Style = _toolbarMenuSeparatorStyle,
        };

        _noCameraItem = new MenuFlyoutItem
        {
            Text = ResourceManager.GetValueByUid("setting_call_no_camera"), 
            Style = _toolbarMenuFlyoutItemStyle,
            Padding = new Thickness(35, 0, 28, 0)
        };
        _noMicItem = new MenuFlyoutItem
        {
            Text = ResourceManager.GetValueByUid("setting_call_no_mic"), 
            Style = _toolbarMenuFlyoutItemStyle,
            Padding = new Thickness(35, 0, 28, 0)
        };
        _noSpeakerItem = new MenuFlyoutItem
        {
            Text = ResourceManager.GetValueByUid("setting_call_no_sound"), 
            Style = _toolbarMenuFlyoutItemStyle,
            Padding = new Thickness(35, 0, 28, 0)
        };
        _screenEffectItem = new MenuFlyoutItem
        {
            Text = ResourceManager.GetValueByUid("v2_call_video_effect_btn"),
            Style = _toolbarMenuFlyoutItemStyle,
            Padding = new Thickness(35,0,28,0)
        };
        // Opening the background settings view is the only action of the effect item.
        _screenEffectItem.Click += BackgroundEffectClicked;
    }

    /// <summary>
    /// Queued on the control's DispatcherQueue so callers on any thread can toggle the mic; the
    /// toggle runs later on the UI thread.
    /// </summary>
    public void ToggleMic()
    {
        DispatcherQueue.TryEnqueue(() =>
        {
            viewModel.ToggleMic();
        });
    }
    
    /// <summary>
    /// Viewmodel property changed event handler
    /// </summary>
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // Only the three on/off properties are mapped; any other property name leaves the buttons
        // unchanged.
        if (sender is VoipToolBarViewModel)
        { 
            if (e.PropertyName == nameof(viewModel.IsVideoOn))
            {
                CameraBtn.IsChecked = viewModel.IsVideoOn;
            }
            else if (e.PropertyName == nameof(viewModel.IsMicOn))
            {
                MicBtn.IsChecked = viewModel.IsMicOn;
            }
            else if (e.PropertyName == nameof(viewModel.IsSpeakerOn))
            {
                SpeakerBtn.IsChecked = viewModel.IsSpeakerOn;
            }
        }
    }

    /// <summary>
    /// True only for an outgoing one-to-one call when NVEffectManager reports itself enabled; it
    /// controls the extra items in the speaker flyout.
    /// </summary>
    private bool IsNvidiaVisibility()
    {
        return _voipInfo.EType == VoipInfo.CallTypes.c1on1_outgoing 
               && NVEffectManager.Ins().GetEnabled();
    }
      
    /// <summary>
    /// set view mode : SingleCall, Conference or SShare
    /// </summary>
    public void SetView(ViewType viewType)
    {
        // _viewType is kept because callbacks and flyout handlers that run later branch on it.
        _viewType = viewType;
        if (viewType == ViewType.SingleCall)
        {
            SetSingleView();
        }
        else if(viewType == ViewType.Conference)
        {
            SetConferenceView();   
        }
        else
        {
            SetSShareView();
        }
        // Runs on every path, so the reaction button and the width listeners are refreshed
        // whichever mode is chosen.
        UpdateReactionVisibility();
    }

    private void SetSingleView()
    {
        ParticipantsBtn.Visibility = Visibility.Collapsed;
        
        // In a single call the More button shows only in the NCS environment.
        if (LiteAppEnv.IsEnvNcs())
        {
            MoreBtn.Visibility = Visibility.Visible;
        }
        else
        {
            MoreBtn.Visibility = Visibility.Collapsed;
        }
    }

    private void SetConferenceView()
    {
        ParticipantsBtn.Visibility = Visibility.Visible;
        
        MoreBtn.Visibility = Visibility.Visible;
    }

    private void SetSShareView()
    {
        // Participants stay visible during a share only when this side placed an outgoing
        // one-to-one call.
        ParticipantsBtn.Visibility = _voipInfo.EType == VoipInfo.CallTypes.c1on1_outgoing
            ? Visibility.Visible
            : Visibility.Collapsed;

        MoreBtn.Visibility = Visibility.Visible;
        LeaveBtn.Visibility = Visibility.Collapsed;
        SwitchViewBtn.Visibility = Visibility.Collapsed;
        SShareBtnImage.Source = "Assets/image_%d_dpi/VoIP_SS/ic24_screenshare_on.png";
        SShareBtnText.Text = ResourceManager.GetValueByUid("ss_change_screen_sharing");
        
        // The share menu is hidden in whiteboard mode; outside it, WmeetCallBack can still hide or
        // show it later as sharing stops or starts.
        if (VoipService.Instance.GetSShareModule().IsWhiteBoardMode())
        {
            SShareMenuBtn.Visibility = Visibility.Collapsed;
        }
        else
        {
            SShareMenuBtn.Visibility = Visibility.Visible;
        }
        
        // All three device menu buttons start with the same glyph; the flyout Opened and Closed
        // handlers swap it later.
        SpeakerMenuBtnIcon.Glyph = "\uE96E";
        CameraMenuBtnIcon.Glyph = "\uE96E";
        MicMenuBtnIcon.Glyph = "\uE96E";
        
        // Copies the share module's current audio, fluency and annotation state into the view
        // model so the share menu opens with the right checks.
        viewModel.IsAudioShare = VoipService.Instance.GetSShareModule().IsAudioSharing();
        viewModel.IsOptimizedShare = VoipService.Instance.GetSShareModule().IsFluencyModeSharing();
        viewModel.IsAnnotationStart = VoipService.Instance.GetSShareModule().IsAnnotationStart();

        SettingsMenuItem.Visibility = Visibility.Visible;
        GotoHelpMenuItem.Visibility = Visibility.Visible;
        LeaveMenuItem.Visibility = Visibility.Visible;

        UpdateAnnotationVisibility();
        // The first separator is collapsed only when both items above it are hidden; otherwise its
        // visibility stays as it was.
        if (InviteMenuItem.Visibility == Visibility.Collapsed && MeetingInfoMenuItem.Visibility == Visibility.Collapsed)
        {
            Separator1.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Counts the visible buttons among the eight listed and multiplies by CameraBtn.Width, so
    /// every button is taken to be that wide; for example 6 visible buttons at a width of 64 give
    /// 384. CameraBtn's width is used even when CameraBtn itself is collapsed.
    /// </summary>
    public double GetCenterButtonsWidth()
    {
        var showButtonsCount = 0;
        btn(CameraBtn, ref showButtonsCount);
        btn(MicBtn, ref showButtonsCount);
        btn(SpeakerBtn, ref showButtonsCount);
        btn(SShareBtn, ref showButtonsCount);
        btn(ParticipantsBtn, ref showButtonsCount);
        btn(MessageBtn, ref showButtonsCount);
        btn(ReactionBtn, ref showButtonsCount);
        btn(MoreBtn, ref showButtonsCount);
        return showButtonsCount * CameraBtn.Width;

        void btn(UIElement btn, ref int cnt)
        {
            if (btn.Visibility == Visibility.Visible)
            {
                cnt++;
            }
        }
    }

    /// <summary>
    /// The callback may arrive on any thread; _viewType is checked first and the UI work is posted
    /// through the IDispatcherQueue service. If that service is not registered, the
    /// null-conditional call skips the update.
    /// </summary>
    private void WmeetCallBack(WmeetCallBackCodeAdt returnedCode, string message)
    {
        if (_viewType == ViewType.SShare)
        {
            Ioc.Default.GetService<IDispatcherQueue>()
                ?.RunOnUIThread(() =>
                {
                    // Only a successful start or a stop changes the button; every other callback
                    // code is ignored.
                    if (returnedCode == WmeetCallBackCodeAdt.WmeetCallBackCodeAdtStartShareSucceeded)
                    {
                        SShareMenuBtn.Visibility = Visibility.Visible;
                    }
                    else if (returnedCode == WmeetCallBackCodeAdt.WmeetCallBackCodeAdtStopSharing)
                    {
                        SShareMenuBtn.Visibility = Visibility.Collapsed;
                    }
                });
        }
    }

    #endregion

    #region onClick_CameraMenuBtn

    /// <summary>
    /// Rebuilds the camera list on every open, so newly attached or removed cameras show up.
    /// </summary>
    private void CameraMenuBtn_Click()
    {
        var cameraList = new List<CameraInfo>();
        var hasCamera = false;
        
        // When a permission check is needed and fails, the list stays empty and hasCamera stays
        // false, so the flyout shows only the no-camera item.
        if (!DeviceManager.IsNeedCheckDevicePermission() || DeviceManager.CheckCameraPermission())
        {
            int retCode;
            DeviceManager.VideoDeviceManager().GetCameraList(out cameraList, out retCode);
            if (DeviceManager.VideoDeviceManager().IsHasCamera())
            {
                hasCamera = true;
            }
        }
        
        // Only the items generated on the previous open are removed, by reference; items declared
        // in XAML stay in place.
        foreach (var item in _cameraMenuItems)
        {
            CameraMenuFlyout.Items.Remove(item.Value);
        }
        _cameraMenuItems.Clear();

        // Reversing and then inserting each item at index 0 keeps the device manager's order at
        // the top: for [A, B, C] the reversed list is [C, B, A], and the inserts leave A, B, C at
        // the top.
        cameraList.Reverse();
        
        foreach (var camera in cameraList)
        {
            var item = new ToggleMenuFlyoutItem
            {
                Tag = camera.GetDeviceUid(),
                Text = camera.GetDeviceName(),
                Style = _toggleMenuFlyoutItemStyle,
            };
            item.Click += CameraRadioMenuFlyoutItem_Click;
            // Keyed by device UID; two devices reporting the same UID would make Dictionary.Add
            // throw.
            _cameraMenuItems.Add(camera.GetDeviceUid(), item);
            CameraMenuFlyout.Items.Insert(0, item);
        }
        
        // Runs after the device items are inserted, so the no-camera entry, when needed, ends up
        // above them.
        ResetNoDeviceItem(CameraMenuFlyout, _noCameraItem, hasCamera);

        // The effect item and its separator are taken out every time and put back only when video
        // is on, so they never appear twice.
        if (CameraMenuFlyout.Items.Contains(_screenEffectItem))
        {
            CameraMenuFlyout.Items.Remove(_screenEffectItem);
            CameraMenuFlyout.Items.Remove(_BGEffectSeparator);
        }
        
        if (viewModel.IsVideoOn)
        {
            // The separator goes in first and the effect item is inserted above it, which puts the
            // effect item at the very top.
            CameraMenuFlyout.Items.Insert(0, _BGEffectSeparator);    
            CameraMenuFlyout.Items.Insert(0, _screenEffectItem);
        }
        
        // Every camera item is cleared first, then the stored camera id, or the first dictionary
        // entry if nothing matches, is checked.
        ResetCheckedState(_cameraMenuItems);
        SetSelectedDevice(_cameraMenuItems, viewModel.voipInfo.SelectedCameraId);
        // Each flyout opens below the button in the share-host media view and above it otherwise.
        CameraMenuFlyout.Placement = SSMediaViewUtils.IsShareHostMediaView()
            ? FlyoutPlacementMode.BottomEdgeAlignedLeft
            : FlyoutPlacementMode.TopEdgeAlignedLeft;
        CameraMenuFlyout.ShowAt(CameraBtn);
    }

    private void BackgroundEffectClicked(object sender, RoutedEventArgs e)
    {
        MessageManager.Send(new MainViewMessage(MainViewActionType.CreateBackgroundSettingView));
        VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.WmeetFeatureTypeVirtualBackground);
    }

    /// <summary>
    /// The camera list is read again when the item is clicked, so a camera removed since the flyout
    /// opened is ignored. The stored id and the settings notice change only when SelectCamera
    /// succeeds.
    /// </summary>
    private void CameraRadioMenuFlyoutItem_Click(object sender, RoutedEventArgs e)
    {
        var menuItem = sender as ToggleMenuFlyoutItem;
        
        DeviceManager.VideoDeviceManager().GetCameraList(out var cameraList, out var retCode);
        var deviceUid = cameraList.Find((CameraInfo device) => device.GetDeviceUid() == menuItem.Tag.ToString())?.GetDeviceUid();
        
        if (!string.IsNullOrEmpty(deviceUid))
        {
            if (DeviceManager.VideoDeviceManager().SelectCamera(deviceUid))
            {
                viewModel.voipInfo.SelectedCameraId = deviceUid;
                DeviceManager.NotifyCallSettingUpdate("camera", deviceUid);
            }           
        }
    }
    #endregion
    
    #region onClick_MicMenuBtn

    /// <summary>
    /// Follows the same rebuild steps as the camera flyout, with its own permission check for the
    /// microphone.
    /// </summary>
    private void MicMenuBtn_Click()
    {
        var hasMic = false;
         var micList =new List<SAudioDeviceInfo>();
         
        if (!DeviceManager.IsNeedCheckDevicePermission() || DeviceManager.CheckMicPermission())
        {
            DeviceManager.AudioDeviceManager().GetMicList(out micList);
            if (DeviceManager.AudioDeviceManager().IsHasMic())
            {
                hasMic = true;
            }
        }
        
        foreach (var item in _micMenuItems)
        {
            MicMenuFlyout.Items.Remove(item.Value);
        }
        _micMenuItems.Clear();
        
        // Used to label the system-default entry as the localized default text followed by the
        // current device name in parentheses.
        var defaultDeviceName = viewModel.GetDefaultInputDeviceInfo();
        
        micList.Reverse();
        foreach (var mic in micList)
        {
            var item = new ToggleMenuFlyoutItem
            {
                Tag = mic.wszID,
                Text = mic.wszID == AudioDeviceManager.MIC_DEFAULT_ID? ResourceManager.GetValueByUid("setting_call_system_default_set")+" ("+defaultDeviceName+")" : mic.wszName,
                Style = _toggleMenuFlyoutItemStyle,
            };
            item.Click += MicRadioMenuFlyoutItem_Click;
            _micMenuItems.Add(mic.wszID, item);
            MicMenuFlyout.Items.Insert(0, item);
        }
        
        ResetNoDeviceItem(MicMenuFlyout, _noMicItem, hasMic);
        // Also rewrites the default entry's label, so it matches the name fetched on this open.
        ResetCheckedState(_micMenuItems, 
            AudioDeviceManager.MIC_DEFAULT_ID,
            defaultDeviceName);
        SetSelectedDevice(_micMenuItems, viewModel.voipInfo.SelectedMicId);
        MicMenuFlyout.Placement = SSMediaViewUtils.IsShareHostMediaView()
            ? FlyoutPlacementMode.BottomEdgeAlignedLeft
            : FlyoutPlacementMode.TopEdgeAlignedLeft;
        MicMenuFlyout.ShowAt(MicBtn);
    }

    /// <summary>
    /// The item's Tag holds the device id; the click applies only if the current mic list still
    /// contains that id and SelectMic succeeds.
    /// </summary>
    private void MicRadioMenuFlyoutItem_Click(object sender, RoutedEventArgs e)
    {
        var menuItem = sender as ToggleMenuFlyoutItem;
        
        DeviceManager.AudioDeviceManager().GetMicList(out var inputList);
        var deviceId = inputList.Find((SAudioDeviceInfo device) => device.wszID == menuItem.Tag.ToString() )?.wszID;
        if (!string.IsNullOrEmpty(deviceId))
        {
            if (DeviceManager.AudioDeviceManager().SelectMic(deviceId))
            {
                viewModel.voipInfo.SelectedMicId = deviceId;
                DeviceManager.NotifyCallSettingUpdate("micro", deviceId);
            }
        }
    }
    #endregion
    
    #region onClick_SpeakerMenuBtn

    /// <summary>
    /// The Nvidia separator and toggle appear only under IsNvidiaVisibility; the toggle's check
    /// state comes from the view model each time the flyout opens.
    /// </summary>
    private void SpeakerMenuBtn_Click()
    {
        NvidiaSeparator.Visibility = IsNvidiaVisibility()? Visibility.Visible : Visibility.Collapsed;
        NvidiaAudioEnableBtn.Visibility = IsNvidiaVisibility() ? Visibility.Visible : Visibility.Collapsed;
        
        NvidiaAudioEnableBtn.IsChecked = viewModel.Nvidia;

        // If the speaker list cannot be read, the method returns before changing any item and the
        // flyout is not shown.
        if(!DeviceManager.AudioDeviceManager().GetSpeakerList(out var speakerList))
        {
            return;
        }

        foreach (var item in _speakerMenuItems)
        {
            SpeakerMenuFlyout.Items.Remove(item.Value);
        }
        _speakerMenuItems.Clear();
        
        var defaultDeviceName = viewModel.GetDefaultOutputDeviceInfo();
        
        speakerList.Reverse();
        foreach (var speaker in speakerList)
        {
            var item = new ToggleMenuFlyoutItem
            {
                Tag = speaker.wszID,
                Text = speaker.wszID == AudioDeviceManager.SPEAKER_DEFAULT_ID? ResourceManager.GetValueByUid("setting_call_system_default_set")+" ("+defaultDeviceName+")": speaker.wszName,
                Style = _toggleMenuFlyoutItemStyle,
            };
            item.Click += SpeakerRadioMenuFlyoutItem_Click;
            _speakerMenuItems.Add(speaker.wszID, item);
            SpeakerMenuFlyout.Items.Insert(0, item);
        }

        // Unlike the camera and mic flyouts, no permission check runs here; the no-speaker item
        // depends only on IsHasSpeaker.
        ResetNoDeviceItem(SpeakerMenuFlyout, _noSpeakerItem, DeviceManager.AudioDeviceManager().IsHasSpeaker());
        ResetCheckedState(_speakerMenuItems, 
            AudioDeviceManager.SPEAKER_DEFAULT_ID,
            defaultDeviceName
        );
        SetSelectedDevice(_speakerMenuItems, viewModel.voipInfo.SelectedSpeakerId);
        SpeakerMenuFlyout.Placement = SSMediaViewUtils.IsShareHostMediaView()
            ? FlyoutPlacementMode.BottomEdgeAlignedLeft
            : FlyoutPlacementMode.TopEdgeAlignedLeft;
        SpeakerMenuFlyout.ShowAt(SpeakerBtn);
    }
    
    /// <summary>
    /// Same pattern as the mic handler: the id is checked against the current output list and is
    /// stored only when SelectSpeaker succeeds.
    /// </summary>
    private void SpeakerRadioMenuFlyoutItem_Click(object sender, RoutedEventArgs e)
    {
        var menuItem = sender as ToggleMenuFlyoutItem;
        
        DeviceManager.AudioDeviceManager().GetSpeakerList(out var outputList);
        var deviceId = outputList.Find((SAudioDeviceInfo device) => device.wszID == menuItem.Tag.ToString() )?.wszID;
        if (!string.IsNullOrEmpty(deviceId))
        {
            if (DeviceManager.AudioDeviceManager().SelectSpeaker(deviceId))
            {
                viewModel.voipInfo.SelectedSpeakerId = deviceId;
                DeviceManager.NotifyCallSettingUpdate("speaker", deviceId);
            }
        }
    }
    #endregion
    
    #region UTIL for device lists
    
    /// <summary>
    /// Removes the placeholder and puts it back at the top only when no device exists, so it
    /// appears at most once. A null flyout is logged with the channel id and ignored.
    /// </summary>
    private void ResetNoDeviceItem(MenuFlyout menuFlyout, MenuFlyoutItem noDeviceItem, bool isHasDevice)
    {
        if (menuFlyout == null)
        {
            LogUtil.Logger.Write(LogLevel.INFO, $"ResetNoDeviceItem invalid menu - channel id: {_voipInfo.ChannelId}");
            return;
        }
        if (menuFlyout.Items.Contains(noDeviceItem))
        {
            menuFlyout.Items.Remove(noDeviceItem);
        }
        
        if (!isHasDevice)
        {
            menuFlyout.Items.Insert(0, noDeviceItem);
        }
    }

    /// <summary>
    /// An empty dictionary is logged and left alone. Otherwise every item is unchecked and painted
    /// white, and when both default arguments are given the item whose key matches defaultId is
    /// relabelled.
    /// </summary>
    private void ResetCheckedState(Dictionary<string, ToggleMenuFlyoutItem> deviceMenuItems, string defaultId = null, string defaultName = null)
    {
        if (deviceMenuItems.Count <= 0)
        {
            LogUtil.Logger.Write(LogLevel.INFO, $"ResetCheckedState empty menu - channel id: {_voipInfo.ChannelId}");
            return;
        }
        
        LogUtil.Logger.Write(LogLevel.INFO, "ResetCheckedState");
        foreach (var item in deviceMenuItems)
        {
            item.Value.IsChecked = false;
            item.Value.Foreground = new SolidColorBrush(Colors.White);
            if (defaultId != null && defaultName != null && item.Key == defaultId)
            {
                item.Value.Text = ResourceManager.GetValueByUid("setting_call_system_default_set") + " (" + defaultName + ")";
            }
        }
    }
    
    /// <summary>
    /// Checks the item whose key equals selectedDeviceId and stops. If no key matches, including
    /// when the id is null, the first entry is checked once the loop reaches the last key; for keys
    /// X, Y, Z and a selected id Q, Z triggers checking the first entry. An empty dictionary checks
    /// nothing.
    /// </summary>
    private static void SetSelectedDevice(Dictionary<string, ToggleMenuFlyoutItem> deviceMenuItems, string selectedDeviceId)
    {
        foreach (var item in deviceMenuItems)
        {
            if (item.Key == selectedDeviceId)
            {
                item.Value.IsChecked = true;
                return;
            }
            
            if (item.Key == deviceMenuItems.Last().Key)
            {
                deviceMenuItems.First().Value.IsChecked = true;
            }
        }
    }
    #endregion
    
    #region MIC_SETTING_ICON

    /// <summary>
    /// Picks one of two tooltip styles from MicBtn's resources; an absent key leaves the current
    /// style in place.
    /// </summary>
    private void SetMicToolTipStyle(bool isDown)
    {
        if (isDown)
        {
            if (MicBtn.Resources.TryGetValue("CustomMicToolTip_Up", out var result))
            {
                MicToolTip.Style = result as Style;
            }
        }
        else
        {
            if (MicBtn.Resources.TryGetValue("CustomMicToolTip_Down", out var result))
            {
                MicToolTip.Style = result as Style;
            }
        }
    }

    /// <summary>
    /// The tooltip opens on hover only while the mic is off; when the mic is on it is disabled so
    /// it cannot pop up.
    /// </summary>
    private void MicBtn_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        if (!viewModel.IsMicOn)
        {
            MicToolTip.IsEnabled = true;
            MicToolTip.IsOpen = true;
            MicToolTip.Placement = SSMediaViewUtils.IsShareHostMediaView() ? PlacementMode.Bottom : PlacementMode.Top;
        }
        else
        {
            MicToolTip.IsEnabled = false;
        }
    }

    private void MicBtn_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        MicToolTip.IsOpen = false;
    }

    /// <summary>
    /// Closes any open tooltip as soon as the mic button changes state.
    /// </summary>
    private void MicBtn_Checked(object sender, RoutedEventArgs e)
    {
        MicToolTip.IsOpen = false;
    }

    /// <summary>
    /// Compares the tooltip's top with the button's top in Content coordinates to learn which side
    /// it opened on. With the button at Y 500 and the tooltip at Y 440 the gap is -60, so the Down
    /// style applies; gaps within 15 either way keep the current style.
    /// </summary>
    private void MicToolTip_Opened(object sender, RoutedEventArgs e)
    {
        FlyoutStateChanged?.Invoke(sender, true);
        
        var buttonPoint = MicBtn.TransformToVisual(Content).TransformPoint(new Point(0, 0));
        var toolTipPoint = MicToolTip.TransformToVisual(Content).TransformPoint(new Point(0, 0));

        var gapY = toolTipPoint.Y - buttonPoint.Y;
        if (gapY < -15)
        {
            SetMicToolTipStyle(false);
        }
        else if (gapY > 15)
        {
            SetMicToolTipStyle(true);
        }
    }

    /// <summary>
    /// While the mic flyout is open the tooltip's close is not reported, so hosts keep treating a
    /// popup as open.
    /// </summary>
    private void MicToolTip_Closed(object sender, RoutedEventArgs e)
    {
        if (_isMicFlyoutOpened)
        {
            return;
        }
        
        FlyoutStateChanged?.Invoke(sender, false);
    }

    #endregion

    #region onClick_SShare
    /// <summary>
    /// Asks the main view to show the participant list and records a feature-click statistic.
    /// </summary>
    private void ParticipantsBtn_Click()
    {
        LogUtil.Logger.Write(LogLevel.INFO, $"ParticipantsBtn_Click - channel id: {_voipInfo.ChannelId}");
        MessageManager.Send(new EventCenterMessage(EventMessageType.ShowParticipantList));
        VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.WmeetFeatureTypeParticipants);
    }

    /// <summary>
    /// Refreshes the annotation state right after showing the menu, so its items reflect the share
    /// module's current state.
    /// </summary>
    private void SShareMenuBtn_Click()
    {
        SShareMenuFlyout.Placement = 
            SSMediaViewUtils.IsShareHostMediaView() ? 
                FlyoutPlacementMode.BottomEdgeAlignedLeft :
                FlyoutPlacementMode.TopEdgeAlignedLeft;
        SShareMenuFlyout.ShowAt(SShareBtn);
        viewModel.IsAnnotationStart = VoipService.Instance.GetSShareModule().IsAnnotationStart();
    }
    #endregion

    #region onClick_FuncBtns

    /// <summary>
    /// Drag tracking runs only in the share-host media view; other views neither track presses nor
    /// raise ButtonsPointerPressed.
    /// </summary>
    private void FuncBtns_PointerPressed(object sender, PointerRoutedEventArgs e)
    {
        if (SSMediaViewUtils.IsShareHostMediaView())
        {
            if (e.GetCurrentPoint(sender as UIElement).Properties.IsLeftButtonPressed)
            {
                _isPressed = true;
            }
            ButtonsPointerPressed?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// Raised after the reaction button's visibility changes, so a host can recompute layout, for
    /// example with GetCenterButtonsWidth.
    /// </summary>
    public delegate void ButtonsVisibilityChanged();
    public event ButtonsVisibilityChanged OnButtonsVisibilityChanged;

    /// <summary>
    /// Positions are window-relative; an event at the same position as the last one returns early,
    /// before any drag check or forwarding.
    /// </summary>
    private void FuncBtns_PointerMoved(object sender, PointerRoutedEventArgs e)
    {
        var pos = e.GetCurrentPoint(null).Position;
        if (pos.X == _currentPointerPos.X && pos.Y == _currentPointerPos.Y)
        {
            return;
        }
        _currentPointerPos = pos;

        if (SSMediaViewUtils.IsShareHostMediaView())
        {
            // A move counts as a drag only when the left button is held and a press was recorded
            // here first.
            if (e.GetCurrentPoint(sender as UIElement).Properties.IsLeftButtonPressed)
            {
                if (_isPressed)
                {
                    _isDragged = true;               
                } 
            }
            ButtonsPointerMoved?.Invoke(sender, e);
        }
    }

    /// <summary>
    /// Toggle buttons are first set back to the view model's state, so their checked look changes
    /// only through ViewModel_PropertyChanged once the toggle call below runs.
    /// </summary>
    private void FuncBtns_PointerReleased(object sender, RoutedEventArgs e)
    {
        var toggleBtn = sender as CToggleButton;
        if (toggleBtn != null)
        {
            switch (toggleBtn.Name)
            {
                case "CameraBtn":
                    CameraBtn.IsChecked = viewModel.IsVideoOn;
                    break;
                case "MicBtn":
                    MicBtn.IsChecked = viewModel.IsMicOn;
                    break;
                case "SpeakerBtn":
                    SpeakerBtn.IsChecked = viewModel.IsSpeakerOn;
                    break;
            }
        }
      
        // After a drag in the share-host view the flags are cleared and the release is forwarded
        // without running the button's action; in every other case the button's function runs.
        if (SSMediaViewUtils.IsShareHostMediaView() && _isDragged)
        {
            _isPressed = false;
            _isDragged = false;
            ButtonsPointerReleased?.Invoke(sender, e);
        }
        else
        {
            // The returned task is not awaited, so this handler returns while an awaited share
            // click may still be running.
            DoFunctionBtns(sender);
        }
    }

    /// <summary>
    /// Dispatches on the button's x:Name string, so renaming a button in XAML without updating
    /// these cases leaves it doing nothing. Toggle buttons return after their toggle; names
    /// matching no case are ignored.
    /// </summary>
    private async Task DoFunctionBtns(object sender) 
    {
        // Handle toggle buttons
        var toggleBtn = sender as CToggleButton;
        if (toggleBtn != null)
        {
            switch (toggleBtn.Name)
            {
                case "CameraBtn":
                    viewModel.ToggleCamera();
                    break;
                case "MicBtn":
                    viewModel.ToggleMic();
                    break;
                case "SpeakerBtn":
                    viewModel.ToggleSpeaker();
                    break;
            }
            return;
        }   
        // Handle menu buttons
        var menuBtn = sender as CButton;
        if (menuBtn != null)
        {
            switch (menuBtn.Name)
            {
                case "SShareBtn":
                    // The only awaited action; the remaining menu buttons run synchronously.
                    await viewModel.SShareClicked();
                    break;
                case "ParticipantsBtn":
                    ParticipantsBtn_Click();
                    break;
                case "MessageBtn":
                    MessageBtn_Click();
                    break;
                case "ReactionBtn":
                    ReactionBtn_Click();
                    break;
                case "MoreBtn":
                    MoreBtn_Click();
                    break;
                case "CameraMenuBtn":
                    CameraMenuBtn_Click();
                    break;
                case "MicMenuBtn":
                    MicMenuBtn_Click();
                    break;
                case "SpeakerMenuBtn":
                    SpeakerMenuBtn_Click();
                    break;
                case "SShareMenuBtn":
                    SShareMenuBtn_Click();
                    break;
            }
        }
    }

    /// <summary>
    /// The unread badge is hidden before the chat opens; UpdateUnreadMessageCount shows it again
    /// when a positive count arrives.
    /// </summary>
    private void MessageBtn_Click()
    {
        InforMessageReceived.Visibility = Visibility.Collapsed;
        viewModel.ShowChatRoom();
    }
    
    private void ReactionBtn_Click()
    {
        MessageManager.Send(new MainViewMessage(MainViewActionType.CreateReactionView));
    }

    /// <summary>
    /// Forwarded pointer events from the share-host view, letting a host move the toolbar when a
    /// drag starts on a button.
    /// </summary>
    public event NotifyButtonsEventHandler ButtonsPointerPressed;
    public event NotifyButtonsEventHandler ButtonsPointerReleased;
    public event NotifyButtonsEventHandler ButtonsPointerMoved;
    public delegate void NotifyButtonsEventHandler(object sender, object e);
    #endregion

    #region LanguageChanged
    /// <summary>
    /// Runs when the root Grid loads: it hands the view model the XamlRoot, syncs the toggles and
    /// sets the localized menu texts.
    /// </summary>
    private void OnLoadedConferenceTB(object sender, RoutedEventArgs e)
    {
        viewModel.XamlRoot = this.Content.XamlRoot;
        CameraBtn.IsChecked = viewModel.IsVideoOn;
        MicBtn.IsChecked = viewModel.IsMicOn;
        SpeakerBtn.IsChecked = viewModel.IsSpeakerOn;
        
        ChangeMenuFlyoutItem();
        // Baseline count of the XAML-declared More menu items; MoreBtn_Click treats any extra item
        // as a submenu it inserted earlier.
        _moreMenuItemCountInit = MoreBtnMenuFlyout.Items.Count;
    }
    
    /// <summary>
    /// Reads every static label from ResourceManager, so calling it again after a language switch
    /// relabels the menus.
    /// </summary>
    private void ChangeMenuFlyoutItem()
    {
        MeetingInfoMenuItem.Text = ResourceManager.GetValueByUid("meeting_link_info");
        NetworkStatusMenuItem.Text = ResourceManager.GetValueByUid("v2_ss_status_pu_title");
        RecordMeetingMenuItem.Text = ResourceManager.GetValueByUid("voip_cnote_menu");
        InviteMenuItem.Text = ResourceManager.GetValueByUid("popup_groupcall_non_participant");
        FullScreen.Text = ResourceManager.GetValueByUid("Tooltip_full_screen");
        
        TitleView.Text = ResourceManager.GetValueByUid("v2_call_btn_vmode_tiles");
        SpeakerView.Text = ResourceManager.GetValueByUid("v2_call_btn_vmode_speaker");
        SShareView.Text = ResourceManager.GetValueByUid("v2_call_btn_vmode_screenshare");
        
        SettingsMenuItem.Text = ResourceManager.GetValueByUid("v2_call_setting_link_label");
        GotoHelpMenuItem.Text = ResourceManager.GetValueByUid("v2_call_help_link_label");
        LeaveMenuItem.Text = ResourceManager.GetValueByUid("v2_group_call_btn_leave");
        
        MicToolTip.Content = ResourceManager.GetValueByUid("window_groupcall_mike_default_off");

        CamSettingBtn.Text= ResourceManager.GetValueByUid("v2_call_setting_link_label");
        MicSettingBtn.Text= ResourceManager.GetValueByUid("v2_call_setting_link_label");
        SpeakerSettingBtn.Text = ResourceManager.GetValueByUid("v2_call_setting_link_label");
    }

    /// <summary>
    /// A checked button means the device is on, so its caption offers the opposite action, for
    /// example camera off while video runs.
    /// </summary>
    private void ChangeTogleButton()
    {
        if (CameraBtn.IsChecked == true)
        {
            CameraTxt.Text = ResourceManager.GetValueByUid("ss_camera_off");
        }
        else
        {
            CameraTxt.Text = ResourceManager.GetValueByUid("ss_camera_on");
        }
        if (MicBtn.IsChecked == true)
        {
            MicTxt.Text = ResourceManager.GetValueByUid("ss_mic_off");
        }
        else
        {
            MicTxt.Text = ResourceManager.GetValueByUid("ss_mic_on");
        }
        if (SpeakerBtn.IsChecked == true)
        {
            SpeakerTxt.Text = ResourceManager.GetValueByUid("ss_speaker_off");
        }
        else
        {
            SpeakerTxt.Text = ResourceManager.GetValueByUid("ss_speaker_on");
        }
    }
    
    /// <summary>
    /// EventCenter may deliver on any thread, so each case queues its UI work on this control's
    /// DispatcherQueue; other message types are ignored.
    /// </summary>
    public void HandleMessageConferToolBar(object a, EventCenterMessage message)
    {
        switch (message.Type)
        {
            case EventMessageType.DisplayLanguageChanged:
                DispatcherQueue.TryEnqueue(() =>
                {
                    // The resource language is switched before relabelling, since both relabel
                    // methods read from ResourceManager. Generated device items keep their text
                    // until their flyout is rebuilt.
                    ResourceManager.OnLanguageChanged(message.Message);
                    ChangeTogleButton();
                    ChangeMenuFlyoutItem();
                });
                break;
            case EventMessageType.UpdateUnreadMsgCount:
                DispatcherQueue.TryEnqueue(() =>
                {
                    UpdateUnreadMessageCount(message.Message);
                });
                break;
            case EventMessageType.AnnotationEnableChanged:
                DispatcherQueue.TryEnqueue(() =>
                {
                    UpdateAnnotationVisibility();
                });
                break;
            case EventMessageType.VoipReactionEnableChanged:
                DispatcherQueue.TryEnqueue(() =>
                {
                    UpdateReactionVisibility();
                });
                break;
        }

    }

    /// <summary>
    /// The annotation button's visibility follows VoipWmeetUtilities.IsAnnotationEnable each time
    /// this runs.
    /// </summary>
    private void UpdateAnnotationVisibility()
    {
        var isEnable = VoipWmeetUtilities.IsAnnotationEnable();
        SShareAnnotationBtn.Visibility = isEnable ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Also notifies width listeners and always closes any open reaction view, even when reactions
    /// stay enabled.
    /// </summary>
    private void UpdateReactionVisibility()
    {
        var isEnable = viewModel.voipInfo.IsVoipReactionEnable;
        ReactionBtn.Visibility = isEnable ? Visibility.Visible : Visibility.Collapsed;
        OnButtonsVisibilityChanged?.Invoke();
        MessageManager.Send(new MainViewMessage(MainViewActionType.CloseReactionView));    
    }

    /// <summary>
    /// Text that does not parse leaves the badge unchanged. "5" shows 5, "150" shows 99+, and "0"
    /// or a negative value clears and hides the badge.
    /// </summary>
    private void UpdateUnreadMessageCount(string msgSn)
    {
        bool isParsed = int.TryParse(msgSn, out var result);
        
        if (!isParsed)
        {
            return;
        }

        if (result > 0 && result <= 99)
        {
            MessageReceivedTxt.Text = result.ToString();
            InforMessageReceived.Visibility = Visibility.Visible;
        }
        else if(result > 99)
        {
            MessageReceivedTxt.Text = "99+";
            InforMessageReceived.Visibility = Visibility.Visible;
        }
        else 
        {
            MessageReceivedTxt.Text = "";
            InforMessageReceived.Visibility = Visibility.Collapsed;
        }
  
    }

    /// <summary>
    /// Removes the message registrations, the share callback and the view-model handler, and stops
    /// x:Bind tracking; viewModel is null afterwards, so this must be the last call on the control.
    /// </summary>
    private void Release(object sender, RoutedEventArgs e)
    {
        MessageManager.UnregisterAll(this);
    
        EventCenter.Unregister(this, EventMessageType.DisplayLanguageChanged);
        EventCenter.Unregister(this, EventMessageType.UpdateUnreadMsgCount);
        EventCenter.Unregister(this, EventMessageType.AnnotationEnableChanged);
        EventCenter.Unregister(this, EventMessageType.VoipReactionEnableChanged);
        
        VoipService.Instance.GetSShareModule().WmeetCallBackEvent -= WmeetCallBack;
        Bindings.StopTracking();
        viewModel.PropertyChanged -= ViewModel_PropertyChanged;
        viewModel = null;
    }
    #endregion

    #region LanguageItemClicked

    /// <summary>
    /// MoreClicked runs first so the interpreter flags read below are current. When interpreter
    /// mode is hidden, the menu opens without its items being changed.
    /// </summary>
    private void MoreBtn_Click()
    {
        viewModel.MoreClicked();
        if (!viewModel.InterpreterMeetingVisible)
        {
            ShowMoreMenu();
            return;
        }
        var itemInterpreter = new MenuFlyoutSubItem
        {
            Text = ResourceManager.GetValueByUid("interpreter_meeting_label"),
            Visibility = viewModel.InterpreterMeetingVisible ? Visibility.Visible : Visibility.Collapsed,
            Style = _toolbarMenuFlyoutSubItemStyle
        };

        // Detailed interpreter settings appear only for paid users.
        var detailedOptions = new MenuFlyoutItem
        {
            Text = ResourceManager.GetValueByUid("interpreter_setting"),
            Style = _toolbarMenuFlyoutItemStyle,
            Padding = new Thickness(35, 0, 14, 0),
            Visibility = viewModel.voipInfo.IsPaidUser() ? Visibility.Visible : Visibility.Collapsed
        };
        detailedOptions.Click += DetailedOptionsItem_Click;

        // The separator appears only when both the language list and the detailed options are
        // shown, so it always sits between two visible parts.
        var showLanguageSeparator = viewModel.LanguageListVisibility == Visibility.Visible && viewModel.voipInfo.IsPaidUser();
        var separator = new MenuFlyoutSeparator { Style = _toolbarMenuSeparatorStyle, Visibility = showLanguageSeparator ? Visibility.Visible : Visibility.Collapsed };

        // A disabled item used as a heading above the language choices.
        var listeningList = new MenuFlyoutItem
        {
            Text = ResourceManager.GetValueByUid("interpreter_listening_list"),
            IsEnabled = false,
            Style = _toolbarMenuFlyoutItemStyle,
            Height = 25,
            Padding = new Thickness(16, 0, 14, 0),
            Visibility = viewModel.LanguageListVisibility
        };
        
        itemInterpreter.Items.Add(detailedOptions);
        itemInterpreter.Items.Add(separator);
        itemInterpreter.Items.Add(listeningList);
        
        foreach(var languageItem in GetLanguageMenuItems())
        {
            itemInterpreter.Items.Add(languageItem);
        }

        // An extra item beyond the baseline can only be the submenu inserted at index 0 on a
        // previous open, so it is removed before the new one goes in.
        if (MoreBtnMenuFlyout.Items.Count > _moreMenuItemCountInit)
        {
            MoreBtnMenuFlyout.Items.RemoveAt(0);
        }

        // The submenu is added only when at least one of its parts is visible; otherwise the menu
        // opens with no interpreter entry.
        if (listeningList.Visibility == Visibility.Visible || detailedOptions.Visibility == Visibility.Visible)
        {
            MoreBtnMenuFlyout.Items.Insert(0, itemInterpreter); 
        }
        ShowMoreMenu();
    }

    private void DetailedOptionsItem_Click(object sender,  RoutedEventArgs e)
    {
        viewModel.DetailedOptionsClicked();
    }

    private void ShowMoreMenu()
    {
        MoreBtnMenuFlyout.Placement = SSMediaViewUtils.IsShareHostMediaView()
            ? FlyoutPlacementMode.BottomEdgeAlignedLeft
            : FlyoutPlacementMode.TopEdgeAlignedLeft;
        MoreBtnMenuFlyout.ShowAt(MoreBtn);
    }

    /// <summary>
    /// Builds one toggle item per listening language, with the localized no-language choice first,
    /// and checks exactly one item.
    /// </summary>
    private List<ToggleMenuFlyoutItem> GetLanguageMenuItems()
    {
        var speakingLanguages = viewModel.GetListeningLanguages();
        speakingLanguages.Insert(0, ResourceManager.GetValueByUid("interpreter_no_language"));
        
        var items = new List<ToggleMenuFlyoutItem>();
        foreach (var language in speakingLanguages)
        {
            var item = new ToggleMenuFlyoutItem()
            {
                Text = language,
                Visibility = viewModel.LanguageListVisibility,
                Style = _toggleMenuFlyoutItemStyle
            };
            item.Click += LanguageItem_Click;
            items.Add(item);
        }
        
        var languageName = viewModel.GetListeningLangStr();
        
        var isInValidLanguage = true;
        // The check uses a fresh language list, so the prepended no-language entry can never count
        // as a valid current language.
        foreach (var lang in viewModel.GetListeningLanguages())
        {
            if (lang == languageName)
            {
                isInValidLanguage = false;
                break;
            }
        }
        
        // For languages [English, Korean] with Korean active, Korean is checked; with an empty or
        // unknown current value, the no-language item is checked.
        var text = isInValidLanguage ? ResourceManager.GetValueByUid("interpreter_no_language") : languageName;
        foreach (var item in items)
        {
            if (item.Text == text)
            {
                item.IsChecked = true;
                break;
            }
        }
        return items;
    }

    /// <summary>
    /// Items are matched by their visible text: the localized no-language label returns to the main
    /// room, and any other text is passed on as a language name.
    /// </summary>
    private void LanguageItem_Click(object sender, RoutedEventArgs e)
    {
        var item = sender as ToggleMenuFlyoutItem;
        var text = item.Text;
        if (text == ResourceManager.GetValueByUid("interpreter_no_language"))
        {
            viewModel.ChangeListeningToMainRoom();    
            return;
        }
        viewModel.SwitchListeningLanguage(text);
    }

    /// <summary>
    /// In SShare view the two glyphs swap the other way round from other views, so open and closed
    /// look opposite between the modes.
    /// </summary>
    private void SpeakerFlyoutOpened(object sender, object e)
    {
        SpeakerMenuBtnIcon.Glyph = _viewType == ViewType.SShare ? "\uE96D" : "\uE96E";
        FlyoutStateChanged?.Invoke(sender, true);
    }

    private void SpeakerFlyoutClosed(object sender, object e)
    {
        SpeakerMenuBtnIcon.Glyph = _viewType == ViewType.SShare ? "\uE96E" : "\uE96D";       
        FlyoutStateChanged?.Invoke(sender, false);
    }

    private void CameraFlyoutOpened(object sender, object e)
    {
        CameraMenuBtnIcon.Glyph = _viewType == ViewType.SShare ? "\uE96D" : "\uE96E";
        FlyoutStateChanged?.Invoke(sender, true);
    }

    private void CameraFlyoutClosed(object sender, object e)
    {
        CameraMenuBtnIcon.Glyph = _viewType == ViewType.SShare ? "\uE96E" : "\uE96D";
        FlyoutStateChanged?.Invoke(sender, false);
    }

    private void MicFlyoutOpened(object sender, object e)
    {
        MicMenuBtnIcon.Glyph = _viewType == ViewType.SShare ? "\uE96D" : "\uE96E";
        FlyoutStateChanged?.Invoke(sender, true);
        // The flag is set after the open notice; MicToolTip_Closed reads it to hold back its close
        // notice while this flyout is open.
        _isMicFlyoutOpened = true;
    }

    private void MicFlyoutClosed(object sender, object e)
    {
        MicMenuBtnIcon.Glyph = _viewType == ViewType.SShare ? "\uE96E" : "\uE96D";
        FlyoutStateChanged?.Invoke(sender, false);
        _isMicFlyoutOpened = false;
    }

    private void SShareMenuFlyout_Opened(object sender, object e)
    {
        FlyoutStateChanged?.Invoke(sender, true);
    }

    private void SShareMenuFlyout_Closed(object sender, object e)
    {
        FlyoutStateChanged?.Invoke(sender, false);
    }

    private void MoreBtnMenuFlyout_Opened(object sender, object e)
    {
        FlyoutStateChanged?.Invoke(sender, true);
    }

    private void MoreBtnMenuFlyout_Closed(object sender, object e)
    {
        FlyoutStateChanged?.Invoke(sender, false);
    }
    #endregion
    
    
    #region onClick_MoreButtonMenu

    /// <summary>
    /// The three view items act as one radio group: the chosen one gets _checkedColor, and the
    /// other two turn white and are unchecked.
    /// </summary>
    private void TileViewClicked(object sender, RoutedEventArgs e)
    {
        viewModel.TileViewClicked();
        TitleView.Foreground = _checkedColor;
        SpeakerView.Foreground = new SolidColorBrush(Colors.White);
        SShareView.Foreground = new SolidColorBrush(Colors.White);
        SpeakerView.IsChecked = false;
        SShareView.IsChecked = false;
    }

    private void SpeakerViewClicked(object sender, RoutedEventArgs e)
    {
        viewModel.SpeakerViewClicked();
        TitleView.Foreground = new SolidColorBrush(Colors.White);
        SpeakerView.Foreground = _checkedColor;
        SShareView.Foreground = new SolidColorBrush(Colors.White);
        TitleView.IsChecked = false;
        SShareView.IsChecked = false;
    }

    private void SShareViewClicked(object sender, RoutedEventArgs e)
    {
        viewModel.SShareViewClicked();
        TitleView.Foreground = new SolidColorBrush(Colors.White);
        SpeakerView.Foreground = new SolidColorBrush(Colors.White);
        SShareView.Foreground = _checkedColor;
        SpeakerView.IsChecked = false;
        TitleView.IsChecked = false;
    }

    /// <summary>
    /// Shell execute hands the guide link to the system's default handler instead of starting it as
    /// a program.
    /// </summary>
    private void HelpClicked(object sender, RoutedEventArgs e)
    {
        var fileIndexPage = new Process();
        fileIndexPage.StartInfo.UseShellExecute = true;
        fileIndexPage.StartInfo.FileName = Utilities.GetMMGuideLink().ToString();
        fileIndexPage.Start();
    }

    private void LeaveMenuItem_Click(object sender, RoutedEventArgs e)
    {
        viewModel.LeaveClicked();
    }

    #endregion
    
    private void SwitchViewBtn_Click(object sender, RoutedEventArgs e)
    {
        viewModel.SwitchViewBtn_Click();
    }

}
