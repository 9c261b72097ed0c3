using System;
using UnityEngine;

[Serializable]
public class TransformUtil {

	/// TransformUtil (static): constructor
	public TransformUtil() {

	}

	/// openParentheses : a static hack for not not being able to make code private.
	///
	/// note: Only for static functions!
	[System.NonSerialized]
	private static string openParentheses = "(";

	/// GetBaseName: given n return n without the postfix
	///
	/// note: if string contains () then remove () and anthing inside (),
	///       trim space between last char before ( and ( itself.
	public static String GetBaseName(String n) {
		return GetBaseName(n, false);
	}

	/// GetBaseName: overload
	public static String GetBaseName(String n, bool lower) {

		// Cuts at the first "(" and trims, e.g. "Door (2)" becomes "Door"; a null n throws.
		if(n.Contains(openParentheses)) {
			n = n.Substring(0, n.IndexOf(openParentheses)).Trim();
		}

		// Lower-cases with the current culture.
		if(lower) {
			n = n.ToLower();
		}

		return n;
	}
}
