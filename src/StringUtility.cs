using System.Text;
using UnityEngine;

/// <summary>
/// String helpers: menu rows (the selected row yellow behind a "&gt; " marker, the others behind
/// two spaces so the text lines up), a StringBuilder started from several parts, and the path of a
/// transform in its hierarchy ("Root/Child/Leaf").
/// </summary>
public static class StringUtility
{
	public static string FormatSelected(string text)
	{
		return FormatSelected(text, false, 0);
	}

	/// <summary>
	/// indent spaces go before the row; newLine ends it with "\n".
	/// </summary>
	public static string FormatSelected(string text, bool newLine, int indent)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append(' ', indent);
		sb.Append("<color=yellow>> ");
		sb.Append(text);
		sb.Append("</color>");
		if (newLine)
			sb.Append('\n');
		return sb.ToString();
	}

	public static string FormatUnselected(string text)
	{
		return FormatUnselected(text, 0);
	}

	public static string FormatUnselected(string text, int indent)
	{
		return new string(' ', indent) + "  " + text;
	}

	public static StringBuilder GetStringBuilder(params string[] parts)
	{
		StringBuilder sb = new StringBuilder();
		foreach (string part in parts)
			sb.Append(part);
		return sb;
	}

	public static string GetPath(Transform t)
	{
		if (!t)
			return string.Empty;
		StringBuilder sb = new StringBuilder(t.name);
		for (Transform p = t.parent; p; p = p.parent)
			sb.Insert(0, p.name + "/");
		return sb.ToString();
	}
}
