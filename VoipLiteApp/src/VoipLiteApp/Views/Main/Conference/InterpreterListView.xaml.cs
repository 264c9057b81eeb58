/*
 * A fixed-size window lists users so one can be chosen as a conference interpreter. Clicking a row
 * either replaces the interpreter given to SetChangeInterpreter or, when none was given, asks for
 * a language pair through InterpreterSetLangPopup and adds the user. Both paths then hide and
 * close the window. A user who is the current sharing host of the SShare module is refused with an
 * alert. Search matches in each row's name are highlighted, and the search placeholder follows
 * display-language changes until the window closes and releases its view model.
 */
using System;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Microsoft.Xaml.Interactivity;
using TransparentDragControl;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using VoipLiteUtilities;
using Voip.Services.VOIP;
using Voip.Services.VOIP.SShare;

namespace VoipLiteApp.Views.Main.Conference
{
    public sealed partial class InterpreterListView : WindowBase
    {
        internal ViewModels.InterpreterListViewModel ViewModel = new();
        private readonly TransparentDrag _dragArea = new();
        private readonly InterpreterSetLangPopup _setLangPopup = new();
        /// <summary>
        /// -1 means add mode; any other value makes a row click replace this user rather than add a
        /// new interpreter.
        /// </summary>
        private long _oldInterpreterUserNo = -1;

        public InterpreterListView() : base(ElementTheme.Light)
        {
            this.InitializeComponent();

            Title = ResourceManager.GetValueByUid("interpreter_assign");
            TitleBar.Initialize(this, _dragArea, ElementTheme.Dark);
            TitleBar.SetCloseAction(() =>
            {
                // Closing raises Closed, which runs InterpreterListView_Closed and undoes every
                // registration made in this constructor.
                WinUIEx.WindowExtensions.Hide(this);
                Close();
            });

            (Content as Grid).Loaded += InterpreterListView_Loaded;
            Closed += InterpreterListView_Closed;
            // The handler may be called off the UI thread, so it queues its change on the window's
            // DispatcherQueue.
            EventCenter.Register(this, HandleMessageInterpreterListView, EventMessageType.DisplayLanguageChanged);
            
            CustomWindow.IsResizable = false;
            CustomWindow.IsMaximizable = false;
            CustomWindow.IsMinimizable = false;
        }

        /// <summary>
        /// Call before any row is clicked, since the click reads this field to choose between
        /// replace and add.
        /// </summary>
        public void SetChangeInterpreter(long userNo)
        {
            _oldInterpreterUserNo = userNo;
        }

        private void InterpreterListView_Loaded(object sender, RoutedEventArgs e)
        {
            SearchBox.PlaceholderText = ResourceManager.GetValueByUid("interpreter_search");
            SearchBox.Focus(FocusState.Programmatic);
        }

        private void InterpreterListView_Closed(object sender, WindowEventArgs args)
        {
            (Content as Grid).Loaded -= InterpreterListView_Loaded;
            Closed -= InterpreterListView_Closed;
            EventCenter.Unregister(this, EventMessageType.DisplayLanguageChanged);
            
            ViewModel.Release();
            // From here on ViewModel is null, so the window must not be reused after closing.
            ViewModel = null;
            
            _dragArea.Dettach();
            // Hides the language popup in case it is still open when the window closes.
            _setLangPopup.Hide();
        }

        private void HandleMessageInterpreterListView(object recipient, EventCenterMessage message)
        {
            if (message.Type == EventMessageType.DisplayLanguageChanged)
            {
                DispatcherQueue.TryEnqueue(() =>
                {
                    SearchBox.PlaceholderText = ResourceManager.GetValueByUid("interpreter_search");
                });
            }
        }

        private void ListViewItem_PointerEntered(object sender, PointerRoutedEventArgs e)
        {
            (sender as StackPanel).Background = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 242, 244, 246));
        }

        private void ListViewItem_PointerExited(object sender, PointerRoutedEventArgs e)
        {
            (sender as StackPanel).Background = new SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0));
        }
        
        private async void ListViewItem_PointerReleased(object sender, PointerRoutedEventArgs e)
        {
            var itemPanel = sender as StackPanel;
            // The row's Tag carries the user id: a Tag of "1024" proceeds with 1024, while a
            // missing Tag or text such as "abc" makes the click do nothing.
            if (itemPanel == null || itemPanel.Tag == null
                                  || !long.TryParse(itemPanel.Tag.ToString(), out var userId))
            {
                return;
            }

            var sShareModule = VoipService.Instance.GetSShareModule();
            // This check runs before both the replace and the add path, so a sharing host can
            // never be assigned from here.
            if (sShareModule.IsSharing() && sShareModule.IsShareHost(userId))
            {
                var alert = new DialogBox(this, DialogBox.Style.ConfirmOnly,
                    ResourceManager.GetValueByUid("interpreter_ss_alert2"));
                await alert.ShowAsync();
                return;
            }
            
            if (_oldInterpreterUserNo != -1)
            {
                ViewModel.ParticipantDataMgr.ReplaceInterpreter(_oldInterpreterUserNo, userId);
                WinUIEx.WindowExtensions.Hide(this);
                Close();
            }
            else
            {
                _setLangPopup.Init(false);
                _setLangPopup.XamlRoot = Content.XamlRoot;
                await _setLangPopup.ShowDialogAsync();
                // Any result other than Confirm leaves the window open and adds no interpreter.
                if (_setLangPopup.Result == DialogResult.Confirm)
                {
                    ViewModel.ParticipantDataMgr.AddInterpreter(userId, _setLangPopup.SelectedLangPair);
                    WinUIEx.WindowExtensions.Hide(this);
                    Close();
                }
            }
        }

        private void UserNameTextBlock_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs a)
        {
            if (sender as TextBlock is not { } textBlock)
            {
                return;    
            }
            
            // With an empty search, any earlier highlight is removed so the name shows plain.
            if (string.IsNullOrEmpty(ViewModel.SearchStr))
            {
                textBlock.TextHighlighters.Clear();
                return;
            }

            var highlighter = new TextHighlighter
            {
                Foreground = new SolidColorBrush(Windows.UI.Color.FromArgb(255, 32, 116, 220)),
                Background = new SolidColorBrush(Windows.UI.Color.FromArgb(0, 0, 0, 0)),
            };
            // Each returned index becomes one range the length of the search text. For example,
            // searching "an" in "Anna Ann" gives indexes 0 and 5, colouring characters 0–1 and 5–6
            // while ignoring case.
            var indexList = textBlock.Text.AllIndexesOf(ViewModel.SearchStr, StringComparison.OrdinalIgnoreCase);
            var searchStrLen = ViewModel.SearchStr.Length;
            foreach (var index in indexList)
            {
                highlighter.Ranges.Add(new TextRange { StartIndex = index, Length = searchStrLen });
            }
            
            // Clearing first drops the highlighter left by an earlier data context, so the block
            // keeps exactly one.
            textBlock.TextHighlighters.Clear();
            textBlock.TextHighlighters.Add(highlighter);
        }
    }
}
