using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using VoipLiteApp.Models.Participant;

using Timer = System.Timers.Timer;

namespace VoipLiteApp.ViewModels
{
    /// <summary>
    ///  Represents a single reaction item for toast notifications,
    ///  managing user information, reaction data, and a timer for display duration.
    /// </summary>
    public class ReactionToastItem : ObservableObject
    {
        /// <summary>
        /// Gets or sets the ID of the user associated with this reaction.
        /// </summary>
        public string UserId { get; set; }
        
        /// <summary>
        /// Gets or sets the display name of the user associated with this reaction.
        /// </summary>
        public string UserName
        {
            get => _userName;
            set => SetProperty(ref _userName, value);
        }

        /// <summary>
        /// Gets or sets the reaction data, typically an icon path.
        /// </summary>
        public ReactionData ReactionData
        {
            get => _reactionData;
            set => SetProperty(ref _reactionData, value);
        }

        // === Private members ===

        /// <summary>
        /// Dependency injection service to retrieve user profile info.
        /// </summary>
        private readonly ParticipantDataMgr _participantMgr = Ioc.Default.GetService<ParticipantDataMgr>();
        
        /// <summary>
        /// Timer used to control how long the toast is displayed.
        /// </summary>
        private Timer _singleShotTimer;
        
        // Private backing fields
        private string _userName;
        private ReactionData _reactionData;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ReactionToastItem"/> class.
        /// </summary>
        /// <param name="userId">The unique identifier of the user associated with the reaction.</param>
        /// <param name="reactionData">The data representing the specific reaction (e.g., icon path, type).</param>
        public ReactionToastItem(string userId, ReactionData reactionData)
        {
            // A null or empty userId leaves UserId and UserName unset, so the toast then shows no
            // name.
            if (!string.IsNullOrEmpty(userId))
            {
                UserId = userId;
                var name = _participantMgr.GetProfileUserInfo(userId)?.Name;
                // Names longer than 30 characters are cut and end with "..." so the toast keeps a
                // fixed width.
                _userName = VoipLiteUtilities.Utilities.TruncateIfTooLong(name, 30, "...");
            }

            // A reaction without a PhotoPath is dropped here, so ReactionData stays null and
            // bindings must tolerate that.
            if (!string.IsNullOrEmpty(reactionData.PhotoPath))
            {
                _reactionData = reactionData;
            }

            // AutoReset false makes Elapsed fire once per Start, eight seconds after StartTimer is
            // called.
            _singleShotTimer = new Timer
            {
                AutoReset = false, // Single-shot timer
                Interval = 8000    // Display duration in milliseconds
            };
        }   
        
        /// <summary>
        /// Starts the single-shot timer to control toast display duration.
        /// </summary>
        public void StartTimer()
        {
            // Stop before Start makes a second call restart the full eight seconds instead of
            // keeping the earlier deadline.
            _singleShotTimer?.Stop(); // Stop any existing timing process
            _singleShotTimer?.Start(); // Start a single-shot timing once
        }
        
        /// <summary>
        ///  Sets the event handler for the timer elapsed event.
        /// </summary>
        /// <param name="eventHandler">The action to perform when the timer elapses.</param>
        public void SetTimerEventHandler(Action eventHandler)
        {
            if (_singleShotTimer != null)
            {
                // Each call adds another handler and none are removed, so calling this twice runs
                // both actions on elapse. Elapsed is raised on a thread-pool thread, so the action
                // must marshal any UI work itself.
                _singleShotTimer.Elapsed += (s, e) => eventHandler?.Invoke();
            }
        }
        
        /// <summary>
        ///  Releases the timer resources.
        /// </summary>
        public void ReleaseTimer()
        {
            _singleShotTimer?.Stop();
            _singleShotTimer?.Dispose();
            // Nulling the field turns later StartTimer and SetTimerEventHandler calls into no-ops
            // instead of touching a disposed timer.
            _singleShotTimer = null;
        }
    }
}
