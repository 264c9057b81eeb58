/*
 * Hosts the shared WhiteBoardView instance inside its own window and connects it to the app's
 * messaging. The constructor clears leftover state from the singleton view, sets up the title bar
 * and toasts, and registers for time-update events and WhiteBoardMessage messages. The view is
 * added to the grid only once that grid raises Loaded. The title-bar close button, Ctrl+W and
 * Escape do not close the window directly; they send a CloseWhiteBoardWindow event message. When
 * the window closes, it unregisters its handlers, removes the view from the grid and releases the
 * singleton.
 */
using CommunityToolkit.Mvvm.Messaging;
using CustomWindowLib;
using Microsoft.UI;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using TransparentDragControl;
using Voip.Services.Messages;
using System;
using VoipLiteApp.Services;
using VoipLiteApp.Services.EventCenter;
using Windows.Foundation;
using Windows.Graphics;
using Windows.UI;
using WinRT.Interop;
using WinUIEx;
using Voip.Views.Sub.MediaScreen;
using VoipLiteUtilities.LogUtil;
using NeLo2API;

namespace VoipLiteApp.Views.Main.ScreenShare
{
    public sealed partial class WhiteBoardWindow : WindowBase
    {
        // タイトルバー以外のドラッグを可能にするコントロール
        private readonly TransparentDrag dragArea = new();

        // 時間確認
        private DispatcherTimer _timer;

        /// <summary>
        /// Set in WhiteBoardGridLoaded; AttachWhiteBoard and DetachWhiteBoard both use it, so
        /// neither can run before the grid has loaded.
        /// </summary>
        private Grid _wbGrid;

        /// <summary>
        /// Becomes true only after the view is added without an exception, so a repeated Loaded
        /// event cannot add the view twice. It also lets DetachWhiteBoard return early when
        /// attaching never happened or failed.
        /// </summary>
        private bool _isAttachWhiteBoard;

        private ToastManager _toastManager;

        /// <summary>
        /// Release is called before InitializeComponent, so state from the previous whiteboard
        /// window is gone before this window builds its content.
        /// </summary>
        public WhiteBoardWindow() : base(Microsoft.UI.Xaml.ElementTheme.Default)
        {
            // 前回使用した際のデータを破棄する
            WhiteBoardView.GetInstance().Release();

            InitializeComponent();

            TitleBar.Initialize(this, dragArea, Microsoft.UI.Xaml.ElementTheme.Dark);

            // Alt+F4
            TitleBar.SetCloseAction(() =>
            {
                // The close action sends the same message as the keyboard shortcuts, so every
                // close request goes through the receiver of CloseWhiteBoardWindow.
                MessageManager.SendOnCurrentThread(new
                    EventCenterMessage(EventMessageType.CloseWhiteBoardWindow));
            });

            EventCenter.Register(this, OnTimeUpdate, EventMessageType.WhiteBoardUpdateTime);

            this.Closed += WhiteBoardWindow_Closed;

            ((this.Content as Grid)!).ProcessKeyboardAccelerators += Content_ProcessKeyboardAccelerators;

            this.Title = ResourceManager.GetValueByUid("v2_ss_whiteboard_title");

            // トーストの設定
            _toastManager = new(this, false);

            MessageManager.Register<WhiteBoardMessage>(this, HandleWhiteBoardMessage);
        }

        /// <summary>
        /// キーボードアクセラレータを処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void Content_ProcessKeyboardAccelerators(UIElement sender, Microsoft.UI.Xaml.Input.ProcessKeyboardAcceleratorEventArgs args)
        {
            // Modifiers are compared with ==, so combinations with extra modifiers, such as
            // Ctrl+Shift+W or Shift+Escape, do not match.
            if ((args.Modifiers == Windows.System.VirtualKeyModifiers.Control && args.Key == Windows.System.VirtualKey.W) ||
                (args.Modifiers == Windows.System.VirtualKeyModifiers.None && args.Key == Windows.System.VirtualKey.Escape))
            {
                // ウィンドウを閉じるイベント
                MessageManager.SendOnCurrentThread(new
                    EventCenterMessage(EventMessageType.CloseWhiteBoardWindow));
            }
        }

        /// <summary>
        /// 時間更新
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="message"></param>
        private void OnTimeUpdate(object recipient, EventCenterMessage message)
        {
            if (message.Type == EventMessageType.WhiteBoardUpdateTime)
            {
                // The message text is shown unchanged in TitleTextBlk.
                TitleTextBlk.Text = message.Message;
            }
        }

        private void WhiteBoardWindow_Closed(object sender, WindowEventArgs args)
        {
            // Handlers are unregistered first, so later messages are no longer delivered here. The
            // view is then detached from the grid before the singleton's data is released.
            _toastManager?.Release();
            MessageManager.UnregisterAll(this);
            EventCenter.Unregister(this, EventMessageType.WhiteBoardUpdateTime);
            _timer?.Stop();
            DetachWhiteBoard();
            WhiteBoardView.GetInstance().Release();
        }

        private void WhiteBoardGridLoaded(object sender, RoutedEventArgs e)
        {
            _wbGrid = sender as Grid;
            AttachWhiteBoard();
        }

        /// <summary>
        /// ホワイトボードのビューをアタッチ
        /// </summary>
        private void AttachWhiteBoard()
        {
            if (_isAttachWhiteBoard)
            {
                return;
            }
            try
            {
                var wbView = WhiteBoardView.GetInstance();
                // If Add throws, the catch logs the failure and the flag stays false, so a later
                // call can try again.
                _wbGrid.Children.Add(wbView);
                Logger.Write(LogLevel.DEBUG, $"AttachWhiteBoardView", ENeloErrorCode.LOG_ERR_RECORD_VOIP_CONFIG_COMMON);
                _isAttachWhiteBoard = true;
            }
            catch
            {
                Logger.Write(LogLevel.DEBUG, $"Cannot AttachWhiteBoardView", ENeloErrorCode.LOG_ERR_RECORD_VOIP_CONFIG_COMMON);
            }
        }

        /// <summary>
        /// ホワイトボードのビューをデタッチ
        /// </summary>
        private void DetachWhiteBoard()
        {
            if (!_isAttachWhiteBoard)
            {
                return;
            }

            var wbView = WhiteBoardView.GetInstance();

            // Remove returns false when the view is not a child of this grid; only a successful
            // removal is logged.
            if (_wbGrid.Children.Remove(wbView))
            {
                Logger.Write(LogLevel.DEBUG, $"DetachWhiteBoardView", ENeloErrorCode.LOG_ERR_RECORD_VOIP_CONFIG_COMMON);
            }
        }

        /// <summary>
        /// メッセージの処理
        /// </summary>
        /// <param name="recipient"></param>
        /// <param name="msg"></param>
        private void HandleWhiteBoardMessage(object recipient, WhiteBoardMessage msg)
        {
            switch (msg.Type)
            {
                case WhiteBoardMessage.MessageType.SaveImage:
                    // ホワイトボードをファイル保存する
                    WhiteBoardView.SaveWhiteBoardImage(msg.SavedImage, this.GetWindowHandle());
                    break;
                case WhiteBoardMessage.MessageType.EditPermission:
                    _toastManager?.EditPermissionWhiteBoardChanged(msg.EditPermission.UserId, msg.EditPermission.CanEdit);
                    break;
                case WhiteBoardMessage.MessageType.DialogAlert:
                    // The dialog is created inside a callback queued on this window's
                    // DispatcherQueue. ShowAsync is not awaited, so the handler returns without
                    // waiting for the user to respond.
                    DispatcherQueue.TryEnqueue(() =>
                    {
                        // messageにIDを指定して出力する
                        var dialog = new DialogBox(this, DialogBox.Style.ConfirmOnly, msg.Message);
                        _ = dialog.ShowAsync();
                    });
                    break;
            }
        }
    }
}
