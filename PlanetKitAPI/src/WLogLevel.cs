/// <summary>
/// Log severity levels as ints, from most severe (fatal, 0) to least (debug, 4).
/// </summary>
public enum WLogLevel : int
{
	LL_FATAL = 0,
	LL_ERROR = 1,
	LL_WARN = 2,
	LL_INFO = 3,
	LL_DEBUG = 4,
}
