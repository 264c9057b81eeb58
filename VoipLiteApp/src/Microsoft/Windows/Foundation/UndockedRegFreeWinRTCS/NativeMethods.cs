using System;
using System.Runtime.InteropServices;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    /// <summary>Provides native methods interop wrappers.</summary>
    internal static class NativeMethods
    {
        /// <summary>Native method <c>WindowsAppRuntime_EnsureIsLoaded</c> wrapper.</summary>
        /// <returns>A <c>HRESULT</c> representing the operation result.</returns>
        [DllImport("Microsoft.WindowsAppRuntime.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        internal static extern Int32 WindowsAppRuntime_EnsureIsLoaded();
    }
}
