/*
 * Tracks the camera, screen and window capture sources a caller can choose from, keeps one
 * selected index per kind, and reports changes through events. Each selection call resolves its
 * argument to a list index, returns early when it is missing or already selected, and otherwise
 * hands the index to a switch method. For cameras, success raises a DeviceSwitched change and
 * failure raises the unsupported-camera alert. Adding or removing a camera keeps
 * m_selectedCameraIndex and m_currentCameraUid consistent with the shrinking or growing list.
 * Errors from the native layer arrive in OnCameraError, which runs the delegate stored by
 * SetCameraErrorDelegate and then raises OnCameraErrorEvent.
 */
using System.Runtime.InteropServices;
using PlanetKit;
using String = System.String;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace PlanetKitAPI
{
    public partial class VideoDeviceManager : IDisposable
    {
        /////////////// event ////////////////
        /// <summary>
        ///    notify system capture one video frame
        /// </summary>
        /// <param name="pVideoFrame">video frame</param>
        public delegate void onCapture(SVideoFrame pVideoFrame);
        public event onCapture OnCaptureEvent;

        /// <summary>
        ///    notify system capture happened to camera
        /// </summary>
        /// <param name="eResult">camera error code</param>
        public delegate void onCameraError(ECameraControlResult eResult);
        public event onCameraError OnCameraErrorEvent;

        /// <summary>
        /// Receives a native camera result. The stored m_cameraErrorDelegate runs only for results
        /// other than NONE, but OnCameraErrorEvent is raised for every result, NONE included. The
        /// PlanetKit value is cast to the API enum by its underlying integer, so both enums must
        /// keep matching numeric values.
        /// </summary>
        public void OnCameraError(PlanetKit.ECameraControlResult eCameraControlResult)
        {
            WLoggerBase.Write(WLogLevel.LL_WARN, "OnCameraError cameraControlResult:{0}", (int)eCameraControlResult);

            //  camera error listened by manager
            if ((int)eCameraControlResult != (int)PlanetKit.ECameraControlResult.ECAMERACONTROLRESULT_NONE)
            {
                if (m_cameraErrorDelegate != null)
                {
                    // Logging the target's declaring type and method name shows which handler (for
                    // example switchCameraErrorHandler or switchToNextCameraErrorHandler) is about
                    // to run.
                    string methodName = m_cameraErrorDelegate.Method.Name;
                    string typeName = m_cameraErrorDelegate.Method.DeclaringType.FullName;
                    WLoggerBase.Write(WLogLevel.LL_INFO, "Camera error delegate: {0}.{1}", typeName, methodName);

                    m_cameraErrorDelegate();
                }
            }

            //  camera error listened by code
            OnCameraErrorEvent?.Invoke((PlanetKitAPI.ECameraControlResult)eCameraControlResult);
        }

        /// <summary>
        ///    notify system capture video device changed
        /// </summary>
        public delegate void onVideoDeviceChanged(DeviceChangeData deviceChangeData);
        public event onVideoDeviceChanged OnVideoDeviceChangedEvent;

        /// <summary>
        ///    notify system camera not support
        /// </summary>
        public delegate void onCameraUnsupportedAlert();
        public event onCameraUnsupportedAlert OnCameraUnsupportedAlertEvent;

        /// <summary>
        /// Stored by SetVideoMirror.
        /// </summary>
        private bool IsMirror;

        unsafe private PlanetKit.DeviceHandle* m_cameraController;

        unsafe private PlanetKit.SocketHandle* m_sshareController;

        /// <summary>
        /// Not used by any locking in the methods shown here; camera state is guarded by
        /// m_currentCameraDeviceLock instead.
        /// </summary>
        private Object m_getCaptureLock;

        unsafe private PlanetKit.AudioCaptureHandle* m_videoReceiverDelegate;
        unsafe private PlanetKit.VideoCaptureHandle* m_videoDeviceEvent;

        /// <summary>
        /// Single error callback run by OnCameraError. It is replaced by SetCameraErrorDelegate and
        /// set to null by SwitchToNextCamera after each failed switch attempt.
        /// </summary>
        private Action m_cameraErrorDelegate;

        //  static member
        static VideoDeviceManager m_instance = null;

        //  camera member
        private List<CameraInfo> m_cameraInfoList;
        /// <summary>
        /// Index into m_cameraInfoList, or -1 when no camera is selected. Readers check it against
        /// the list bounds before use, as GetSelectCameraInfo does.
        /// </summary>
        private int m_selectedCameraIndex;
        private CameraInfo m_currentCamera;
        /// <summary>
        /// Uid of the preferred camera. DetermineSelectDevice uses it to find the index again after
        /// the list has been rebuilt, and it is cleared when the list is empty.
        /// </summary>
        private string m_currentCameraUid;

        //  screen member
        private List<ScreenShareInfo> m_screenInfoList;
        private int m_selectedScreenIndex;
        private ScreenShareInfo m_currentScreen;

        //  window member
        private List<ScreenShareInfo> m_windowInfoList;
        private int m_selectedWindowIndex;
        private ScreenShareInfo m_currentWindow;

        private readonly cliext.CaptureBuffer capture_buffer;

        //  screen capturer status
        private bool m_isScreenCapturerStarted;

        // ベーススタイルの保持
        private BackgroundVirtualStyle m_CameraBgStyle;
        private string m_CameraBgPath;             // Backgroundのpath情報を保持
        private FilterStyle m_CameraFilterStyle;
        private string m_CameraFilterPath;          // Filterのpath情報を保持

        /// <summary>
        /// Guards m_currentCamera when ReleaseCamera clears it and when RemoveCaptureDevice clears
        /// it after a failed switch.
        /// </summary>
        private Object m_currentCameraDeviceLock;

        private bool m_isNvidiaEnabled;
        /// <summary>
        /// Set only when SetEnableNvidia changes the flag's value, so enabling twice in a row does
        /// not request a reset.
        /// </summary>
        private bool m_isNeedReset;
        private bool m_keepAspectRatio16x9;

        /// <summary>
        /// Builds the instance on the first call and returns that same instance on every later
        /// call. No lock is taken around the null check.
        /// </summary>
        static public VideoDeviceManager GetInstance()
        {
            if (m_instance == null)
            {
                m_instance = new VideoDeviceManager();
            }
            return m_instance;
        }

        /// <summary>
        ///   start camera
        /// </summary>
        /// <returns>result: whether camera is started or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool StartCamera()
        {
            return true;
        }

        /// <summary>
        /// Under the camera lock, DeregisterElsa runs first and then the current camera reference
        /// is dropped. The selected index and uid stay as they are, so callers such as
        /// RemoveCaptureDevice set them afterwards.
        /// </summary>
        public void ReleaseCamera()
        {
            lock (m_currentCameraDeviceLock)
            {
                DeregisterElsa();

                //  release current device
                if (m_currentCamera != null)
                {
                    m_currentCamera = null;
                }
            }
        }

        /// <summary>
        /// get the selected camera info
        /// </summary>
        /// <returns>reference result: selected camera info</returns>
        public CameraInfo GetSelectCameraInfo()
        {
            // IsHasCamera can trigger RefreshCameraList when the list is empty, so this getter may
            // rebuild the list before it reads it.
            if (!IsHasCamera())
            {
                return null;
            }

            // The bounds check also covers the -1 "nothing selected" value, which returns null.
            if(m_selectedCameraIndex >= 0 && m_selectedCameraIndex < m_cameraInfoList.Count)
            {
                CameraInfo result = m_cameraInfoList[m_selectedCameraIndex];
                return result;
            }
            return null;
        }

        /// <summary>
        /// get the selected camera
        /// </summary>
        /// <returns> reference result: selected camera info, null for not found</returns>
        public CameraInfo GetSelectedCamera()
        {
            return GetSelectedCamera(null);
        }

        /// <summary>
        /// select camera by specified device id
        /// </summary>
        /// <param name="deviceId">device to be selected</param>
        /// <returns>result: selected status</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool SelectCamera(String deviceId)
        {
            // Uses switchCameraErrorHandler, so a later camera error raises
            // OnCameraUnsupportedAlertEvent.
            return SelectCamera(deviceId, switchCameraErrorHandler);
        }

        /// <summary>
        /// select camera by specified device id,error would be notify if camera is unsupported
        /// </summary>
        /// <param name="deviceId">device to be selected</param>
        /// <param name="errorHandler">error handler</param>
        /// <returns>result: selected status</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool SelectCamera(String deviceId, Action errorHandler)
        {
            // Null or empty ids are rejected before the lookup, so they never reach
            // GetDeviceIndex.
            if (String.IsNullOrEmpty(deviceId))
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "deviceId is null or empty. Selected camera would not change");
                return false;
            }

            int index = GetDeviceIndex(deviceId);
            if (index == -1)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Could not find assigned camera device. Selected camera would not change");
                return false;
            }
            // Reselecting the current camera returns true without switching and without raising
            // any event.
            if (index == m_selectedCameraIndex)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Device has already been selected.");
                return true;
            }

            WLoggerBase.Write(WLogLevel.LL_INFO, "Select new device, index:{0}", index);
            // errorHandler is passed on to SwitchCamera together with the index. The result
            // decides which of the two events below is raised.
            bool bResult = SwitchCamera(index, errorHandler);
            if (bResult)
            {
                DeviceChangeData deviceChange = new DeviceChangeData();
                deviceChange.m_deviceType = MMDevice.Camera;
                deviceChange.m_changeEvent = PlanetKitAPI.DeviceChangeData.Event.DeviceSwitched;
                // Copying the event to a local first means a handler removed by another thread
                // between the null check and the call cannot turn that call into a null
                // invocation.
                onVideoDeviceChanged cb = OnVideoDeviceChangedEvent;
                if (cb != default(onVideoDeviceChanged))
                {
                    cb(deviceChange);
                }
            }
            else
            {
                WLoggerBase.Write(WLogLevel.LL_WARN, "Select camera return fail, show alert.");
                onCameraUnsupportedAlert cb = OnCameraUnsupportedAlertEvent;
                if (cb != default(onCameraUnsupportedAlert))
                {
                    cb();
                }
            }
            return bResult;
        }

        /// <summary>
        /// select screen
        /// </summary>
        /// <param name="screenInfo">screen to be selected</param>
        /// <returns>result: selected status</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool SelectScreen(ScreenShareInfo screenInfo)
        {
            // Screens are matched by GetID rather than by reference. A screen that is already
            // selected returns true, and none of these screen or window paths raise a change
            // event.
            int index = GetScreenIndex(screenInfo);
            if (index == -1)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Could not find assigned screen. Selected screen would not change");
                return false;
            }
            if (index == m_selectedScreenIndex)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Screen has already been selected.");
                return true;
            }

            WLoggerBase.Write(WLogLevel.LL_INFO, "Select new screen, index:{0}", index);
            return SwitchScreen(index);
        }

        /// <summary>
        /// select window
        /// </summary>
        /// <param name="windowInfo">window to be selected</param>
        /// <returns>result: selected status</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool SelectWindow(ScreenShareInfo windowInfo)
        {
            // Matches the window by GetID, the same way SelectScreen matches screens, and
            // reselecting the current window returns true.
            int index = GetWindowIndex(windowInfo);
            if (index == -1)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Could not find assigned window.Selected window would not change");
                return false;
            }
            if (index == m_selectedWindowIndex)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Window has already been selected.");
                return true;
            }

            WLoggerBase.Write(WLogLevel.LL_INFO, "Select new window, index:{0}", index);
            return SwitchWindow(index);
        }

        /// <summary>
        /// Set video rotate
        /// </summary>
        /// <param name="degree">rotate degree which must be a multiple of 90</param>
        /// <returns>result:set status</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool RotateCamera(int degree)
        {
            PlanetKit.EVideoRotation eVideoRotation = PlanetKit.EVideoRotation.EVIDEOROTATION_0;

            // In C# the remainder takes the sign of the dividend. For example 450 gives 90 and so
            // 90 degrees, while -90 gives -90, and 45 gives 45. Any remainder other than 90, 180
            // or 270 leaves the rotation at 0.
            int mod = degree % 360;
            switch (mod)
            {
                case 90:
                    eVideoRotation = PlanetKit.EVideoRotation.EVIDEOROTATION_90;
                    break;
                case 180:
                    eVideoRotation = PlanetKit.EVideoRotation.EVIDEOROTATION_180;
                    break;
                case 270:
                    eVideoRotation = PlanetKit.EVideoRotation.EVIDEOROTATION_270;
                    break;
            }

            // Reads the field once into a local, so the null check and SetRotation act on the same
            // object even if the field is cleared meanwhile.
            var pCurDevice = this.m_currentCamera;

            if (pCurDevice == null)
            {
                // error log
                WLoggerBase.Write(WLogLevel.LL_WARN, "Cannot find usable camera when do rotate camera");
                return false;
            }

            // ビデオ回転
            pCurDevice.SetRotation((PlanetKitAPI.EVideoRotation)eVideoRotation);

            return true;
        }

        /// <summary>
        /// switch to next camera, error would be notify if camera is unsupported
        /// </summary>
        /// <returns>result: selected status</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool SwitchToNextCamera()
        {
            // With zero or one camera there is nothing to switch to, so the method returns false
            // without raising the alert.
            if (m_cameraInfoList.Count <= 1)
            {
                return false;
            }

            WLoggerBase.Write(WLogLevel.LL_INFO, "Switch to next camera.");

            int index = m_selectedCameraIndex;
            bool bResult = false;
            bool hasSwitch = false;

            // Walks forward from the selected camera with wrap-around and tries each other camera
            // once. For example, with 3 cameras and index 1 selected, it tries 2 and then 0; when
            // index comes back to 1 after a switch attempt, the condition ends the loop. It stops
            // early at the first camera that SwitchCamera accepts.
            for (/**/; index < m_cameraInfoList.Count && !(index == m_selectedCameraIndex && hasSwitch); )
            {
                index = (index + 1) % m_cameraInfoList.Count;

                // The selected camera itself is skipped, so it is never retried as a switch
                // target.
                if (index != m_selectedCameraIndex)
                {
                    hasSwitch = true;

                    // attention: SwitchCamera will reset m_cameraErrorDelegate,
                    // so it must be set in SwitchCamera's arguments
                    bResult = SwitchCamera(index, switchToNextCameraErrorHandler);

                    if (bResult)
                    {
                        break;
                    }

                    // reset delegate if camera switch failed
                    m_cameraErrorDelegate = null;
                }
            }

            // One DeviceSwitched event or one alert is raised for the whole walk, not one per
            // attempt.
            if (bResult)
            {
                DeviceChangeData deviceChange = new DeviceChangeData();
                deviceChange.m_deviceType = MMDevice.Camera;
                deviceChange.m_changeEvent = PlanetKitAPI.DeviceChangeData.Event.DeviceSwitched;

                onVideoDeviceChanged cb = OnVideoDeviceChangedEvent;

                if (cb != default(onVideoDeviceChanged))
                {
                    cb(deviceChange);
                }
            }
            else
            {
                WLoggerBase.Write(WLogLevel.LL_WARN, "Switch to next camera return fail, show alert.");

                onCameraUnsupportedAlert cb = OnCameraUnsupportedAlertEvent;

                if (cb != default(onCameraUnsupportedAlert))
                {
                    cb();
                }
            }

            return bResult;
        }

        /// <summary>
        /// camera is multiple or unique
        /// </summary>
        /// <returns>multiple or unique</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool HasMultiCamera()
        {
            // Refreshes only when the list is empty, so a non-empty list is trusted as it is and
            // is not re-enumerated here.
            if (m_cameraInfoList.Count == 0)
            {
                RefreshCameraList();
            }
            return m_cameraInfoList.Count > 1;
        }

        /// <summary>
        /// has camera
        /// </summary>
        /// <returns>has or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsHasCamera()
        {
            // Same lazy refresh as HasMultiCamera: an empty list triggers RefreshCameraList before
            // the count is tested.
            if (m_cameraInfoList.Count == 0)
            {
                RefreshCameraList();
            }
            return m_cameraInfoList.Count > 0;
        }

        /// <summary>
        /// camera is supported or not
        /// </summary>
        /// <param name="errorHandler">error handler</param>
        /// <returns>camera is supported or not</returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsCurrentCameraSupported(Action errorHandler)
        {
            // Supported here means that GetSelectedCamera, given the handler, returned a non-null
            // camera.
            return GetSelectedCamera(errorHandler) != default(CameraInfo);
        }

        /// <summary>
        /// set default camera error delegate
        /// </summary>
        /// <param name="errorHandler">error handler</param>
        public void SetCameraErrorDelegate(Action errorHandler)
        {
            // Overwrites any earlier delegate. OnCameraError invokes only this one handler, not a
            // chain.
            this.m_cameraErrorDelegate = errorHandler;
        }

        public void SetVideoMirror(bool isMirror)
        {
            IsMirror = isMirror;
        }

        /// <summary>
        /// get selected device
        /// </summary>
        protected void DetermineSelectDevice()
        {
            // Starts from "nothing selected", so every return path below leaves the index either
            // at -1 or at a valid position.
            m_selectedCameraIndex = -1;

            //  return if list is empty
            if (m_cameraInfoList.Count == 0)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Camera list is empty, there is no usable device to select.");

                // With no cameras the preference is dropped, so the next device that is added
                // becomes the choice.
                m_currentCameraUid = "";   // Not found

                return;
            }

            //  get preference
            string preferenceDeviceId = m_currentCameraUid;

            //  use preference choice if specified, use the first device otherwise
            int index = GetDeviceIndex(preferenceDeviceId);

            // An unknown or stale preferred uid falls back to index 0, and the preference is
            // rewritten to that camera's uid so both fields agree.
            if (index == -1)
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Configured device is not found, use the first one.");
                m_selectedCameraIndex = 0;
                m_currentCameraUid = m_cameraInfoList[0].GetDeviceUid();
            }
            else
            {
                WLoggerBase.Write(WLogLevel.LL_INFO, "Determine to select device of index:{0}", index);
                m_selectedCameraIndex = index;
            }
        }

        /// get device index
        /// <param name="deviceID">device id</param>
        /// <returns>device index</returns>
        protected int GetDeviceIndex(string deviceID)
        {
            // Linear search by uid that returns the first match, or -1 when none is found. String
            // == compares by value, ordinally.
            int deviceIndex = -1;
            for (int i = 0; i < m_cameraInfoList.Count; ++i)
            {
                if (deviceID == m_cameraInfoList[i].GetDeviceUid())
                {
                    deviceIndex = i;
                    break;
                }
            }
            return deviceIndex;
        }

        /// get device index
        /// <param name="camera">camera info</param>
        /// <returns>device index</returns>
        protected int GetDeviceIndex(CameraInfo camera)
        {
            // A null camera returns -1 before its GetDeviceUid would be called. Otherwise the
            // search works like the string overload.
            if (camera == default(CameraInfo))
            {
                return -1;
            }

            int deviceIndex = -1;

            for (int i = 0; i < m_cameraInfoList.Count; ++i)
            {
                string deviceUid = m_cameraInfoList[i].GetDeviceUid();

                // check device id
                if (camera.GetDeviceUid() == deviceUid)
                {
                    deviceIndex = i;
                    break;
                }
            }

            return deviceIndex;
        }

        /// get screen index
        /// <param name="screen">screen info</param>
        /// <returns>screen index</returns>
        protected int GetScreenIndex(ScreenShareInfo screen)
        {
            // Null returns -1. Otherwise the first screen whose GetID equals the argument's ID
            // wins.
            if (screen == default(ScreenShareInfo))
            {
                return -1;
            }

            int index = -1;

            for (int i = 0; i < m_screenInfoList.Count; ++i)
            {
                var screenId = m_screenInfoList[i].GetID();

                if (screen.GetID() == screenId)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// get window index
        /// <param name="window">windowinfo</param>
        /// <returns>window index</returns>
        protected int GetWindowIndex(ScreenShareInfo window)
        {
            // Same lookup as GetScreenIndex, run against m_windowInfoList.
            if (window == default(ScreenShareInfo))
            {
                return -1;
            }

            int index = -1;

            for (int i = 0; i < m_windowInfoList.Count; ++i)
            {
                var windowId = m_windowInfoList[i].GetID();

                if (window.GetID() == windowId)
                {
                    index = i;
                    break;
                }
            }

            return index;
        }

        /// add capture device to list
        /// <param name="deviceInfo">device info</param>
        protected void AddCaptureDevice(CameraInfo deviceInfo)
        {
            // A null device is ignored without logging. A uid that is already listed is also
            // ignored, and no DeviceAdded event is raised for it.
            if (deviceInfo != null)
            {
                if (GetDeviceIndex(deviceInfo.GetDeviceUid()) != -1)
                {
                    WLoggerBase.Write(WLogLevel.LL_INFO, "The capture device has been added, ignored.");
                    return;
                }

                // Only the first camera added to an empty list becomes selected, with its uid as
                // the preference. Later additions leave the selection unchanged. This sets the
                // index and uid only; SwitchCamera is not called here.
                bool needSelectFirstDevice = (m_cameraInfoList.Count == 0);
                m_cameraInfoList.Add(deviceInfo);
                if (needSelectFirstDevice)
                {
                    m_selectedCameraIndex = 0;
                    m_currentCameraUid = m_cameraInfoList[0].GetDeviceUid();
                }

                WLoggerBase.Write(WLogLevel.LL_INFO, "New camera, now totally {0}", m_cameraInfoList.Count);

                DeviceChangeData deviceChange = new DeviceChangeData();
                deviceChange.m_deviceType = MMDevice.Camera;
                deviceChange.m_changeEvent = PlanetKitAPI.DeviceChangeData.Event.DeviceAdded;
                onVideoDeviceChanged cb = this.OnVideoDeviceChangedEvent;
                if (cb != default(onVideoDeviceChanged))
                {
                    cb(deviceChange);
                }
            }
        }

        /// remove capture device from list
        /// <param name="deviceInfo">device info</param>
        protected void RemoveCaptureDevice(CameraInfo deviceInfo)
        {
            // Removal is matched by uid, so a different CameraInfo object with the same uid
            // removes the listed entry.
            if (deviceInfo != null)
            {
                int deviceIndex = GetDeviceIndex(deviceInfo.GetDeviceUid());
                if (deviceIndex == -1)
                {
                    WLoggerBase.Write(WLogLevel.LL_INFO, "Not found removed video capture device, ignored.");
                    return;
                }

                m_cameraInfoList.RemoveAt(deviceIndex);

                WLoggerBase.Write(WLogLevel.LL_INFO, "One capture device is removed, now totally {0}", m_cameraInfoList.Count);

                //  prepare removed event
                DeviceChangeData deviceChange = new DeviceChangeData();
                deviceChange.m_deviceType = MMDevice.Camera;
                deviceChange.m_changeEvent = PlanetKitAPI.DeviceChangeData.Event.DeviceRemoved;
                // The event carries the removed CameraInfo, which is no longer in the list.
                deviceChange.m_camInfo = deviceInfo;


                // Only the removal of the selected camera releases it and picks another. Any other
                // removal just reports DeviceRemoved with m_isUsingRemove false. Note that the
                // list has already shrunk, so a selected index above the removed one is shifted
                // down by one.
                bool removOldDevice = (deviceIndex == m_selectedCameraIndex);
                if (removOldDevice == false)
                {
                    if (deviceIndex < m_selectedCameraIndex)
                    {
                        m_selectedCameraIndex--;
                    }
                    deviceChange.m_isUsingRemove = false;
                    onVideoDeviceChanged cb = OnVideoDeviceChangedEvent;
                    if (cb != default(onVideoDeviceChanged))
                    {
                        cb(deviceChange);
                    }
                    return;
                }

                // The removed camera was the selected one, so it is released before a replacement
                // is chosen.
                ReleaseCamera();


                // no more camera
                if (m_cameraInfoList.Count == 0)
                {
                    WLoggerBase.Write(WLogLevel.LL_INFO, "There is no camera now, should stop all preview and release VideoCapturer");
                    m_selectedCameraIndex = -1;
                    m_currentCameraUid = "";
                }
                else
                {
                    WLoggerBase.Write(WLogLevel.LL_INFO, "Selected camera is removed, use the first one.");

                    // choice and enable the first capture device after remove assign one
                    bool result = SwitchCamera(0, switchCameraErrorHandler);

                    // camera switch error
                    if (!result)
                    {
                        // After a failed switch, index 0 stays selected but no camera object is
                        // held, so RotateCamera and other users of m_currentCamera see null until
                        // a later switch succeeds.
                        lock (m_currentCameraDeviceLock)
                        {
                            m_selectedCameraIndex = 0;
                            m_currentCamera = null;

                            WLoggerBase.Write(WLogLevel.LL_WARN, "Select the first one fail, show alert.");
                            {
                                onCameraUnsupportedAlert cb = OnCameraUnsupportedAlertEvent;
                                if (cb != default(onCameraUnsupportedAlert))
                                {
                                    cb();
                                }
                            }
                        }
                    }
                }

                WLoggerBase.Write(WLogLevel.LL_INFO, "The old selected device has been removed. Currently selected device index is {0}.", m_selectedCameraIndex);

                // notify user
                deviceChange.m_isUsingRemove = true;
                onVideoDeviceChanged cbd = OnVideoDeviceChangedEvent;
                if (cbd != default(onVideoDeviceChanged))
                {
                    cbd(deviceChange);
                }
            }
        }

        /// <summary>
        /// Passed to SwitchCamera by SelectCamera(String) and by RemoveCaptureDevice, so camera
        /// errors after those switches surface as the unsupported-camera alert.
        /// </summary>
        private void switchCameraErrorHandler()
        {
            WLoggerBase.Write(WLogLevel.LL_WARN, "Switch camera error event, show alert.");
            onCameraUnsupportedAlert cb = OnCameraUnsupportedAlertEvent;
            if (cb != default(onCameraUnsupportedAlert))
            {
                cb();
            }
        }

        /// <summary>
        /// Used by SwitchToNextCamera. It raises the same alert as switchCameraErrorHandler and
        /// differs only in its log text.
        /// </summary>
        private void switchToNextCameraErrorHandler()
        {
            WLoggerBase.Write(WLogLevel.LL_WARN, "Switch to next camera error event, show alert.");
            onCameraUnsupportedAlert cb = OnCameraUnsupportedAlertEvent;
            if (cb != default(onCameraUnsupportedAlert))
            {
                cb();
            }
        }

        /// <summary>
        /// デバイスリストから指定デバイスを返す
        /// </summary>
        /// <returns>selected camera</returns>
        private string GetCurCamera()
        {
            // Returns the preferred uid, which can differ from the camera at m_selectedCameraIndex
            // until DetermineSelectDevice runs.
            return m_currentCameraUid;
        }

        /// <param name="strDevice">device id</param>
        private void SetCurCamera(string strDevice)
        {
            // Changes only the preference. The selected index and current camera are untouched
            // until DetermineSelectDevice or a switch uses it.
            m_currentCameraUid = strDevice;
        }

        #region IDisposable Members
        /// <summary>
        /// When A_0 is true, managed resources are released through DisposeManagedResources. When
        /// it is false, this method does nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.I1)] bool A_0)
        {
            if (A_0)
            {
                this.DisposeManagedResources();
            }
        }
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
            // Keeps the instance reachable until after the disposal calls return, so it cannot be
            // finalized while they are still running.
            GC.KeepAlive(this);
        }
        #endregion

        /// <summary>
        /// VideoDeviceManager's SetEnableNvidia(bool)
        /// </summary>
        /// <param name="enable">
        /// <l>true  : enable  NVIDIA</l>
        /// <l>false : disable NVIDIA</l>
        /// </param>
        public void SetEnableNvidia([MarshalAs(UnmanagedType.I1)] bool enable)
        {
            // camera reset flag
            if (m_isNvidiaEnabled != enable)
            {
                // Compares before assigning, so m_isNeedReset records a change of the flag and not
                // merely a call.
                m_isNeedReset = true;
            }

            m_isNvidiaEnabled = enable;
        }

        /// <summary>
        /// VideoDeviceManager's IsNvidiaEnabled()
        /// </summary>
        /// <returns>
        /// <l>true  : NVIDIA is enabled </l>
        /// <l>false : NVIDIA is disabled</l>
        /// </returns>
        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsNvidiaEnabled()
        {
            return m_isNvidiaEnabled;
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool GetKeepAspectRatio16x9()
        {
            return m_keepAspectRatio16x9;
        }

        /// <summary>
        /// Remembers the last value passed to SetHDResolution so that IsHDResolution can report it.
        /// </summary>
        bool m_isHDResolution;
        public void SetHDResolution([MarshalAs(UnmanagedType.I1)] bool enable)
        {
            m_isHDResolution = enable;
            // true selects HD and false selects VGA 16:9. The value is pushed into every
            // CameraInfo that is in the list at the time of the call.
            ECameraResolution camResolution = enable ? (ECameraResolution.PLNK_CAMERA_RESOLUTION_HD) : (ECameraResolution.PLNK_CAMERA_RESOLUTION_VGA_16_9);
            for (int i = 0; i < m_cameraInfoList.Count; ++i)
            {
                m_cameraInfoList[i].SetPreferredResolution(camResolution);
            }
        }

        [return: MarshalAs(UnmanagedType.I1)]
        public bool IsHDResolution()
        {
            return m_isHDResolution;
        }
    }
}
