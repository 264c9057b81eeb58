/*
 * Feeds a call-statistics monitor panel with machine and call metrics. Init builds the CPU and
 * memory titles from the registry clock speed and physical memory size, posts one refresh on first
 * use, and starts a one-second timer that posts OnRefreshUI to the UI thread. Each refresh can
 * sample process CPU and memory, checks a high-usage threshold every tenth call, and then fills
 * the eight-slot NetworkValues collection and the fps, resolution and SDK properties for the
 * selected tab. Even slots hold the sending (host) side and odd slots the receiving side, in the
 * row order rate, latency, jitter, loss. All fill methods share _tempVolumeList as scratch and
 * clear it before use. Release stops the timer, and a later Init starts a new one.
 */
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Win32;

using NeLo2API;

using PlanetKitAPI;

using System.ComponentModel;
using System.Runtime.InteropServices;

using VoipAppUtilities;

using Voip.Services.VOIP;

using VoipLiteApp.Models;
using VoipLiteApp.Services;

using VoipLiteUtilities.LogUtil;

using WmeetAdapter;
using System.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.DependencyInjection;
using System.Collections.ObjectModel;
using VoipLiteApp.Services.Messages;
using static VoipLiteApp.ViewModels.VoipMonitorViewModel;
using System.Reflection.Metadata;
using System;
using System.Collections.Generic;
using VoipLiteApp.Views;

namespace VoipLiteApp.ViewModels;

[RegisterWithIoc(InstanceMode.Transient)]
public class VoipMonitorViewModel : ObservableObject
{
    /// <summary>
    /// The values 0, 1 and 2 are stored through the int Mode property, and OnRefreshUI casts them
    /// back when choosing what to refresh.
    /// </summary>
    public enum MonitorMode
    {
        kAudioMode = 0,
        kVideoMode,
        kScreenShareMode
    }

    /// <summary>
    /// Wraps one cell's text with change notification; the fill methods replace whole elements of
    /// NetworkValues instead of setting Value, so the collection's replace notification is what
    /// reaches the view.
    /// </summary>
    public class MyString : INotifyPropertyChanged
    {
        string value;
        public string Value
        {
            get { return value; }
            set
            {
                this.value = value;
                OnPropertyChanged("Value");
            }
        }

        public MyString(string str)
        {
            Value = str;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread, so timer work is posted through
    /// this dispatcher before it touches bound properties.
    /// </summary>
    private readonly IDispatcherQueue _dispatcherQueue = Ioc.Default.GetService<IDispatcherQueue>();

    private bool isInitialized;
    /// <summary>
    /// Set once the high-usage alert is sent and never cleared in this class, so each instance
    /// sends the alert at most once.
    /// </summary>
    private bool _alreadyShowMemToast = false;

    /// <summary>
    /// Shared scratch list; each fill method clears it before adding rows, so its contents only
    /// matter until the next fill call.
    /// </summary>
    private List<string> _tempVolumeList = new List<string>();

    private System.Timers.Timer _refreshTimer = null;

    public bool IsSingleCall { get; set; }

    public ObservableCollection<MyString> NetworkValues { get; set; } = new ObservableCollection<MyString>();
    public VoipMonitorViewModel()
    {
        // Eight slots are four metrics times two sides, and filling them here keeps every later
        // index assignment from 0 to 7 in range.
        for (int i =0; i < 8; i++)
        {
            NetworkValues.Add(new MyString(""));
        }
    }

    /// <summary>
    /// Counts refreshes for the threshold check: starting at 1, calls one to nine raise it to 10,
    /// the tenth call runs the check and resets it to 1, and so every tenth refresh checks.
    /// </summary>
    private int _timerCountToast = 1;


    private MonitorMode _mode = MonitorMode.kAudioMode;
    /// <summary>
    /// Exposed as int for binding; SetProperty only raises a change when the new mode differs from
    /// the stored one.
    /// </summary>
    public int Mode
    {
        get { return (int)_mode; }
        set { SetProperty(ref _mode, (MonitorMode)value); }
    }

    private string _cpuTitle;

    public string CpuTitle
    {
        get => _cpuTitle;
        set => SetProperty(ref _cpuTitle, value);
    }

    private string _cpuValue;
    public string CpuValue
    {
        get => _cpuValue;
        set => SetProperty(ref _cpuValue, value);
    }

    private string _memTitle;

    public string MemTitle
    {
        get => _memTitle;
        set => SetProperty(ref _memTitle, value);
    }


    private string _memValue;
    public string MemValue
    {
        get => _memValue;
        set => SetProperty(ref _memValue, value);
    }

    private string _fpsValue;
    public string FpsValue
    {
        get => _fpsValue;
        set => SetProperty(ref _fpsValue, value);
    }

    private string _ratioValue;
    public string RatioValue
    {
        get => _ratioValue;
        set => SetProperty(ref _ratioValue, value);
    }

    private string _sdkVersionValue;
    public string SdkVersionValue
    {
        get => _sdkVersionValue;
        set => SetProperty(ref _sdkVersionValue, value);
    }

    /// <summary>
    /// 초기화 UI
    /// </summary>
    public void Init()
    {
        string cpuDetail = "";
        // GetCpuInfo returns MHz, so for example 2904 becomes 2.904, rounds to 2.9 and prints as
        // "(2.90Ghz)"; a 0 result leaves the suffix out.
        double frequency = GetCpuInfo();
        if (frequency > 0)
        {
            cpuDetail = "(" + (Math.Round(frequency/1000,2)).ToString("0.00") + "Ghz)";
        }
        CpuTitle = ResourceManager.GetValueByUid("v2_ss_status_pu_cpu") + cpuDetail;

        NativeHelper.MemoryStatusEx mem = new NativeHelper.MemoryStatusEx();
        // GlobalMemoryStatusEx requires dwLength to be set to the structure size before the call.
        mem.dwLength = (uint)Marshal.SizeOf(typeof(NativeHelper.MemoryStatusEx));// 초기화 작업 구조체 길이 설정
        NativeHelper.GlobalMemoryStatusExW(ref mem);

        // Despite its name, gbMem holds mebibytes: 16 GiB gives 17179869184 / 1024 / 1024 = 16384,
        // and 16384 / 1024.0 rounds to "(16GB)".
        ulong gbMem = mem.ullTotalPhys / 1024 / 1024;
        string memDetail = "";
        if (gbMem > 0)
        {
            memDetail = "(" + (int)Math.Round(gbMem/1024.0) + "GB)";
        }
        MemTitle = ResourceManager.GetValueByUid("v2_ss_status_pu_memory") + memDetail;

        // Only the first Init sets the mode and posts a refresh; later calls just rebuild the
        // titles and make sure a timer is running.
        if (!isInitialized)
        {
            isInitialized = true;
            Mode = (int)MonitorMode.kAudioMode;

            _dispatcherQueue.RunOnUIThread(() => OnRefreshUI(true), DispatcherQueuePriority.Normal);
        }

        // A timer is created only when none exists; Release sets the field back to null so a later
        // Init can start a new one.
        if (_refreshTimer == null)
        {
            _refreshTimer = new System.Timers.Timer();
            _refreshTimer.Interval = 1000;
            _refreshTimer.Elapsed += (s, e) =>
            {
                _dispatcherQueue.RunOnUIThread(OnRefreshUIByTimer, DispatcherQueuePriority.Normal);
            };
            _refreshTimer.Start();
        }
    }

    private void OnRefreshUIByTimer()
    {
        OnRefreshUI(true);
    }

    public void OnTabClicked(string tabName)
    {
        // Tab names other than the three listed leave Mode unchanged, and then nothing is redrawn.
        MonitorMode lastMode = (MonitorMode)Mode;
        switch (tabName)
        {
            case "AudioTab":
                Mode = (int)MonitorMode.kAudioMode;
                break;
            case "VideoTab":
                Mode = (int)MonitorMode.kVideoMode;
                break;
            case "ShareScreenTab":
                Mode = (int)MonitorMode.kScreenShareMode;
                break;
        }

        // UI 변경
        if (Mode != (int)lastMode)
        {
           // Redraws at once for the new tab instead of waiting up to a second for the timer;
           // passing false skips the CPU and memory sampling.
           OnRefreshUI(false);
        }
    }

    /// <summary>
    /// statistic 정보 UI 갱신
    /// </summary>
    public void OnRefreshUI(bool isUpdateSysInfo = false)
    {
        // Stays 0 when system info is not sampled, so on tab-click refreshes only the memory rate
        // can trip the threshold below.
        double cpuPer = 0;
        if (isUpdateSysInfo)
        {
            cpuPer = VoipSystemInfoHelper.GetCurrentThreadCPURate();
            CpuValue = cpuPer.ToString("0.00") + "%";
            
            long memVol = VoipSystemInfoHelper.GetCurrentThreadMemVol2();
            // Divides by 1024 twice, so the value is in MB: 104857600 gives "100.00MB".
            double memVolKb = memVol / 1024.0 / 1024.0;
            MemValue = memVolKb.ToString("0.00") + "MB";
        }

        // 메모리, CPU 점유 90% 이상일 경우 토스트 표시 (일정 시간 내 단 1번만)
        if (!_alreadyShowMemToast)
        {
            // Runs the threshold check once per ten refreshes, using the counter described at its
            // field.
            if (_timerCountToast % 10 == 0)
            {
                _timerCountToast = 1;
                double memPer = VoipSystemInfoHelper.GetCurrentThreadMemRate();

                // Either CPU or memory at 90 percent or more sends the OutOfMemory message and
                // stops all further checks for this instance.
                if (cpuPer >= 90 || memPer >= 90)
                {
                    LogUtil.Logger.Write(LogLevel.ERROR, $"The memory is out of range, show the alert, cpu:{cpuPer}, memory:{memPer}");
                    MessageManager.Send(new VoipViewMessage { Type = VoipViewMessage.MessageType.OutOfMemory });
                    _alreadyShowMemToast = true;
                }
            }
            else
            {
                _timerCountToast++;
            }
        }

        // Audio and video share one path that fetches call statistics, while screen sharing reads
        // a separate stats source.
        switch (Mode)
        {
            case (int)MonitorMode.kAudioMode:
                RefreshAudioVideo((MonitorMode)Mode);
                break;
            case (int)MonitorMode.kVideoMode:
                RefreshAudioVideo((MonitorMode)Mode);
                break;
            case (int)MonitorMode.kScreenShareMode:
                RefreshScreenShare();
                break;
        }
    }

    /// <summary>
    /// 오디오 비디오 Network & Default 정보 갱신
    /// </summary>
    /// <param name="mode"></param>
    private void RefreshAudioVideo(MonitorMode mode)
    {
        Statistics statistics = new Statistics();
        // When statistics are unavailable, all eight slots and the fps and resolution show "-";
        // the SDK version is cleared only if the version string is empty.
        if (VoipService.Instance.GetStatisticsInfo(ref statistics))
        {
            switch (mode)
            {
                case MonitorMode.kAudioMode:
                    RefreshAudio(statistics);
                    break;
                case MonitorMode.kVideoMode:
                    RefreshVideo(statistics);
                    break;
            }
        }
        else
        {
            DisableStatisticsInformation(false);
        }
    }

    /// <summary>
    /// 오디오 Network & Default 정보 갱신
    /// </summary>
    /// <param name="staticstics"></param>
    private void RefreshAudio(Statistics staticstics)
    {
        // host 정보
        StatisticsAudioSend audioSend = staticstics.AudioSend;
        // The sending side fills the even slots; without it, only the even slots are dashed and
        // the receiving side is handled on its own.
        if (audioSend != null)
        {
            SetNetworkData(audioSend.Network, true);
        }
        else
        {
            DisableNetWorkStatisticsInformation(0, 2);
        }

        StatisticsAudioRecv audioRecv = staticstics.AudioRecv;
        if (audioRecv != null)
        {
            SetNetworkData(audioRecv.Network, false);
        }
        else
        {
            DisableNetWorkStatisticsInformation(1, 2);
        }
    }

    /// <summary>
    /// 비디오 Network & Default 정보 갱신
    /// </summary>
    /// <param name="staticstics"></param>
    private void RefreshVideo(Statistics staticstics)
    {
        // host 정보
        StatisticsVideoSend videoSend = staticstics.VideoSend;
        // Sending data counts only when the object exists and HasVideoSend is set; SetVideoData is
        // given false so the SDK version survives a reset for an incomplete list.
        if (videoSend != null && staticstics.HasVideoSend)
        {
            SetNetworkData(videoSend.Network, true);
            SetVideoData(videoSend.Video, false);
        }
        else
        {
            DisableNetWorkStatisticsInformation(0, 2);
        }

        // participant
        uint count = staticstics.VideoRecvCount;
        // Runs after SetVideoData, so when there are no receivers, the fps and resolution it just
        // wrote are replaced with dashes.
        if (videoSend == null || count == 0)
        {
            DisableGeneralStatisticsInformation(false);
        }
        float loss = 0;
        uint jitterTotal = 0;
        uint latencyTotal = 0;
        // Rate is summed across receivers while latency, jitter and loss are averaged below; null
        // entries dash the odd slots but still count in the divisor.
        uint bpsTotal = 0;
        _tempVolumeList.Clear();
        for (int i = 0; i < count; i++)
        {
            StatisticsVideoRecv videoRecv = staticstics.VideosRecv[i];
            if (videoRecv != null)
            {
                bpsTotal += videoRecv.Network.BPS;
                latencyTotal += videoRecv.Network.LatencyMS;
                jitterTotal += videoRecv.Network.JitterMS;
                loss += videoRecv.Network.LossRate;
            }
            else
            {
                DisableNetWorkStatisticsInformation(1, 2);
            }
        }

        // Returns before the averages so a zero count never reaches the division.
        if (count == 0)
        {
            DisableNetWorkStatisticsInformation(1, 2);
            return;
        }

        // Integer division truncates: latencies 30 and 45 give 75 / 2 = 37ms; losses 0.02 and 0.04
        // give 0.03, shown as "3.00%"; rates 2048 and 1024 give "3.00kb/s".
        latencyTotal = latencyTotal / count;
        jitterTotal = jitterTotal / count;
        loss = loss / count;

        _tempVolumeList.Add((bpsTotal / 1024.0).ToString("0.00") + "kb/s");
        _tempVolumeList.Add(latencyTotal + "ms");
        _tempVolumeList.Add(jitterTotal + "ms");
        _tempVolumeList.Add((loss * 100).ToString("0.00") + "%");

        // Overwrites every odd slot, including any dashed by null receivers in the loop above.
        SetNetWorkStatisticsInformation(_tempVolumeList, false);
    }

    /// <summary>
    /// 화면공유 정보 갱신
    /// </summary>
    private void RefreshScreenShare()
    {
        ScreenSharingStatsAdt stats = new ScreenSharingStatsAdt();
        if (VoipWmeetUtilities.GetScreenSharingStats(ref stats))
        {
            // Only one side's column gets real numbers: the host's four values go to even slots
            // and the other side's to odd slots, and the opposite column shows "-".
            bool isHost = VoipService.Instance.GetSShareModule().IsShareHost(AppUtilities.GetWriterNo());
            _tempVolumeList.Clear();
            // The rate is multiplied by 8 before dividing by 1024, so 16384 gives "128.00kb/s";
            // packets_lost is scaled by 100 as a percentage.
            _tempVolumeList.Add((stats.bps / 1024.0 * 8.0).ToString("0.00") + "kb/s");
            _tempVolumeList.Add(stats.rtt.ToString() + "ms");
            _tempVolumeList.Add(stats.jitter.ToString("0.0000") + "ms");
            _tempVolumeList.Add((stats.packets_lost * 100.0).ToString("0.00") + "%");
            // Shared by both loops; only one loop consumes entries, so it never passes the four
            // rows in the list.
            int tempIndex = 0;
            for (int i = 0; i < 8; i += 2)
            {
                if (isHost)
                {
                    NetworkValues[i] = new MyString(_tempVolumeList[tempIndex]);
                    tempIndex++; 
                }
                else
                {
                    NetworkValues[i] = new MyString("-");
                }
            }

            for (int i = 1; i < 8; i += 2)
            {
                if (!isHost)
                {
                    NetworkValues[i] = new MyString(_tempVolumeList[tempIndex]);
                    tempIndex++;
                }
                else
                {
                    NetworkValues[i] = new MyString("-");
                }
            }

            // The same scratch list is reused for fps, resolution and the sharing library version,
            // which SetGeneralStatisticsInformation needs as exactly three entries.
            _tempVolumeList.Clear();
            _tempVolumeList.Add(stats.fps.ToString() + "fps");
            _tempVolumeList.Add(stats.width.ToString() + "x" + stats.height.ToString());
            _tempVolumeList.Add(VoipWmeetUtilities.GetWmeetVersion());

            SetGeneralStatisticsInformation(_tempVolumeList, true);
        }
        else
        {
            DisableStatisticsInformation(true);
        }

    }

    /// <summary>
    /// string 초기화
    /// </summary>
    /// <param name="isSharingInformation"></param>
    private void DisableStatisticsInformation(bool isSharingInformation)
    {
        // A step of 1 from 0 dashes all eight network slots.
        DisableNetWorkStatisticsInformation(0, 1);
        DisableGeneralStatisticsInformation(isSharingInformation);
    }

    /// <summary>
    /// Network String 초기화
    /// </summary>
    /// <param name="iStart"></param>
    /// <param name="iStep"></param>
    private void DisableNetWorkStatisticsInformation(int iStart, int iStep)
    {
        // (0, 2) dashes the sending column, (1, 2) the receiving column and (0, 1) both.
        for (int i = iStart; i < 8; i += iStep)
        {
            NetworkValues[i] = new MyString("-");
        }
    }

    /// <summary>
    /// default 정보 초기화
    /// </summary>
    /// <param name="isSharingInformation"></param>
    private void DisableGeneralStatisticsInformation(bool isSharingInformation)
    {
        // General Statistics 초기화
        FpsValue = "-";
        RatioValue = "-";
        // Outside screen sharing the SDK version is kept when it is non-empty, since it does not
        // change between refreshes.
        if (string.IsNullOrEmpty(PlanetKitUtilities.PlanetKitVersion()) || isSharingInformation)
        {
            SdkVersionValue = "-";
        }
    }

    /// <summary>
    /// 오디오/비디오 Network 정보 갱신
    /// </summary>
    /// <param name="network"></param>
    /// <param name="isHost"></param>
    private void SetNetworkData(StatisticsNetwork network, bool isHost)
    {
        // A null network leaves that side's slots holding their previous values.
        if (network != null)
        {
            _tempVolumeList.Clear();
            _tempVolumeList.Add((network.BPS / 1024.0).ToString("0.00") + "kb/s");
            _tempVolumeList.Add(network.LatencyMS + "ms");
            _tempVolumeList.Add(network.JitterMS + "ms");
            _tempVolumeList.Add((network.LossRate * 100.0).ToString("0.00") + "%");

            SetNetWorkStatisticsInformation(_tempVolumeList, isHost);
        }
    }

    /// <summary>
    /// 비디오 default 정보 갱신
    /// </summary>
    /// <param name="video"></param>
    /// <param name="isSharingInformation"></param>
    private void SetVideoData(StatisticsVideo? video, bool isSharingInformation)
    {
        if (video != null)
        {
            if (video.FPS > 0)
            {
                _tempVolumeList.Clear();
                _tempVolumeList.Add(video.FPS + "fps");
                _tempVolumeList.Add(video.Width + "x" + video.Height);
                // Keeps the text before the first '-', so "5.2.1-beta" gives "5.2.1"; an empty
                // version yields no entry, the list has two items, and the general fields are
                // reset.
                string[] versions = PlanetKitUtilities.PlanetKitVersion().Trim().Split(new Char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
                if (versions.Length > 0)
                {
                    _tempVolumeList.Add(versions[0]);
                }
                SetGeneralStatisticsInformation(_tempVolumeList, isSharingInformation);
            }
            else
            {
                // A zero fps counts as no video, so fps, resolution and the SDK version all show
                // "-".
                DisableGeneralStatisticsInformation(true);
            }
        }
    }

    /// <summary>
    /// Network 정보 갱신
    /// </summary>
    /// <param name="volumeList"></param>
    /// <param name="isHost"></param>
    private void SetNetWorkStatisticsInformation(List<string> volumeList, bool isHost)
    {
        // Writes up to four rows into one column; if the list is shorter, the remaining slots get
        // an empty string, not "-".
        int tempIndex = 0;
        if (isHost)
        {
            for (int i = 0; i < 8; i += 2)
            {
                if (tempIndex < volumeList.Count)
                {
                    NetworkValues[i] = new MyString(volumeList[tempIndex]);
                }
                else
                {
                    NetworkValues[i] = new MyString("");
                }
                tempIndex++;
            }
        }
        else
        {
            for (int i = 1; i < 8; i += 2)
            {
                if (tempIndex < volumeList.Count)
                {
                    NetworkValues[i] = new MyString(volumeList[tempIndex]);
                }
                else
                {
                    NetworkValues[i] = new MyString("");
                }
                tempIndex++;
            }
        }
    }

    /// <summary>
    /// default 정보 갱신
    /// </summary>
    /// <param name="list"></param>
    /// <param name="isSharingInformation"></param>
    private void SetGeneralStatisticsInformation(List<string> list, bool isSharingInformation)
    {
        // Needs exactly three entries with none empty or null; anything else resets the fields
        // instead of showing partial data.
        if (list.Count == 3 && (!list.Contains("")) && (!list.Contains(null)))
        {
            FpsValue = list[0];
            RatioValue = list[1];
            SdkVersionValue = list[2];
        }
        else
        {
            DisableGeneralStatisticsInformation(isSharingInformation);
        }
    }

    /// <summary>
    /// cpu 정보 가져오기
    /// </summary>
    /// <returns></returns>
    private double GetCpuInfo()
    {
        // Reads the clock speed of processor 0 from the registry in MHz; a missing key, a missing
        // or non-numeric value, or any exception gives 0, which Init treats as unknown.
        LogUtil.Logger.Write(LogLevel.DEBUG, $"GetCpuInfo ? is single call {IsSingleCall}");
        double cpuFrequency = 0;
        try
        {
            using (RegistryKey rKey = Registry.LocalMachine.OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0"))
            {
                if (rKey != null)
                {
                    // CPU 클럭 값 가져오기
                    object cpuSpeed = rKey.GetValue("~MHz");

                    // 각각 MHz단위로 바뀌어서 저장됨
                    if ((cpuSpeed != null) && double.TryParse(cpuSpeed.ToString(), out double result))
                    {
                        cpuFrequency = result;
                    }
                }
            }
        }
        catch
        {
            cpuFrequency = 0;
        }

        return cpuFrequency;
    }

    /// <summary>
    /// 메모리 확보
    /// </summary>
    public void Release()
    {
        // Close stops further Elapsed events; clearing the field lets the next Init create a fresh
        // timer.
        _refreshTimer?.Close();
        _refreshTimer = null;
    }

    public void OnClickHelp()
    {
        // Logs the current tab mode, then reports the help-tooltip click as a feature-usage
        // statistic.
        LogUtil.Logger.Write(LogLevel.DEBUG, $"OnClickHelp mode: {_mode}");

        // 통계 도움말 툴팁 클릭 통계
        VoipWmeetUtilities.WmeetStatisticFeatureClick(FeatureTypeAdt.StatisticHelpTooltipClick);
    }
}
