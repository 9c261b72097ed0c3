/*
 * Holds the state that the slots of one vending machine share. HandleError and HandlePurchase play
 * a sound and drive the optional status light for a fixed time. isHandling lets only one of them
 * run at a time, and a call made during a run does nothing. Update recomputes the player-distance
 * flag at a random interval set once in Awake. Slots read this flag through IsPlayerTooFar and the
 * door state through IsDoorOpen.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class RequisitionVendingMachine : MonoBehaviour {

	[Tooltip("Place where purchased object spawns")]
	public Transform SpawnPosition;
	[Tooltip("The door that opens and closes when an item is purchased")]
	public StandardDoor Door;
	[Tooltip("Visual indicator something has happened, like a purchase")]
	public DoorStatusLight statusLight;
	[Tooltip("Sound to play if a purchase is successful")]
	public AudioClip PurchaseSound;
	[Tooltip("Sound to play if a purchase was not successful")]
	public AudioClip ErrorSound;
	private Transform _transform;
	private Transform player;
	private AudioSource requisitionAudio;
	private GameDataManager gameDataManager;
	/// <summary>
	/// Shared by both feedback coroutines. It is cleared only when their wait ends.
	/// </summary>
	private bool isHandling;
	/// <summary>
	/// Stays false until the first check, which comes after countMax seconds.
	/// </summary>
	private bool isPlayerTooFar;
	private float counter;
	private float countMax;

	public virtual void Awake() {
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		AudioManager audioManager = AudioManager.GetInstance();
		requisitionAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_requsition");
		player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		countMax = UnityEngine.Random.Range(1.01f, 1.51f);
	}

	public virtual bool IsDoorOpen() {
		return Door.IsOpen();
	}

	public virtual IEnumerator HandleError() {
		if (!isHandling) {
			isHandling = true;
			requisitionAudio.clip = ErrorSound;
			requisitionAudio.Play();
			// The light is optional. The Unity object test skips it when it is unassigned.
			if (statusLight) {
				statusLight.SetClosing();
			}
			// The error light stays on for 1.25 s, while purchase feedback lasts 2 s.
			yield return new WaitForSeconds(1.25f);
			if (statusLight) {
				statusLight.SetInactive();
			}
			isHandling = false;
		}
	}

	public virtual IEnumerator HandlePurchase() {
		if (!isHandling) {
			isHandling = true;
			requisitionAudio.clip = PurchaseSound;
			requisitionAudio.Play();
			if (statusLight) {
				statusLight.SetActive();
			}
			yield return new WaitForSeconds(2f);
			if (statusLight) {
				statusLight.SetInactive();
			}
			isHandling = false;
		}
	}

	public virtual void Update() {
		if (counter >= countMax) {
			counter = 0;
			// Compares squared distance, so the limit is about 4.47 units. For example, an offset
			// of (3, 0, 4) gives 25, which is above 20, so the player counts as too far.
			isPlayerTooFar = (_transform.position - player.position).sqrMagnitude > 20;
		}
		counter += Time.deltaTime;
	}

	public virtual bool IsPlayerTooFar() {
		return isPlayerTooFar;
	}
}
