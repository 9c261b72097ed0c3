/*
 * Responds to Activate by checking whether the player carries the named inventory item. If so, it
 * equips the item and plays the with-item hint, dialogue and phrase. If not, it plays the
 * without-item ones. Awake caches the player's inventory, helmet and vocal components and builds a
 * player-data key from this object's GUID. Start reads that key, so the with-item branch completes
 * at most once, even across reloads. Console hints run in a coroutine whose flag stops Activate
 * from starting another hint while one is showing.
 */
using Rewired;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class InventoryItemEvent : MonoBehaviour
{
	[Tooltip("The name of the inventory item to automatically equip")]
	public string InventoryItemName;

	[Header("Without InventoryItem")]
	[Tooltip("Show the player a hint on what should happen with an inventory item, such as use a defibrillator on a door")]
	[Space(5)]
	public string InventoryConsoleHint;
	[Tooltip("Some vocals Seb could say to help hint to the player what to do. Only use this or phrase.")]
	public AudioClip InventorySebDialogue;
	[Tooltip("A phrase that could be said to help emphasize the hint to the player. Only use this or dialogue.")]
	public PlayerVocalAudioType InventoryPhrase;

	[Header("With InventoryItem")]
	[Tooltip("Player has InventoryItem so this is a hint of how to use it")]
	[Space(5)]
	public string InventoryItemConsoleHint;
	[Tooltip("Some vocals Seb could say to help hint to the player what to do with the item. Only use this or phrase.")]
	public AudioClip InventoryItemSebDialogue;
	[Tooltip("Some vocals Seb could say to help hint emphasize to the player. Only use this or dialogue.")]
	public PlayerVocalAudioType InventoryItemPhrase;

	private Transform _transform;
	private PlayerInventory playerInventory;
	private PlayerHelmet playerHelmet;
	private PlayerVocalAudio playerVocalAudio;

	private bool didEvent;
	private string didEventPDK;
    private GameDataSerializable gameDataSerializable;
    private GameDataManager gameDataManager;

    private bool hasObjectInteractionTrigger;
	private bool isShowingHint;

	public virtual void Awake()
	{
        _transform = transform;

        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        // The key is the GameDataSerializable GUID plus a suffix, so each event object keeps its
        // own completion flag in player data.
        didEventPDK = gameDataSerializable.GUID + "_did_event";
        Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));

		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerInventory = playerManager.GetPlayerInventory();
		playerHelmet = playerManager.GetPlayerHelmet();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();

		// When an ObjectInteractionTrigger is present, Activate skips loading the item and only
		// plays the hints.
		if(_transform.GetComponent(typeof(ObjectInteractionTrigger))) hasObjectInteractionTrigger = true;
	}

	public virtual void Start()
	{
        // Restores completion from saved player data, so a reload does not repeat the equip and
        // the with-item hints.
        didEvent = gameDataManager.HasPlayerDataValue(didEventPDK);
	}

	public virtual void Activate()
	{
		// An empty or null item name turns Activate into a no-op.
		if(!string.IsNullOrEmpty(InventoryItemName))
		{
			// HasSimilarItem picks the branch, but the item comes from GetInventoryItemByName. If
			// that returns null, nothing plays and didEvent stays false, so a later activation
			// tries again.
			if(playerInventory.HasSimilarItem(InventoryItemName))
			{
				if(!didEvent)
				{
					InventoryItem item = playerInventory.GetInventoryItemByName(InventoryItemName);
					if(item != null)
					{
						if(!hasObjectInteractionTrigger)
        				    StartCoroutine(playerInventory.LoadInventoryItem(item));

        				if(!string.IsNullOrEmpty(InventoryItemConsoleHint) && !isShowingHint) 
							StartCoroutine(ShowConsoleHint(InventoryItemConsoleHint));

						if(InventoryItemSebDialogue != null) playerVocalAudio.PlaySebastianDialogue(InventoryItemSebDialogue);
						if(InventoryItemPhrase != PlayerVocalAudioType.None) playerVocalAudio.PlayVocalAudioType(InventoryItemPhrase);

						// Setting the flag and saving it stops this branch from running again, so
						// the with-item feedback happens only once.
						didEvent = true;
                        gameDataManager.SetPlayerData(didEventPDK, didEvent);
					}
				}
			}
			else
			{
				// Nothing marks this branch done, so the without-item feedback repeats on every
				// activation.
				if(!string.IsNullOrEmpty(InventoryConsoleHint) && !isShowingHint) 
					StartCoroutine(ShowConsoleHint(InventoryConsoleHint));

				if(InventorySebDialogue != null) playerVocalAudio.PlaySebastianDialogue(InventorySebDialogue);
				if(InventoryPhrase != PlayerVocalAudioType.None) playerVocalAudio.PlayVocalAudioType(InventoryPhrase);
			}
		}
	}

	public virtual IEnumerator ShowConsoleHint(string hint)
	{
		isShowingHint = true;

		ConsoleText ct = new ConsoleText(hint, gameDataSerializable.GUID + "_not_working", ConsoleTextSound.None);
		// isShowingHint is cleared only after the helmet coroutine ends, so no second hint starts
		// until this one finishes.
		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 3.75f));

		isShowingHint = false;
	}
}
