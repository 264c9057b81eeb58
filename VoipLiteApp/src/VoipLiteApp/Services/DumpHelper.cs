using System.Diagnostics;
using System.Runtime.InteropServices;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Services;

/// <summary>
/// The local dump FreezeMonitor writes when the UI thread stops answering, and deletes when it
/// answers again; a dump left behind belongs to a freeze the process did not survive.
/// </summary>
public static class DumpHelper
{
    private const uint MiniDumpWithFullMemoryInfo = 0x00000800;
    private const uint MiniDumpWithThreadInfo = 0x00001000;

    [DllImport("dbghelp.dll", SetLastError = true)]
    private static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, SafeHandle hFile, uint dumpType,
        IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

    /// <summary>The dump file in the program's data folder.</summary>
    public static string LocalFreezeDumpPath => Path.Combine(Utilities.GetDataRootDir(), "dump", "freeze.dmp");

    public static bool CreateLocalFreezeDump(Process process)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LocalFreezeDumpPath));
            using var file = new FileStream(LocalFreezeDumpPath, FileMode.Create, FileAccess.Write, FileShare.None);
            return MiniDumpWriteDump(process.Handle, (uint)process.Id, file.SafeFileHandle,
                MiniDumpWithFullMemoryInfo | MiniDumpWithThreadInfo, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.WARN, $"CreateLocalFreezeDump failed: {ex.Message}");
            return false;
        }
    }

    public static void DeleteLocalFreezeDump()
    {
        try
        {
            File.Delete(LocalFreezeDumpPath);
        }
        catch (Exception ex)
        {
            Logger.Write(LogLevel.WARN, $"DeleteLocalFreezeDump failed: {ex.Message}");
        }
    }
}
