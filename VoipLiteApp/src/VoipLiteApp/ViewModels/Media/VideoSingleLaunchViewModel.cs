/*
 * Runs the video preview before a call joins. It builds one local video screen from the stored
 * call settings, sends camera frames and microphone preview levels to that screen, and applies
 * camera, microphone and speaker toggles that arrive as preview toolbar messages. Frames only
 * arrive after InitDevice registers the frame handler. StartConference ends the preview by
 * unregistering this object's messages and the capture event, then marks the conference as
 * started.
 */
using Microsoft.UI.Dispatching;
using System;
using Voip.Services.VOIP;
using VoipLiteApp.Models.Participant;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Voip;
using VoipLiteApp.ViewModels.Media;

namespace VoipLiteApp.ViewModels.Media
{
    [RegisterWithIoc(InstanceMode.Transient)]
    public class VideoSingleLaunchViewModel : SingleLaunchCommonViewModel
    {
        public VideoSingleLaunchViewModel()
        {
            // The video flag is set before the base initialization runs, so anything that reads it
            // during that call already sees a video call.
            videoVoip = true;
            base.Initialize();            
            IsMicOff = false;
            // Toolbar toggles are handled from construction on, until StartConference unregisters
            // every message for this object.
            MessageManager.Register<PreviewToolbarMessage>(this, HandlePreviewToolbarMessage);            
        }

        /// <summary>
        /// Creates the single preview screen for the writer number with the saved aspect ratio and
        /// video and mic states. It then subscribes to capture and microphone preview events.
        /// </summary>
        public override void Initialize()
        {
            CallVideoScreenViewModel callVideoScreenViewModel = new CallVideoScreenViewModel(VoipAppUtilities.AppUtilities.GetWriterNo(), true)
            {
                VideoAspectRatio = VoipInfo.VideoDisplayMode,
                IsVideoOn = VoipInfo.IsVideoOn,
                IsMicOn = VoipInfo.IsMicOn,                
            };
            callVideoScreenViewModel.Init();
            ScreenCollection.Add(callVideoScreenViewModel);

            DeviceManager.VideoDeviceManager().OnCaptureEvent += OnCapture;
            DeviceManager.AudioDeviceManager().OnMicPreviewVolumeEvent += OnMicPreviewVolume;
            _initialized = true;
        }

        public override void StartConference()
        {
            // Drops both the toolbar and the video-frame registrations, so the preview screen
            // stops getting frames and toggles.
            MessageManager.UnregisterAll(this);
            DeviceManager.VideoDeviceManager().OnCaptureEvent -= OnCapture;
            ConferenceState = VoipState.Started;
        }

        /// <summary>
        /// Only the first screen is resized. If no screen has been created yet, the call does
        /// nothing.
        /// </summary>
        public void ResizeVideoScreen(double width, double height)
        {
            if (_screenCollection.Count > 0)
            {
                _screenCollection[0].ReSize(width, height);
            }
        }

        public void InitDevice()
        {
            // Registration comes before the camera is set up, so frames sent as soon as it starts
            // reach HandleOnVideoCaptureEvent.
            MessageManager.Register<PlanetKitAPI.SVideoFrame>(this, HandleOnVideoCaptureEvent);
            InitCamera();
            InitMic();
            InitSpeaker();
        }

        /// <summary>
        /// Copies each frame into the first screen as 8-bit RGBA, casting the unsigned sizes to int
        /// and the rotation enum to an int, then redraws. Frames are dropped while no screen
        /// exists.
        /// </summary>
        private void HandleOnVideoCaptureEvent(object recipient, PlanetKitAPI.SVideoFrame pVideoFrame)
        {
            if (_screenCollection.Count > 0)
            {
                _screenCollection[0].SaveVideoFrame(pVideoFrame.pbuffer, (int)pVideoFrame.unWidth, (int)pVideoFrame.unHeight, (int)pVideoFrame.unDataLength, Windows.Graphics.DirectX.DirectXPixelFormat.R8G8B8A8UIntNormalized, PlanetKitAPI.PlanetKitUtilities.RotationEnumToInt(pVideoFrame.eRotation));
                _screenCollection[0].Update();                
            }
        }

        public override void OnMicPreviewVolume(float volume)
        {
            // A preview level above 0.13 counts as speaking: 0.2 lights the indicator and 0.1
            // clears it.
            bool speaking = (volume > 0.13);
            if (_screenCollection.Count > 0)
            {
                _screenCollection[0].SetSpeaking(speaking);
            }
        }

        private void HandlePreviewToolbarMessage(object recipient, PreviewToolbarMessage message)
        {
            // The flags set here are bound properties, so the work is posted to the UI thread.
            dispatcherQueue.RunOnUIThread(() =>
            {                
                switch (message.Type)
                {
                    case PreviewToolbarMessage.MessageType.CameraOff:                        
                        // ObjectMessage is cast to bool, so a payload of any other type throws
                        // here.
                        IsVideoOff = (bool)message.ObjectMessage;                        
                        if (IsVideoOff)
                        {
                            // Turning the camera off closes the background settings view and
                            // clears the camera in use. Turning it on selects the camera chosen in
                            // the device manager.
                            MessageManager.Send(new MainViewMessage(MainViewActionType.CloseBackgroundSettingView));
                            VoipService.Instance.SetUsingCamera(null);
                        }
                        else
                        {
                            PlanetKitAPI.CameraInfo cameraInfo = DeviceManager.VideoDeviceManager().GetSelectedCamera();
                            VoipService.Instance.SetUsingCamera(cameraInfo);
                        }                        
                        break;
                    case PreviewToolbarMessage.MessageType.MicroOff:
                        IsMicOff = (bool)message.ObjectMessage;
                        if (IsMicOff)
                        {
                            // Muting also clears the speaking indicator, which would otherwise
                            // keep the last state set by OnMicPreviewVolume.
                            if (_screenCollection.Count > 0)
                            {
                                _screenCollection[0].SetSpeaking(false);
                            }                            
                        }
                        break;
                    case PreviewToolbarMessage.MessageType.SpeakerOff:
                        IsSpeakerOff = (bool)message.ObjectMessage;
                        break;
                }
            });
        }
    }
}
