using System.Runtime.InteropServices;
using Microsoft.UI.Windowing;
using VoipLiteApp.Models;

namespace Voip.Views.Main;

public partial class CustomWindow
{
    /// <summary>The window styles CustomWindow turns on and off.</summary>
    private static class WS
    {
        public const long WS_MINIMIZEBOX = 0x00020000L;
        public const long WS_MAXIMIZEBOX = 0x00010000L;
    }

    /// <summary>
    /// WM_NCCALCSIZE: the system's client area without the title bar. The side and bottom borders
    /// stay as the system draws them; the top keeps a border of one pixel (the side border's width
    /// when maximized, none when borderless). The border widths are kept for
    /// GetWindowBorderThickness.
    /// </summary>
    private IntPtr HandleCalcSize(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam)
    {
        if (wParam == IntPtr.Zero)
            return NativeHelper.CallWindowProcWrapper(_oldWndProc, hwnd, message, wParam, lParam);

        // With wParam set, lParam points to NCCALCSIZE_PARAMS, whose first member is the window rectangle.
        var window = Marshal.PtrToStructure<NativeHelper.Rect>(lParam);
        IntPtr result = NativeHelper.CallWindowProcWrapper(_oldWndProc, hwnd, message, wParam, lParam);
        var client = Marshal.PtrToStructure<NativeHelper.Rect>(lParam);

        _lrBorderAdd = client.Left - window.Left;
        _bottomBorderAdd = window.Bottom - client.Bottom;
        bool maximized = _appWindow?.Presenter is OverlappedPresenter { State: OverlappedPresenterState.Maximized };
        _topBorderAdd = IsBorderless ? 0 : maximized ? _lrBorderAdd : 1;
        client.Top = window.Top + _topBorderAdd;
        Marshal.StructureToPtr(client, lParam, false);
        return result;
    }
}
