/*
 * Keeps a shared table of memory entries and shows one on the helmet's left console when asked.
 * Each entry pairs a player-data key that must already be set, a line of text, and a lookup key.
 * CheckAndShowMemory is called with that lookup key and takes the first entry whose removePDK
 * matches. If the player has the entry's triggerPDK, it shows the text for 5 seconds, with
 * isShowingMemory true meanwhile. Start rebuilds the table, and one description embeds a PIN read
 * from KeyCodeManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// One memory entry: the key that must be set, the text to show, and the key it is looked up by.
/// </summary>
[Serializable]
public class MemoryPuzzle
{
	public string triggerPDK;

	public string description;

	public string removePDK;

	public MemoryPuzzle(string tpdk, string desc, string rpdk)
	{
		triggerPDK = tpdk;
		description = desc;
		removePDK = rpdk;
	}
}

[Serializable]
public class PlayerMemory : MonoBehaviour
{
	/// <summary>
	/// Static, so every PlayerMemory instance shares one list.
	/// </summary>
	[NonSerialized]
	private static List<MemoryPuzzle> memoryDescriptions = new List<MemoryPuzzle>();

	private PlayerHelmet playerHelmet;

	private bool isShowingMemory;

	public virtual void Awake()
	{
		// Requires a Player-tagged object carrying a PlayerManager, whose helmet shows the text.
		Transform transform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager)((Component)transform).GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
	}

	public virtual void Start()
	{
		InitializeMemory();
	}

	public virtual bool IsShowingMemory()
	{
		return isShowingMemory;
	}

	public virtual IEnumerator CheckAndShowMemory(string pdk)
	{
		string pin = KeyCodeManager.GetPinCode("sebastian_tablet", GameDataManager.GetInstance());
		MemoryPuzzle mp = null;
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(memoryDescriptions);
		while (enumerator.MoveNext())
		{
			object obj = enumerator.Current;
			if (!(obj is MemoryPuzzle))
			{
				obj = RuntimeServices.Coerce(obj, typeof(MemoryPuzzle));
			}
			MemoryPuzzle memoryPuzzle = (MemoryPuzzle)obj;
			// Only the first match is used, even where several entries share a lookup key.
			if (memoryPuzzle.removePDK == pdk)
			{
				mp = memoryPuzzle;
				UnityRuntimeServices.Update(enumerator, memoryPuzzle);
				break;
			}
		}
		// With no match, or the trigger key not yet set, the coroutine ends without showing
		// anything.
		if (mp != null && GameDataManager.GetInstance().HasPlayerDataValue(mp.triggerPDK))
		{
			// The console text id is the lookup key plus "_memory", for example
			// "unlocked_ednas_room_memory".
			ConsoleText consoleText = new ConsoleText(mp.description, RuntimeServices.op_Addition(mp.removePDK, "_memory"), ConsoleTextSound.None);
			isShowingMemory = true;
			yield return StartCoroutine(playerHelmet.SetLeftConsoleText(consoleText, 5f));
			isShowingMemory = false;
		}
	}

	public virtual void InitializeMemory()
	{
		// Clearing first stops the shared static list from collecting duplicates when several
		// instances start.
		memoryDescriptions.Clear();
		string pin = KeyCodeManager.GetPinCode("sebastian_tablet", GameDataManager.GetInstance());
		// Two entries share one trigger key, so the same text can be reached through either lookup
		// key.
		memoryDescriptions.Add(
			new MemoryPuzzle("finish_watching_briefing_video",
				RuntimeServices.op_Addition("My pin is " , pin),
				"sebastian_locker_unlocked"));
		memoryDescriptions.Add(new MemoryPuzzle(
			"finish_watching_briefing_video", 
			RuntimeServices.op_Addition("My pin is " , pin),
			"sebastian_room_unlocked"));
		memoryDescriptions.Add(new MemoryPuzzle(
			"edna_mentioned_pin",
			"Edna's pin is 3D2A",
			"unlocked_ednas_room"));
		memoryDescriptions.Add(new MemoryPuzzle(
			"edna_mentioned_pin",
			"Edna's pin is 3D2A",
			"unlocked_ednas_locker"));
		memoryDescriptions.Add(new MemoryPuzzle(
			"found_main_quarters_reboot_code",
			"The reboot code is BAHAMADA",
			"replaced_main_spooky_circuit_board"));
		memoryDescriptions.Add(new MemoryPuzzle(
			"saw_edna_secret_highlight",
			"Think I rememeber this... KOMAGATA",
			"replaced_don_spooky_circuit_board"));
	}

	public virtual void Main()
	{
	}
}
