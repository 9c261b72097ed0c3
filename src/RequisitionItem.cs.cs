/*
 * Runs one purchasable slot of a vending machine. Awake resolves the player's Person, inventory
 * and voice, plus the image and texts on the parent object. Start waits until the inventory images
 * are loaded, then shows the item's texture and cost. Each Activate call moves a two-press
 * confirmation forward. The second valid press runs HandlePurchase, which charges the player,
 * spawns the item and stores the sale count under the object's GUID. Update polls the shared
 * machine's distance flag to cancel a pending confirmation.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using UnityEngine.UI;


[System.Serializable]
public class RequisitionItem : MonoBehaviour {

	[Tooltip("The Resources/ item that the player can purchase")]
	public GameObject PrefabItem;
	[Tooltip("The master vending machine instance to handle more global vending related stuff like player distance")]
	public RequisitionVendingMachine VendingMachine;
	[Tooltip("The number of items in storage for this item")]
	public int NumItems = 1;
	private Transform player;
	private Person person;
	private PlayerInventory playerInventory;
	private RawImage requisitionItemImage;
	private TextMeshProUGUI requisitionItemText;
	private TextMeshProUGUI infoItemText;
	private Transform _transform;
	private InventoryItem inventoryItem;
	private Texture2D inventoryTexture;
	private GameDataManager gameDataManager;
	private AudioManager audioManager;
	private GameDataSerializable gameDataSerializable;
	private PlayerVocalAudio playerVocalAudio;
	private int purchaseCount;
	private float cost;
	/// <summary>
	/// Set by the first valid press. The next press buys the item.
	/// </summary>
	private bool readyToPurchase;
	/// <summary>
	/// Blocks a second HandlePurchase during its 2.5 s wait.
	/// </summary>
	private bool isPurchasing;
	/// <summary>
	/// Seconds between distance checks, re-rolled in Start.
	/// </summary>
	private float countMax = 1;
	private float counter;

	public virtual void Awake() {
		_transform = transform;

		gameDataManager = GameDataManager.GetInstance();

		audioManager = AudioManager.GetInstance();

		gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));

		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
		person = playerManager.GetPerson();
		playerInventory = playerManager.GetPlayerInventory();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();

		requisitionItemImage = (RawImage) _transform.parent.GetComponent(typeof(RawImage));
		requisitionItemText = (TextMeshProUGUI) _transform.parent.Find("RequisitionItemText").GetComponent(typeof(TextMeshProUGUI));
		infoItemText = (TextMeshProUGUI) _transform.parent.Find("InstructionText").GetComponent(typeof(TextMeshProUGUI));

		inventoryItem = (InventoryItem) PrefabItem.GetComponent(typeof(InventoryItem));
		inventoryItem.InitializeTransform();
	}

	public virtual IEnumerator Start() {
		// Each slot gets its own interval, so several slots tend not to poll on the same frame.
		countMax = UnityEngine.Random.Range(0.35f, 0.55f);

		infoItemText.text = string.Empty;

		// Missing data counts as 0 sold. A slot that was already emptied shows Sold Out right
		// away.
		purchaseCount = gameDataManager.GetPlayerData(gameDataSerializable.GUID + "_purchase_count", 0);
		if (purchaseCount >= NumItems) {
			infoItemText.text = "Sold Out";
		}

		// Waits one frame at a time. The texture and cost stay unset until the images have loaded.
		while (playerInventory.IsLoadingInventoryImages()) {
			yield return null;
		}

		inventoryTexture = playerInventory.GetPresetInventoryItemImage(inventoryItem);
		requisitionItemImage.texture = (Texture) inventoryTexture;
		cost = playerInventory.GetInventoryItemMenuValue(inventoryItem);
		UpdateItemDescription();
	}

	public virtual void UpdateItemDescription() {
		// For example, NumItems 3 and purchaseCount 1 shows "(x2)".
		var available = NumItems - purchaseCount;
		requisitionItemText.text = "<color=orange>" +
			playerInventory.GetInventoryItemMenuName(inventoryItem) + " <size=60%>(x" + available + 
			")</size>\n<size=75%>" + cost + " Cota</size></color>";
	}

	public virtual IEnumerator Activate() {
		// Checks run in a fixed order: funds, then stock, then the door, then confirmation. A
		// broke player at an empty slot sees Insufficient Funds.
		if (!person.HasLocalCurrency(cost)) {
			infoItemText.text = "<color=orange>Insufficient Funds</color>";
			StartCoroutine(VendingMachine.HandleError());
			
			// The flag is stored in player data, so the phrase plays only once per save.
			if (!gameDataManager.HasPlayerDataValue("said_broke_statement")) {
				gameDataManager.SetPlayerData("said_broke_statement", true);
				playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_finances_exhausted, 2);
			}
		} else if (purchaseCount >= NumItems) {
			infoItemText.text = "<color=red>Sold Out</color>";
			StartCoroutine(VendingMachine.HandleError());
		} else if (VendingMachine.IsDoorOpen()) {
			infoItemText.text = "<color=orange>Door must be closed before purchase</color>";
			StartCoroutine(VendingMachine.HandleError());
		} else if (!readyToPurchase) {
			infoItemText.text = "<color=orange>Press " + InputHandler.GetInputTypeDescription(InputType.ACTION) + " to confirm purchase</color>";
			readyToPurchase = true;
		} else if (!isPurchasing) {
			StartCoroutine(HandlePurchase());
		}
		yield return null;
	}

	public virtual IEnumerator HandlePurchase() {
		isPurchasing = true;
		// The charge is taken before the item is spawned.
		person.SubtractLocalCurrency(cost);

		// Spawn object prefab in from a Resources folder, instead of maintaining instances
		Transform purchased = (Transform) gameDataManager.CreateObjectFromResources(PrefabItem.name).GetComponent(typeof(Transform));
		purchased.position = VendingMachine.SpawnPosition.position;
		// The body's motion is reset so the item drops from rest at the spawn point.
		Rigidbody pr = (Rigidbody) purchased.GetComponent(typeof(Rigidbody));
		pr.isKinematic = false;
		pr.useGravity = true;
		pr.velocity = Vector3.zero;
		pr.angularVelocity = Vector3.zero;
		
		// make sure to register spawned object
		audioManager.RegisterTransform(purchased);
		purchaseCount++;
		// Stored so the remaining stock carries over when the data is reloaded.
		gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_purchase_count", purchaseCount);

		infoItemText.text = "<color=orange>Purchased! See door for item.</color>";
		UpdateItemDescription();
		// If the machine is still showing earlier error or purchase feedback, this call does
		// nothing.
		StartCoroutine(VendingMachine.HandlePurchase());

		yield return new WaitForSeconds(2.5f);

		// After the wait, the message and both flags are cleared so the next purchase can start.
		if (purchaseCount >= NumItems) {
			infoItemText.text = "<color=red>Sold Out</color>";
		} else {
			infoItemText.text = string.Empty;
		}
		readyToPurchase = false;
		isPurchasing = false;
	}

	public virtual void Update() {
		// Checks only every countMax seconds. The counter restarts at 0 after each check.
		if (counter > countMax) {
			counter = 0;
			if (VendingMachine.IsPlayerTooFar()) {
				ResetPlayerTooFar();
			}
		}
		counter += Time.deltaTime;
	}

	/// <summary>
	/// Cancels a pending confirmation and restores the idle message. It does not touch
	/// isPurchasing.
	/// </summary>
	public virtual void ResetPlayerTooFar() {
		readyToPurchase = false;
		if (purchaseCount >= NumItems) {
			infoItemText.text = "<color=red>Sold Out</color>";
		} else {
			infoItemText.text = string.Empty;
		}
	}
}
