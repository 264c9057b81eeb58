/*
 * Serves as a dark-themed base window for a single call that asks for confirmation before closing
 * and closes itself when the call disconnects. Ctrl+W or Escape follows the same close path as the
 * close button: a warning dialog, then the overridable HangUpCall if the user confirms. A
 * Disconnected VoipViewMessage hides and closes the window on the UI thread and calls
 * ReleaseSingleCallLaunch, then passes the reason to ReportVOIPDisconnectedParam. The virtual
 * hooks do nothing unless a subclass overrides them.
 */
using CommunityToolkit.Mvvm.Messaging;

using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;

using PlanetKitAPI;

using System.Threading.Tasks;

using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels;
using WinUIEx;

namespace VoipLiteApp.Views.Main
{
    public class SinglePreviewBase : WindowBase
    {
        public SinglePreviewBase()
            : base(ElementTheme.Dark)
        {
            (Content as Grid)!.ProcessKeyboardAccelerators += OnProcessKeyboardAccelerators;

            MessageManager.Register<VoipViewMessage>(this, HandleVoipViewMessage);
        }

        /// <summary>
        /// Modifiers are compared with ==, so Ctrl+W matches only when no other modifier is held,
        /// and Escape only when no modifier is held.
        /// </summary>
        private void OnProcessKeyboardAccelerators(UIElement sender, ProcessKeyboardAcceleratorEventArgs args)
        {
            if ((args.Modifiers == Windows.System.VirtualKeyModifiers.Control && args.Key == Windows.System.VirtualKey.W)
                    || (args.Modifiers == Windows.System.VirtualKeyModifiers.None && args.Key == Windows.System.VirtualKey.Escape))
            {
                OnBtnCloseClicked();
            }
        }

        protected void OnBtnCloseClicked()
        {
            _ = ShowCloseWindowWarning();
        }

        protected async Task ShowCloseWindowWarning()
        {
            var message = ResourceManager.GetValueByUid("call_warn_close_voice_window");
            var dialog = new DialogBox(this, DialogBox.Style.WarningWithAlert, message);
            await dialog.ShowAsync();
            if (dialog.Result == DialogResult.Confirm)
            {
                HangUpCall();
            }
        }

        /// <summary>
        /// The report hook is called right after the close work is handed to RunOnUIThread, without
        /// waiting for the window to close.
        /// </summary>
        private void HandleVoipViewMessage(object recipient, VoipViewMessage message)
        {
            if (message.Type == VoipViewMessage.MessageType.Disconnected)
            {
                _dispatcherQueue.RunOnUIThread(() => {
                    this.Hide();
                    Close();
                    ReleaseSingleCallLaunch();
                });

                var disconnectCode = message.DisconnectCode;
                ReportVOIPDisconnectedParam(disconnectCode);
            }
        }

        protected virtual void ReportVOIPDisconnectedParam(EDisconnectReason endReason) { }

        public virtual void ReleaseSingleCallLaunch() { }

        public virtual Task HangUpCall()
        {
            return Task.CompletedTask;
        }
    }
}
