/*
 * Measures this process's CPU share and memory use through Windows native calls wrapped in
 * NativeHelper. CPU is sampled by comparing process kernel plus user time against wall-clock time
 * between two calls. The two static fields carry the previous sample, so the first call only seeds
 * them and returns 0. The memory methods report the working set directly or as a percentage of
 * total physical memory.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using VoipLiteUtilities.LogUtil;

namespace VoipLiteApp.Models;

public static class VoipSystemInfoHelper
{
    private static   ulong _lastTime;
    private static   ulong _lastSystemTime;

    public static double GetCurrentThreadCPURate()
    {
        NativeHelper.SystemInfo sysInfo = new NativeHelper.SystemInfo();
        NativeHelper.GetSystemInfoW(ref sysInfo);
        uint numOfProcessors = sysInfo.dwNumberOfProcessors;

        IntPtr procHandle = NativeHelper.GetCurrentProcessW();

        NativeHelper.FileTime             currentSystemTime;
        NativeHelper.GetSystemTimeAsFileTimeW(out currentSystemTime);

        bool result = NativeHelper.GetProcessTimesW(procHandle, out _, out _,
                                                    out NativeHelper.FileTime kernelTime,
                                                    out NativeHelper.FileTime userTime);
        if (!result)
        {
            Logger.Write(LogLevel.DEBUG, "GetCpuUsageRatio GetProcessTimes failed", NeLo2API.ENeloErrorCode.ErrCode_None);
            return 0f;
        }

        // Dividing by the processor count averages busy time over cores. Example: 4 cores fully
        // busy for 1 s give 4 s of process time, 1 s after division, and about 100 percent.
        ulong userKerner  = (ConvertTimeFormat(kernelTime) + ConvertTimeFormat(userTime)) / numOfProcessors;
        ulong currentTime = ConvertTimeFormat(currentSystemTime);
        // A zero in either field means there is no earlier sample, so this one is stored and 0 is
        // reported.
        if (_lastSystemTime == 0 || _lastTime == 0)
        {
            _lastSystemTime = userKerner;
            _lastTime       = currentTime;
            return 0f;
        }

        ulong systemDelta = userKerner - _lastSystemTime;
        ulong timeDelta   = currentTime - _lastTime;

        if (timeDelta == 0)
        {
            Logger.Write(LogLevel.DEBUG, "GetCpuUsageRatio time_delta is 0, error", NeLo2API.ENeloErrorCode.ErrCode_None);
            return 0f;
        }

        // Example, in FILETIME's 100-nanosecond units: a systemDelta of 50,000 and a timeDelta of
        // 1,000,000 give (5,000,000 + 500,000) / 1,000,000 = 5.5.
        float cpu = systemDelta * 100 + timeDelta / 2;
        cpu /= timeDelta;

        _lastSystemTime = userKerner;
        _lastTime       = currentTime;

        return    cpu;
    }

    /// <summary>
    /// Joins a FILETIME's low and high 32-bit halves into one 64-bit count, read back through
    /// QuadPart.
    /// </summary>
    private static ulong ConvertTimeFormat(NativeHelper.FileTime ftime)
    {
        NativeHelper.LargeInteger li = new NativeHelper.LargeInteger();
        li.Low  = ftime.DateTimeLow;
        li.High = (int)ftime.DateTimeHigh;
        return  (ulong)li.QuadPart;
    }

    /// <summary>
    /// Returns the whole process's working set in bytes.
    /// </summary>
    public static long GetCurrentThreadMemVol2()
    {
        Process currentProcess = Process.GetCurrentProcess();

        return currentProcess.WorkingSet64;
    }

    public static double GetCurrentThreadMemRate()
    {
        double                          currentPhymemUsed    = 0.0;
        NativeHelper.ProcessMemoryCounters pmc               = new NativeHelper.ProcessMemoryCounters();
        // The size fields are set before the native calls, which use them to check the structure
        // layout.
        pmc.cb = (uint)Marshal.SizeOf(typeof(NativeHelper.ProcessMemoryCounters));

        NativeHelper.MemoryStatusEx memStatus = new NativeHelper.MemoryStatusEx();
        memStatus.dwLength = (uint)Marshal.SizeOf(typeof(NativeHelper.MemoryStatusEx));
        NativeHelper.GlobalMemoryStatusExW(ref memStatus);
        double totalPhyMem = memStatus.ullTotalPhys / 1024.0 / 1024.0;
        if (NativeHelper.GetProcessMemoryInfoW(NativeHelper.GetCurrentProcessW(), out pmc, pmc.cb))
        {
            // Working set and total physical memory are both in megabytes; for example, 512 MB of
            // 16,384 MB gives 3.125. If GetProcessMemoryInfoW fails, the method returns 0.
            currentPhymemUsed = (pmc.WorkingSetSize / 1024.0 / 1024.0) / totalPhyMem * 100.0;
        }

        return currentPhymemUsed;
    }
}
