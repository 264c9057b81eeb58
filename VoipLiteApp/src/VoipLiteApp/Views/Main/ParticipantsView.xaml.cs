/*
 * Runs a dark-themed participants window for a call that stays out of the task switcher and cannot
 * be minimized. The constructor wires the title bar close action, a toast manager, a mute-all
 * tooltip, load and keyboard handlers and a display-language subscription, and OnClose tears most
 * of these down when the window closes. Button handlers pass actions to the view model: copying
 * meeting info, muting everyone after a confirmation dialog, opening the invite window through the
 * message manager, and showing a person's profile. Menu texts are set on load and set again after
 * a language change, on the UI thread.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using CustomWindowLib;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Voip.Services.VOIP;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteUtilities;
using Voip.Views.Main;
using static VoipLiteApp.Services.Messages.WindowMessageHandler;
using WmeetAdapter;
using WinRT.Interop;
using WinUIEx;

namespace VoipLiteApp.Views.Main;

public sealed partial class ParticipantsView : WindowBase
{
    internal ParticipantsViewModel model = new ParticipantsViewModel();
    private readonly TransparentDragControl.TransparentDrag dragArea = new TransparentDragControl.TransparentDrag();
    private readonly ToastManager _toastManager;
    /// <summary>
    /// Created in the constructor, then released and set to null in OnClose, so the pointer and
    /// click handlers reach it through null-conditional calls.
    /// </summary>
    private MuteAllToolTip _muteAllToolTip;
    public ParticipantsView() : base(ElementTheme.Dark)
    {
        this.InitializeComponent();
        this.Title = WindowViewUtil.GetDefaultWindowTitle();
        WinUIEx.WindowExtensions.SetIsShownInSwitchers(this, false);
        this.Closed += OnClose;

        TitleBar.Initialize(this, dragArea, ElementTheme.Dark);
        // Hides the window before closing it; Close raises Closed, which runs OnClose.
        TitleBar.SetCloseAction(() =>
        {
            this.Hide();
            Close();
            return;
        });

        _toastManager?.Release();
        _toastManager = new ToastManager(this, false);

        if (_muteAllToolTip == null)
        {
            _muteAllToolTip = new MuteAllToolTip();
        }

        if (this.Content is Grid root)
        {
            root.Loaded += OnLoadedParticipantContent;
            root.ProcessKeyboardAccelerators += OnProcessKeyboardAccelerators;
        }

        EventCenter.Register(this, HandleMessageParticipants, EventMessageType.DisplayLanguageChanged);

        CustomWindow.IsMinimizable = false;
    }
    private void Release()
    {
        if (this.Content is Grid root)
        {
            root.Loaded -= OnLoadedParticipantContent;
        }
        EventCenter.Unregister(this, EventMessageType.DisplayLanguageChanged);
    }

    private void CopyMeetingInfoBtn_Click(object sender, RoutedEventArgs e)
    {
        model?.CopyMeetingInfo(true);
        _toastManager?.CopyLink(true);
    }

    private void MuteAllBtn_Click(object sender, RoutedEventArgs e)
    {
        _muteAllToolTip?.HideToolTip();

        this.Activate();
        this.BringToFront();

        string title = ResourceManager.GetValueByUid("v2_group_call_participants_all_mute_alert");
        string content = ResourceManager.GetValueByUid("v2_group_call_participants_all_mute_alert_desc");
        // When an external device is among the participants, the default alert texts are replaced
        // by the variant texts.
        if (model != null && model.participantDataMgr.IsExternalDeviceInParticipantsList())
        {
            title = ResourceManager.GetValueByUid("v2_group_call_participants_all_mute_alert_poly");
            content = ResourceManager.GetValueByUid("v2_group_call_participants_all_mute_alert_poly_desc");
        }
        // Not awaited, so the click handler returns while the dialog is open; MuteAll runs only if
        // the user confirms.
        onHandleMessageBoxEvent(title, content);
    }
    private void MuteAllBtn_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        AppWindow appWindow = AppWindow;
        if (appWindow == null || Content == null || this.Content.XamlRoot == null || _muteAllToolTip == null)
        {
            return;
        }
        // AppWindow.Position is in physical pixels while the window and control sizes are scaled
        // by RasterizationScale. Example at scale 1.5 with the window at (100,100), sized 400x600,
        // a 40x32 button and a 200x60 tooltip: X = 100+600-1.5*240/2 = 520 and Y = 100+900-1.5*92
        // = 862.
        double scale = this.Content.XamlRoot.RasterizationScale;
        int littleX = appWindow.Position.X + (int)(this.Width * scale);
        int littleY = appWindow.Position.Y + (int)(this.Height * scale);
        littleX -= (int)(scale * (MuteAllBtn.ActualWidth + _muteAllToolTip.Width) / 2);
        littleY -= (int)(scale * (MuteAllBtn.ActualHeight + _muteAllToolTip.Height));
        _muteAllToolTip.ShowToolTip(new Windows.Graphics.PointInt32(littleX, littleY), scale);
    }
    private void MuteAllBtn_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        _muteAllToolTip?.HideToolTip();
    }
    private void NonParticipantBtn_Click(object sender, RoutedEventArgs e)
    {
        this.Activate();
        this.BringToFront();

        MessageManager.Send(new InviteViewHandler() { Type = WindowMessage.Open, ParentHwnd = WindowNative.GetWindowHandle(this) });

        VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.PARTICIPANT);
    }

    public async Task onHandleMessageBoxEvent(string text, string textEx = "")
    {
        DialogBox dialog = new DialogBox(this, DialogBox.Style.WarningWithAlert, text, isCenterScreen: false, contentEx: textEx);
        await dialog.ShowAsync();

        // Any result other than Confirm, such as dismissing the dialog, leaves everyone's audio
        // unchanged.
        if (dialog.Result == DialogResult.Confirm)
        {
            model?.MuteAll();
        }
    }
    private void ParticipantsView_Closed(object sender, WindowEventArgs args)
    {
        // Stops x:Bind updates, then removes the Loaded handler and the language subscription
        // through Release.
        this.Bindings.StopTracking();
        this.Release();
    }
    private void OnClose(object sender, WindowEventArgs args)
    {
        // Unsubscribes first so this teardown runs only once per window.
        this.Closed -= OnClose;

        this.dragArea.Dettach();
        this._toastManager?.Release();
        this.model.Release();
        _muteAllToolTip?.Release();
        _muteAllToolTip = null;
    }

    public void AlignBaseOnParentWindow(WindowBase wParent)
    {
        WindowViewUtil.AlignBaseOnParentWindow(this, wParent);
    }
    private async void ShowPersonalProfile(object sender, RoutedEventArgs e)
    {
        // Guest logins get no profile at all.
        if (model.voipInfo.IsGuestLogin)
        {
            return;
        }

        // The tag holds a numeric user id. If its converted user id contains "sip", a confirm-only
        // notice is shown instead of the profile. A tag that does not parse as a long goes
        // straight to the model.
        string tag = (((sender as CGrid)!).Tag!).ToString();
        if (long.TryParse(tag, out long tagInt64) && VoipLiteUtilities.Utilities.ConvertToUserID(tagInt64).Contains("sip"))
        {
            DialogBox dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly, ResourceManager.GetValueByUid("profile_linewm_withdraw_popup"), false, false, true, "");
            await dialog.ShowAsync();
            return;
        }
        model.ShowPersonalProfile(tag, WindowNative.GetWindowHandle(this));
    }
    private void OnLoadedParticipantContent(object sender, RoutedEventArgs e)
    {
        ChangeMenuFlyoutItem();
    }
    private void ChangeMenuFlyoutItem()
    {
        CopyMenuItem.Text = ResourceManager.GetValueByUid("meeting_link_copy_menu");
        NonParticipantMenuItem.Text = ResourceManager.GetValueByUid("popup_groupcall_non_participant");
    }
    private void OnProcessKeyboardAccelerators(UIElement sender, ProcessKeyboardAcceleratorEventArgs args)
    {
        // Ctrl+Shift+M hides and closes the window in the same way as the title bar close action.
        if (args.Modifiers == (Windows.System.VirtualKeyModifiers.Control | Windows.System.VirtualKeyModifiers.Shift) &&
            args.Key == Windows.System.VirtualKey.M)
        {
            this.Hide();
            Close();
        }
    }

    public void HandleMessageParticipants(object a, EventCenterMessage message)
    {
        if (message.Type == EventMessageType.DisplayLanguageChanged)
        {
            // Enqueued on the window's dispatcher so the resource switch and the menu text updates
            // run on the UI thread.
            this.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Normal,
            () =>
            {
                ResourceManager.OnLanguageChanged(message.Message);
                ChangeMenuFlyoutItem();
            });
        }
    }
    private void UserInfoStackPanel_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (sender is not StackPanel stackPanel)
            return;

        if (stackPanel.FindName("NameInfoText") is TextBlock nameInfoText)
        {
            // Caps the name to the panel width minus the icon width when the icon is visible. For
            // example, a 200-wide panel with a 16-wide icon gives a MaxWidth of 184. A result of
            // zero or less, as before layout or when the icon is wider than the panel, leaves the
            // old MaxWidth in place.
            double maxWidth = stackPanel.ActualSize.X;
            if (stackPanel.FindName("LWIcon") is CImage lwIcon && lwIcon.Visibility == Visibility.Visible)
            {
                maxWidth -= lwIcon.Width;
            }
            if (maxWidth > 0)
            {
                nameInfoText.MaxWidth = maxWidth;
            }
        }

        // The description may use the full panel width, and it is updated only once the panel has
        // a positive width.
        if (stackPanel.FindName("DescriptionText") is TextBlock descriptionText)
        {
            var descriptionMaxWidth = stackPanel.ActualSize.X;
            if (descriptionMaxWidth > 0)
            {
                descriptionText.MaxWidth = descriptionMaxWidth;
            }
        }
    }
}
