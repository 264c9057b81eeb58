/*
 * Lets the user choose a pair of languages for interpretation from the chat room manager's
 * auto-translate list. `Init` must run before `ShowDialogAsync`: it loads display names, fills
 * both combo boxes so that each hides the other's starting language, and resets the result. The
 * selection handlers store the chosen display strings, and the drop-down handlers use them to
 * re-filter each list against the other box's choice. OK turns the stored names back into keys in
 * `SelectedLangPair` with a Confirm result; Cancel leaves the pair null. `_isOpened`, kept by
 * `ShowDialogAsync` and the opened and closed handlers, stops a second show while one is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using VoipLiteApp.Models.ChatRoom;
using VoipLiteApp.Services;

namespace VoipLiteApp.Views.Main
{
    public sealed partial class InterpreterSetLangPopup : ContentDialog
    {
        /// <summary>
        /// Set by `ShowDialogAsync` and the opened/closed handlers; while true, another
        /// `ShowDialogAsync` call returns at once without showing anything.
        /// </summary>
        public bool _isOpened = false;
        private readonly VoipLiteApp.Models.ChatRoom.ChatRoomManager _chatRoomMgr = Ioc.Default.GetService<VoipLiteApp.Models.ChatRoom.ChatRoomManager>();
        /// <summary>
        /// Display names in the order of the keys from `LoadAutoTranslateList`; the base list that
        /// every filtered item source is built from.
        /// </summary>
        private List<string> _langStrList = new List<string>();
        private DialogResult _dialogResult;
        private Tuple<string, string>? _selectedLangPair;
        /// <summary>
        /// Display strings last selected in each box. OK maps them back to keys, so they must hold
        /// names produced by `GetAutoTranslateName`.
        /// </summary>
        private string _firstLangStrSelected;
        private string _secondLangStrSelected;

        public DialogResult Result => _dialogResult;
        public Tuple<string, string>? SelectedLangPair => _selectedLangPair;

        /// <summary>
        /// Selects the entries whose text matches the display names of the pair's keys. If a name
        /// is not in a box's filtered items, that box keeps its current selection, which is index 0
        /// after `Init`.
        /// </summary>
        private void SetSelectedLang(Tuple<string, string>? selected)
        {
            if (selected is null)
                return;

            string lang1Str = _chatRoomMgr.GetAutoTranslateName(selected.Item1);
            string lang2Str = _chatRoomMgr.GetAutoTranslateName(selected.Item2);

            var firstComboBoxItemsCount = FirstLangComboBox.Items.Count;
            for (var i = 0; i < firstComboBoxItemsCount; ++i)
            {
                if ((string)FirstLangComboBox.Items[i] == lang1Str)
                {
                    FirstLangComboBox.SelectedIndex = i;
                    break;
                }
            }

            var secondComboBoxItemsCount = SecondLangComboBox.Items.Count;
            for (var i = 0; i < secondComboBoxItemsCount; ++i)
            {
                if ((string)SecondLangComboBox.Items[i] == lang2Str)
                {
                    SecondLangComboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        public InterpreterSetLangPopup()
        {
            this.InitializeComponent();
            OkBtn.Content = ResourceManager.GetValueByUid("btn_ok");
            CancelBtn.Content = ResourceManager.GetValueByUid("btn_cancel");
        }

        private void DialogOpened(ContentDialog sender, ContentDialogOpenedEventArgs args)
        {
            _isOpened = true;
        }

        private void DialogClosed(ContentDialog sender, ContentDialogClosedEventArgs args)
        {
            _isOpened = false;
        }

        public void Init(bool isChangeLang = false, Tuple<string, string>? selected = null)
        {
            if (isChangeLang)
            {
                // Change-language mode caps the drop-downs lower: 225 for the first box and 180
                // for the second.
                FirstLangComboBox.MaxDropDownHeight = 225;
                SecondLangComboBox.MaxDropDownHeight = 180;
            }

            _chatRoomMgr.LoadAutoTranslateList(out List<string> keyList);

            _langStrList.Clear();
            foreach (string key in keyList)
            {
                _langStrList.Add(_chatRoomMgr.GetAutoTranslateName(key));
            }

            // With fewer than two languages, no items source is assigned, so nothing can be
            // selected.
            if (_langStrList.Count > 1)
            {
                // By default the first box hides item 1 and the second hides item 0, so index 0
                // differs in each. With [A,B,C], the first shows [A,C] and selects A, and the
                // second shows [B,C] and selects B.
                string firstExcluded = _langStrList[1];
                string secondExcluded = _langStrList[0];
                // When editing an existing pair, each box instead hides the other side's language.
                // This lets `SetSelectedLang` find both without the two boxes showing the same
                // entry.
                if (isChangeLang && selected is not null)
                {
                    firstExcluded = _chatRoomMgr.GetAutoTranslateName(selected.Item2);
                    secondExcluded = _chatRoomMgr.GetAutoTranslateName(selected.Item1);
                }
                FirstLangComboBox.ItemsSource = _langStrList.Where(lang => lang != firstExcluded);
                SecondLangComboBox.ItemsSource = _langStrList.Where(lang => lang != secondExcluded);
                // Setting the index raises `SelectionChanged`, which fills `_firstLangStrSelected`
                // and `_secondLangStrSelected` for the filters and for OK.
                FirstLangComboBox.SelectedIndex = 0;
                SecondLangComboBox.SelectedIndex = 0;

                if (isChangeLang)
                {
                    SetSelectedLang(selected);
                }
            }

            // Cleared on every `Init` so a previous showing's outcome is not reused; it stays
            // Nothing if the dialog closes without OK or Cancel.
            _dialogResult = DialogResult.Nothing;
            _selectedLangPair = null;
        }

        /// <summary>
        /// Awaits the dialog until `Hide` or another close completes, then clears the flag.
        /// </summary>
        public async Task ShowDialogAsync()
        {
            if (_isOpened)
                return;
            _isOpened = true;

            await this.ShowAsync();
            _isOpened = false;
        }

        private void FirstLangComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (FirstLangComboBox.SelectedValue is null)
                return;

            _firstLangStrSelected = FirstLangComboBox.SelectedValue.ToString();
        }

        private void SecondLangComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SecondLangComboBox.SelectedValue is null)
                return;

            _secondLangStrSelected = SecondLangComboBox.SelectedValue.ToString();
        }

        /// <summary>
        /// Rebuilds the first list as every language except the second box's choice, then reselects
        /// the stored first choice by its position in the new list. The `SelectionChanged` handler
        /// ignores null, so swapping `ItemsSource` does not wipe the stored string.
        /// </summary>
        private void FirstLangComboBox_DropDownOpened(object sender, object e)
        {
            var filteredList = _langStrList.Where(lang => lang != _secondLangStrSelected);
            FirstLangComboBox.ItemsSource = filteredList;

            var count = filteredList.Count();
            for (var i = 0; i < count; ++i)
            {
                if (filteredList.ElementAt(i) == _firstLangStrSelected)
                {
                    FirstLangComboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirror of the first drop-down handler: it excludes the first box's choice and restores
        /// the second choice.
        /// </summary>
        private void SecondLangComboBox_DropDownOpened(object sender, object e)
        {
            var filteredList = _langStrList.Where(lang => lang != _firstLangStrSelected);
            SecondLangComboBox.ItemsSource = filteredList;

            var count = filteredList.Count();
            for (var i = 0; i < count; ++i)
            {
                if (filteredList.ElementAt(i) == _secondLangStrSelected)
                {
                    SecondLangComboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies both names before assigning, because each `SelectedValue` assignment fires
        /// `SelectionChanged` and overwrites a field. Both boxes get the unfiltered list so either
        /// name is selectable; filtering returns when a drop-down next opens. For example, first A
        /// and second B become first B and second A.
        /// </summary>
        private void ExchangeBtn_Click(object sender, RoutedEventArgs e)
        {
            var firstLangSelected = _firstLangStrSelected;
            var secondLangSelected = _secondLangStrSelected;
            FirstLangComboBox.ItemsSource = _langStrList;
            SecondLangComboBox.ItemsSource = _langStrList;

            FirstLangComboBox.SelectedValue = secondLangSelected;
            SecondLangComboBox.SelectedValue = firstLangSelected;
        }

        private void OKBtn_Click(object sender, RoutedEventArgs e)
        {
            _dialogResult = DialogResult.Confirm;

            // Item1 comes from the first box and Item2 from the second, the same order that `Init`
            // and `SetSelectedLang` read.
            var lang1Key = _chatRoomMgr.GetAutoTranslateKey(_firstLangStrSelected);
            var lang2Key = _chatRoomMgr.GetAutoTranslateKey(_secondLangStrSelected);

            _selectedLangPair = new Tuple<string, string>(lang1Key, lang2Key);
            Hide();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Callers see Cancel with a null pair, unlike a close without a button, which leaves
            // Nothing.
            _dialogResult = DialogResult.Cancel;
            _selectedLangPair = null;
            Hide();
        }
    }
}
