/*
 * Makes an orb beep at random intervals while it is allowed to hover. On release or collision it
 * decides whether the orb may hover by testing whether its position lies inside the bounds of a
 * scene object named TriangulationDeviceZone. Awake caches the audio source, player feedback, orb
 * component and optional zone, and Start and OnCollisionEnter rely on those references. Outcomes
 * are recorded once each as player data flags for the worked, failed and wrong-level cases.
 */
using System;
using UnityEngine;

[Serializable]
public class TriangulationDevice : MonoBehaviour
{
	public AudioClip BeepSound;

	private Transform _transform;
	private GameDataManager gameDataManager;
	private FloatingOrb floatingOrb;
	private Collider triangulationDeviceZone;
	private bool levelHasTriangulationDeviceZone;
	private PlayerAttributesFeedback playerAttributesFeedback;
	private AudioSource triangulationAudio;
	/// <summary>
	/// Seconds counted since the last beep check, compared against beepCounterMax every frame.
	/// </summary>
	private float beepCounter;
	/// <summary>
	/// Threshold for the next beep check, redrawn after each check so the beeps are not evenly
	/// spaced.
	/// </summary>
	private float beepCounterMax = 2.65F;

	public void Awake ()
	{
		_transform = transform;
		Cullee myCullee = 
			(Cullee) _transform.GetComponent(typeof(Cullee));
		AudioManager audioManager = AudioManager.GetInstance();
		triangulationAudio = audioManager.AddAudioSource(_transform.gameObject, 
		                                                 LowPassFilterLayer.Default,
		                                                 "_triangulation", 
		                                                 myCullee
		);
		triangulationAudio.clip = BeepSound;
		triangulationAudio.volume = 0.55F;

		Transform player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		PlayerManager playerManager = 
			(PlayerManager) player.GetComponent(typeof(PlayerManager));

		gameDataManager = GameDataManager.GetInstance();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		floatingOrb = (FloatingOrb) _transform.GetComponent(typeof(FloatingOrb));

		// The zone is optional. Without it, levelHasTriangulationDeviceZone stays false and
		// triangulationDeviceZone stays null, so later code checks the flag before using the
		// collider.
		GameObject zone = GameObject.Find("TriangulationDeviceZone");
		if (zone) {
			triangulationDeviceZone = (Collider) zone.GetComponent(typeof(Collider));
			levelHasTriangulationDeviceZone = true;
		}
	}

	public void Update ()
	{
		if (beepCounter > beepCounterMax) {
			beepCounter = 0;
			// The next interval is drawn between 2.25 and 3.01 seconds. For example, a roll of 2.6
			// makes the next check fire once beepCounter passes 2.6.
			beepCounterMax = UnityEngine.Random.Range(2.25F, 3.01F);
			// A beep that is still playing is not restarted, but the interval is used up anyway,
			// so the next chance waits a full new interval.
			if (!triangulationAudio.isPlaying) {
				if (floatingOrb.GetAllowHover()) {
					triangulationAudio.Play();
				}
			}
		}
		beepCounter += Time.deltaTime;
	}

	public void Start ()
	{
		// At start, an already released orb is allowed to hover only when it is inside the zone.
		// Outside the zone, or on a level with no zone, hover is turned off.
		if (floatingOrb.WasReleased()) {
			if (levelHasTriangulationDeviceZone) {
				if (triangulationDeviceZone.bounds.Contains(_transform.position)) {
					if (!floatingOrb.GetAllowHover()) {
						floatingOrb.TriggerAllowHover(true);
						// The flag is written only when the key is absent, so the first success is
						// recorded and later successes change nothing.
						if (!gameDataManager.HasPlayerDataKey("triangulation_device_worked")) {
							gameDataManager.SetPlayerData("triangulation_device_worked", true);
						}
					}
				}
				else {
					floatingOrb.TriggerAllowHover(false);
				}
			}
			else {
				floatingOrb.TriggerAllowHover(false);
			}
		}
	}

	public void OnCollisionEnter (Collision col)
	{
		// Collisions are ignored while the player is passing out, passed out, dying or collapsing.
		if (!playerAttributesFeedback.IsPassedOut()
		    && !playerAttributesFeedback.IsPassingOut()
		    && !playerAttributesFeedback.IsDying()
		    && !playerAttributesFeedback.IsCollapsing()) {
			if (levelHasTriangulationDeviceZone) {
				if (floatingOrb.WasReleased()) {
					// Only a released orb that is not hovering and not yet allowed to hover is
					// evaluated, so further collisions after a success do nothing.
					if (!floatingOrb.IsHovering()) {
						if (!floatingOrb.GetAllowHover()) {
							if (triangulationDeviceZone.bounds.Contains(_transform.position)) {
								floatingOrb.TriggerAllowHover(true);
								if (!gameDataManager.HasPlayerDataKey("triangulation_device_worked")) {
									gameDataManager.SetPlayerData("triangulation_device_worked", true);
								}
							}
							else {
								if (!gameDataManager.HasPlayerDataKey("triangulation_device_failed")) {
									gameDataManager.SetPlayerData("triangulation_device_failed", true);
								}
							}
						}
					}
				}	
			}
			else {
				// With no zone on the level, a released orb that is not hovering records the
				// wrong-level flag once.
				if (floatingOrb.WasReleased() 
				    && !floatingOrb.IsHovering()
				    && !gameDataManager.HasPlayerDataKey("triangulation_device_wrong_level")) {
					gameDataManager.SetPlayerData("triangulation_device_wrong_level", true);
				}
			}
		}
	}
}
