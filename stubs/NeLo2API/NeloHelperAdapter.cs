// Stand-in for the NeLo2 logging SDK (not served by any registry here).
// A small working replacement for its local logger: SendLog appends each line meant for the local file
// to the log file that EnabledLocalLogger names, and the global fields AddGlobalField sets are kept.
// Sending to the log server is a plain stand-in: nothing leaves this machine.
using System.Text;

namespace NeLo2API
{
    public enum ENelo_Log_Level
    {
        NELO_LOG_FATAL = 0,
        NELO_LOG_ERROR,
        NELO_LOG_WARN,
        NELO_LOG_INFO,
        NELO_LOG_TRACE
    }

    public enum ENeloErrorCode
    {
        ErrCode_None = 0,
        APIERR_CODE_WRONGAPIUSE,
        APP_ASSERT,
        ERR,
        ERR_MEDIA,
        VOIP_TYPE,
        NELO_ERROR_FILE_UPLOAD_NO_SSID,
        StartApp_InitControllers,
        LOG_ERR_RECORD_VOIP_CONFIG_COMMON,
        ENELO_ERROR_DEVICE_SETTING
    }

    public class NeloHelperAdapter
    {
        private readonly object _sync = new();
        private readonly Dictionary<string, string> _globalFields = new();
        private bool _isInit;
        private string _logFilePath = "";

        public void Init(string server, string token, string buildVersion, string processName, string appVersion, string appEnv, string proxyServer)
        {
            // The server, project and process go to the log server, which this stand-in does not reach.
            _isInit = true;
        }

        public bool IsInit() => _isInit;

        /// <summary>Local log file "nelo_yyyyMMdd.log" in the given folder (created if missing).</summary>
        public void EnabledLocalLogger(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                folder = AppContext.BaseDirectory;
            Directory.CreateDirectory(folder);
            lock (_sync)
                _logFilePath = Path.Combine(folder, $"nelo_{DateTime.Now:yyyyMMdd}.log");
        }

        public void AddGlobalField(string key, string value)
        {
            lock (_sync)
                _globalFields[key] = value;
        }

        public Dictionary<string, string> GetGlobalFields()
        {
            lock (_sync)
                return new Dictionary<string, string>(_globalFields);
        }

        public void SendLog(string msg, ENelo_Log_Level level, ENeloErrorCode errorCode, bool toLocal = true)
        {
            lock (_sync)
            {
                // A line not meant for the local file goes to the log server only.
                if (!toLocal || string.IsNullOrEmpty(_logFilePath))
                    return;
                File.AppendAllText(_logFilePath, $"{DateTime.Now:yyyy/MM/dd HH:mm:ss.fff} [{level}] [{errorCode}] {msg}{Environment.NewLine}", Encoding.UTF8);
            }
        }

        public void AppenderFlushSync()
        {
            // Every SendLog is written through at once; nothing is buffered.
        }

        public string AppenderGetLastLogFilePath() => _logFilePath;
    }
}
