/*
 * Installs a managed delegate as a window's native procedure through SetWindowLongPtr with
 * GWLP_WNDPROC, and returns the previous procedure pointer so callers can forward messages to it.
 */
using System;
using System.Runtime.InteropServices;
using VoipLiteApp.Models;
using VoipLiteUtilities.LogUtil;

namespace Voip.Views.Main;

public class WndProc
{
    public delegate IntPtr WndProcDelegate(IntPtr hwnd, uint message, IntPtr wParam, IntPtr lParam);

    private const int GWLP_WNDPROC = -4;

    private WndProcDelegate? _currDelegate; // prevents a delegate from being garbage collecting

    public IntPtr SetWndProc(WndProcDelegate newProc, IntPtr hwnd)
    {
        Logger.Write(LogLevel.DEBUG, $"SetWndProc _currDelegate({_currDelegate}) newProc({newProc})");
        // Keeping the newest delegate referenced ties its lifetime to this object, since native
        // code holds only the raw function pointer.
        _currDelegate = newProc;

        IntPtr newWndProc = Marshal.GetFunctionPointerForDelegate(newProc);
        return NativeHelper.SetWindowLongPtr(new HandleRef(null, hwnd), GWLP_WNDPROC, newWndProc);
    }
}
