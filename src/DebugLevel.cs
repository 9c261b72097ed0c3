/// <summary>
/// How important a DebugLogging message is, from least to most. A message is written when its
/// level is at or above DebugLogging.DebuggingLevel, so All lets everything through. The upper-case
/// names are the same levels under the spelling some scripts use.
/// </summary>
public enum DebugLevel
{
	All = 0,
	Verbose = 1,
	VERBOSE = Verbose,
	Editor = 2,
	DEBUG = 3,
	Def = 4,
	Info = 5,
	INFO = Info,
	Warning = 6,
	WARNING = Warning,
	ImportantMessage = 7,
	CRITICAL = 8,
	ON = 9
}
