/*
 * Sells items from a vending machine. The first activation asks for confirmation, and a second
 * activation within five seconds buys an item if the player can afford it and stock remains. A
 * purchase spawns a "Nuutrien1" object, registers it with the audio, culling and filter managers,
 * and saves the lowered stock under this object's GUID key. Each activation rebuilds the LED text
 * and schedules WaitToReset.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System.Text;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class NutritionDispenser : MonoBehaviour {

	public TextMeshPro LEDText;
	public AudioClip DispenserSound;
	public AudioClip ErrorSound;

	/// <summary>
	/// Checked against and subtracted from the player's local currency on each purchase.
	/// </summary>
	private float cost = 110;
	private Transform _transform;
	private GameDataManager gameDataManager;
	private AudioManager audioManager;
	private CullingManager cullingManager;
	private AudioSource dispenserAudio;
	private AudioFilterManager audioFilterManager;
	private Person playerPerson;
	private PlayerVocalAudio playerVocalAudio;

	/// <summary>
	/// Stock count, loaded per dispenser in Start with a default of 3.
	/// </summary>
	private int inventoryCount = 3;
	/// <summary>
	/// Set by the first activation; true means the next activation within five seconds completes
	/// the sale.
	/// </summary>
	private bool isPurchasing = false;
	private string inventoryCountKey; 

	private string ledMessage;

	public virtual void Awake()
	{
		_transform = transform;

		Transform player = (Transform) GameObject.FindWithTag ("Player").GetComponent (typeof(Transform));
		PlayerManager playerManager = (PlayerManager)player.GetComponent (typeof(PlayerManager));
		playerPerson = playerManager.GetPerson ();
		playerVocalAudio = playerManager.GetPlayerVocalAudio ();

		gameDataManager = GameDataManager.GetInstance();
		audioManager = AudioManager.GetInstance ();
		cullingManager = (CullingManager) GameObject.Find ("CullingManager").GetComponent (typeof(CullingManager));
		audioFilterManager = (AudioFilterManager) GameObject.FindWithTag ("GameDataManager").GetComponent (typeof(AudioFilterManager));
		dispenserAudio = audioManager.AddAudioSource (_transform.gameObject, LowPassFilterLayer.Default, "_dispenser");
	}

	// Use this for initialization
	public virtual void Start () 
	{
		inventoryCountKey = GetGUID() + "_inventory_count";
		inventoryCount = (int)gameDataManager.GetData (inventoryCountKey, 3);

		UpdateLED();
	}

	public string GetGUID()
	{
		return gameDataManager.GetGUID (_transform.gameObject);
	}

	public void UpdateLED()
	{
		StringBuilder sb = new StringBuilder ();
		sb.Append ("<b>Nuutrien</b> ©\n");
		sb.Append ("<size=80%>Qty Remaining: ");
		sb.Append (inventoryCount.ToString());
		sb.Append ("</size>\n");

		sb.Append ("<size=80%>Price: ");
		sb.Append (cost.ToString());
		sb.Append ("</size>");

		if (!string.IsNullOrEmpty(ledMessage)){
			sb.Append ("\n<color=orange>");
			sb.Append (ledMessage);
			sb.Append ("</color>");
		}

		LEDText.text = sb.ToString ();
	}

	public IEnumerator WaitToReset()
	{
		yield return new WaitForSeconds (5f);
		isPurchasing = false;
		ledMessage = null;
		UpdateLED ();
	}

	public virtual IEnumerator Activate ()
	{
		// Cancels the pending WaitToReset, so a second activation inside five seconds still finds
		// isPurchasing true.
		StopAllCoroutines ();

		// Funds are checked on both presses, before stock; with funds but zero stock nothing
		// changes and the previous message stays.
		if (playerPerson.HasLocalCurrency(this.cost)) {
			if (inventoryCount > 0) {
				if (isPurchasing) {
					ledMessage = "Purchased";
					playerPerson.SubtractLocalCurrency (cost);

					dispenserAudio.clip = DispenserSound;
					dispenserAudio.Play ();

					// Spawned at the dispenser and made non-kinematic so physics drops it, then
					// handed to the audio, culling and filter managers.
					Transform nuutrien = (Transform)((GameObject)gameDataManager.CreateObjectFromResources ("Nuutrien1")).GetComponent (typeof(Transform));
					nuutrien.position = _transform.position;
					((Rigidbody)nuutrien.GetComponent (typeof(Rigidbody))).isKinematic = false;
					audioManager.RegisterTransform (nuutrien);

					Cullee nuutrienCullee = (Cullee)nuutrien.GetComponent(typeof(Cullee));
					cullingManager.RegisterCullee (nuutrienCullee);
					audioFilterManager.UpdateAudioFiltering (nuutrienCullee);

					// Example: with 150 currency and 3 in stock, this purchase leaves 40 currency
					// and 2 in stock.
					inventoryCount--;

					gameDataManager.SetData (inventoryCountKey, inventoryCount);
					isPurchasing = false;
				}else{
					ledMessage = "Purchase?";
					isPurchasing = true;
				}
			}
		}else{
			ledMessage = "No funds";
			dispenserAudio.clip = ErrorSound;
			dispenserAudio.Play ();

			// The player data flag limits the out-of-funds vocal phrase to one playback per saved
			// player.
			if (!gameDataManager.HasPlayerDataValue ("said_broke_statement")) {
				gameDataManager.SetPlayerData ("said_broke_statement", true);
				playerVocalAudio.PlayVocalAudioType (PlayerVocalAudioType.Phrase_finances_exhausted, 2.0f);
			}
		}

		UpdateLED ();

		StartCoroutine (WaitToReset ());

		yield return null;
	}

	public virtual void Main()
	{
		
	}
}
