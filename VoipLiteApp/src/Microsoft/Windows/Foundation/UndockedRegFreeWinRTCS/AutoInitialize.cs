/*
 * When the module initializes, stores the app's base directory in the
 * MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY environment variable, then asks NativeMethods to
 * ensure the Windows App Runtime is loaded.
 */
using System;

namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS
{
    internal class AutoInitialize
    {
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        internal static void AccessWindowsAppSDK()
        {
            global::System.Environment.SetEnvironmentVariable("MICROSOFT_WINDOWSAPPRUNTIME_BASE_DIRECTORY", global::System.AppContext.BaseDirectory);
            NativeMethods.WindowsAppRuntime_EnsureIsLoaded();
        }
    }
}
