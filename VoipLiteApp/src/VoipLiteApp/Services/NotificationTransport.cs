using Microsoft.Windows.AppNotifications;
using Microsoft.Windows.AppNotifications.Builder;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Services
{
    /// <summary>
    /// Shows a message as a system notification, so it stays visible after the window that raised
    /// it has closed.
    /// </summary>
    public static class NotificationTransport
    {
        /// <param name="message">The text to show.</param>
        /// <param name="isError">Shown with high priority.</param>
        /// <param name="duration">Seconds until the notification expires; 0 keeps the system default.</param>
        /// <param name="addToHistory">Whether it stays in the notification history after it is shown.</param>
        public static void Send(string message, bool isError = false, float duration = 0f, bool addToHistory = false)
        {
            if (string.IsNullOrEmpty(message))
                return;
            try
            {
                AppNotification notification = new AppNotificationBuilder().AddText(message).BuildNotification();
                if (isError)
                    notification.Priority = AppNotificationPriority.High;
                if (duration > 0f)
                    notification.Expiration = DateTimeOffset.Now.AddSeconds(duration);
                notification.ExpiresOnReboot = !addToHistory;
                AppNotificationManager.Default.Show(notification);
            }
            catch (Exception ex)
            {
                Logger.Write(LogLevel.WARN, $"NotificationTransport.Send failed: {ex.Message}");
            }
        }
    }
}
