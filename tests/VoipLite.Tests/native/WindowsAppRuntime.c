/* Test stand-in for the Windows App SDK runtime's loader entry (Microsoft.WindowsAppRuntime.dll),
   built only where the OS is not Windows. The program's assembly calls it from its module
   initializer before any of its types is used; here there is no runtime to load. */
int WindowsAppRuntime_EnsureIsLoaded(void) { return 0; }
