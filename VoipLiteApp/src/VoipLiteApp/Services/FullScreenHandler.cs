/*
 * Switches a Win32 window between its normal frame and a borderless window that covers its nearest
 * monitor, using native window calls from NativeHelper. SetWindow must be called first with a
 * non-zero handle, because SetFullscreen works only on the stored handle. Entering full screen
 * saves the current style, extended style and window rectangle. Leaving full screen writes those
 * back and moves the window to the saved rectangle.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI;
using System;
using VoipLiteApp.Models;
using System.Runtime.InteropServices;
using VoipLiteUtilities.LogUtil;

using static VoipLiteApp.Models.NativeHelper;
using Microsoft.UI.Windowing;

namespace VoipLiteApp.Services
{
    public class FullScreenHandler
    {
        public FullScreenHandler()
        {
            m_hwnd = IntPtr.Zero;
            m_bFullscreen = false;
            m_SavedWndStyle = IntPtr.Zero;
            m_SavedWndExStyle = IntPtr.Zero;
        }

        public void SetWindow(IntPtr hwnd, bool bFullscreen)
        {
            if (hwnd == IntPtr.Zero)
            {
                // A zero handle leaves the previous window and state unchanged.
                return;
            }

            m_hwnd = hwnd;
            m_bFullscreen = bFullscreen;
            m_SavedWndStyle = GetWindowLongPtr(m_hwnd, GWL_STYLE);
            m_SavedWndExStyle = GetWindowLongPtr(m_hwnd, GWL_EXSTYLE);
        }

        public void SetFullscreen(bool bFullscreen)
        {
            // A request for the mode already in effect returns early, so the saved styles and
            // rectangle are not overwritten with full-screen values.
            if (m_bFullscreen == bFullscreen)
            {
                return;
            }

            if (!m_bFullscreen)
            {
                m_SavedWndStyle = GetWindowLongPtr(m_hwnd, GWL_STYLE);
                m_SavedWndExStyle = GetWindowLongPtr(m_hwnd, GWL_EXSTYLE);
                GetWindowRectW(new HandleRef(null, m_hwnd), out Rect rect);
                m_SavedWndRect = rect;
            }
            m_bFullscreen = bFullscreen;
            if (bFullscreen)
            {
                // remove style that can be occur window border
                var winStyle = (WindowStyles)unchecked((long)(m_SavedWndStyle) & unchecked((long)~WindowStyles.WS_OVERLAPPEDWINDOW));
                SetWindowLongPtr(new HandleRef(null, m_hwnd), GWL_STYLE, new IntPtr((uint)winStyle));

                var winExStyle = (ExtendedWindowStyles)unchecked((long)(m_SavedWndExStyle) & unchecked((long)~(ExtendedWindowStyles.WS_EX_DLGMODALFRAME |
                    ExtendedWindowStyles.WS_EX_WINDOWEDGE | ExtendedWindowStyles.WS_EX_CLIENTEDGE | ExtendedWindowStyles.WS_EX_STATICEDGE)));
                SetWindowLongPtr(new HandleRef(null, m_hwnd), GWL_EXSTYLE, new IntPtr((uint)winExStyle));

                MonitorInfoEx minfo = new MonitorInfoEx();
                // Size must hold the struct's marshalled size before GetMonitorInfoW fills the
                // struct.
                minfo.Size = Marshal.SizeOf(minfo);
                bool result = GetMonitorInfoW(MonitorFromWindowW(m_hwnd, MONITOR_DEFAULTTONEAREST), ref minfo);
                // If the monitor query fails, the styles are already borderless but the window
                // keeps its old position and size.
                if (result == true)
                {
                    var monitorRect = minfo.Monitor;
                    Logger.Write(LogUtil.LogLevel.DEBUG, "Monitor rect: " + monitorRect.Left + "x" + monitorRect.Top + "x" + monitorRect.Right + "x" + monitorRect.Bottom);

                    // For example, a monitor rect of Left 0, Top 0, Right 1920, Bottom 1080 gives
                    // a 1920 by 1080 window at 0,0. SWP_FRAMECHANGED makes the new styles take
                    // effect.
                    SetWindowPosW(m_hwnd, IntPtr.Zero,
                           monitorRect.Left, monitorRect.Top, monitorRect.Right - monitorRect.Left, monitorRect.Bottom - monitorRect.Top,
                           SWP_SHOWWINDOW | SWP_NOOWNERZORDER | SWP_FRAMECHANGED);
                }
            }
            else
            {
                // Writing the saved styles back before the move lets the frame return together
                // with the old rectangle.
                SetWindowLongPtr(new HandleRef(null, m_hwnd), GWL_STYLE, new IntPtr((uint)m_SavedWndStyle));
                SetWindowLongPtr(new HandleRef(null, m_hwnd), GWL_EXSTYLE, new IntPtr((uint)m_SavedWndExStyle));

                SetWindowPosW(m_hwnd, IntPtr.Zero,
                    m_SavedWndRect.Left, m_SavedWndRect.Top, m_SavedWndRect.Right - m_SavedWndRect.Left, m_SavedWndRect.Bottom - m_SavedWndRect.Top,
                    SWP_SHOWWINDOW | SWP_NOOWNERZORDER | SWP_FRAMECHANGED);
            }
        }

        public bool IsFullscreen()
        {
            return m_bFullscreen;
        }

        private IntPtr m_hwnd;
        private bool m_bFullscreen;
        private IntPtr m_SavedWndStyle;
        private IntPtr m_SavedWndExStyle;
        private NativeHelper.Rect m_SavedWndRect;
    }
}
