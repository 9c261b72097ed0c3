/*
 * Generates random codes for in-game locks and stores each in player data under "kcm_" plus a key
 * name, so later calls with that key return the stored code. Pin codes are four random symbols,
 * dial codes are one entry from a fixed twelve-entry polarity/strength/position table, and reboot
 * dial codes are one of four positions. Each getter checks the store first and generates only when
 * the key is missing. The tables are static lists rebuilt on every generation and shared by all
 * instances; GetDialCodeSetForPolarity reads the dial table.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

using SimpleJSON;

[Serializable]
public class DialCode {
	public int polarity;
	public int strength;
	public int position;

	public DialCode(int p, int s, int pos) {
		polarity = p;
		strength = s;
		position = pos;
	}
}

[Serializable]
public class RebootDialCode {
	public int position;

	public RebootDialCode(int pos) {
		position = pos;
	}
}

[Serializable]
public class KeyCodeManager : MonoBehaviour {
	/// <summary>
	/// Pin, dial and reboot codes share this prefix, so one keyName names a single stored entry
	/// whichever getter uses it.
	/// </summary>
	public static string KeyCodeManagerIdentifier = "kcm_";

	/// <summary>
	/// Static and empty until the first dial code is generated.
	/// </summary>
	private static List<DialCode> dialCodes = new List<DialCode>();
	private static List<RebootDialCode> rebootDialCodes = new List<RebootDialCode>();

	private Transform _transform;

	public void Awake() 
	{
		_transform = transform;
	}

	public static string GetPinCode(string keyName, GameDataManager gameDataManager)
	{
		// A null or empty name throws rather than storing under the bare prefix.
		if (String.IsNullOrEmpty(keyName)) throw new UnityException("Must supply a PassCodeKeyName to generate a pin code");
		string pinCode = null;

		// The first call for a key generates and saves; later calls return the saved value, with
		// "AAAA" passed as the read default.
		if (!gameDataManager.HasPlayerDataKey(KeyCodeManagerIdentifier + keyName)) {
			pinCode = GeneratePinCode();
			gameDataManager.SetPlayerData(KeyCodeManagerIdentifier + keyName, pinCode);
		} else {
			pinCode = gameDataManager.GetPlayerData(KeyCodeManagerIdentifier + keyName, "AAAA");
		}

		return pinCode;
	}

	/// <summary>
	/// Odd indices give a consonant from K, M, T, G and even ones a vowel from O, A, I, U; e.g. 1
	/// gives a consonant, 0 and 2 give vowels, and -1 gives a consonant because -1 % 2 is -1.
	/// </summary>
	public static string GetLetterByIndex(int currentIndex)
	{
		string[] letters = new string[] {"K", "M", "T", "G"};
		string[] numbers = new string[] {"O", "A", "I", "U"};	
		
    return (currentIndex % 2 != 0) ? letters[UnityEngine.Random.Range(0, letters.Length)] : numbers[UnityEngine.Random.Range(0, numbers.Length)];
	}

	public static DialCode GetDialCode(string keyName) 
	{
		if (String.IsNullOrEmpty(keyName)) throw new UnityException("Must supply a PassCodeKeyName to generate a dial code");

		DialCode dialCode = null;

		if (!GameDataManager.GetInstance().HasPlayerDataKey(KeyCodeManagerIdentifier + keyName)) {
			dialCode = GenerateDialCode();
			GameDataManager.GetInstance().SetPlayerData(KeyCodeManagerIdentifier + keyName, dialCode);
		} else {
			// The cast expects the stored value to be the DialCode saved by the branch above.
			dialCode = (DialCode)GameDataManager.GetInstance().GetPlayerData(KeyCodeManagerIdentifier + keyName, dialCode);
		}

		return dialCode;
	}

	public static RebootDialCode GetRebootDialCode(string keyName) 
	{
		if (String.IsNullOrEmpty(keyName)) throw new UnityException("Must supply a PassCodeKeyName to generate a dial code");

		RebootDialCode rebootDialCode = null;

		if (!GameDataManager.GetInstance().HasPlayerDataKey(KeyCodeManagerIdentifier + keyName)) {
			rebootDialCode = GenerateRebootDialCode();
			GameDataManager.GetInstance().SetPlayerData(KeyCodeManagerIdentifier + keyName, rebootDialCode);
		} else {
			rebootDialCode = (RebootDialCode)GameDataManager.GetInstance().GetPlayerData(KeyCodeManagerIdentifier + keyName, rebootDialCode);
		}

		return rebootDialCode;
	}

	private static string GeneratePinCode() 
	{
		// Random.Range with int arguments excludes the maximum, so each draw picks index 0 to 11;
		// four draws with repetition give 12^4 = 20736 possible codes.
		string[] letters = new string[] {"A", "B", "C", "D", "E", "F", "1", "2", "3", "4", "5", "6"};
		System.Text.StringBuilder pinCodeString = new System.Text.StringBuilder();

		pinCodeString.Append(letters[UnityEngine.Random.Range(0, letters.Length)]);
		pinCodeString.Append(letters[UnityEngine.Random.Range(0, letters.Length)]);
		pinCodeString.Append(letters[UnityEngine.Random.Range(0, letters.Length)]);
		pinCodeString.Append(letters[UnityEngine.Random.Range(0, letters.Length)]);

		return pinCodeString.ToString();
	}

	private static DialCode GenerateDialCode() 
	{
		// Rebuilding the shared table here is also what fills the list GetDialCodeSetForPolarity
		// reads; that method runs a generation first when the list is still empty.
		dialCodes.Clear();
		dialCodes.Add(new DialCode(-1,1,   0));
		dialCodes.Add(new DialCode(-1,2, 180));
		dialCodes.Add(new DialCode(-1,3, 270));
		dialCodes.Add(new DialCode(-1,4,  90));

		dialCodes.Add(new DialCode( 0,1, 270));
		dialCodes.Add(new DialCode( 0,2,  90));
		dialCodes.Add(new DialCode( 0,3, 180));
		dialCodes.Add(new DialCode( 0,4,   0));

		dialCodes.Add(new DialCode( 1,1,  90));
		dialCodes.Add(new DialCode( 1,2,   0));
		dialCodes.Add(new DialCode( 1,3, 270));
		dialCodes.Add(new DialCode( 1,4, 180));
		// Picks any of the twelve entries; within each polarity, strengths 1 to 4 map to four
		// different angles, e.g. polarity 0 with strength 4 gives 0.
		return dialCodes[UnityEngine.Random.Range(0, dialCodes.Count)];
	}

	public static List<DialCode> GetDialCodeSetForPolarity(int polarity)
	{
		// Returns four entries for -1, 0 or 1 and an empty list for any other value; the list is
		// new, but its entries are the shared table objects.
		List<DialCode> filteredDialCodes = new List<DialCode>();
		if (dialCodes.Count == 0) GenerateDialCode();

		foreach (DialCode dialCode in dialCodes) {
			if (dialCode.polarity == polarity) {
				filteredDialCodes.Add(dialCode);
			}	
		}

		return filteredDialCodes;
	}

	private static RebootDialCode GenerateRebootDialCode() 
	{
		// Rebuilt on each call; each of the four positions is drawn with chance 1/4.
		rebootDialCodes.Clear();
		rebootDialCodes.Add(new RebootDialCode(0));
		rebootDialCodes.Add(new RebootDialCode(180));
		rebootDialCodes.Add(new RebootDialCode(270));
		rebootDialCodes.Add(new RebootDialCode(90));

		return rebootDialCodes[UnityEngine.Random.Range(0, rebootDialCodes.Count)];
	}

	private static string GenerateHackedRebootCode() 
	{
		return GameDataManager.GenerateRandomConsonants(1) + GameDataManager.GenerateRandomVowels(1); 
	}
}
