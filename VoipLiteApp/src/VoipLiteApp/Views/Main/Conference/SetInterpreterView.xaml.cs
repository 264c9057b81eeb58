/*
 * Code-behind for a fixed-size window where the user assigns interpreters to conference
 * participants, picks their language pairs and removes them. Each menu item carries a participant
 * number in its Tag. Language picks go through a popup into the ViewModel. Adding or changing an
 * interpreter sends a message that opens a separate interpreter list window at this window's
 * position. Finishing checks that no listed interpreter is the current screen-share host, asks for
 * confirmation and checks again, then hands off to ViewModel.FinishInterpreterSetting. Closing
 * with unsaved changes asks first, and the Closed handler tears everything down and tells the list
 * window to close.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using CommunityToolkit.WinUI.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

using NeLo2API;

using TransparentDragControl;

using Voip.Services.VOIP;

using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;

using VoipLiteUtilities;

using Windows.Foundation;
using Windows.Graphics;
using Windows.UI;

using WinRT.Interop;

using WinUIEx;

namespace VoipLiteApp.Views.Main.Conference;

public sealed partial class SetInterpreterView
{
    /// <summary>
    /// ViewModel of the Set Interpreter View.
    /// </summary>
    internal ViewModels.SetInterpreterViewModel ViewModel = new();

    /// <summary>
    /// Transparent Drag Area.
    /// </summary>
    private readonly TransparentDrag _dragArea = new();

    /// <summary>
    /// Set only after a finished save, so that OnBtnCloseClicked closes without the unsaved-changes
    /// prompt.
    /// </summary>
    private bool _isFinishSettingClicked;

    /// <summary>
    /// One popup instance is reused for every language choice and is hidden when the window closes.
    /// </summary>
    private InterpreterSetLangPopup _setLangPopup = new();


    /// <summary>
    /// Constructor of the class.
    /// </summary>
    public SetInterpreterView() : base(ElementTheme.Light)
    {
        InitializeComponent();
        this.Title = Services.ResourceManager.GetValueByUid("interpreter_setting");

        // The title bar uses the dark theme while the window body is light, and its close button
        // is routed to OnBtnCloseClicked rather than closing the window directly.
        TitleBar.Initialize(this, _dragArea, ElementTheme.Dark);
        TitleBar.SetCloseAction(OnBtnCloseClicked);

        // The Closed handler unsubscribes itself during teardown.
        Closed += SetInterpreterView_Closed;
        _isFinishSettingClicked = false;

        CustomWindow.IsResizable = false;
        CustomWindow.IsMaximizable = false;
        CustomWindow.IsMinimizable = false;
    }

    /// <summary>
    /// Shared Loaded handler for interpreter labels in the list.
    /// </summary>
    private void InterpreterTextLabel_Loaded(object sender, RoutedEventArgs e)
    {
        var textBox = sender as TextBlock;
        if (textBox is null)
        {
            return;
        }

        // The "%ld" placeholder is stripped rather than filled; only the element named
        // DefaultInterpreterLabel gets the number 1 appended.
        textBox.Text = Services.ResourceManager.GetValueByUid("interpreter_text_label").Replace("%ld", "");

        if (textBox.Name == "DefaultInterpreterLabel")
        {
            textBox.Text += "1";
        }
    }

    private void SelectLanguageMenuFlyoutItem_Loaded(object sender, RoutedEventArgs e)
    {
        (sender as MenuFlyoutItem)!.Text = Services.ResourceManager.GetValueByUid("interpreter_language_choice");
    }

    private void ChangeInterpreterMenuFlyoutItem_Loaded(object sender, RoutedEventArgs e)
    {
        (sender as MenuFlyoutItem)!.Text = Services.ResourceManager.GetValueByUid("interpreter_change");
    }

    private void DeleteInterpreterMenuFlyoutItem_Loaded(object sender, RoutedEventArgs e)
    {
        (sender as MenuFlyoutItem)!.Text = Services.ResourceManager.GetValueByUid("interpreter_cancel_label");
    }

    /// <summary>
    /// Closes at once if the setting was finished or nothing changed; otherwise asks first.
    /// </summary>
    internal void OnBtnCloseClicked()
    {
        if (_isFinishSettingClicked || !ViewModel.IsSettingChanged)
        {
            this.Hide();
            this.Close();
        }
        else
        {
            // Fire-and-forget, because the close callback is synchronous.
            _ = OnClosing();
        }
    }

    private async Task OnClosing()
    {
        var dialog = new DialogBox(this, DialogBox.Style.ConfirmAndCancelWithAlert,
            Services.ResourceManager.GetValueByUid("interpreter_edit_not_save_alert"));
        await dialog.ShowAsync();
        // Any result other than Confirm keeps the window open with its edits intact.
        if (dialog.Result != DialogResult.Confirm)
        {
            return;
        }
        this.Hide();
        this.Close();
    }

    /// <summary>
    /// Hover highlight for a list row, which also reveals that row's InterpreterMoreBtn;
    /// PointerExited undoes both.
    /// </summary>
    private void ListViewItem_PointerEntered(object sender, PointerRoutedEventArgs e)
    {
        (sender as StackPanel)!.Background = new SolidColorBrush(Color.FromArgb(255, 242, 244, 246));
        FrameworkElement? findChild = (sender as StackPanel)!.FindChild("InterpreterMoreBtn");
        if (findChild is not null)
        {
            findChild.Visibility = Visibility.Visible;
        }
    }

    private void ListViewItem_PointerExited(object sender, PointerRoutedEventArgs e)
    {
        (sender as StackPanel)!.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
        FrameworkElement? findChild = (sender as StackPanel)!.FindChild("InterpreterMoreBtn");
        if (findChild is not null)
        {
            findChild.Visibility = Visibility.Collapsed;
        }
    }

    private async void SelectLanguage_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuFlyoutItem item)
        {
            return;
        }

        // Tag holds the participant number. If the ViewModel cannot supply that participant's
        // current language pair, the attempt is logged and nothing opens.
        if (!ViewModel.GetLanguage((long)item.Tag, out var defaultLang))
        {
            LogUtil.Logger.Write(LogUtil.LogLevel.DEBUG,
                $"Invalid languages pair from user {item.Tag}", ENeloErrorCode.APIERR_CODE_WRONGAPIUSE);
            return;
        }

        // The shared popup is re-initialised on every use with the participant's current pair.
        _setLangPopup.Init(true, defaultLang);
        // The popup is attached to this window's XamlRoot so that it shows over this window.
        _setLangPopup.XamlRoot = this.Content.XamlRoot;
        await _setLangPopup.ShowDialogAsync();
        if (_setLangPopup.Result != DialogResult.Confirm)
        {
            return;
        }

        if (item.Tag is null)
        {
            return;
        }

        // Only a confirmed popup result is written back to the ViewModel for that participant.
        ViewModel.SelectLanguage((long)item.Tag, _setLangPopup.SelectedLangPair);
    }

    private void ChangeInterpreter_Click(object sender, RoutedEventArgs e)
    {
        var item = sender as MenuFlyoutItem;
        if (item is null)
        {
            return;
        }

        if (item.Tag is not null)
        {
            // Opens the interpreter list window to replace the interpreter for this participant
            // number, placed using this window's position.
            MessageManager.Send(new InterpreterListViewHandler
            {
                Type = WindowMessageHandler.WindowMessage.Open,
                Position = AppWindow.Position,
                UserNo = (long)item.Tag
            });
        }
    }

    private async void DeleteInterpreter_Click(object sender, RoutedEventArgs e)
    {
        // Removal happens only after the user confirms the alert.
        var dialog = new DialogBox(this, DialogBox.Style.ConfirmAndCancelWithAlert,
            Services.ResourceManager.GetValueByUid("interpreter_cancel_alert"));
        await dialog.ShowAsync();
        if (dialog.Result != DialogResult.Confirm)
        {
            return;
        }

        var item = sender as MenuFlyoutItem;
        if (item is null)
        {
            return;
        }

        if (item.Tag is not null)
        {
            ViewModel.ParticipantDataMgr.RemoveInterpreter((long)item.Tag);
        }
    }

    private async void AddInterpreterItem_PointerReleased(object sender, PointerRoutedEventArgs e)
    {
        // The count of InterpreterDictTemp is compared for equality with the limit. For example,
        // with a maximum of 4 and 4 entries, an alert shows with "%ld" replaced by 4 and no list
        // window opens.
        int maxCount = ViewModel.GetMaxInterpreterCount();
        if (ViewModel.ParticipantDataMgr.InterpreterDictTemp.Count == maxCount)
        {
            var dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly,
                Services.ResourceManager.GetValueByUid("interpreter_max_alert").Replace("%ld", maxCount.ToString()));
            await dialog.ShowAsync();
            return;
        }

        // UserNo -1 marks an add, unlike ChangeInterpreter_Click, which passes a real participant
        // number.
        MessageManager.Send(new InterpreterListViewHandler
        {
            Type = WindowMessageHandler.WindowMessage.Open,
            Position = AppWindow.Position,
            UserNo = -1
        });
    }

    private void SetInterpreterView_Closed(object sender, WindowEventArgs args)
    {
        // Teardown order: the ViewModel is released and binding tracking stops before the
        // ViewModel reference is nulled.
        Closed -= SetInterpreterView_Closed;
        ViewModel.Release();
        Bindings.StopTracking();
        ViewModel = null!;
        _dragArea.Dettach();
        _setLangPopup.Hide();
        // Sent on the current thread while the window is closing, so that the interpreter list
        // window is told to close.
        MessageManager.SendOnCurrentThread(new InterpreterListViewHandler
        {
            Type = WindowMessageHandler.WindowMessage.Close,
            Position = AppWindow.Position
        });
    }

    /// <summary>
    /// Event handler for the finish setting button.
    /// </summary>
    private async void FinishSettingBtn_Click(object sender, RoutedEventArgs e)
    {
        // Any interpreter who is the current screen-share host blocks the save with an alert.
        foreach (KeyValuePair<long, Tuple<string, string>> keyValue in ViewModel.ParticipantDataMgr.InterpreterDictTemp)
        {
            global::Voip.Services.VOIP.SShare.IVoipShare shareInstance = VoipService.Instance.GetSShareModule();
            if (shareInstance.IsSharing() && shareInstance.IsShareHost(keyValue.Key))
            {
                var dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly,
                    Services.ResourceManager.GetValueByUid("interpreter_ss_alert2"));
                await dialog.ShowAsync();
                return;
            }
        }

        var saveSettingDialog = new DialogBox(this, DialogBox.Style.ConfirmAndCancelWithAlert,
            Services.ResourceManager.GetValueByUid("interpreter_save_setting"));
        await saveSettingDialog.ShowAsync();
        if (saveSettingDialog.Result != DialogResult.Confirm)
        {
            return;
        }

        // Checked again after the confirmation dialog, because sharing state can change while the
        // dialog is open.
        foreach (KeyValuePair<long, Tuple<string, string>> keyValue in ViewModel.ParticipantDataMgr.InterpreterDictTemp)
        {
            global::Voip.Services.VOIP.SShare.IVoipShare shareInstance = VoipService.Instance.GetSShareModule();
            if (shareInstance.IsSharing() && shareInstance.IsShareHost(keyValue.Key))
            {
                var dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly,
                    Services.ResourceManager.GetValueByUid("interpreter_ss_alert2"));
                await dialog.ShowAsync();
                return;
            }
        }

        // Commits the setting and sets the flag before closing, so the close skips the
        // unsaved-changes prompt.
        ViewModel.FinishInterpreterSetting();
        _isFinishSettingClicked = true; // 업데이트 후 창 닫기
        this.Hide();
        this.Close();
    }
}
