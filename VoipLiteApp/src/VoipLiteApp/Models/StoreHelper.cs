using DBAPI;
using PlanetKitAPI;
using VoipLiteUtilities.Models;

namespace VoipLiteApp.Models
{
    /// <summary>What the program remembers of a camera.</summary>
    public class CameraDeviceInfo
    {
        public int Rotation { get; set; }
    }

    /// <summary>Per-camera settings kept in the local store, by the camera's device id.</summary>
    public static class StoreHelper
    {
        private static string Key(CameraInfo camera) => "camera_rotation/" + (camera?.GetDeviceUid() ?? "");

        /// <summary>The camera's saved rotation; 0 for a camera never rotated (or none).</summary>
        public static CameraDeviceInfo GetCameraDeviceInfo(ref CameraInfo camera)
        {
            int.TryParse(StoreHelperAdapter.GetUserMeta(VoipInfo.CommonMetaUser, Key(camera)), out int rotation);
            return new CameraDeviceInfo { Rotation = rotation };
        }

        public static void SaveCameraDeviceInfo(ref CameraInfo camera, int rotation)
        {
            if (camera == null)
                return;
            VoipInfo.SetMeta(Key(camera), rotation.ToString());
        }
    }
}
