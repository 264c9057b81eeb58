/*
 * Starts a recording and shows its status in the meeting view. StartCNoteRecord asks VoipService
 * to begin recording and passes a callback that turns a nonzero result code into an alert.
 * UpdateCNoteRecordStatus switches two indicators depending on whether the screen-share view is
 * active, and can also play a start or stop cue. The cue plays through _mediaPlayer, which the
 * main partial creates in its constructor and disposes in OnClosed.
 */
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using Voip.Services.VOIP;
using VoipLiteApp.Services;
using VoipLiteApp.Views.Main;
using VoipLiteUtilities.LogUtil;
using Windows.Media.Core;
using Windows.Media.Playback;

namespace VoipLiteApp.ViewModels.VOIP
{
    public partial class ConferenceCallViewModel
    {
        /// <summary>
        /// Starts Clova Note recording.
        /// </summary>
        /// <param name="lang">The language code used for the recording session.</param>
        public void StartCNoteRecord(string lang)
        {
            // The callback receives a result code; 0 means success, and any other code is logged
            // and mapped to a title and content pair for an alert.
            VoipService.Instance.StartCNoteRecord (
                lang,
                new Action<int>((code) => {
                    if (code != 0)
                    {
                        Logger.Write(LogUtil.LogLevel.ERROR, $"StartCNoteRecord error code: {code}!");
                        var msgCode = ClovaNoteAPI.GetRecordErrorMessage(code);
                        string msgTitle = msgCode.Item1;    // msgTitle
                        string msgContent = msgCode.Item2;  // msgContent
                        // If the mapping returns an empty title and empty content, the code counts
                        // as undefined, so only a warning is logged and no dialog appears.
                        if (string.IsNullOrEmpty(msgTitle) && string.IsNullOrEmpty(msgContent))
                        {
                            Logger.Write(LogUtil.LogLevel.WARN, $"StartCNoteRecord error skip show alert (undefined code)!");
                            return;
                        }
                        MessageManager.Send(new Services.Messages.ShowAlert(msgTitle) { Style = DialogBox.Style.ConfirmOnly, Asyn = true, ContentEx = msgContent});
                    }
                    else
                    {
                        Logger.Write(LogUtil.LogLevel.INFO, $"StartCNoteRecord success!");
                    }
                })
            );
        }
        
        /// <summary>
        /// Updates Clova Note recording status in main view
        /// </summary>
        public void UpdateCNoteRecordStatus(bool isRecording, bool isSSView, bool playSound) 
        {
            // At most one indicator is visible. For example, isRecording true and isSSView true
            // shows the SS indicator and collapses the main one, while isRecording false collapses
            // both.
            dispatcherQueue.RunOnUIThread(() =>
            {
                RecordingStatusVisibility = (isRecording && !isSSView) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
                SSRecordingStatusVisibility = (isRecording && isSSView) ? Microsoft.UI.Xaml.Visibility.Visible : Microsoft.UI.Xaml.Visibility.Collapsed;
            });
            if (playSound)
            {
                // The returned task is not awaited, so this method returns before the sound file
                // loads; PlayRecordingSound catches and logs its own failures.
                PlayRecordingSound(isRecording);
            }
        }
        
        /// <summary>
        /// Plays Clova Note related sound when recording starts or stops
        /// </summary>
        private async Task PlayRecordingSound(bool isRecording)
        {
            if (_mediaPlayer == null)
            {
                Logger.Write(LogUtil.LogLevel.ERROR, $"PlayStartRecordingSound mediaPlayer is null!");
                return;
            }
            try
            {
                // Path.GetFullPath resolves the relative asset path against the current working
                // directory; isRecording picks the in-progress cue, otherwise the stopped cue.
                string soundFilePath = Path.GetFullPath((isRecording) ? @"Assets/recording/recording_inprogress.mp3" : @"Assets/recording/recording_stopped.mp3");
                var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(soundFilePath);
                _mediaPlayer.Source = MediaSource.CreateFromStorageFile(file);
                _mediaPlayer.Play();
            }
            catch (Exception ex)
            {
                // A missing file or a media failure is only logged, not rethrown, so the status
                // update is unaffected.
                Logger.Write(LogUtil.LogLevel.ERROR, $"PlayStartRecordingSound exception: {ex.Message}");
            }
        }
    }
}
