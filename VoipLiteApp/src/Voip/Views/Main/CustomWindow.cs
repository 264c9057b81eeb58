/*
 * Subclasses a WinUI window's native window procedure to customize its non-client behaviour.
 * RegisterWndProc stores the window, its handle and its AppWindow, installs WindowProcess through
 * WndProc and keeps the previous procedure, which receives every message not handled here. Hit
 * testing makes a non-resizable window report caption everywhere, while a resizable one keeps the
 * OS resize edges and adds a thin top resize band. System maximize and restore commands are
 * swallowed when IsMaximizable is false. The box properties set or clear style bits in GWL_STYLE,
 * and the border property nudges the width to force the frame to be recalculated.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using WinUIEx;
using VoipLiteApp.Models;
using VoipLiteApp.Services;
using VoipLiteUtilities.LogUtil;
using WinRT.Interop;

namespace Voip.Views.Main;

public partial class CustomWindow
{
    /// <summary>
    /// Win32 WM_NCHITTEST result codes. Some names are aliases sharing a value, such as HTGROWBOX
    /// and HTSIZE at 4, HTREDUCE at 8 and HTZOOM at 9. HTSIZEFIRST to HTSIZELAST span the eight
    /// resize edges.
    /// </summary>
    public enum HitTest : long
    {
        HTERROR = (-2),
        HTTRANSPARENT = (-1),
        HTNOWHERE = 0,
        HTCLIENT = 1,
        HTCAPTION = 2,
        HTSYSMENU = 3,
        HTGROWBOX = 4,
        HTSIZE = 4,
        HTMENU = 5,
        HTHSCROLL = 6,
        HTVSCROLL = 7,
        HTMINBUTTON = 8,
        HTMAXBUTTON = 9,
        HTLEFT = 10,
        HTRIGHT = 11,
        HTTOP = 12,
        HTTOPLEFT = 13,
        HTTOPRIGHT = 14,
        HTBOTTOM = 15,
        HTBOTTOMLEFT = 16,
        HTBOTTOMRIGHT = 17,
        HTBORDER = 18,
        HTREDUCE = 8,
        HTZOOM = 9,
        HTSIZEFIRST = 10,
        HTSIZELAST = 17,
        HTOBJECT = 19,
        HTCLOSE = 20,
        HTHELP = 21,
    }

    private const int WM_NCCALCSIZE = 0x0083;
    private const int WM_NCPAINT = 0x0085;
    private const int WM_NCHITTEST = 0x0084;
    private const int SC_MAXIMIZE = 0xF030;
    private const int WM_SYSCOMMAND = 0x112;
    private const int SC_RESTORE = 0xF120;

    /// <summary>
    /// Holds the managed delegate so it outlives the native subclassing. _oldWndProc is the
    /// procedure that was replaced, and every unhandled message is forwarded to it.
    /// </summary>
    private readonly WndProc _wndProc;
    private WindowEx? _window;
    private IntPtr _oldWndProc;
    private AppWindow? _appWindow;
    private IntPtr m_hwnd;

    private Point mousePoint;

    /// <summary>
    /// Returned as (top, left/right, bottom) by GetWindowBorderThickness. MuteAllToolTip uses the
    /// middle value to pad its width on both sides.
    /// </summary>
    private int _topBorderAdd;
    private int _lrBorderAdd;
    private int _bottomBorderAdd;

    private bool _isMaximizable;
    public bool IsMaximizable
    {
        get
        {
            return _isMaximizable;
        }
        set
        {
            // The style changes only when the value changes. RegisterWndProc sets true over the
            // default false, so the maximize box is actually added.
            if (_isMaximizable != value)
            {
                _isMaximizable = value;
                ChangeWindowStyle(WS.WS_MAXIMIZEBOX, _isMaximizable);
            }
        }
    }
    private bool _isMinimizable;
    public bool IsMinimizable
    {
        get
        {
            return _isMinimizable;
        }
        set
        {
            if (_isMinimizable != value)
            {
                _isMinimizable = value;
                ChangeWindowStyle(WS.WS_MINIMIZEBOX, _isMinimizable);
            }
        }
    }

    private bool _isBorderless;
    public bool IsBorderless
    {
        get
        {
            return _isBorderless;
        }
        set
        {
            // There is no change check here, so every assignment forces a frame recalculation.
            _isBorderless = value;
            RepaintWindow();
        }
    }

    public bool IsResizable { get; set; } = true;
    public FullScreenHandler FullscreenHnd { get; } = new ();

    public CustomWindow()
    {
        _wndProc = new();
    }

    public void RegisterWndProc(WindowEx window)
    {
        _window = window;
        m_hwnd = WindowNative.GetWindowHandle(_window);
        _appWindow = window.AppWindow;
        // The procedure is swapped before the repaint and the property setters run, so the
        // messages they trigger are handled by WindowProcess.
        _oldWndProc = _wndProc.SetWndProc(WindowProcess, m_hwnd);

        RepaintWindow();

        IsMaximizable = true;
        IsMinimizable = true;
        IsBorderless = false;
    }

    public bool IsFullscreen()
    {
        return FullscreenHnd.IsFullscreen();
    }

    public (int, int, int) GetWindowBorderThickness()
    {
        return (_topBorderAdd, _lrBorderAdd, _bottomBorderAdd);
    }

    private void RepaintWindow()
    {
        if (_window == null)
            return;

        // add 1 pixel to the width and remove 1 pixel from the width to repaint the window border and remove the title bar
        _window.Width += 1;
        _window.Width -= 1;
    }

    private void ChangeWindowStyle(long style, bool isVisible)
    {
        // Read-modify-write of the style: only the given bit is set or cleared, and all other
        // style bits are kept.
        long value = NativeHelper.GetWindowLongPtr(m_hwnd, (int)WindowLongIndexFlags.GWL_STYLE).ToInt64();

        if (isVisible)
        {
            value |= style;
        }
        else
        {
            value &= ~style;
        }

        NativeHelper.SetWindowLongPtr(new HandleRef(null, m_hwnd), (int)WindowLongIndexFlags.GWL_STYLE, new IntPtr(value));
        Logger.Write(LogLevel.DEBUG, $"ChangeWindowStyle window({_window}) _wndProc({_wndProc})");
    }

    private bool IsMaximized()
    {
        var overlappedPresenter = _appWindow!.Presenter as OverlappedPresenter;

        // Reports false when the presenter is not an OverlappedPresenter.
        return overlappedPresenter != null && overlappedPresenter.State == OverlappedPresenterState.Maximized;
    }

    private IntPtr HandleHitTest(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam)
    {
        // With resizing off, every point counts as caption, so no edge offers resizing and the OS
        // procedure is not consulted.
        if (!IsResizable)
            return (IntPtr)HitTest.HTCAPTION;

        // The original window procedure tells what the OS thinks the hit test is
        var result = NativeHelper.CallWindowProcWrapper(_oldWndProc, hwnd, message, wParam, lParam);

        HitTest originalReturn = (HitTest)result;
        switch (originalReturn)
        {
            // if we are in resize border
            case HitTest.HTLEFT:
            case HitTest.HTTOP:
            case HitTest.HTRIGHT:
            case HitTest.HTBOTTOM:
            case HitTest.HTTOPLEFT:
            case HitTest.HTTOPRIGHT:
            case HitTest.HTBOTTOMLEFT:
            case HitTest.HTBOTTOMRIGHT:
                // just pass it through
                return result;

            // if it's anything else, it means that the OS doesn't see window edges in the non-client area
            // we need to resolve this correctly and will do most of the calculations on our own
            // we then return either HTTOP or HTCAPTION
            default: break;
        }

        // lParam packs screen coordinates, with X in the low 16 bits and Y above them.
        int GET_X_LPARAM = (int)(lParam.ToInt64() & 0xFFFF);
        int GET_Y_LPARAM = (int)(lParam.ToInt64() >> 16);
        mousePoint.X = GET_X_LPARAM;
        mousePoint.Y = GET_Y_LPARAM;
        // Example: a window top at Y=100 gives HTTOP for cursor Y 101 to 103. Cursor Y 100 gives 0
        // and cursor Y 104 gives 4, and both fall through to caption.
        double topPosY = mousePoint.Y - _appWindow!.Position.Y;

        if (topPosY > 0 && topPosY < 4)
            return (IntPtr)HitTest.HTTOP;

        return (IntPtr)HitTest.HTCAPTION;
    }

    private IntPtr WindowProcess(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam)
    {
        switch (message)
        {
            case WM_NCHITTEST:
                return HandleHitTest(hwnd, message, wParam, lParam);
            case WM_NCCALCSIZE:
                return HandleCalcSize(hwnd, message, wParam, lParam);

            case WM_SYSCOMMAND:
                // if the window is not maximizable and trying to restore or maximize the window, just ignore the event
                if (!IsMaximizable && ((wParam.ToInt64() & 0xFFF0) == SC_RESTORE || (wParam.ToInt64() & 0xFFF0) == SC_MAXIMIZE))
                    return IntPtr.Zero;

                // Any other system command, or any command on a maximizable window, goes to the
                // original procedure.
                goto default;

            default:
                return NativeHelper.CallWindowProcWrapper(_oldWndProc, hwnd, message, wParam, lParam);
        }
    }
}
