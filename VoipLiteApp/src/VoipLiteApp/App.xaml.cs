/*
 * Starts the program: registers services, reads the configuration from the command line, sets up
 * the environment and logging, opens the main view, and closes it when the launching process
 * exits. A failed read still yields an empty config, so every later step runs, with the view told
 * to ignore it.
 */
using System.Diagnostics;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using VoipLiteApp.Services;
using VoipLiteApp.Views;
using VoipLiteTransport.Services;
using VoipLiteUtilities;
using VoipLiteUtilities.LogUtil;
using VoipLiteUtilities.Models;

namespace VoipLiteApp
{
    /// <summary>
    /// The program's start. The host messenger starts it with its configuration, the JSON that a
    /// config_data message carries, as the one argument: Voip.exe "{...}".
    /// </summary>
    public partial class App : Application
    {
        private MainView _mainView;
        private Process _parentProcess;

        public App()
        {
            InitializeComponent();
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            IocRegistration.Configure(new DispatcherQueueWrapper());

            // Without a readable config only the pipes are opened, and the host sends config_data.
            bool ignore = !TryReadConfig(Environment.GetCommandLineArgs(), out var config);
            if (!ignore)
            {
                LiteAppEnv.ConfigurationData = config;
                LiteAppEnv.InitLiteEnv(config.AppInfo, config.Hosts);
            }
            Logger.InitNelo();

            _mainView = new MainView();
            _mainView.UpdateConfigData(config, ignore);
            WatchParentProcess(config.AppInfo.ProcessId);
        }

        /// <summary>Reads the config from the command line (program path first).</summary>
        public static bool TryReadConfig(string[] commandLine, out ConfigurationData config)
        {
            // Only the first argument after the program path is parsed; any further arguments are
            // ignored.
            if (commandLine.Length > 1 && JsonUtil.TryParseJson(commandLine[1], out config))
            {
                return true;
            }
            Logger.Write(LogLevel.ERROR, "Started without a readable config argument");
            config = new ConfigurationData();
            return false;
        }

        private void WatchParentProcess(ulong processId)
        {
            // A process id of 0 means there is no parent to watch.
            if (processId == 0)
            {
                return;
            }
            try
            {
                _parentProcess = Process.GetProcessById((int)processId);
                // Without EnableRaisingEvents the Exited event is never raised.
                _parentProcess.EnableRaisingEvents = true;
                // Exited is raised on a worker thread, so the UI thread's queue is captured here
                // and the view is closed through it.
                var dispatcherQueue = DispatcherQueue.GetForCurrentThread();
                _parentProcess.Exited += (s, e) => dispatcherQueue.TryEnqueue(() =>
                {
                    _mainView.CloseByParentProcessExited();
                    _mainView.Close();
                });
            }
            catch (Exception ex)
            {
                // If the process is already gone, GetProcessById throws; this is only logged, and
                // the view then stays open.
                Logger.Write(LogLevel.ERROR, $"WatchParentProcess {processId} fail: {ex.Message}");
            }
        }
    }
}
