/*
 * Recharges the player's helmet while the player stands inside this object's sphere collider,
 * drawing power from a battery cell and driving sounds, particles, a status light and helmet
 * console messages. Update calls HandlePlayerLocation every frame. That method re-checks the area,
 * the helmet and the optional activation key about once a second, and calls DoRecharge on the
 * helmet's power consumer while its power is below 99. It also sets playSound, which Update reads
 * on its own randomised tick to blink the light and swap the recharge and idle loops. The two
 * message coroutines share flags, so the finish sequence waits for any message already showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;
using System.Text;
using UnityScript.Lang;
/**
 * BatteryRechargeArea
 **/
[System.Serializable]
public class BatteryRechargeArea : MonoBehaviour {

	#region Variables
	//Public

	
	/**
	 * If provided, this PDK is required for this recharger to work
	 **/
	[Tooltip("If provided, this PDK is required for this recharger to work")]
	public string ActivePDK;
	/// <summary>
	/// Energy source drained by DoRecharge; when left unassigned, Awake looks for an object named
	/// BatteryPack1 and takes its BatteryCells component.
	/// </summary>
	public BatteryCells BatteryCell;
	
	public AudioClip RechargeSound;
	public float RechargeSoundPitch = 1.4f;
	
	public AudioClip RechargeCompleteSound;
	
	public DoorStatusLight StatusLight;
	
	public AudioClip IdleSound;
	public float IdleSoundPitch = 0.8f;
	public float IdleSoundVolume = 0.25f;
	
	public ParticleSystem RechargeParticles;
	
	public bool DoDebug;
	
	
	//Private
	//Components
	private Transform _transform;
	private AudioSource rechargeAudio;
	private AudioSource idleAudio;
	private AudioSource completeAudio;
	
	private Transform player;
	private PlayerInventory playerInventory;
	private PlayerHelmet playerHelmet;
	
	private GameDataManager gameDataManager;

	private Dictionary<Cullee, PowerConsumerRecharge> powerConsumerMap = new Dictionary<Cullee, PowerConsumerRecharge>();
	private CullingManager cullingManager;

	private SphereCollider _rechargeArea;
	
	//Values
	private bool hasActivePDK = false;
	private bool playSound = false;
	private bool inBounds = false;
	private bool showStatusLight;
	private float counter;
	private float counterMax = 0.65f;
	/// <summary>
	/// True while a ShowRechargeMessage coroutine runs, so HandlePlayerLocation does not stack
	/// progress messages and ShowFinishRecharging can wait for it to end.
	/// </summary>
	private bool isShowingRechargeMessage;
	/// <summary>
	/// True for the whole finish sequence; meanwhile Update leaves the status light alone and
	/// HandlePlayerLocation starts no second sequence.
	/// </summary>
	private bool isShowingFinishRecharging;
	private float playerCounter;
	private bool doRechargePlayerInventory;
	private Collider gizmosCollider;
	#endregion
	#region Methods
	
	public virtual void Awake () {
		_transform = transform;
		_rechargeArea = (SphereCollider)_transform.GetComponent(typeof(SphereCollider));

		gameDataManager = GameDataManager.GetInstance();

		AudioManager audioManager = AudioManager.GetInstance();
		
		rechargeAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_recharge");
		rechargeAudio.loop = true;
		rechargeAudio.clip = RechargeSound;
		rechargeAudio.pitch = RechargeSoundPitch;
		rechargeAudio.minDistance = 0.5f;
		rechargeAudio.maxDistance = 15f;
		rechargeAudio.priority = 6;
		rechargeAudio.dopplerLevel = 0;
	
		completeAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_complete");
		completeAudio.loop = false;
		completeAudio.clip = RechargeCompleteSound;
		completeAudio.pitch = RechargeSoundPitch;
		completeAudio.minDistance = 0.5f;
		completeAudio.maxDistance = 15f;
		completeAudio.priority = 6;
		completeAudio.dopplerLevel = 0;
		
		idleAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_idle");
		idleAudio.loop = true;
		idleAudio.clip = IdleSound;
		idleAudio.pitch = IdleSoundPitch;
		idleAudio.minDistance = 0.5f;
		idleAudio.maxDistance = 15f;
		idleAudio.priority = 6;
		idleAudio.dopplerLevel = 0;
		idleAudio.volume = IdleSoundVolume;
	
		
		if(!string.IsNullOrEmpty(ActivePDK))
			hasActivePDK = true;
		
		// Randomises the tick length between 0.61 and 0.71 seconds; with 0.65 the status light
		// flips every 0.65 seconds, so a full blink takes 1.3 seconds.
		counterMax = UnityEngine.Random.Range(0.61f, 0.71f);
		
		if(!BatteryCell) {
			GameObject batteryGO = (GameObject)GameObject.Find("BatteryPack1");
			if(batteryGO) {
				BatteryCell = (BatteryCells)batteryGO.GetComponent(typeof(BatteryCells));
			}
		}

		player = ((GameObject)GameObject.FindWithTag("Player")).GetComponent<Transform>();
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerInventory = playerManager.GetPlayerInventory();
		playerHelmet = playerManager.GetPlayerHelmet();
		
	} 
	
	public virtual void Start () {

		if(RechargeParticles) {
			RechargeParticles.enableEmission = false;
			RechargeParticles.Stop();
		}
		
	}
	
	public virtual void CheckForCullingManager() {
		if(!cullingManager) {
			cullingManager = (CullingManager)GameObject.Find("CullingManager")
				.GetComponent(typeof(CullingManager));
		}
	}
	
	public virtual void Update () {
		HandlePlayerLocation(Time.deltaTime);
	
	
		if(counter > counterMax) {
			counter = 0;
			
			if(playSound == true) {
				if(StatusLight) {
					// While recharging, alternates the light between waiting and inactive on each
					// tick, unless the finish sequence currently owns the light.
					if(!isShowingFinishRecharging) {
						if(showStatusLight) {
							
							StatusLight.SetWaiting();
						} else {
							
							StatusLight.SetInactive();
						}
						
						showStatusLight = !showStatusLight;
					}
				}
				
				if(!rechargeAudio.isPlaying) {
					rechargeAudio.loop = true;
					rechargeAudio.clip = RechargeSound;
					rechargeAudio.pitch = RechargeSoundPitch;
					rechargeAudio.minDistance = 1.5f;
					rechargeAudio.Play();
				}
				
				
			} else {
				
				if(StatusLight) {
					if(!isShowingFinishRecharging) {
						StatusLight.SetInactive();
					}
				}
				
				if(rechargeAudio.isPlaying)
					rechargeAudio.Stop();
			}
			
			
		
		
			// After each tick exactly one loop plays: idle stops while the recharge sound plays
			// and resumes once it stops.
			if(rechargeAudio.isPlaying) {
				if(idleAudio.isPlaying) idleAudio.Stop();
			} else {
				if(!idleAudio.isPlaying) idleAudio.Play();
			}
		}
		
		counter += Time.deltaTime;
	
	}
	
	public virtual IEnumerator ShowRechargeMessage(string txt) {
		isShowingRechargeMessage = true;
		
		Debug.Log("BatteryRechargeArea: showing recharge message - " + txt, _transform.gameObject);
		
		ConsoleText ct = new ConsoleText(
			txt,
			"battery_recharge_area",
			ConsoleTextSound.None
		);

		yield return StartCoroutine(playerHelmet.SetLeftConsoleText(ct, 2.75f));
		
		isShowingRechargeMessage = false;
		
	}
	
	public virtual IEnumerator ShowFinishRecharging() {
		isShowingFinishRecharging = true;
		
		while(isShowingRechargeMessage) yield return null;
		
		
		yield return null;

		
		if(RechargeParticles) {
			RechargeParticles.enableEmission = false;
			RechargeParticles.Stop();
		}

		StartCoroutine(ShowRechargeMessage("Your helmet is fully charged"));

		completeAudio.Play();
		
		if(StatusLight)
			StatusLight.SetActive();
		
		yield return new WaitForSeconds(1.5f);
		
		if(StatusLight)
			StatusLight.SetInactive();
		
		isShowingFinishRecharging = false;
		
	}
	
	public virtual void DoRecharge(PowerConsumer powerConsumer) {

		if(RechargeParticles) {
			RechargeParticles.enableEmission = true;
			if(!RechargeParticles.isPlaying) RechargeParticles.Play();
		}
		
		
		// Takes the consumer's per-second rate from the battery cell and adds the same amount to
		// the consumer; since HandlePlayerLocation calls this about once a second, the rate is
		// applied per check.
		BatteryCell.GetPower(powerConsumer.RechargePowerRatePerSecond);
		powerConsumer.RechargePerSecond(powerConsumer.RechargePowerRatePerSecond);
		
		if(powerConsumer.GetInventoryItem() != null
		   && powerConsumer.GetInventoryItem().IsHelmet()) {
			
			// For a helmet item, each call also adds 12.7 to the item's and the worn helmet's
			// filter capacity and grants a further 400 recharge; three calls raise filter capacity
			// by 38.1.
			powerConsumer.GetInventoryItem().IncreaseHelmetFilterCapacity(12.7f);
			
			float f = playerHelmet.GetFilterCapacity() + 12.7f;
			playerHelmet.SetFilterCapacity(f);
			
			powerConsumer.RechargePerSecond(400f);
			
		}
		
		powerConsumer.UpdatePowerMeter();
		
	}
	
	private bool IsPlayerInArea() {

		// Tests against the sphere collider's axis-aligned bounds box, so a point in a box corner
		// outside the sphere still counts as inside.
		return _rechargeArea.bounds.Contains(player.position);
	}
	
	public virtual void HandlePlayerLocation (float deltaTime) {
		
		// With a 1.02 second threshold, the check below runs roughly once per second regardless of
		// frame rate.
		if(playerCounter > 1.02f) {
			playerCounter = 0;
			
			if(IsPlayerInArea() && playerHelmet.HasHelmet() == true) {
				doRechargePlayerInventory = true;
				
			} else {
				doRechargePlayerInventory = false;
				
			}
			
			
			// When an activation key is set and player data lacks it, recharging is blocked and
			// the light shows waiting.
			if(hasActivePDK) {
				bool hasActivation = gameDataManager.HasPlayerDataValue(ActivePDK);
				
				if(hasActivation == false) {
					doRechargePlayerInventory = false;
				}
				
				if(!doRechargePlayerInventory) {
					if(StatusLight)
						StatusLight.SetWaiting();
				}
			}
			
			if(doRechargePlayerInventory) {
				
				// sum counts inventory items and ct counts consumers recharged in this pass; the
				// helmet is the only candidate and qualifies while its remaining power is below
				// 99.
				int sum = 0, ct = 0;
				
				foreach(InventoryItem invItem in playerInventory.GetInventoryItems()) {
					sum++;
				}


				if(playerHelmet.HasHelmet() && !(playerHelmet.GetHelmetPowerConsumer().GetRemainingPower() >= 99f)) {
					DoRecharge(playerHelmet.GetHelmetPowerConsumer());
					ct++;
				}
						
						
				// An empty inventory or a helmet at 99 or more starts the finish sequence;
				// otherwise sound turns on and a progress message appears if none is showing.
				if(sum == 0 || ct == 0) {
					playSound = false;
					if(!isShowingFinishRecharging)
						StartCoroutine(ShowFinishRecharging());
				} else {
					if(ct > 0) {
						playSound = true;
						if(!isShowingRechargeMessage) {
							StringBuilder sb = new StringBuilder();
							sb.Append("Recharging helmet...");
							StartCoroutine(ShowRechargeMessage(sb.ToString()));
						}
					}
				}
				
				
			} else {
				playSound = false;
				
				if(RechargeParticles) {
					if(RechargeParticles.isPlaying)
						RechargeParticles.Stop();
				}
			}
		}
		
		
		playerCounter += deltaTime;
		
	}
	
	public virtual void OnDrawGizmos() {
		Gizmos.color = Color.yellow;
		Color gzC = Gizmos.color;
		gzC.a = 0.4f;
		Gizmos.color = gzC;
			
		if(!gizmosCollider)
			gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));
		
		if(gizmosCollider)
			Gizmos.DrawWireCube(this.transform.position, new Vector3(gizmosCollider.bounds.extents.x*2, gizmosCollider.bounds.extents.y*2, gizmosCollider.bounds.extents.z*2));
	}


	#endregion
	#region Main
	public virtual void Main () {}
	#endregion
}
