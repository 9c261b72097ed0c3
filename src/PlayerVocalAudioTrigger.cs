/*
 * Plays a vocal line or the SebDialogue clip once, remembered in game data. It fires when the
 * player's collider enters this trigger or, with TriggerIfNoticedByPlayer, when the player camera
 * is near and facing it. Collider callbacks and a roughly once-per-second Update poll all start
 * HandleTrigger. That coroutine checks PrerequisitePDK, waits for other speech to end, saves the
 * GUID + "_vocal" played flag, plays the audio and sets any follow-up player data keys.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class PlayerVocalAudioTrigger : MonoBehaviour
{
	[Tooltip("The initial vocal sound to trigger. Do not set SebDialogue if this is set!")]
	public PlayerVocalAudioType VocalSound;

	[Tooltip("A PDK to set after the vocal sound")]
	public string PostVocalSoundPDK;

	[Tooltip("A SebastianDialogue clip. Do not set a VocalSound if this is set!")]
	public AudioClip SebDialogue;

	[Tooltip("A PDK to set after seb's dialogue is done")]
	public string PostSebDialoguePDK;

	[Space(5f)]
	[Tooltip("Another vocal sound to trigger after a specified duration")]
	public PlayerVocalAudioType DelayedVocalSound;

	[Tooltip("How long to delay after the initial VocalSound before the DelayedVocalSound triggers")]
	public float DelayedDuration = 5f;

	[Tooltip("If a PDK is required for this to be triggered")]
	public string PrerequisitePDK;

	[Tooltip("Disable this trigger if this pdk is set")]
	public string DisablePDK;

	[Tooltip("If true, this will fire if the player appears to notice this rather than by trigger collider")]
	public bool TriggerIfNoticedByPlayer;

	public float TriggerDistance = 5.0f;

	private Transform _transform;

	private Collider playerCollider;

	private PlayerVocalAudio playerVocalAudio;

	private Transform playerCamera;

	private RoboticVoice roboticVoice;

	private GameDataSerializable gameDataSerializable;

	private GameDataManager gameDataManager;

	private Collider _collider;

	private bool played;

	private Transform player;

	private bool isHandlingTrigger;

	private float counter;

	private float counterMax = 1.01f;

	public PlayerVocalAudioTrigger()
	{
		DelayedVocalSound = PlayerVocalAudioType.None;
		DelayedDuration = 5f;
		TriggerDistance = 5f;
		counterMax = 1.01f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		// Requires an object tagged Player with a Collider and a PlayerManager; if there is none,
		// Awake throws.
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerCollider = (Collider)player.GetComponent(typeof(Collider));
		PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		playerCamera = (Transform)playerManager.GetPlayerCamera().transform.GetComponent(typeof(Transform));
		roboticVoice = playerManager.GetRoboticVoice();
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void Start()
	{
		// played is restored from game data under the object's GUID plus "_vocal", so a line
		// already heard does not repeat.
		played = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_vocal"), false);
		if (VocalSound != default(PlayerVocalAudioType) && VocalSound != PlayerVocalAudioType.None)
		{
			// Fails at scene start if the chosen VocalSound has no subtitle entry; None and the
			// default value are exempt.
			if (!playerVocalAudio.HasSubtitles(VocalSound.ToString()))
			{
				throw new UnityException(RuntimeServices.op_Addition("Missing subtitles for ", VocalSound));
			}
		}
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// Another object tagged Player is not enough; only the exact cached player collider
		// counts, and noticed-mode triggers ignore collisions entirely.
		if (!played && col.CompareTag("Player") && col == playerCollider && !TriggerIfNoticedByPlayer && IsEnabled())
		{
			StartCoroutine(HandleTrigger());
		}
	}

	public virtual float GetDistance()
	{
		Vector3 position = GetPosition();
		float num = Vector3.Distance(position, playerCamera.position);
		return num;
	}

	public virtual Vector3 GetPosition()
	{
		if (!_transform)
		{
			_transform = transform;
		}
		return _transform.position;
	}

	public virtual float Dot(Vector3 forward, Vector3 direction)
	{
		return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
	}

	public virtual bool IsInPlayerView()
	{
		Vector3 position = GetPosition();
		Vector3 val = position - playerCamera.position;
		Vector3 val2 = val.normalized;
		float num = Dot(val2, playerCamera.forward);
		// With two unit vectors the dot is the cosine of their angle, so 0.25 accepts targets
		// within about 75.5 degrees of the camera's forward axis: straight ahead gives 1.0, at
		// right angles 0.
		return num > 0.25f;
	}

	private bool IsEnabled()
	{
		int result;
		// An empty DisablePDK means the trigger is never disabled; otherwise it turns off once
		// HasPlayerDataValue reports that key.
		if (!string.IsNullOrEmpty(DisablePDK) && gameDataManager.HasPlayerDataValue(DisablePDK))
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result != 0;
	}

	private IEnumerator HandleTrigger()
	{
		// isHandlingTrigger stops overlapping runs when Update and the trigger callbacks both
		// start this coroutine before it finishes.
		if (!isHandlingTrigger)
		{
			isHandlingTrigger = true;
			bool doHandle = true;
			if (!string.IsNullOrEmpty(PrerequisitePDK) && !gameDataManager.HasPlayerDataValue(PrerequisitePDK))
			{
				doHandle = false;
			}
			if (doHandle)
			{
				if (!gameDataManager.GetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_vocal"), false))
				{
					// Waits frame by frame until no subtitle, speech or robotic answer is showing,
					// so this line does not talk over another.
					while (playerVocalAudio.IsShowingSubtitle() || playerVocalAudio.IsHandlingSpeech() || roboticVoice.IsShowingAnswer())
					{
						yield return null;
					}
					// The flag is saved before playback starts, so the line counts as heard even
					// if it is cut off.
					played = true;
					gameDataManager.SetData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_vocal"), played);
					// SebDialogue takes priority over VocalSound; PostSebDialoguePDK is set only
					// after the whole clip length has elapsed.
					if ((bool)SebDialogue)
					{
						playerVocalAudio.PlaySebastianDialogue(SebDialogue);
						yield return new WaitForSeconds(SebDialogue.length);
						if (!string.IsNullOrEmpty(PostSebDialoguePDK))
						{
							gameDataManager.SetPlayerData(PostSebDialoguePDK, true);
						}
					}
					else
					{
						playerVocalAudio.PlayVocalAudioType(VocalSound);
						// A negative DelayedDuration disables the follow-up line; the delayed
						// coroutine runs on its own and does not hold isHandlingTrigger.
						if (DelayedVocalSound != PlayerVocalAudioType.None && !(DelayedDuration < 0f))
						{
							StartCoroutine(HandleDelayedVocalSound());
						}
						if (!string.IsNullOrEmpty(PostVocalSoundPDK))
						{
							yield return new WaitForSeconds(2f);
							gameDataManager.SetPlayerData(PostVocalSoundPDK, true);
						}
					}
				}
			}
			isHandlingTrigger = false;
		}
	}

	public virtual void Update()
	{
		if (!played)
		{
			// Checks about once a second, on a random interval of 0.9 to 1.03 seconds, so many
			// triggers do not all check on the same frame.
			if (counter > counterMax)
			{
				counter = 0;
				counterMax = UnityEngine.Random.Range(0.9f, 1.03f);
				if (!TriggerIfNoticedByPlayer)
				{
					// Tests the player's pivot against the collider's axis-aligned bounds, which
					// catches a player who is already inside.
					if (_collider.bounds.Contains(player.position))
					{
						if (IsEnabled())
						{
							StartCoroutine(HandleTrigger());
						}
					}
				}
				else if (!(GetDistance() >= TriggerDistance) && IsInPlayerView() && IsEnabled())
				{
					// Noticed mode needs all three: the camera closer than TriggerDistance, the
					// target inside the view cone, and the trigger not disabled.
					StartCoroutine(HandleTrigger());
				}
			}
			counter += Time.deltaTime;
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		// Leaving the collider runs the same checks as entering, a second chance if the
		// prerequisite was met while inside.
		OnTriggerEnter(col);
	}

	public virtual IEnumerator HandleDelayedVocalSound()
	{
		yield return new WaitForSeconds(DelayedDuration);
		playerVocalAudio.PlayVocalAudioType(DelayedVocalSound);
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "PlayerVocalAudioTrigger.png", true);
	}

	public virtual void Main()
	{
	}
}
