using CommunityToolkit.Mvvm.ComponentModel;
using Windows.Graphics.DirectX;
using Windows.UI;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.ViewModels.Media
{
    public delegate void NotifySortRenderEventHandler();

    public enum VideoViewType
    {
        None,
        Video,
        VideoCall,
        ScreenShare,
        WhiteBoardShare,
        WhiteBoardShareNoEdit,
        WhiteBoardShareSub,
    }

    /// <summary>
    /// One video tile; SortValue and its parts decide its place in the layout.
    /// </summary>
    public interface IVideoScreen
    {
        VideoViewType ViewType { get; }
        Color BorderColor { get; set; }

        bool IsSpeaking { get; set; }

        VoipInfo.VideoAspectRatioMode VideoAspectRatio { get; set; }
        string UserId { get; set; }
        bool IsVideoOn { get; set; }  //video + Talking Out 
        bool IsPin { get; set; }

        bool IsMicOn { get; set; }

        bool IsMirror { get; set; }

        bool IsUserSharing { get; set; }

        // 0 if never pinned.
        //Equals(0)이면 PIN을 한번도 한적이 없다는 것을 확인할 수 있다
        uint PinTime { get; set; }   
        uint OpenCameraTime { get; set; }
        uint CloseCameraTime { get; set; }
        /// <summary>
        /// Never reset after the screen is added, so it keeps a stable order for ties.
        /// </summary>
        uint OrderIn { get; set; } // The order this screen is added to the sorted list. Video screens will never be removed from the sorted list.
        
        (int video, uint pin, int talking, int isSelf, int openTime, uint closeTime, int order, uint talkingOutSpeakingTime) SortValue { // https://learn.microsoft.com/en-us/dotnet/csharp/language-reference/builtin-types/value-tuples
            get;
        }
        /// <summary>
        /// Changes to pin, video or speaking state raise no event, so callers must re-sort for
        /// those themselves.
        /// </summary>
        event NotifySortRenderEventHandler SortRenderChanged; // Fires if OpenCameraTime, CloseCameraTime, or IsMyself changes. Not PinTime, VideoOn, Speaking.
        

        #region Location
        double ScreenWidth { get; set; }
        double ScreenHeight { get; set; }
        double PosX { get; set; }
        double PosY { get; set; }

        #endregion

        bool Init();
        void ReSize(double width, double height);
        /// <summary>
        /// Frame defaults to 8-bit RGBA with no rotation; length is the byte count of the buffer.
        /// </summary>
        void SaveVideoFrame(nint data, int frameWidth, int frameHeight, int length, DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0);
        void SaveVideoFrame(byte[] data, int frameWidth, int frameHeight, int length, DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0);
        void Update();
        void SetSpeaking(bool speaking);
        void SetOriginalSize();

        void SetFitSize();

        void Scale(float scale);

        void Release();

    }
}
