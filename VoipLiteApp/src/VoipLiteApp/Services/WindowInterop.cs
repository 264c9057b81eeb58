/*
 * Declares COM interop for the Windows IInitializeWithWindow and IWindowNative interfaces. These
 * give a WinRT object an owner window handle and read the native handle of a WinUI window.
 */
using System.Runtime.InteropServices;

namespace VoipLiteApp.Services
{
    /// <summary>
    /// The interface derives directly from IUnknown, so its one method follows the three IUnknown
    /// methods in the vtable.
    /// </summary>
    [ComImport]
    [Guid("3E68D4BD-7135-4D10-8018-9FB6D9F33FA1")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IInitializeWithWindow
    {
        void Initialize(nint hwnd);
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("EECDBF0E-BAE9-4CB6-A68E-9598E1CB57BB")]
    internal interface IWindowNative
    {
        nint WindowHandle { get; }
    }
}
