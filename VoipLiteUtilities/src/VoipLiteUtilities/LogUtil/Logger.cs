/*
 * Provides a process-wide static logger that filters by level and then writes each message on a
 * background task to a colored console line, an encrypted daily log file, or both. When InitNelo
 * has run, file logging also forwards each message to the Nelo helper. InitNelo must come before
 * UpdateNelo, SendLog2Nelo and the upload methods take effect; until then they return without
 * doing anything. Uploads read a file, merge it with the helper's global fields into a payload and
 * post it synchronously. Media wrapper log events are routed into Write from the static
 * constructor.
 */
using NeLo2API;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using VoipLiteTransport.Services;
using VoipLiteUtilities.Models;
using VoipLiteUtilities.Models.Network;

namespace VoipLiteUtilities.LogUtil
{
	/// <summary>
	/// Lower values are more severe; Write drops a message whose value is above the current
	/// threshold.
	/// </summary>
	public enum LogLevel
	{
		FATAL = 0,
		ERROR,
		WARN,
		INFO,
		DEBUG
	};

	/// <summary>
	/// Chooses the output targets in Write; All writes to the console first, then to the file.
	/// </summary>
	public enum LogType
	{
		Console = 0,
		File,
		All
	}

	public static class Logger
	{
		/// <summary>
		/// Appears as the bracketed prefix of every console and file line and as the start of the
		/// daily file name.
		/// </summary>
		private static string _processName = "";
		/// <summary>
		/// Folder for the log file whenever LogPath is empty.
		/// </summary>
		private static string _exePath = "";

		/// <summary>
		/// Serializes the background writes, so the separately colored console pieces of one line
		/// and the file appends of concurrent messages do not interleave.
		/// </summary>
		private static readonly object _syncObject = new();
		/// <summary>
		/// DEBUG is the highest value, so by default every level passes the filter.
		/// </summary>
		private static LogLevel _logLevel = LogLevel.DEBUG;
		private static LogType _logType = LogType.Console;

		private static readonly NeloHelperAdapter _neloHelper = new();
		/// <summary>
		/// Set only by InitNelo; ToFile, SendLog2Nelo, UploadLocalLog and SendFile also require
		/// IsInit before they touch the helper.
		/// </summary>
		private static bool _isUseNelo = false;
		/// <summary>
		/// When non-empty, overrides _exePath as the folder of the daily file and is handed to the
		/// helper's local logger in InitNelo.
		/// </summary>
		public static string LogPath { get; set; } = "";
		
		[DllImport("kernel32.dll")]
		static extern bool AllocConsole();

		[DllImport("kernel32.dll")]
		static extern bool FreeConsole();

		[DllImport("kernel32.dll", ExactSpelling = true)]
		static extern IntPtr GetConsoleWindow();

		/// <summary>
		/// Standard ShowWindow command values for hiding and showing a window.
		/// </summary>
		private const int SW_HIDE = 0;
		private const int SW_SHOW = 5;

		[DllImport("user32.dll")]
		static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

		static public void ShowConsole()
		{
			var handle = GetConsoleWindow();
			ShowWindow(handle, SW_SHOW);
		}
		static public void HideConsole()
		{
			var handle = GetConsoleWindow();
			ShowWindow(handle, SW_HIDE);
		}
		/// <summary>
		/// Detaches the process from its console; ShowConsole and HideConsole then have no console
		/// window to act on.
		/// </summary>
		public static void CloseConsole()
		{
			FreeConsole();
		}

		/// <summary>
		/// LogLevel과 메세지 문자열로 로그를 출력한다.
		/// Init을 하지 않은 상태이면 NeLo错0x0008003C로는 전송되지 않는다.
		/// NeLo错0x0008003C 함수 또는 네이티브에서 출력하는 로그는 다른 함수를 통해 출력한다.
		/// </summary>
		/// <param name="level">LogLevel.FATAL, ERROR, WARN, INFO, DEBUG</param>
		/// <param name="msg">로그에 남길 문자열</param>
		public static void Write(LogLevel level, string msg, ENeloErrorCode errorCode = ENeloErrorCode.ErrCode_None)
		{
			// 로그 레벨에 따라 출력을 제한
			if ((int)_logLevel < (int)level)
			{
				// Filtering happens before Task.Run, so dropped messages never start a task.
				return;
			}

			// The task is discarded, so Write returns at once and the caller can neither wait for
			// the write nor see its exceptions.
			_ = Task.Run(() => {
				lock (_syncObject)
				{
					switch (_logType)
					{
						case LogType.Console:
							ToConsole(level, msg);
							break;
						case LogType.File:
							ToFile(level, msg, errorCode);
							break;
						case LogType.All:
							ToConsole(level, msg);
							ToFile(level, msg, errorCode);
							break;
					}
				}
			});
		}

		/// <summary>
		/// Runs before the first use of any Logger member, so wrapper events are routed here as
		/// soon as the class is touched.
		/// </summary>
		static Logger()
		{
			// The media wrapper (PlanetKitAPI) logs through this logger.
			WLoggerBase.WriteEvent += WrapperLogger_WriteEvent;
		}

		private static void WrapperLogger_WriteEvent(int level, string msg)
		{
			// The integer is cast unchanged, so wrapper levels must use the same 0–4 numbering;
			// for example, 4 becomes DEBUG.
			Write((LogLevel)level, "[W] " + msg);
		}

		private static void LoggerWriteCallBack(ENelo_Log_Level level, string msg, ENeloErrorCode errorCode)
		{
			// Levels not matched below fall back to DEBUG, and NELO_LOG_TRACE also maps to DEBUG.
			LogLevel logLevel = LogLevel.DEBUG;
			switch (level)
			{
				case ENelo_Log_Level.NELO_LOG_WARN:
					logLevel = LogLevel.WARN;
					break;
				case ENelo_Log_Level.NELO_LOG_ERROR:
					logLevel = LogLevel.ERROR;
					break;
				case ENelo_Log_Level.NELO_LOG_TRACE:
					logLevel = LogLevel.DEBUG;
					break;
				case ENelo_Log_Level.NELO_LOG_INFO:
					logLevel = LogLevel.INFO;
					break;
				case ENelo_Log_Level.NELO_LOG_FATAL:
					logLevel = LogLevel.FATAL;
					break;
			}

			LogUtil.Logger.Write(logLevel, msg ?? "", errorCode);
		}

		/// <summary>
		/// NeLo错0x0008003C 을 초기화 한다.
		/// </summary>
		public static void InitNelo()
		{
			Write(LogLevel.INFO, "Init nelo");

			// Proxy server
			string useProxyServer = "";
			// Left empty when no proxy is configured.
			if (!string.IsNullOrEmpty(LiteAppEnv.ConfigurationData.AppInfo.ProxyServer))
				useProxyServer = LiteAppEnv.ConfigurationData.AppInfo.ProxyServer;

			// Build version
			string buildVer = "0.0.0.0000";
			if (!string.IsNullOrEmpty(LiteAppEnv.BuildVersion))
				buildVer = LiteAppEnv.BuildVersion;

			// env
			string appEnv = LiteAppEnv.GetAppEnvStr();

			// current app version
			Assembly assembly = Assembly.GetEntryAssembly();
			string curAppVer = "0.0.0.0000";
			if (assembly != null)
			{
				System.Version v = assembly.GetName().Version;
				if (v != null && !string.IsNullOrEmpty(v.ToString()))
					curAppVer = v.ToString();
			}
			curAppVer += Environment.Is64BitProcess ? "(64bit)" : "(32bit)";

			string processName = Process.GetCurrentProcess().ProcessName;

			// Nelo init
			_neloHelper.Init(ServerConfig.NeloServer, ConfigEnv.NeloToken, buildVer, processName, curAppVer, appEnv, useProxyServer);

			// 로컬 로거 Init
			_neloHelper.EnabledLocalLogger(LogPath);
			// Set only after Init and the local logger succeed without throwing, so ToFile starts
			// forwarding only once both are in place.
			_isUseNelo = true;
		}

		/// <summary>
		/// userInfo must not be null. Empty values are skipped, but C_UserId is always sent. Each
		/// field goes through UpdateNelo, so nothing is stored before InitNelo.
		/// </summary>
		public static void UpdateNelo(UserInfo userInfo, string uuid, string ticketId)
		{
			Write(LogLevel.INFO, "Update nelo fields");

			// MQTT client id
			string clientId = uuid;
			if (!string.IsNullOrEmpty(clientId))
			{
				UpdateNelo("C_MQTTClientID", clientId);
			}

			// The user email is stored as a SHA-256 hash, not as plain text.
			string userEmailHash = Utilities.Sha256(userInfo.Email);
			if (!string.IsNullOrEmpty(userEmailHash))
			{
				UpdateNelo("C_UserEmail", userEmailHash);
			}

			// User Id
			string userId = $"{userInfo.TentId}-{userInfo.DomainId}-{userInfo.UserNo}";
			UpdateNelo("C_UserId", userId);

			if (!string.IsNullOrEmpty(userInfo.Email))
			{
				// Keeps the text after the first '@'; with no '@', IndexOf returns -1 and the
				// whole string is kept.
				string userDomain = userInfo.Email[(userInfo.Email.IndexOf('@') + 1)..];
				UpdateNelo("C_UserDomain", userDomain);
			}

			// working location
			string worksLoc = Utilities.GetWorksLoc();
			if (!string.IsNullOrEmpty(worksLoc))
			{
				UpdateNelo("C_UserLoc", worksLoc);
			}

			if (!string.IsNullOrEmpty(ticketId))
			{
				UpdateNelo("C_TicketId", ticketId);
			}
		}

		/// <summary>
		/// Checks only IsInit, not _isUseNelo; calls made before InitNelo are dropped, not queued.
		/// </summary>
		public static void UpdateNelo(string key, string value)
		{
			// NeloHelper 초기화를 하지 않았으면 skip
			if (_neloHelper == null || !_neloHelper.IsInit())
			{
				return;
			}

			_neloHelper.AddGlobalField(key, value);
		}

		private static void ToConsole(LogLevel level, string msg)
		{
			// Only the level tag is colored; the time prefix and the message keep the current
			// console colors.
			string prefixTimeLog = $"[{_processName}] {DateTime.Now:yyyy/MM/dd HH:mm:ss.fff} ";

			Console.Write(prefixTimeLog);

			ConsoleColor fgColor = ConsoleColor.White;
			ConsoleColor bgColor = ConsoleColor.Black;

			// FATAL is red on white; the other levels change only the foreground color on black.
			switch (level)
			{
				case LogLevel.FATAL:
					fgColor = ConsoleColor.Red;
					bgColor = ConsoleColor.White;
					break;
				case LogLevel.ERROR:
					fgColor = ConsoleColor.Red;
					break;
				case LogLevel.WARN:
					fgColor = ConsoleColor.Yellow;
					break;
				case LogLevel.INFO:
					fgColor = ConsoleColor.Green;
					break;
				case LogLevel.DEBUG:
					fgColor = ConsoleColor.Blue;
					break;
			}

			Console.ForegroundColor = fgColor;
			Console.BackgroundColor = bgColor;
			Console.Write($"[{level}]");
			// Resets the colors so the message text and later output do not keep the level color.
			Console.ResetColor();

			Console.WriteLine(" " + msg);
		}

		private static void ToFile(LogLevel level, string msg, ENeloErrorCode errorCode = ENeloErrorCode.ErrCode_None)
		{
			// Forwarding to Nelo happens before the local write and does not replace it; DEBUG is
			// sent as TRACE.
			if (_isUseNelo && _neloHelper != null && _neloHelper.IsInit())
			{
				// Fallback for a level that matches no case, such as an out-of-range cast.
				ENelo_Log_Level neloLevel = ENelo_Log_Level.NELO_LOG_FATAL;

				switch (level)
				{
					case LogLevel.FATAL:
						neloLevel = ENelo_Log_Level.NELO_LOG_FATAL;
						break;
					case LogLevel.ERROR:
						neloLevel = ENelo_Log_Level.NELO_LOG_ERROR;
						break;
					case LogLevel.WARN:
						neloLevel = ENelo_Log_Level.NELO_LOG_WARN;
						break;
					case LogLevel.INFO:
						neloLevel = ENelo_Log_Level.NELO_LOG_INFO;
						break;
					case LogLevel.DEBUG:
						neloLevel = ENelo_Log_Level.NELO_LOG_TRACE;
						break;
				}
				_neloHelper.SendLog(msg, neloLevel, errorCode);
			}

			string loggingPath = _exePath;
			if (!string.IsNullOrEmpty(LogPath))
			{
				loggingPath = LogPath;
			}

			try
			{
				// Each line is encrypted on its own and appended to a file named by the current
				// day, so a new file starts each calendar day.
				byte[] bytes = Utilities.EncryptLogStr($"[{_processName}] {DateTime.Now:yyyy/MM/dd HH:mm:ss.fff} [{level}] {msg}");

				string filename = $"{loggingPath}\\{_processName}_{DateTime.Now:yyyyMMdd}.log";
				WriteBytesToFile(bytes, filename);
			}
			catch (Exception ex)
			{
				// Encryption and file errors go only to the console and are not rethrown, so a
				// failed write cannot escape the background task.
				System.Console.WriteLine("Logger's exception: " + ex.Message);
			}
		}

		/// <summary>
		/// Skips the level filter and the local file, and sends straight to Nelo only when it is
		/// initialized; bToLocal is passed through unchanged.
		/// </summary>
		public static void SendLog2Nelo(string strMsg, ENelo_Log_Level level, ENeloErrorCode errorCode, bool bToLocal = false)
		{
			if (_isUseNelo && _neloHelper != null && _neloHelper.IsInit())
			{
				_neloHelper.SendLog(strMsg, level, errorCode, bToLocal);
			}
		}
		private static void WriteBytesToFile(byte[] bytes, string path)
		{
			// FileMode.Append creates the file if it is missing and writes at its end.
			using (var stream = File.Open(path, FileMode.Append, FileAccess.Write))
			{
				stream.Write(bytes);

				// A CRLF after each encrypted record marks the record boundary in the file.
				byte[] margin = { 0x0D, 0x0A };
				stream.Write(margin, 0, 2);
			}
		}

		public static void UploadLocalLog(string customMsg)
		{
			// NeloHelper가 Initialization 을 하지 않았다면 skip
			if (_isUseNelo && _neloHelper != null && _neloHelper.IsInit())
			{
				// Flushes pending entries first, so the uploaded file includes the latest lines.
				_neloHelper.AppenderFlushSync();
				string filePath = _neloHelper.AppenderGetLastLogFilePath();

				if (!File.Exists(filePath))
				{
					Write(LogLevel.WARN, "File path is not exists.");
					return;
				}

				// The local log file is kept after upload.
				SendFile(filePath, customMsg, false);
			}
		}

		public static void UploadCustomDump(string dumpPath, string logMsg)
		{
			// NeloHelper가 Initialization 을 하지 않았다면 skip
			if (_neloHelper != null && _neloHelper.IsInit())
			{
				if (!File.Exists(dumpPath))
				{
					Write(LogLevel.ERROR, "Cannot upload custom dump file, not exists! (" + dumpPath + ")");
					return;
				}

				SendFile(dumpPath, logMsg, false);
			}
		}

		/// <summary>
		/// 파일 Send
		/// </summary>
		/// <param name="filePath"> 파일 절대경로 </param>
		/// <param name="customMsg"> 파일에 crash dump msg </param>
		/// <param name="isDeleteAfterSent"> 전송 후 파일 삭제 여부 </param>
		/// <returns></returns>
		private static bool SendFile(string filePath, string customMsg, bool isDeleteAfterSent)
		{
			// Reports failure without sending when Nelo is not fully initialized.
			if (!(_isUseNelo && _neloHelper != null && _neloHelper.IsInit()))
			{
				return false;
			}

			FileInfo file = new(filePath);

			// Dump를 읽어 Payload 에 포함 시킨다.
			string dumpData;
			// The whole file is read into memory as text and sent inline in the payload.
			try
			{
				using (StreamReader reader = File.OpenText(filePath))
				{
					dumpData = reader.ReadToEnd();
				}
			}
			catch (Exception ex)
			{
				Write(LogLevel.WARN, $"Cannot read file, exception message: <{ex}>");
				return false;
			}

			// An empty file is treated as a failure and is not sent.
			if (string.IsNullOrEmpty(dumpData))
			{
				Write(LogLevel.WARN, "SendFile fail, empty file.");
				return false;
			}

			// Nelo2 측에 요청한 json 포맷
			Dictionary<string, string> payload = _neloHelper.GetGlobalFields();

			payload.Add("projectName", ConfigEnv.NeloToken);
			payload.Add("projectKey", ConfigEnv.NeloToken);
			payload.Add("projectVersion", LiteAppEnv.AppVersion);
			payload.Add("logLevel", "ERROR");
			payload.Add("logSource", "CrashDump");
			payload.Add("DmpFormat", "bin");
			payload.Add("DmpSymbol", "Required");
			payload.Add("DmpData", dumpData);
			payload.Add("body", "custom file");
			payload.Add("Platform", "Windows 10(x64)");
			payload.Add("logType", "nelo2-log");
			payload.Add("CustomMessage", customMsg);

			HttpHead req = new();

			// The collector endpoint depends on whether the works environment is active.
			string Url = LiteAppEnv.IsEnvWorks() ? "https://jp-log-collector.example/_store" : "https://log-collector.example/_store";

			if (!req.TryCreateUri(Url))
			{
				Write(LogLevel.WARN, "Invalid uri: " + Url);
				return false;
			}

			req.VerbType = HttpHead.VerbTypes.VERB_TYPE_POST;
			req.PayLoad = payload;

			// Deletion runs after both success and failure responses; only IOException is caught
			// and logged.
			Action checkDeleteFile = () => {
				if (isDeleteAfterSent)
				{
					try
					{
						File.Delete(filePath);
					}
					catch (IOException exception)
					{
						Write(LogLevel.ERROR, $"SendFile: IOException {exception.Message}");
					}
				}
			};
			Action<string> handlerOnSuccess = new((string result) => { checkDeleteFile(); });
			Action<HttpHead.RequestStatus, string> handlerOnFailure = new((HttpHead.RequestStatus status, string result) => { checkDeleteFile(); });

			// Blocks until the request completes.
			VoipLiteUtilities.Models.Network.HttpRequest.SendApiRequestSync(req, new MessageApiHandler(handlerOnSuccess, handlerOnFailure), 5, 10000);

			// True means the request was issued, not that the server accepted it.
			return true;
		}
	}
}
