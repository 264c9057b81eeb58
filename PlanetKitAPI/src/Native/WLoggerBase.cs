/// <summary>
/// The wrapper's logger. It formats the message and hands it to whoever listens (the program's
/// logger subscribes to WriteEvent); the level is a WLogLevel value.
/// </summary>
public static class WLoggerBase
{
	public delegate void WriteHandler(int level, string msg);

	public static event WriteHandler WriteEvent;

	public static void Write(WLogLevel level, string format, params object[] args)
	{
		WriteEvent?.Invoke((int)level, args.Length == 0 ? format : string.Format(format, args));
	}
}
