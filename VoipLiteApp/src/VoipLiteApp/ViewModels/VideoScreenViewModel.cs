/*
 * Holds one video tile's state: user id, mic, camera, pin, share and bot flags, layout size and
 * scale, and a VideoRender that turns frames into the CanvasSwapChain the view binds to. Flag
 * setters stamp tick-count times and raise SortRenderChanged so an observer can re-order tiles by
 * SortValue. Init must run before rendering: it creates the VideoRender and hooks its frame-size
 * event, which rebuilds the swap chain on the UI thread. Release unhooks and drops it. Frames
 * enter through SaveVideoFrame and are presented by Update. Panning is allowed only when the
 * scaled video is larger than the screen, with positions clamped to bounds worked out in
 * ShouldAllowDrag.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Graphics.Canvas;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System;
using System.Runtime.InteropServices;
using VoipLiteApp.Services;
using VoipLiteApp.Services.Converters;
using VoipLiteApp.Services.Messages;
using VoipLiteApp.Services.Render;
using VoipLiteApp.ViewModels.Media;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;
using Windows.Graphics.DirectX;
using Windows.UI;

namespace VoipLiteApp.ViewModels
{
    public class VideoScreenViewModel : ObservableObject, IVideoScreen
    {
        /// <summary>
        /// Static counter shared by every instance. It gives each new tile its creation order, the
        /// last tie-breaker in SortValue. Post-increment makes the first tile 0, and as a uint it
        /// wraps after uint.MaxValue.
        /// </summary>
        private static uint _videoIndex;

        public event NotifySortRenderEventHandler SortRenderChanged;

        /// <summary>
        /// Milliseconds since system start as a 32-bit value, which wraps after about 49.7 days.
        /// Used for pin and camera timestamps, where earlier means a smaller value.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetTickCount")]
        private static extern uint GetTickCount();

        protected IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();
        protected VoipInfo voipInfo = Ioc.Default.GetService<VoipInfo>();

        #region Common
        public VideoViewType ViewType { get; protected set; }
        public string UserId
        {
            get => _userId;
            set
            {
                SetProperty(ref _userId, value);
            }
        }
        public VoipInfo.VideoAspectRatioMode VideoAspectRatio { get; set; }
        public double AspectRatio { get; private set; }
        public PlanetKitAPI.EVideoResolution VideoResolution { get; set; }
        public Color BorderColor { get => _borderColor; set { SetProperty(ref _borderColor, value); } }
        public bool IsSpeaking { get; set; }
        public double PosX { get => _posX; set { SetProperty(ref _posX, value); } }
        public double PosY { get => _posY; set { SetProperty(ref _posY, value); } }
        /// <summary>
        /// The setter also derives AvatarSize and UserNameMaxWidth. Width 300 requests avatar 150,
        /// which is stored as 115, and gives a name width of 210. Width 200 requests 100, which is
        /// stored as 80.
        /// </summary>
        public double ScreenWidth
        {
            get => _screenWidth;
            set
            {
                SetProperty(ref _screenWidth, value);
                AvatarSize = _screenWidth / 2;
                UserNameMaxWidth = _screenWidth * 0.7;
            }
        }
        public double ScreenHeight { get => _screenHeight; set { SetProperty(ref _screenHeight, value); } }
        public double ScaleX { get => _scaleX; set { SetProperty(ref _scaleX, value); } }
        public double ScaleY { get => _scaleY; set { SetProperty(ref _scaleY, value); } }
        public CanvasSwapChain SwapChain { get => _swapChain; set { SetProperty(ref _swapChain, value); } }
        public StretchType StretchType { get => _stretchType; set { SetProperty(ref _stretchType, value); } }
        public bool IsMirror { get; set; }
        public double PosXVideo { get => _posXVideo; set { SetProperty(ref _posXVideo, value); } }
        public double PosYVideo { get => _posYVideo; set { SetProperty(ref _posYVideo, value); } }
        public uint PinTime { get; set; }
        public uint OpenCameraTime { get; set; }
        public uint CloseCameraTime { get; set; }
        public uint OrderIn { get; set; }
        public bool CanDrag { get; set; }

        // Stored fields
        private double _posXVideo;
        private double _posYVideo;
        private float _compositionScale;
        private double _minPosXVideo;
        private double _maxPosXVideo;
        private double _minPosYVideo;
        private double _maxPosYVideo;
        private CanvasSwapChain _swapChain;
        private string _userId;
        private VideoRender _videoRender;
        private StretchType _stretchType;
        private double _originVideoWidth;
        private double _originVideoHeight;
        private double _screenWidth;
        private double _screenHeight;
        private double _posX;
        private double _posY;
        private double _scaleX;
        private double _scaleY;
        private double _userNameMaxWidth;
        private bool _isVideoOn;
        private bool _isVideoDisplay;
        private bool _isMicOn;
        private bool _isPin;
        private bool _isUserSharing;
        private bool _isCNoteBot;
        private Color _borderColor;
        private readonly Color _greenColor;
        private readonly Color _defaultColor;

        /// <summary>
        /// Setting IsVideoOn to false here is not a no-op. Both timestamps are still 0, so the
        /// setter records CloseCameraTime and runs OnIsVideoOnChanged. ScaleX is still 0 when
        /// UpdateMyMirror runs, so the real mirror sign is applied when Init calls Scale(1).
        /// </summary>
        public VideoScreenViewModel(string userId)
        {
            UserId = userId;
            ViewType = VideoViewType.Video;
            AspectRatio = 16.0 / 9.0;
            VideoAspectRatio = VoipInfo.VideoAspectRatioMode.Adaptation;
            VideoResolution = PlanetKitAPI.EVideoResolution.PLNK_VIDEO_RESOLUTION_UNKNOWN;
            IsVideoOn = false;
            // Alpha 0, so the border is invisible until SetSpeaking switches it to opaque green.
            BorderColor = Color.FromArgb(0, 0, 255, 0);
            _greenColor = Color.FromArgb(255, 0, 255, 0);
            _defaultColor = Color.FromArgb(0, 0, 255, 0);
            OriginVideoWidth = 640;
            OriginVideoHeight = 360;
            StretchType = StretchType.Uniform;
            MessageManager.Register<MirrorUpdate>(this, HandleRenderMirrorUpdate);
            OrderIn = AutoIncreaseVideoIndex();
            IsUserSharing = false;
            UpdateMyMirror(voipInfo.BackgroundSetting.IsMirror);
        }
        /// <summary>
        /// Copies another tile's state. Setting IsPin or IsVideoOn to true stamps the current tick,
        /// so PinTime and the camera times are assigned after them to restore the source's values.
        /// OrderIn is overwritten so the copy keeps the original's place, although the counter has
        /// still advanced.
        /// </summary>
        public VideoScreenViewModel(IVideoScreen video) : this(video.UserId)
        {
            IsPin = video.IsPin;
            PinTime = video.PinTime;
            IsVideoOn = video.IsVideoOn;
            IsMicOn = video.IsMicOn;
            OpenCameraTime = video.OpenCameraTime;
            CloseCameraTime = video.CloseCameraTime;
            OrderIn = video.OrderIn;
            IsUserSharing = video.IsUserSharing;
        }
        private static uint AutoIncreaseVideoIndex()
        {
            return _videoIndex++;
        }
        /// <summary>
        /// Unregisters messages and clears the bound swap chain first, so those steps also run when
        /// Init was never called and _videoRender is null.
        /// </summary>
        public virtual void Release()
        {
            MessageManager.UnregisterAll(this);
            _dispatcherQueue.RunOnUIThread(() => SwapChain = null);
            if (_videoRender == null)
            {
                return;
            }

            _videoRender.OnFrameSizeChanged -= OnFrameSizeChanged;
            _videoRender?.Release();
            _videoRender = null;

            Logger.Write(LogUtil.LogLevel.INFO, "Video screen is released");
        }

        private void NotifySortRenderObserversOfChanged()
        {
            this.SortRenderChanged?.Invoke();
        }

        /// <summary>
        /// ValueTuples compare element by element, so a smaller tuple wins on the first element
        /// that differs. The order is: screen-share views (0), then users who are sharing (1), then
        /// everyone else (3). Pinned tiles come by pin time, with unpinned ones at MaxValue. Then
        /// the local user, ids containing "sip", and video on before off. Then open time or close
        /// time, with bots at MaxValue; then the bot flag; then OrderIn. For example, two remote
        /// unpinned cameras opened at ticks 5000 and 7000 differ first at the open-time element,
        /// and the 5000 one is smaller.
        /// </summary>
        public (int, uint, int, int, int, uint, int, uint) SortValue
        {
            get {
                int screen_type = 3;
                // Relies on the enum order: every view type at or after ScreenShare counts as the
                // share group.
                if(this.ViewType >= VideoViewType.ScreenShare)
                {
                    screen_type = 0;
                } else if(this.IsUserSharing)
                {
                    screen_type = 1;
                 } 
               
                    
                return ( screen_type,
                                    this.IsPin ? this.PinTime : uint.MaxValue,
                                    this.IsMe()? 0 : 1,
                                    this.UserId.Contains("sip") ? 0 : 1,
                                    this.IsVideoOn ? 0 : 1,
                                    this.IsCNoteBot ? uint.MaxValue : this.IsVideoOn ? OpenCameraTime : CloseCameraTime,
                                    this.IsCNoteBot ? 1 : 0,
                                    (OrderIn)
                                );
            }
        }

        private bool IsMe()
        {
            return _userId == VoipAppUtilities.AppUtilities.GetWriterNo();
        }
        /// <summary>
        /// Non-numeric ids give 0, so 0 is not unique to any one user.
        /// </summary>
        public long GetUserNo()
        {
            if (long.TryParse(_userId, out long userNo))
            {
                return userNo;
            }
            else
            {
                // sip user id cannot parse to long
                return 0;
            }
        }

        public double OriginVideoWidth { get => _originVideoWidth; set { _originVideoWidth = value; OnPropertyChanged(nameof(OriginVideoWidth)); } }
        public double OriginVideoHeight { get => _originVideoHeight; set { _originVideoHeight = value; OnPropertyChanged(nameof(OriginVideoHeight)); } }
        private double _avatarSize = 115;
        /// <summary>
        /// Only two sizes are possible: 115 for requests of at least 115, otherwise 80.
        /// AvatarLetterSize is then 52.5 or 35.
        /// </summary>
        public double AvatarSize { get => _avatarSize; set { _avatarSize = value >= 115 ? 115 : 80; OnPropertyChanged(nameof(AvatarSize)); OnPropertyChanged(nameof(AvatarLetterSize)); } }
        public double AvatarLetterSize { get => _avatarSize / 2 - 5; }
        public virtual double UserNameMaxWidth
        {
            get => _userNameMaxWidth;
            set
            {
                SetProperty(ref _userNameMaxWidth, value);
            }
        }
        /// <summary>
        /// If the value is unchanged and a timestamp already exists, only IsVideoDisplay is
        /// resynced; there is no timestamp, no OnIsVideoOnChanged and no sort notification. The
        /// first assignment, while both times are 0, always stamps, even when the value is
        /// unchanged. A real change stamps OpenCameraTime or CloseCameraTime, updates display and
        /// the stored value, runs the virtual hook, and then notifies sort observers.
        /// </summary>
        public bool IsVideoOn
        {
            get => _isVideoOn;
            set
            {
                if (_isVideoOn == value)
                {
                    // IsVideoOn hasn't changed, but timestamps might not be finalized.
                    if (OpenCameraTime == 0 && CloseCameraTime == 0)
                    {
                        // Timestamps have not been set yet.
                        // Don't return early; allow below conditions to set timestamps.
                    }
                    else
                    {
                        if (IsVideoDisplay != value)
                        {
                            IsVideoDisplay = value;
                        }
                        return;
                    }
                }

                if (value)
                {
                    OpenCameraTime = GetTickCount();
                }
                else
                {
                    CloseCameraTime = GetTickCount();
                }
                IsVideoDisplay = value;
                SetProperty(ref _isVideoOn, value);

                OnIsVideoOnChanged(value);

                this.NotifySortRenderObserversOfChanged();
            }
        }
        /// <summary>
        /// For a remote participant in a VideoCall tile during a LiveMedia call, video is displayed
        /// only if voipInfo.IsInVideo() is true. In every other case the display simply follows the
        /// assigned value.
        /// </summary>
        public bool IsVideoDisplay
        {
            get => _isVideoDisplay;
            set
            {
                var display = value;

                if (!IsMe() && ViewType == VideoViewType.VideoCall)
                {
                    if (voipInfo.EType == VoipInfo.CallTypes.LiveMedia)
                    {
                        display = value && voipInfo.IsInVideo();
                    }
                }

                SetProperty(ref _isVideoDisplay, display);
            }
        }

        public bool IsMicOn
        {
            get => _isMicOn;
            set
            {
                if (_isMicOn == value)
                {
                    return;
                }

                SetProperty(ref _isMicOn, value);
            }
        }
        /// <summary>
        /// PinTime is stamped only when pinning. Unpinning keeps the old time, but SortValue
        /// ignores it then by using uint.MaxValue.
        /// </summary>
        public bool IsPin
        {
            get => _isPin;
            set
            {
                if (_isPin == value)
                {
                    return;
                }

                if (value) PinTime = GetTickCount();
                SetProperty(ref _isPin, value);

                this.NotifySortRenderObserversOfChanged();
            }
        }
        public bool IsUserSharing
        {
            get => _isUserSharing;
            set
            {
                if (_isUserSharing == value)
                {
                    return;
                }

                SetProperty(ref _isUserSharing, value);

                this.NotifySortRenderObserversOfChanged();
            }
        }
        public bool IsCNoteBot
        {
            get => _isCNoteBot;
            set
            {
                if (_isCNoteBot == value)
                {
                    return;
                }

                SetProperty(ref _isCNoteBot, value);

                this.NotifySortRenderObserversOfChanged();
            }
        }
        /// <summary>
        /// Reads IsVideoOn rather than the parameter; the two match because the setter stores the
        /// value before calling this. Overrides can replace the black clear.
        /// </summary>
        public virtual void OnIsVideoOnChanged(bool value)
        {
            if (IsVideoOn == false)
            {
                // Display dark color when video is off
                ClearRenderFrame(Color.FromArgb(255, 0, 0, 0), (int)OriginVideoWidth, (int)OriginVideoHeight);
            }
        }

        #endregion

        #region Render
        /// <summary>
        /// Rebuilds the swap chain at the given size in RGBA8 without rotation, then clears the
        /// renderer to the colour. The clear does nothing before Init because _videoRender is null.
        /// </summary>
        public void ClearRenderFrame(Color color, int frameWidth, int frameHeight)
        {
            OnFrameSizeChanged(frameWidth, frameHeight, DirectXPixelFormat.R8G8B8A8UIntNormalized, 0);
            _videoRender?.ClearRenderFrame(color);
        }

        /// <summary>
        /// Scale(1) resets both scales and reapplies the mirror sign to ScaleX.
        /// </summary>
        public bool Init()
        {
            _videoRender = new VideoRender();
            _videoRender.OnFrameSizeChanged += OnFrameSizeChanged;
            Scale(1);
            return true;
        }
        /// <summary>
        /// 96 DPI is the baseline, so 144 DPI gives a display scale of 1.5. GetSwapChain receives
        /// this multiplied back by 96.
        /// </summary>
        public void DpiChanged(object sender, float e)
        {
            this._displayScale = e / 96.0f;
        }
        /// <summary>
        /// Rotations of 90 or 270 swap the origin size to the displayed orientation: a 1280x720
        /// frame at 90 gives 720x1280. The swap chain itself still gets the raw size plus the
        /// rotation. SwapChain is nulled first so the view drops the old one, and it stays null if
        /// no renderer exists. Exceptions are logged and swallowed.
        /// </summary>
        private void OnFrameSizeChanged(int width, int height, DirectXPixelFormat format, int rotation)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                try
                {
                    if (rotation == 90 || rotation == 270)
                    {
                        OriginVideoWidth = height;
                        OriginVideoHeight = width;
                    }
                    else
                    {
                        OriginVideoWidth = width;
                        OriginVideoHeight = height;
                    }
                    SwapChain = null;
                    var swapChain = _videoRender?.GetSwapChain(width, height, (float)(_displayScale * 96.0), format: format, rotation: rotation);
                    if (swapChain != null)
                    {
                        SwapChain = swapChain;
                    }
                }
                catch (Exception ex)
                {
                    Logger.Write(LogUtil.LogLevel.ERROR, "OnFrameSizeChanged error: " + ex.Message);
                }
            });
        }
        /// <summary>
        /// Ignored before Init or after Release, while there is no renderer.
        /// </summary>
        public void ReSize(double width, double height)
        {
            if (_videoRender == null)
            {
                return;
            }

            _dispatcherQueue.RunOnUIThread(() =>
            {
                ScreenWidth = width;
                ScreenHeight = height;
            });
        }
        public void SaveVideoFrame(IntPtr data, int frameWidth, int frameHeight, int length, DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
        {
            _videoRender?.SaveVideoFrame(data, frameWidth, frameHeight, length, format, rotation);
        }
        public void SaveVideoFrame(byte[] data, int frameWidth, int frameHeight, int length, DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0)
        {
            _videoRender?.SaveVideoFrame(data, frameWidth, frameHeight, length, format, rotation);
        }
        public void Update()
        {
            _videoRender?.Update();
        }
        /// <summary>
        /// StretchType.None shows native pixels; the pan offset is reset so the video starts
        /// centred.
        /// </summary>
        public void SetOriginalSize()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                StretchType = StretchType.None;
                PosXVideo = 0;
                PosYVideo = 0;
            });
        }
        public void SetFitSize()
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                StretchType = StretchType.Uniform;
                PosXVideo = 0;
                PosYVideo = 0;
            });
        }
        private double _displayScale = 1.0f;
        /// <summary>
        /// UpdateMyMirror runs after the assignment because setting ScaleX to a positive scale
        /// would drop the mirror's negative sign.
        /// </summary>
        public void Scale(float scale)
        {
            _dispatcherQueue.RunOnUIThread(() =>
            {
                ScaleX = scale;
                ScaleY = scale;
                UpdateMyMirror(IsMirror);
            });
        }

        /// <summary>
        /// Re-clamps the current pan with the existing bounds, then recomputes whether dragging is
        /// allowed and the new bounds.
        /// </summary>
        public void CompositionScaleChanged(SwapChainPanel sender, object args)
        {
            _compositionScale = sender.CompositionScaleX;
            // could be base on the resized panel size		
            ValidateVideoPosition(PosXVideo, PosYVideo);
            ShouldAllowDrag();
        }
        public void ManipulationDelta(object sender, ManipulationDeltaRoutedEventArgs e)
        {
            if (!CanDrag)
            {
                // drag not allowed
                return;
            }

            // Pointer translation is converted to video offset by dividing by the composition
            // scale and multiplying by the display scale. With both at 1.5 the delta is unchanged.
            // The result is clamped to the drag bounds.
            ValidateVideoPosition(PosXVideo + (e.Delta.Translation.X / _compositionScale * _displayScale), PosYVideo + (e.Delta.Translation.Y / _compositionScale * _displayScale));
            e.Handled = true;
        }

        /// <summary>
        /// Example: composition scale 1, origin 1280x720, screen 640x360, ScaleX 2. Then sx is
        /// 1280, which exceeds 640, so dragging is on. swapChainWidth is 640 and maxDrop is
        /// (1280-640)/2 = 320, giving X in [-320, 320]; Y gives [-180, 180]. Math.Abs keeps a
        /// mirrored negative ScaleX from flipping the range. When dragging is off, the previous
        /// bounds are left as they were.
        /// </summary>
        void ShouldAllowDrag()
        {
            var sx = _compositionScale * OriginVideoWidth;
            var sy = _compositionScale * OriginVideoHeight;

            if ((int)sx > Math.Ceiling(ScreenWidth) || (int)sy > Math.Ceiling(ScreenHeight)) //Screen	
            {
                CanDrag = true;

                //Validate X position when dragging horizontally (calculated with SwapChainPanel scale).
                var swapChainWidth = sx / Math.Abs(ScaleX);
                var maxDrop = ((sx - swapChainWidth) / 2) / _compositionScale;
                _maxPosXVideo = maxDrop;
                _minPosXVideo = -maxDrop;

                //Validate Y position when dragging vertically (calculated with SwapChainPanel scale).
                var swapChainHeight = sy / Math.Abs(ScaleX);
                var maxDropOnY = ((sy - swapChainHeight) / 2) / _compositionScale;
                _maxPosYVideo = maxDropOnY;
                _minPosYVideo = -maxDropOnY;
            }
            else
            {
                CanDrag = false;
            }
        }

        /// <summary>
        /// Clamps each axis independently. Before ShouldAllowDrag first sets bounds, all of them
        /// are 0, so any position becomes 0.
        /// </summary>
        void ValidateVideoPosition(double x, double y)
        {
            //Validate horizontal drag.
            if (x < _minPosXVideo)
            {
                PosXVideo = _minPosXVideo;
            }
            else if (x > _maxPosXVideo)
            {
                PosXVideo = _maxPosXVideo;
            }
            else
            {
                PosXVideo = x;
            }

            //Validate vertical drag.		
            if (y < _minPosYVideo)
            {
                PosYVideo = _minPosYVideo;
            }
            else if (y > _maxPosYVideo)
            {
                PosYVideo = _maxPosYVideo;
            }
            else
            {
                PosYVideo = y;
            }
        }

        /// <summary>
        /// IsSpeaking is compared and set on the calling thread, so repeated calls with the same
        /// state do nothing. Only the border colour change is posted to the UI thread.
        /// </summary>
        public void SetSpeaking(bool speaking)
        {
            if (IsSpeaking == speaking)
            {
                return;
            }

            IsSpeaking = speaking;
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (IsSpeaking)
                {
                    BorderColor = _greenColor;
                }
                else
                {
                    BorderColor = _defaultColor;
                }
            });
        }
        /// <summary>
        /// MirrorUpdate reaches every registered tile, but only the local user's tiles change their
        /// scale.
        /// </summary>
        private void HandleRenderMirrorUpdate(object recipient, MirrorUpdate message)
        {
            UpdateMyMirror(message.IsMirror);
        }

        /// <summary>
        /// IsMirror is recorded on every tile, but only tiles whose UserId matches the local user's
        /// ids are flipped, by negating ScaleX. Taking Math.Abs first makes repeated calls
        /// idempotent.
        /// </summary>
        private void UpdateMyMirror(bool isMirror)
        {
            IsMirror = isMirror;
            _dispatcherQueue.RunOnUIThread(() =>
            {
                if (UserId == voipInfo.UserIdNo || UserId == VoipAppUtilities.AppUtilities.GetWriterNo())
                {
                    ScaleX = IsMirror ? -Math.Abs(ScaleX) : Math.Abs(ScaleX);
                }
            });
        }
        #endregion
    }
}
