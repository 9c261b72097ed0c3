using UnityEngine;

/// <summary>
/// The game's log gate. Every script logs through it; DebugUtility switches it on or off and sets
/// the lowest DebugLevel that is written. Log without a level logs at Def, LogWarning at Warning
/// and LogError at CRITICAL, each to the matching Debug call.
/// </summary>
public static class DebugLogging
{
	public static bool EnableLogging = true;

	public static DebugLevel DebuggingLevel = DebugLevel.All;

	private static bool IsLogging(DebugLevel level)
	{
		return EnableLogging && level >= DebuggingLevel;
	}

	public static void Log(object message)
	{
		Log(message, DebugLevel.Def);
	}

	public static void Log(object message, DebugLevel level)
	{
		if (IsLogging(level))
			Debug.Log(message);
	}

	public static void Log(object message, Object context, DebugLevel level)
	{
		if (IsLogging(level))
			Debug.Log(message, context);
	}

	public static void LogWarning(object message)
	{
		if (IsLogging(DebugLevel.Warning))
			Debug.LogWarning(message);
	}

	public static void LogWarning(object message, Object context)
	{
		if (IsLogging(DebugLevel.Warning))
			Debug.LogWarning(message, context);
	}

	public static void LogError(object message)
	{
		if (IsLogging(DebugLevel.CRITICAL))
			Debug.LogError(message);
	}

	public static void LogError(object message, Object context)
	{
		if (IsLogging(DebugLevel.CRITICAL))
			Debug.LogError(message, context);
	}
}
