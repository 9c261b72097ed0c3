using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The version shown in the escape menu: the application version and the date this build was
/// made, e.g. "1.0 (2024-05-01)".
/// </summary>
public static class BuildDate
{
	public static string Version()
	{
		string location = typeof(BuildDate).Assembly.Location;
		string date = string.IsNullOrEmpty(location) ? "unknown" : File.GetLastWriteTimeUtc(location).ToString("yyyy-MM-dd");
		return Application.version + " (" + date + ")";
	}
}
