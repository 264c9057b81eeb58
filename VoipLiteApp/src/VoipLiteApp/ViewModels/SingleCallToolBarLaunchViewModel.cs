/*
 * Toolbar for the single-call launch screen: it mirrors camera and microphone toggle results into
 * its state, tells the preview whether the camera is off, and handles call-setting updates between
 * Init and Release.
 */
using NeLo2API;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.ViewModels.Media;

namespace VoipLiteApp.ViewModels
{
    public class SingleCallToolBarLaunchViewModel : ToolBarCommon
    {
        public SingleCallToolBarLaunchViewModel() : base(true)
        {
        }

        public override void Init()
        {
            base.Init();
            MessageManager.Register<CallSettingUpdateMessage>(this, HandleCallSettingUpdateMessage);
        }

        public override void Release()
        {
            MessageManager.Unregister<CallSettingUpdateMessage>(this);
            base.Release();
        }

        /// <summary>
        /// The state is applied whether or not the toggle succeeded; CameraOff carries the inverse
        /// of IsVideoOn, so turning the camera on sends false.
        /// </summary>
        protected override void UpdateCameraToggleStatus(bool isToggleSuccess, bool isOn)
        {
            IsVideoOn = isOn;
            MessageManager.Send(new PreviewToolbarMessage()
            {
                Type = PreviewToolbarMessage.MessageType.CameraOff,
                ObjectMessage = !IsVideoOn
            });
        }

        protected override void UpdateMicToggleStatus(bool isToggleSuccess, bool isOn)
        {
            IsMicOn = isOn;
        }

        /// <summary>
        /// Speaker toggles change nothing on this screen.
        /// </summary>
        protected override void UpdateSpeakerToggleStatus(bool isSuccess, bool isOn)
        {
        }
    }
}
