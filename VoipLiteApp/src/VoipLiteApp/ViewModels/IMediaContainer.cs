/*
 * Declares the view types for the media area and the contract for a container of video screens.
 * The container adds, removes and swaps screens by user id, resizes, highlights speakers and
 * writes frames. Frames arrive either as a native pointer or as a managed byte array.
 */
using System.Numerics;
using Windows.Graphics.DirectX;
using VoipLiteApp.ViewModels.Media;

namespace VoipLiteApp.ViewModels
{
    /// <summary>
    /// Members take implicit values 0 to 7 in declaration order. The first three name views, and
    /// the rest name layouts or full-screen changes.
    /// </summary>
    public enum MediaViewType
    {
        TitleView,
        SpeakerView,
        SShareView,

        ListLayout,
        SpeakerLayout,
        MiniLayout,
        FullScreen,
        ExitFullScreen,
    }

    public interface IMediaContainer
    {
        void StartVideo();

        bool AddScreen(string userId, VideoViewType viewType);
        bool AddScreen(IVideoScreen video, VideoViewType viewType);

        void RemoveScreen(string userId);

        void ChangeUserID(string oldUserId, string newUserId);

        void ChangeMediaScreen(string oldUserId, string newUserId, VideoViewType type);
        void ResizeVoipScreen(double width, double height);

        bool IsFull();

        /// <summary>
        /// The index comes back through an out parameter rather than as a return value.
        /// </summary>
        void GetScreenIndex(string userId, out int userIdx);

        void UpdateSpeakerScreen(string userId, bool isSpeaking);

        /// <summary>
        /// When the caller omits them, the format defaults to 8-bit normalized RGBA and the
        /// rotation to 0.
        /// </summary>
        bool WriteFrame(string userId, nint frame, int width, int height, int length, DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0);
        bool WriteFrame(string userId, byte[] frame, int width, int height, int length, DirectXPixelFormat format = DirectXPixelFormat.R8G8B8A8UIntNormalized, int rotation = 0);

        void Release();
    }
}
