/*
 * Switches one call window between a full meeting layout and a compact, always-on-top layout used
 * while the host shares its screen, and it manages the four layout buttons in the compact title
 * bar. SetVoipView and SetShareHostMediaView show or collapse named controls, change the window
 * flags and size, and send a MediaSwitchViewMessage that names the media view to show. The
 * selected button name and the current mode are kept in static fields, so every window passed in
 * shares one state, and Clear resets both. Button clicks, hover events and participant changes
 * read the selected name to pick images and to recompute the window height.
 */
using System;

using CommunityToolkit.Mvvm.Messaging;

using CustomWindowLib;

using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Imaging;

using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using VoipLiteApp.Views.Sub;

using Windows.Graphics;

using WinUIEx;

namespace VoipLiteApp.Views.Main
{
    public static class SSMediaViewUtils
    {
        private static readonly string BtnTGridDefault = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_3_default.png";
        private static readonly string BtnTListDefault = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_2_default.png";
        private static readonly string BtnTSpeakerDefault = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_1_default.png";
        private static readonly string BtnTMinDefault = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_text_default.png";

        private static readonly string BtnTGridSelected = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_3_selected.png";
        private static readonly string BtnTListSelected = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_2_selected.png";
        private static readonly string BtnTSpeakerSelected = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_1_selected.png";
        private static readonly string BtnTMinSelected = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_text_selected.png";

        private static readonly string BtnTGridHover = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_3_default_hover.png";
        private static readonly string BtnTListHover = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_2_default_hover.png";
        private static readonly string BtnTSpeakerHover = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_1_default_hover.png";
        private static readonly string BtnTMinHover = "Assets/image_%d_dpi/VoIP_SS/btn12_screenshareView_text_default_hover.png";

        private const int VOIP_VIEW_WIDTH = 1040;
        private const int VOIP_VIEW_HEIGHT = 710;
        private const int GRID_LAYOUT_WIDTH = 640;
        private const int GRID_LAYOUT_HEIGHT = 480;
        private const int LIST_LAYOUT_WIDTH = 220;
        private const int SPEAKER_LAYOUT_HEIGHT = 187;
        private const int MINI_LAYOUT_HEIGHT = 68;

        /// <summary>
        /// Name of the layout button shown as selected. It is null before any selection and after
        /// Clear, and it decides which image each button shows, the window height and whether the
        /// mini text appears.
        /// </summary>
        private static string? _selectedBtn = null;
        /// <summary>
        /// Becomes true once SetShareHostMediaView finishes. The deferred resize work queued by
        /// both mode setters checks it and skips itself if the mode changed again before that work
        /// ran.
        /// </summary>
        private static bool _isShareHostMediaView = false;

        /// <summary>
        /// Restores the full meeting layout: the title bar, settings, help and toolbar are shown
        /// and enabled, the window can be maximized and minimized and is no longer topmost, and the
        /// grid button is selected.
        /// </summary>
        public static void SetVoipView(WindowBase wnd, Action? windowAction = null)
        {
            WindowViewUtil.FindUIControl<StackPanel>(wnd, "ShareHostMediaViewTitleBar").Visibility = Visibility.Collapsed;
            WindowViewUtil.FindUIControl<Grid>(wnd, "VoipViewTitleBar").Visibility = Visibility.Visible;

            WindowViewUtil.FindUIControl<CButton>(wnd, "SettingBtn").Visibility = Visibility.Visible;
            WindowViewUtil.FindUIControl<HyperlinkButton>(wnd, "HelpBtn").Visibility = Visibility.Visible;

            WindowViewUtil.FindUIControl<VoipToolBar>(wnd, "VoipToolBar").IsEnabled = true;
            WindowViewUtil.FindUIControl<VoipToolBar>(wnd, "VoipToolBar").Visibility = Visibility.Visible;


            WindowViewUtil.FindUIControl<RowDefinition>(wnd, "TitleArea").Height = new GridLength(28);
            WindowViewUtil.FindUIControl<RowDefinition>(wnd, "SpeakerArea").Height = new GridLength(28);

            WindowViewUtil.FindUIControl<ListView>(wnd, "ReactionToasts").Visibility = Visibility.Visible;

            wnd.Title = "Video Meeting";
            wnd.CustomWindow.IsMaximizable = true;
            wnd.CustomWindow.IsMinimizable = true;
            wnd.IsAlwaysOnTop = false;

            SelectLayoutButton(wnd, "btnTGrid");

            // The resize runs later at low priority on the window's dispatcher. By then the flag
            // has been set to false below, so the check returns early only if
            // SetShareHostMediaView ran in between, which keeps a stale resize from overriding the
            // compact layout. windowAction runs only after the resize.
            _ = wnd.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
            {
                if (_isShareHostMediaView)
                {
                    return;
                }

                wnd.SetWindowSize(VOIP_VIEW_WIDTH, VOIP_VIEW_HEIGHT, true);

                windowAction?.Invoke();
            });

            // This is sent synchronously on the current thread, so the grid media view is
            // requested before the queued resize runs.
            GridLayoutClicked();

            // Brings back the full caption buttons and removes the exclusive rectangles that
            // UpdateTitleBarExclusiveRect registered for the compact layout buttons.
            TitleBarFull titleBar = WindowViewUtil.FindUIControl<TitleBarFull>(wnd, "TitleBar");
            titleBar.CaptionButtonsStyle = TitleBarFull.CaptionButtonsType.CloseMinMax;
            titleBar.ClearExclusiveRectsList();
            titleBar.ForceUpdate();

            _isShareHostMediaView = false;
        }

        public static void SetShareHostMediaView(WindowBase wnd, ParticipantDataMgr? participants)
        {
            // The primary display's work area is read now and captured by the queued work below.
            var _desktopWorkingArea = DisplayArea.Primary.WorkArea;

            WindowViewUtil.FindUIControl<ListView>(wnd, "ReactionToasts").Visibility = Visibility.Collapsed;

            WindowViewUtil.FindUIControl<Grid>(wnd, "MinorToast").Visibility = Visibility.Collapsed;
            WindowViewUtil.FindUIControl<Grid>(wnd, "NormalToast").Visibility = Visibility.Collapsed;
            WindowViewUtil.FindUIControl<Grid>(wnd, "PriorityToast").Visibility = Visibility.Collapsed;

            WindowViewUtil.FindUIControl<Grid>(wnd, "VoipViewTitleBar").Visibility = Visibility.Collapsed;

            WindowViewUtil.FindUIControl<CButton>(wnd, "SettingBtn").Visibility = Visibility.Collapsed;
            WindowViewUtil.FindUIControl<HyperlinkButton>(wnd, "HelpBtn").Visibility = Visibility.Collapsed;

            WindowViewUtil.FindUIControl<VoipToolBar>(wnd, "VoipToolBar").IsEnabled = false;
            WindowViewUtil.FindUIControl<VoipToolBar>(wnd, "VoipToolBar").Visibility = Visibility.Collapsed;

            WindowViewUtil.FindUIControl<StackPanel>(wnd, "ShareHostMediaViewTitleBar").Visibility = Visibility.Visible;


            WindowViewUtil.FindUIControl<RowDefinition>(wnd, "TitleArea").Height = new GridLength(29);
            WindowViewUtil.FindUIControl<RowDefinition>(wnd, "SpeakerArea").Height = new GridLength(32);


            wnd.Title = "VoipLite";
            wnd.CustomWindow.IsMaximizable = false;
            wnd.CustomWindow.IsMinimizable = false;
            wnd.IsAlwaysOnTop = true;

            // The list layout is the starting selection in this mode, so its button image is set
            // to selected before the layout is requested.
            SelectLayoutButton(wnd, "btnTList");

            // The order matters. The window is first placed at the work area's top-left, then
            // sized for the participant count, and only then moved so that its bottom-right corner
            // meets the work area's, because SetWindowRightBottomScreen uses the window's actual
            // size. The exclusive rectangles are rebuilt last. The check skips all of this if
            // SetVoipView ran before the queue did.
            _ = wnd.DispatcherQueue.TryEnqueue(DispatcherQueuePriority.Low, () =>
            {
                if (!_isShareHostMediaView)
                {
                    return;
                }

                wnd.AppWindow.Move(new PointInt32(_desktopWorkingArea.X, _desktopWorkingArea.Y));
                // The participant count is read when this queued work runs, not when
                // SetShareHostMediaView was called.
                wnd.SetWindowSize(LIST_LAYOUT_WIDTH, CalcListLayoutHeight(participants!.UserDataDict.Count));
                SetWindowRightBottomScreen(wnd);
                UpdateTitleBarExclusiveRect(wnd);
            });
            ListLayoutClicked();

            _isShareHostMediaView = true;
        }

        /// <summary>
        /// Clears the caption buttons and registers one exclusive rectangle for each layout button.
        /// It walks the buttons left to right with mk, so each rectangle starts where the one
        /// before it ended.
        /// </summary>
        public static void UpdateTitleBarExclusiveRect(WindowBase wnd)
        {
            TitleBarFull titleBar = WindowViewUtil.FindUIControl<TitleBarFull>(wnd, "TitleBar");
            CButton btnTGrid = WindowViewUtil.FindUIControl<CButton>(wnd, "btnTGrid");
            CButton btnTList = WindowViewUtil.FindUIControl<CButton>(wnd, "btnTList");
            CButton btnTSpeaker = WindowViewUtil.FindUIControl<CButton>(wnd, "btnTSpeaker");
            CButton btnTMin = WindowViewUtil.FindUIControl<CButton>(wnd, "btnTMin");

            titleBar.CaptionButtonsStyle = TitleBarFull.CaptionButtonsType.None;
            titleBar.ClearExclusiveRectsList();

            double x = 0;
            mk(titleBar, ref x, btnTGrid);
            mk(titleBar, ref x, btnTList, btnTGrid);
            mk(titleBar, ref x, btnTSpeaker, btnTList);
            mk(titleBar, ref x, btnTMin, btnTSpeaker);

            titleBar.ForceUpdate();
        }

        /// <summary>
        /// Maps the participant count to a list-layout window height: 0 or fewer gives 68, 1 gives
        /// 187, 2 gives 306, 3 gives 422, 4 gives 540, and 5 or more stays at 576.
        /// </summary>
        private static double CalcListLayoutHeight(int participantCount)
        {
            if (participantCount <= 0)
            {
                return MINI_LAYOUT_HEIGHT;
            }
            else if (participantCount == 1)
            {
                return SPEAKER_LAYOUT_HEIGHT;
            }
            else if (participantCount == 2)
            {
                return 306;
            }
            else if (participantCount == 3)
            {
                return 422;
            }
            else if (participantCount == 4)
            {
                return 540;
            }

            return 576;
        }

        public static bool IsShareHostMediaView() => _isShareHostMediaView;

        /// <summary>
        /// Resets the shared state so that the next SelectLayoutButton treats every button as
        /// unselected and no mode is left over for a later window.
        /// </summary>
        public static void Clear()
        {
            _isShareHostMediaView = false;
            _selectedBtn = null;
        }

        /// <summary>
        /// A click on the button already selected is ignored. Otherwise SelectLayoutButton updates
        /// the images and _selectedBtn first, so the switch reads the new name, then the matching
        /// media view is requested and the window is resized. A name outside the four cases changes
        /// only the images. EnsureWindowFullyVisible runs after any resize so the new size cannot
        /// leave the window partly off screen.
        /// </summary>
        public static void LayoutBtn_Click(WindowBase wnd, ParticipantDataMgr participants, object sender)
        {
            var btn = (sender as CButton)!.Name;
            if (btn == _selectedBtn)
            {
                return;
            }

            SelectLayoutButton(wnd, btn);

            switch (_selectedBtn)
            {
                case "btnTGrid":
                    GridLayoutClicked();
                    wnd.SetWindowSize(GRID_LAYOUT_WIDTH, GRID_LAYOUT_HEIGHT, true);
                    break;
                case "btnTList":
                    ListLayoutClicked();
                    wnd.SetWindowSize(LIST_LAYOUT_WIDTH, CalcListLayoutHeight(participants.UserDataDict.Count));
                    break;
                case "btnTSpeaker":
                    SpeakerLayoutClicked();
                    wnd.SetWindowSize(LIST_LAYOUT_WIDTH, SPEAKER_LAYOUT_HEIGHT);
                    break;
                case "btnTMin":
                    MiniLayoutClicked();
                    wnd.SetWindowSize(LIST_LAYOUT_WIDTH, MINI_LAYOUT_HEIGHT);
                    break;
            }

            WindowViewUtil.EnsureWindowFullyVisible(wnd);
        }

        /// <summary>
        /// The hover image is shown only for unselected buttons, so the selected button keeps its
        /// selected image while the pointer is over it.
        /// </summary>
        public static void LayoutBtn_PointerEntered(WindowBase wnd, object sender)
        {
            var btn = (sender as CButton)!.Name;
            if (btn != _selectedBtn)
            {
                SetButtonImage(wnd, btn, "hover");
            }
        }

        /// <summary>
        /// Puts back the image the button should show at rest: selected for the current button and
        /// default for the others.
        /// </summary>
        public static void LayoutBtn_PointerExited(WindowBase wnd, object sender)
        {
            var btn = (sender as CButton)!.Name;
            if (btn != _selectedBtn)
            {
                SetButtonImage(wnd, btn, "default");
            }
            else
            {
                SetButtonImage(wnd, btn, "selected");
            }
        }

        /// <summary>
        /// Only the list layout's height depends on the participant count. The width is kept, and
        /// the window is pulled back on screen if the new height pushes it past an edge. For
        /// example, going from 2 to 3 participants changes the height from 306 to 422.
        /// </summary>
        public static void OnUserDictChanged(WindowBase wnd, ParticipantDataMgr participants)
        {
            if (_selectedBtn == "btnTList")
            {
                wnd.SetWindowSize(wnd.Width, CalcListLayoutHeight(participants.UserDataDict.Count));
                WindowViewUtil.EnsureWindowFullyVisible(wnd);
            }
        }

        /// <summary>
        /// Picks the path for one of the four known button names and one state: "selected",
        /// "hover", or any other value for default. An unknown or null name does nothing, which
        /// lets SelectLayoutButton pass a null previous selection. The path string is assigned as
        /// written.
        /// </summary>
        private static void SetButtonImage(WindowBase wnd, string? btn, string type)
        {
            if (btn == "btnTGrid")
            {
                CImage img = WindowViewUtil.FindUIControl<CImage>(wnd, "btnTGridImg");
                img.Source = type switch
                {
                    "selected" => BtnTGridSelected,
                    "hover" => BtnTGridHover,
                    _ => BtnTGridDefault
                };
            }
            else if (btn == "btnTList")
            {
                CImage img = WindowViewUtil.FindUIControl<CImage>(wnd, "btnTListImg");
                img.Source = type switch
                {
                    "selected" => BtnTListSelected,
                    "hover" => BtnTListHover,
                    _ => BtnTListDefault
                };
            }
            else if (btn == "btnTSpeaker")
            {
                CImage img = WindowViewUtil.FindUIControl<CImage>(wnd, "btnTSpeakerImg");
                img.Source = type switch
                {
                    "selected" => BtnTSpeakerSelected,
                    "hover" => BtnTSpeakerHover,
                    _ => BtnTSpeakerDefault
                };
            }
            else if (btn == "btnTMin")
            {
                CImage img = WindowViewUtil.FindUIControl<CImage>(wnd, "btnTMinImg");
                img.Source = type switch
                {
                    "selected" => BtnTMinSelected,
                    "hover" => BtnTMinHover,
                    _ => BtnTMinDefault
                };
            }
        }

        /// <summary>
        /// The mini layout text is shown only when the mini button is selected and SpeakingNameView
        /// is not visible. A SpeakingNameView that is not found counts as not visible, because the
        /// null-conditional comparison then yields false.
        /// </summary>
        public static void MiniLayoutTextDisplay(WindowBase wnd)
        {
            var speakingNameView = WindowViewUtil.FindUIControl<StackPanel>(wnd, "SpeakingNameView");

            bool isSpeakingNameViewVisible = speakingNameView?.Visibility == Visibility.Visible;
            bool isSpeakingNameViewVisibleOrNull = !isSpeakingNameViewVisible;

            if (_selectedBtn == "btnTMin" && isSpeakingNameViewVisibleOrNull)
            {
                WindowViewUtil.FindUIControl<TextBlock>(wnd, "MiniLayoutTxt").Visibility = Visibility.Visible;
            }
            else
            {
                WindowViewUtil.FindUIControl<TextBlock>(wnd, "MiniLayoutTxt").Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Marks the new button first, then resets the previous one to default if it is a different
        /// button. With a null previous selection the reset does nothing. _selectedBtn must be
        /// updated before MiniLayoutTextDisplay runs, because that method reads it.
        /// </summary>
        private static void SelectLayoutButton(WindowBase wnd, string btnName)
        {
            SetButtonImage(wnd, btnName, "selected");
            if (btnName != _selectedBtn)
            {
                SetButtonImage(wnd, _selectedBtn, "default");
            }
            _selectedBtn = btnName;

            MiniLayoutTextDisplay(wnd);
        }

        private static void SetWindowRightBottomScreen(WindowBase wnd)
        {
            // For example, a work area at (0, 0) that is 1920 by 1040, with a window of 220 by
            // 306, gives a position of (1700, 734).
            RectInt32 _desktopWorkingArea = DisplayArea.Primary.WorkArea;

            // 현재 창의 크기
            int windowWidth = wnd.AppWindow.Size.Width;
            int windowHeight = wnd.AppWindow.Size.Height;

            // 화면 우하단 좌표 계산
            int posX = _desktopWorkingArea.X + _desktopWorkingArea.Width - windowWidth;
            int posY = _desktopWorkingArea.Y + _desktopWorkingArea.Height - windowHeight;

            wnd.AppWindow.Move(new PointInt32 { X = posX, Y = posY });
        }

        private static void GridLayoutClicked()
        {
            MessageManager.SendOnCurrentThread(new MediaSwitchViewMessage() { Type = MediaViewType.TitleView });
        }

        private static void ListLayoutClicked()
        {
            MessageManager.SendOnCurrentThread(new MediaSwitchViewMessage() { Type = MediaViewType.ListLayout });
        }

        private static void SpeakerLayoutClicked()
        {
            MessageManager.Send(new MediaSwitchViewMessage() { Type = MediaViewType.SpeakerLayout });
        }

        private static void MiniLayoutClicked()
        {
            MessageManager.Send(new MediaSwitchViewMessage() { Type = MediaViewType.MiniLayout });
        }

        /// <summary>
        /// Adds the previous button's right margin and width, then this button's left margin, to x,
        /// so x becomes this button's left edge; the button is then centred vertically in the title
        /// bar. For example, if btnTGrid has margins of 4 and a width of 24 and btnTList has a left
        /// margin of 4, the first rectangle starts at 4 and the second at 4 + 4 + 24 + 4 = 36. A
        /// button 24 high in a bar 29 high gets y = 2.5. Gaps other than these margins are not
        /// counted.
        /// </summary>
        internal static void mk(TitleBarFull titleBar, ref double x, CButton btn, CButton? btnBefore = null)
        {
            x += (btnBefore == null ? 0 : btnBefore.Margin.Right + btnBefore.Width) + btn.Margin.Left;
            double y = (titleBar.Height - btn.Height) / 2;
            double width = btn.Width;
            double height = btn.Height;

            titleBar.AddExclusiveRect(x, y, width, height);
        }
    }
}
