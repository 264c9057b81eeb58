using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PlanetKitAPI
{
    /// <summary>
    /// The device side of the video manager: the camera, screen and window lists come from the
    /// media SDK, and the selected camera is the one frames are captured from.
    /// </summary>
    public partial class VideoDeviceManager
    {
        private bool m_isCameraPreview;

        private VideoDeviceManager()
        {
            m_getCaptureLock = new object();
            m_currentCameraDeviceLock = new object();
            m_cameraInfoList = new List<CameraInfo>();
            m_screenInfoList = new List<ScreenShareInfo>();
            m_windowInfoList = new List<ScreenShareInfo>();
            m_selectedCameraIndex = -1;
            m_selectedScreenIndex = -1;
            m_selectedWindowIndex = -1;
            m_currentCameraUid = "";
            m_CameraBgStyle = BackgroundVirtualStyle.BK_Default;
            m_CameraFilterStyle = FilterStyle.FL_Default;
            m_CameraBgPath = "";
            m_CameraFilterPath = "";
        }

        /// <summary>Lists the cameras and prefers the saved one, else the first.</summary>
        public void Init(string cameraUid)
        {
            lock (m_currentCameraDeviceLock)
            {
                m_currentCameraUid = cameraUid ?? "";
                RefreshCameraList();
            }
        }

        /// <summary>Reads the camera list again; known cameras keep their settings.</summary>
        private void RefreshCameraList()
        {
            var cameras = new List<CameraInfo>();
            foreach (PlanetKit.Sdk.Device device in PlanetKit.Sdk.Devices.Cameras)
            {
                int index = GetDeviceIndex(device.Id);
                CameraInfo camera = index >= 0 ? m_cameraInfoList[index] : new CameraInfo(device.Id, device.Name);
                camera.SetPreferredResolution(m_isHDResolution ? ECameraResolution.PLNK_CAMERA_RESOLUTION_HD : ECameraResolution.PLNK_CAMERA_RESOLUTION_VGA_16_9);
                cameras.Add(camera);
            }
            m_cameraInfoList = cameras;
            DetermineSelectDevice();
        }

        public void GetCameraList(out List<CameraInfo> cameraList, out int selectedIndex)
        {
            if (m_cameraInfoList.Count == 0)
            {
                RefreshCameraList();
            }
            cameraList = new List<CameraInfo>(m_cameraInfoList);
            selectedIndex = m_selectedCameraIndex;
        }

        /// <summary>
        /// The camera in use, opened from the selected device on first use. errorHandler is called
        /// when the camera reports an error later.
        /// </summary>
        public CameraInfo GetSelectedCamera(Action errorHandler)
        {
            lock (m_currentCameraDeviceLock)
            {
                if (m_currentCamera == null && IsHasCamera())
                {
                    if (m_selectedCameraIndex < 0)
                    {
                        DetermineSelectDevice();
                    }
                    SwitchCamera(m_selectedCameraIndex, errorHandler);
                }
                return m_currentCamera;
            }
        }

        private bool SwitchCamera(int index, Action errorHandler)
        {
            lock (m_currentCameraDeviceLock)
            {
                if (index < 0 || index >= m_cameraInfoList.Count)
                {
                    return false;
                }
                m_cameraErrorDelegate = errorHandler;
                m_selectedCameraIndex = index;
                m_currentCamera = m_cameraInfoList[index];
                m_currentCameraUid = m_currentCamera.GetDeviceUid();
                return true;
            }
        }

        public void GetScreenList(out List<ScreenShareInfo> screenList, out int result)
        {
            m_screenInfoList = RefreshShareList(m_screenInfoList, PlanetKit.Sdk.Devices.Screens);
            screenList = new List<ScreenShareInfo>(m_screenInfoList);
            result = 0;
        }

        public void GetWindowList(ref List<ScreenShareInfo> windowList, ref int result)
        {
            m_windowInfoList = RefreshShareList(m_windowInfoList, PlanetKit.Sdk.Devices.Windows);
            windowList = new List<ScreenShareInfo>(m_windowInfoList);
            result = 0;
        }

        private static List<ScreenShareInfo> RefreshShareList(List<ScreenShareInfo> known, IReadOnlyList<(nint Id, string Name)> current)
        {
            var list = new List<ScreenShareInfo>();
            foreach (var (id, name) in current)
            {
                list.Add(known.Find(info => info.GetID() == id) ?? new ScreenShareInfo(id, name));
            }
            return list;
        }

        private bool SwitchScreen(int index)
        {
            m_selectedScreenIndex = index;
            m_currentScreen = m_screenInfoList[index];
            return true;
        }

        private bool SwitchWindow(int index)
        {
            m_selectedWindowIndex = index;
            m_currentWindow = m_windowInfoList[index];
            return true;
        }

        public ScreenShareInfo GetSelectedScreen() => m_currentScreen;

        public ScreenShareInfo GetSelectedWindow() => m_currentWindow;

        [return: MarshalAs(UnmanagedType.I1)]
        public bool SetBackgroundHideEffect(BackgroundVirtualStyle type, string path, [MarshalAs(UnmanagedType.I1)] bool isMirror = false)
        {
            if (type == BackgroundVirtualStyle.Img_Blur && string.IsNullOrEmpty(path))
            {
                return false;
            }
            m_CameraBgStyle = type;
            m_CameraBgPath = path ?? "";
            IsMirror = isMirror;
            return true;
        }

        public void SetFilter(FilterStyle type, string path)
        {
            m_CameraFilterStyle = type;
            m_CameraFilterPath = path ?? "";
        }

        /// <summary>Starts capturing from the selected camera; false when there is none.</summary>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool StartCameraPreview()
        {
            lock (m_getCaptureLock)
            {
                m_isCameraPreview = GetSelectedCamera() != null;
                return m_isCameraPreview;
            }
        }

        public void StopCameraPreview()
        {
            lock (m_getCaptureLock)
            {
                m_isCameraPreview = false;
            }
        }

        /// <summary>Whether the video effects kit (background and filters) can run; as Module1.IsVideoEffectAvailable, it can.</summary>
        [return: MarshalAs(UnmanagedType.I1)]
        public static bool IsElsaKitSupported() => true;

        /// <summary>
        /// Takes the video effect interceptor off the released camera. The stand-in SDK captures no
        /// frames, so no interceptor is registered and there is nothing to take off.
        /// </summary>
        private void DeregisterElsa()
        {
        }

        private void DisposeManagedResources()
        {
            StopCameraPreview();
            ReleaseCamera();
        }
    }
}
