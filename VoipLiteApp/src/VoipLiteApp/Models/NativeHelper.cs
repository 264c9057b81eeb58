/*
 * Gathers P/Invoke bindings into user32, gdi32, shcore, dwmapi, kernel32 and psapi, plus the
 * marshaled structures, enums and constants they take. The bindings carry no managed logic:
 * callers fill size fields, combine flag constants and check return values themselves. Three
 * methods at the end compose bindings: a state check before capture, a z-order change through
 * SetWindowPos, and an icon swap that extracts icons from the running executable and hands back
 * handles the caller must keep.
 */
using System.Runtime.InteropServices;

namespace VoipLiteApp.Models
{
    /// <summary>The GetWindowLongPtr/SetWindowLongPtr indexes the program uses.</summary>
    public enum WindowLongIndexFlags
    {
        /// <summary>
        /// Negative indexes select window attributes instead of offsets into extra window memory;
        /// NativeHelper repeats the same two values as int constants.
        /// </summary>
        GWL_STYLE = -16,
        GWL_EXSTYLE = -20,
    }

    /// <summary>Window styles (WS_*), and the one extended style the program sets on them.</summary>
    [Flags]
    public enum WindowStyles : uint
    {
        /// <summary>
        /// An extended style kept in this enum: its bit 0x00080000 is also the system-menu bit
        /// inside WS_OVERLAPPEDWINDOW, so a value of this type only means something once it is
        /// known whether it goes to GWL_STYLE or GWL_EXSTYLE.
        /// </summary>
        WS_EX_LAYERED = 0x00080000,
        /// <summary>
        /// The standard overlapped set: caption 0x00C00000 + system menu 0x00080000 + thick frame
        /// 0x00040000 + minimize 0x00020000 + maximize 0x00010000 = 0x00CF0000.
        /// </summary>
        WS_OVERLAPPEDWINDOW = 0x00CF0000,
    }

    /// <summary>Extended window styles (WS_EX_*) that draw a window border.</summary>
    [Flags]
    public enum ExtendedWindowStyles : uint
    {
        /// <summary>
        /// Together the four bits form the mask 0x00020301, which clears every border-drawing
        /// extended style at once when inverted and ANDed.
        /// </summary>
        WS_EX_DLGMODALFRAME = 0x00000001,
        WS_EX_WINDOWEDGE = 0x00000100,
        WS_EX_CLIENTEDGE = 0x00000200,
        WS_EX_STATICEDGE = 0x00020000,
    }

    /// <summary>
    /// The Win32 calls the program makes on its windows, monitors and process, with the structures
    /// and constants they take. The W-suffixed names are the program's own names for the Win32
    /// functions (EntryPoint gives the real one).
    /// </summary>
    public static class NativeHelper
    {
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;
        public const uint LWA_ALPHA = 0x2;
        public const uint SWP_NOSIZE = 0x0001;
        public const uint SWP_NOMOVE = 0x0002;
        public const uint SWP_NOACTIVATE = 0x0010;
        /// <summary>
        /// Needed after changing GWL_STYLE or GWL_EXSTYLE, since the system recomputes the frame
        /// only when a SetWindowPos call carries this flag.
        /// </summary>
        public const uint SWP_FRAMECHANGED = 0x0020;
        public const uint SWP_SHOWWINDOW = 0x0040;
        public const uint SWP_NOOWNERZORDER = 0x0200;
        /// <summary>
        /// Makes the MonitorFrom* calls return the nearest monitor rather than a null handle when
        /// the input lies on no monitor.
        /// </summary>
        public const uint MONITOR_DEFAULTTONEAREST = 2;
        /// <summary>The DPI at which one device-independent pixel is one physical pixel.</summary>
        public const double USER_DEFAULT_SCREEN_DPI = 96.0;
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);

        private const uint WM_SETICON = 0x0080;
        private const int ICON_SMALL = 0;
        private const int ICON_BIG = 1;

        /// <summary>
        /// Matches Win32 RECT: 16 bytes, with Right and Bottom exclusive, so width is Right - Left;
        /// for example, Left 100 and Right 740 give 640.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Rect
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct MonitorInfoEx
        {
            /// <summary>
            /// Must be set to Marshal.SizeOf&lt;MonitorInfoEx&gt;() before GetMonitorInfoW: 4 + 16
            /// + 16 + 4 + 32 UTF-16 characters = 104 bytes, the size that makes the call fill
            /// DeviceName.
            /// </summary>
            public int Size;
            public Rect Monitor;
            public Rect WorkArea;
            public uint Flags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string DeviceName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct FileTime
        {
            /// <summary>
            /// A FILETIME split in two: the 64-bit count of 100-nanosecond units is
            /// ((ulong)DateTimeHigh &lt;&lt; 32) | DateTimeLow.
            /// </summary>
            public uint DateTimeLow;
            public uint DateTimeHigh;
        }

        [StructLayout(LayoutKind.Explicit)]
        public struct LargeInteger
        {
            /// <summary>
            /// All three fields overlay the same 8 bytes: on little-endian x86/x64, Low = 1 and
            /// High = 2 read back as QuadPart 2 × 2^32 + 1 = 8589934593.
            /// </summary>
            [FieldOffset(0)] public uint Low;
            [FieldOffset(4)] public int High;
            [FieldOffset(0)] public long QuadPart;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SystemInfo
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MemoryStatusEx
        {
            /// <summary>
            /// Must be set to 64 (4 + 4 + 7 × 8 bytes) before GlobalMemoryStatusExW, or the call
            /// fails.
            /// </summary>
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ProcessMemoryCounters
        {
            /// <summary>
            /// The struct's size depends on the process: 4 + 4 + 8 pointer-sized fields is 72 bytes
            /// in 64-bit and 40 in 32-bit, so compute it with Marshal.SizeOf.
            /// </summary>
            public uint cb;
            public uint PageFaultCount;
            public UIntPtr PeakWorkingSetSize;
            public UIntPtr WorkingSetSize;
            public UIntPtr QuotaPeakPagedPoolUsage;
            public UIntPtr QuotaPagedPoolUsage;
            public UIntPtr QuotaPeakNonPagedPoolUsage;
            public UIntPtr QuotaNonPagedPoolUsage;
            public UIntPtr PagefileUsage;
            public UIntPtr PeakPagefileUsage;
        }

        public enum DwmWindowAttribute
        {
            /// <summary>
            /// DWMWA_TRANSITIONS_FORCEDISABLED: a nonzero int passed with cbAttribute 4 turns off
            /// the window's show and hide animations.
            /// </summary>
            TransitionsForceDisabled = 3,
        }

        /// <summary>
        /// Called once per monitor by EnumDisplayMonitorsW; returning false stops the enumeration
        /// early.
        /// </summary>
        public delegate bool MonitorEnumDelegate(IntPtr hMonitor, IntPtr hdcMonitor, ref Rect lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtrW")]
        public static extern IntPtr GetWindowLongPtr(IntPtr hWnd, int nIndex);

        /// <summary>
        /// Returns the previous value; a style change shows on the frame only after a SetWindowPos
        /// call with SWP_FRAMECHANGED. HandleRef keeps the owning object reachable for the duration
        /// of the call.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtrW")]
        public static extern IntPtr SetWindowLongPtr(HandleRef hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// Forwards a message to the window procedure replaced when subclassing, as HandleCalcSize
        /// does with _oldWndProc before adjusting the client rectangle it returns.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "CallWindowProcW")]
        public static extern IntPtr CallWindowProcWrapper(IntPtr lpPrevWndFunc, IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        public static extern bool SetWindowPosW(IntPtr hWnd, IntPtr hWndInsertAfter, int x, int y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", EntryPoint = "GetWindowRect")]
        public static extern bool GetWindowRectW(HandleRef hWnd, out Rect lpRect);

        [DllImport("user32.dll", EntryPoint = "OffsetRect")]
        public static extern bool OffsetRectW(out Rect lprc, int dx, int dy);

        [DllImport("user32.dll", EntryPoint = "GetCursorPos")]
        public static extern bool GetCursorPosW(out System.Drawing.Point lpPoint);

        [DllImport("user32.dll", EntryPoint = "SetCursor")]
        public static extern IntPtr SetCursorW(IntPtr hCursor);

        [DllImport("user32.dll", EntryPoint = "LoadCursorW")]
        public static extern IntPtr LoadCursorW(IntPtr hInstance, int lpCursorName);

        [DllImport("user32.dll", EntryPoint = "MonitorFromPoint")]
        public static extern IntPtr MonitorFromPointW(System.Drawing.Point pt, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "MonitorFromRect")]
        public static extern IntPtr MonitorFromRectW(ref Rect lprc, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "MonitorFromWindow")]
        public static extern IntPtr MonitorFromWindowW(IntPtr hwnd, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "GetMonitorInfoW", CharSet = CharSet.Unicode)]
        public static extern bool GetMonitorInfoW(IntPtr hMonitor, ref MonitorInfoEx lpmi);

        [DllImport("user32.dll", EntryPoint = "EnumDisplayMonitors")]
        public static extern bool EnumDisplayMonitorsW(IntPtr hdc, IntPtr lprcClip, MonitorEnumDelegate lpfnEnum, IntPtr dwData);

        /// <summary>
        /// Returns an HRESULT, 0 on success, instead of a bool; dpiType 0 asks for the effective
        /// DPI.
        /// </summary>
        [DllImport("shcore.dll", EntryPoint = "GetDpiForMonitor")]
        public static extern int GetDpiForMonitorW(IntPtr hmonitor, int dpiType, out uint dpiX, out uint dpiY);

        [DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
        public static extern uint GetDpiForWindowW(IntPtr hwnd);

        /// <summary>
        /// Acts only on windows with WS_EX_LAYERED; with LWA_ALPHA, bAlpha runs from 0 (invisible)
        /// to 255 (opaque), so 128 is about half transparent.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
        public static extern bool SetLayeredWindowAttributesW(IntPtr hwnd, uint crKey, byte bAlpha, uint dwFlags);

        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindowW(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "GetForegroundWindow")]
        public static extern IntPtr GetForegroundWindowW();

        [DllImport("user32.dll", EntryPoint = "SetActiveWindow")]
        public static extern IntPtr SetActiveWindowW(IntPtr hWnd);

        /// <summary>
        /// Joining this thread's input to the foreground window's thread is how
        /// SetForegroundWindowW can succeed from another thread; call again with fAttach false to
        /// detach.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "AttachThreadInput")]
        public static extern bool AttachThreadInputW(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll", EntryPoint = "GetWindowThreadProcessId")]
        public static extern uint GetWindowThreadProcessIdW(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll", EntryPoint = "IsWindow")]
        public static extern bool IsWindowW(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "IsWindowVisible")]
        public static extern bool IsWindowVisibleW(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "IsIconic")]
        public static extern bool IsIconicW(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "PrintWindow")]
        public static extern bool PrintWindowW(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

        [DllImport("user32.dll", EntryPoint = "GetWindowRgn")]
        public static extern int GetWindowRgnW(IntPtr hWnd, IntPtr hRgn);

        /// <summary>
        /// After success the system owns hRgn, so the caller must not delete it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowRgn")]
        public static extern int SetWindowRgnW(IntPtr hWnd, IntPtr hRgn, bool bRedraw);

        [DllImport("gdi32.dll", EntryPoint = "CreateRectRgn")]
        public static extern IntPtr CreateRectRgnW(int x1, int y1, int x2, int y2);

        [DllImport("gdi32.dll", EntryPoint = "CreateRoundRectRgn")]
        public static extern IntPtr CreateRoundRectRgnW(int x1, int y1, int x2, int y2, int w, int h);

        /// <summary>
        /// hrgnDst must already exist; iMode is an RGN_* value such as 1 (AND), 2 (OR) or 4 (DIFF).
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "CombineRgn")]
        public static extern int CombineRgnW(IntPtr hrgnDst, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int iMode);

        [DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
        public static extern bool DeleteObjectW(IntPtr hObject);

        [DllImport("dwmapi.dll", EntryPoint = "DwmSetWindowAttribute")]
        public static extern int DwmSetWindowAttributeW(IntPtr hwnd, DwmWindowAttribute attribute, ref int pvAttribute, int cbAttribute);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
        public static extern uint GetCurrentThreadIdW();

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess")]
        public static extern IntPtr GetCurrentProcessW();

        [DllImport("kernel32.dll", EntryPoint = "GetSystemInfo")]
        public static extern void GetSystemInfoW(ref SystemInfo lpSystemInfo);

        [DllImport("kernel32.dll", EntryPoint = "GetSystemTimeAsFileTime")]
        public static extern void GetSystemTimeAsFileTimeW(out FileTime lpSystemTimeAsFileTime);

        /// <summary>
        /// Kernel and user times are cumulative CPU time in 100-nanosecond units; 10,000,000 units
        /// is one second.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetProcessTimes")]
        public static extern bool GetProcessTimesW(IntPtr hProcess, out FileTime lpCreationTime, out FileTime lpExitTime, out FileTime lpKernelTime, out FileTime lpUserTime);

        [DllImport("kernel32.dll", EntryPoint = "GlobalMemoryStatusEx")]
        public static extern bool GlobalMemoryStatusExW(ref MemoryStatusEx lpBuffer);

        [DllImport("psapi.dll", EntryPoint = "GetProcessMemoryInfo")]
        public static extern bool GetProcessMemoryInfoW(IntPtr hProcess, out ProcessMemoryCounters counters, uint size);

        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Returns how many icons it extracted; every handle it returns must later go to
        /// DestroyIcon.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint PrivateExtractIcons(string lpszFile, int nIconIndex, int cxIcon, int cyIcon, IntPtr[] phicon, uint[] piconid, uint nIcons, uint flags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>Whether the window can be captured: it exists, is visible and is not minimized.</summary>
        public static bool IsWindowValidForCapture(IntPtr hwnd) => IsWindowW(hwnd) && IsWindowVisibleW(hwnd) && !IsIconicW(hwnd);

        /// <summary>Puts the window just above the reference window in the z-order.</summary>
        public static void SetWindowZOrder(IntPtr hwndReference, IntPtr hwnd)
        {
            // The window moved is hwndReference: SetWindowPos places it directly below hwnd, so
            // hwnd ends up just above it; flags 0x13 keep size, position and activation unchanged.
            SetWindowPosW(hwndReference, hwnd, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
        }

        /// <summary>
        /// Gives the window the program's icon, at the sizes for its scale: 16 and 32 pixels at
        /// 100%. The icons set before are destroyed.
        /// </summary>
        public static void UpdateLiteIcon(IntPtr hwnd, ref IntPtr smallIcon, ref IntPtr bigIcon, double scale = 1.0)
        {
            string exe = Environment.ProcessPath ?? "";
            // Asks for one icon, index 0, at size × size; a count other than 1 yields IntPtr.Zero.
            IntPtr Extract(int size)
            {
                var icons = new IntPtr[1];
                return PrivateExtractIcons(exe, 0, size, size, icons, null, 1, 0) == 1 ? icons[0] : IntPtr.Zero;
            }
            // Math.Round rounds halves to even: scale 1.5 gives 24 and 48, while scale 1.15625
            // gives 16 × 1.15625 = 18.5, rounded to 18.
            IntPtr newSmall = Extract((int)Math.Round(16 * scale));
            IntPtr newBig = Extract((int)Math.Round(32 * scale));
            // WM_SETICON is sent even with a zero handle, which clears that icon on the window.
            SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_SMALL, newSmall);
            SendMessage(hwnd, WM_SETICON, (IntPtr)ICON_BIG, newBig);
            // Old icons are destroyed only after the new ones are set, so the window never holds a
            // destroyed handle.
            if (smallIcon != IntPtr.Zero)
                DestroyIcon(smallIcon);
            if (bigIcon != IntPtr.Zero)
                DestroyIcon(bigIcon);
            smallIcon = newSmall;
            bigIcon = newBig;
        }
    }
}
