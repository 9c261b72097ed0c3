/*
 * Plays impact, drop and handling sounds for a physics prop, and keeps its pose, release time and
 * default layer in GameDataManager under keys built from the object's GUID. Awake collects
 * components, falls back to clips loaded from Resources, creates the AudioSource through
 * AudioManager and makes the object's colliders ignore one another. Start restores a saved pose
 * and culling area, then starts WaitToSettle. OnCollisionEnter saves the pose after a delay,
 * alerts nearby critters and companion bots, and picks a clip from the other collider's material
 * name. Player code calls PickedUp, Released, HandleThrow and Handle, whose fade coroutines share
 * the isBusy, handlePlaying and handleStopping flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityScript.Lang;
using Object = UnityEngine.Object;

[System.Serializable]
public class RigidbodyAudio : MonoBehaviour
{
	public AudioClip[] CollideSound;

	public AudioClip[] DropSound;

	public AudioClip[] PlayerHandleSound;

	public AudioClip[] HollowMetalSound;

	[Tooltip("If the collide, drop, handle volumes should not be computed based on the size of the object, then set an approximate volume to use. A value of 0.0 or less means don't use this.")]
	public float ApproximateVolume = -1f;

	public bool RaiseOnStart = true;

	[Tooltip("When dropped, attempt to orient the object a certain way")]
	public Vector3 OnDropLocalRotation = Vector3.zero;

	[Tooltip("A one time PDK to set if this object is picked up for viewing in the Player Examine Screen")]
	public string OnExaminePDK;

	[Tooltip("A one time PDK to set if this object is released")]
	public string OnReleasePDK;

	[Tooltip("A one-time phrase to say when the player picks up an object. Do not set OnExamineSebDialogue if this is set!")]
	public PlayerVocalAudioType OnExaminePlayerVocalAudio;

	[Tooltip("A one-time SebastianDialogue to play when the player picks up an object. Do not set OnExaminePlayerVocalAudio if this is set!")]
	public AudioClip OnExamineSebDialogue;

	[Tooltip("A modifier to make the object be held closer or farther away when in the examine screen")]
	public float ExamineDistanceModifier = 1f;

	[Tooltip("Radius to use when notifying intersted objects of this collision")]
	public float SetHeardThisRadius = 15f;

	[Space(5f)]
	[Tooltip("If true, this object can be thrown with force. Otherwise, it will just be carried with the right trigger")]
	public bool Throwable;

	[Tooltip("Modify the throw force, between 0.0 (which means no throw) and 1.0")]
	public float ThrowForceModifier = 1f;

	[Tooltip("Determines whether or not throwing should add torque as it flies or not")]
	public bool ThrowWithTorque = true;

	/// <summary>
	/// Key for a one-time examine line, built in Awake from the GameDataSerializable GUID plus a
	/// fixed suffix; stays null when no vocal type is set.
	/// </summary>
	private string onExaminePlayerVocalAudioPDK;

	public bool DoDebug;

	/// <summary>
	/// Set in Awake only if the inspector array holds at least one non-null clip with positive
	/// length; otherwise the array is replaced by clips loaded from Resources.
	/// </summary>
	private bool hasCollideSound;

	private bool hasDropSound;

	private bool hasPlayerHandleSound;

	private Cullee cullee;

	private LayerMask AudibleLayerMask = 512;

	private string[] AudibleCollisionTags = new string[6]
	{
		"SecurityBot",
		"HoodBeetle",
		"HornedBeetle",
		"SandBeetle",
		"WingedBeetle",
		"LowPolySpider1"
	};

	private Transform _transform;

	private Rigidbody _rigidbody;

	private bool isPickedUp;

	private AudioSource rigidbodyAudio;

	private CullingManager cullingManager;

	private GameDataManager gameDataManager;

	private GameDataSerializable gameDataSerializable;

	private bool initialized;

	/// <summary>
	/// Twice the AudioSource's original minDistance, captured once in Awake so that later changes
	/// (such as the 5 set on a throw hit) can be undone on each normal play.
	/// </summary>
	private float rigidbodyAudioMinDistance;

	private float rigidbodyAudioPitch;

	private RigidbodyHealth rigidbodyHealth;

	private bool hasRigidbodyHealth;

	private Health health;

	private Renderer _renderer;

	private float objectSize;

	private string onExamineSebDialoguePDK;

	private bool wasThrown;

	private int defaultLayer;

	private bool isOnNav;

	/// <summary>
	/// Seconds since the last fall-out-of-world check in Update; the check fires when this reaches
	/// maxPositionCounter.
	/// </summary>
	private float positionCounter;

	private float maxPositionCounter = 10f;

	private bool ignoreCullingPositionRotation;

	/// <summary>
	/// True for 0.25 s after CheckThrowCollision snaps a thrown object to a hit, which blocks
	/// OnCollisionEnter from playing a second impact sound.
	/// </summary>
	private bool handlingThrow;

	private RaycastHit[] throwHits = new RaycastHit[3];

	private bool waitingToSettle;

	private Collider[] colliders;

	private float playCounter;

	private bool isBusy;

	private bool handlePlaying;

	private bool handleStopping;

	private float releasedTime;

	private bool isOrientingDrop;

	private OutdoorStorm outdoorStorm;

	private bool sendingAudibleCollision;

	private bool isSavingPositionAndRotation;

	/// <summary>
	/// Cleared by any collision enter or exit, and set again one second after an audible-collision
	/// alert finishes.
	/// </summary>
	private bool isResting = true;

	private bool settled;

	private bool mute;

	/// <summary>
	/// Time.time of the last PlayCollisionAudio call; -1 means no sound yet, which lets the 1.25 s
	/// cooldown in OnCollisionEnter pass.
	/// </summary>
	private float lastAudioTime = -1f;

	/// <summary>
	/// Awake throws if an examine vocal or dialogue is set without a GameDataSerializable, and it
	/// requires a Renderer on this object or a child, because objectSize comes from its bounds.
	/// </summary>
	public virtual void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)GetComponent(typeof(Rigidbody));
		_renderer = (Renderer)GetComponent(typeof(Renderer));
		rigidbodyHealth = (RigidbodyHealth)GetComponent(typeof(RigidbodyHealth));
		hasRigidbodyHealth = rigidbodyHealth != null;
		gameDataSerializable = (GameDataSerializable)GetComponent(typeof(GameDataSerializable));
		if (OnExaminePlayerVocalAudio != 0)
		{
			if (!gameDataSerializable)
			{
				throw new UnityException("A GameDataSerializable instance is required to use PlayerVocalAudioType");
			}
			onExaminePlayerVocalAudioPDK = RuntimeServices.op_Addition(gameDataSerializable.GUID, "_player_vocal");
		}
		if ((bool)OnExamineSebDialogue)
		{
			if (!gameDataSerializable)
			{
				throw new UnityException("A GameDataSerializable instance is required to use OnExamineSebDialogue");
			}
			onExamineSebDialoguePDK = RuntimeServices.op_Addition(gameDataSerializable.GUID, "_seb_dialogue");
		}
		if (!_renderer)
		{
			_renderer = (Renderer)GetComponentInChildren(typeof(Renderer));
		}
		objectSize = _renderer.bounds.size.magnitude;
		health = (Health)GetComponent(typeof(Health));
		// A clip counts only if it is non-null and longer than zero; one such clip is enough to
		// keep the inspector array as is.
		if (CollideSound != null && CollideSound.Length > 0)
		{
			int num = 0;
			AudioClip[] collideSound = CollideSound;
			int num2 = collideSound.Length;
			while (num < num2)
			{
				if ((bool)collideSound[num] && !(collideSound[num].length <= 0f))
				{
					hasCollideSound = true;
				}
				num++;
			}
		}
		if (DropSound != null && DropSound.Length > 0)
		{
			int num3 = 0;
			AudioClip[] dropSound = DropSound;
			int num4 = dropSound.Length;
			while (num3 < num4)
			{
				if ((bool)dropSound[num3] && !(dropSound[num3].length <= 0f))
				{
					hasDropSound = true;
				}
				num3++;
			}
		}
		if (PlayerHandleSound != null && PlayerHandleSound.Length > 0)
		{
			int num5 = 0;
			AudioClip[] playerHandleSound = PlayerHandleSound;
			int num6 = playerHandleSound.Length;
			while (num5 < num6)
			{
				if ((bool)playerHandleSound[num5] && !(playerHandleSound[num5].length <= 0f))
				{
					hasPlayerHandleSound = true;
				}
				num5++;
			}
		}
		if (!hasCollideSound)
		{
			// Loads clips from Audio/MiscAudio/RigidbodyAudio whose names start with the given
			// prefix; LoadAudioClipsByFilenameFilter throws when that folder has no clips at all.
			CollideSound = LoadAudioClipsByFilenameFilter("RigidbodyAudio", "Collide");
		}
		if (!hasDropSound)
		{
			DropSound = LoadAudioClipsByFilenameFilter("RigidbodyAudio", "Drop");
		}
		if (!hasPlayerHandleSound)
		{
			PlayerHandleSound = LoadAudioClipsByFilenameFilter("RigidbodyAudio", "PlayerHandle");
		}
		Cullee cullee = (Cullee)GetComponent(typeof(Cullee));
		AudioManager instance = AudioManager.GetInstance();
		rigidbodyAudio = instance.AddAudioSource(base.gameObject, LowPassFilterLayer.Default, "_rigidbodyaudio", cullee);
		rigidbodyAudio.priority = 100;
		// Stored before any play changes minDistance or pitch, so PlayCollisionAudio can reset
		// them each time.
		rigidbodyAudioMinDistance = rigidbodyAudio.minDistance * 2f;
		rigidbodyAudioPitch = rigidbodyAudio.pitch;
		cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
		gameDataManager = GameDataManager.GetInstance();
		List<Collider> list = new List<Collider>();
		Component[] components = GetComponents(typeof(Collider));
		int num7 = 0;
		int num8 = components.Length;
		while (num7 < num8)
		{
			list.Add((Collider)components[num7]);
			num7++;
		}
		// GetComponentsInChildren also returns this object's own colliders, so those appear twice
		// in the list; the pair loop below compares references, so no collider is paired with
		// itself.
		Collider[] componentsInChildren = GetComponentsInChildren<Collider>();
		if (componentsInChildren != null && componentsInChildren.Length > 0)
		{
			int num9 = 0;
			int num10 = componentsInChildren.Length;
			while (num9 < num10)
			{
				list.Add(componentsInChildren[num9]);
				num9++;
			}
		}
		colliders = list.ToArray();
		// Colliders without a material get the default one, since PlayCollisionAudio on other
		// objects reads sharedMaterial names to choose a sound.
		PhysicMaterial physicMaterial = Resources.Load("PhysicsMaterial/Default") as PhysicMaterial;
		int num11 = 0;
		Collider[] array = colliders;
		int num12 = array.Length;
		while (num11 < num12)
		{
			if (!array[num11].material)
			{
				array[num11].material = physicMaterial;
			}
			int num13 = 0;
			Collider[] array2 = colliders;
			int num14 = array2.Length;
			while (num13 < num14)
			{
				if (array[num11] != array2[num13])
				{
					// Each pair of this object's colliders ignores each other, so the parts of a
					// compound prop do not push against one another or raise collision events
					// among themselves.
					Physics.IgnoreCollision(array[num11], array2[num13]);
				}
				num13++;
			}
			num11++;
		}
		// The first out-of-world check lands somewhere between about 9.5 and 10.5 s, so props
		// created together do not all check on the same frame.
		maxPositionCounter = UnityEngine.Random.Range(9.501f, 10.501f);
		LoadOutdoorStorm();
		// Subscribes so that manager and storm references can be fetched again after a scene load;
		// OnDestroy and Death or ExitGame loads remove the handler.
		SceneManager.sceneLoaded += OnSceneLoaded;
		initialized = true;
	}

	public virtual string GetOnExaminePlayerVocalAudioPDK()
	{
		return onExaminePlayerVocalAudioPDK;
	}

	public virtual string GetOnExamineSebDialoguePDK()
	{
		return onExamineSebDialoguePDK;
	}

	/// <summary>
	/// Returns every AudioClip in the folder whose name starts with the given text, keeping load
	/// order; an empty result is allowed, but an empty folder throws.
	/// </summary>
	public virtual AudioClip[] LoadAudioClipsByFilenameFilter(string directoryName, string name)
	{
		List<AudioClip> list = new List<AudioClip>();
		object[] array = Resources.LoadAll(RuntimeServices.op_Addition("Audio/MiscAudio/", directoryName), typeof(AudioClip));
		if (array == null || array.Length == 0)
		{
			throw new UnityException(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("No AudioClips loaded for ", directoryName), "/"), name));
		}
		int num = 0;
		object[] array2 = array;
		int num2 = array2.Length;
		while (num < num2)
		{
			object obj = array2[num];
			if (!(obj is AudioClip))
			{
				obj = RuntimeServices.Coerce(obj, typeof(AudioClip));
			}
			if (((Object)(AudioClip)obj).name.StartsWith(name))
			{
				List<AudioClip> list2 = list;
				object obj2 = array2[num];
				if (!(obj2 is AudioClip))
				{
					obj2 = RuntimeServices.Coerce(obj2, typeof(AudioClip));
				}
				list2.Add((AudioClip)obj2);
			}
			num++;
		}
		return list.ToArray();
	}

	/// <summary>
	/// The storm reference stays null when no object is tagged OutdoorStorm, and Released then
	/// skips the wind push.
	/// </summary>
	public virtual void LoadOutdoorStorm()
	{
		GameObject gameObject = GameObject.FindWithTag("OutdoorStorm");
		if ((bool)gameObject)
		{
			outdoorStorm = (OutdoorStorm)gameObject.GetComponent(typeof(OutdoorStorm));
		}
	}

	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}

	/// <summary>
	/// Every 5 to 10 seconds, an object whose y is below -100 is removed through GameDataManager;
	/// the counter resets whether or not it was removed.
	/// </summary>
	public virtual void Update()
	{
		if (positionCounter >= maxPositionCounter)
		{
			maxPositionCounter = UnityEngine.Random.Range(5f, 10f);
			if (!(transform.position.y >= -100f))
			{
				gameDataManager.RemoveFromGame(base.gameObject);
			}
			positionCounter = 0;
		}
		positionCounter += Time.deltaTime;
	}

	public virtual void SetIgnoreCullingPositionRotation()
	{
		ignoreCullingPositionRotation = true;
	}

	/// <summary>
	/// Freezing stores a per-object player-data flag "freeze_" plus the GUID and saves the current
	/// pose; Start then reads the flag through IsFrozen to restore the object as kinematic.
	/// </summary>
	public virtual void Freeze()
	{
		string text = RuntimeServices.op_Addition("freeze_", gameDataManager.GetGUID(base.gameObject));
		gameDataManager.SetPlayerData(text, true);
		gameDataManager.SetPositionAndEulerAngles(_transform, false);
	}

	public virtual bool IsFrozen()
	{
		string text = RuntimeServices.op_Addition("freeze_", gameDataManager.GetGUID(base.gameObject));
		return gameDataManager.GetPlayerData(text, false);
	}

	/// <summary>
	/// Looks for the Cullee on this object first, then on the IdentifyParent's Parent, and throws
	/// if neither has one, because position restore and WaitSetPosition rely on it.
	/// </summary>
	public virtual void Start()
	{
		cullee = (Cullee)GetComponent(typeof(Cullee));
		if (!cullee)
		{
			IdentifyParent identifyParent = (IdentifyParent)GetComponent(typeof(IdentifyParent));
			if ((bool)identifyParent)
			{
				cullee = (Cullee)((Component)identifyParent.Parent).GetComponent(typeof(Transform)).GetComponent(typeof(Cullee));
			}
		}
		if (!cullee)
		{
			throw new UnityException("Cullee not found for RigidbodyAudio!");
		}
		// Restores the persisted release time, defaulting to the field's current value when
		// nothing has been saved.
		releasedTime = gameDataManager.GetData(RuntimeServices.op_Addition(gameDataManager.GetGUID(base.gameObject), "_released_time"), releasedTime);
		if (!ignoreCullingPositionRotation)
		{
			string gUID = gameDataManager.GetGUID(base.gameObject);
			if (gameDataManager.HasPosition(gUID))
			{
				// Objects with RigidbodyHealth are never made kinematic here, even when frozen.
				if (IsFrozen() && !hasRigidbodyHealth)
				{
					Debug.Log((object)RuntimeServices.op_Addition(RuntimeServices.op_Addition("RigidbodyAudio: setting ", ((Object)_transform).name), " isKinematic"));
					_rigidbody.isKinematic = true;
				}
				_transform.eulerAngles = gameDataManager.GetEulerAnglesByGUID(gUID);
				// Rotation is applied at once, but position is applied 0.15 s later by
				// WaitSetPosition.
				StartCoroutine(WaitSetPosition());
				int num = 0;
				// Assigns the first culling area in the manager's sorted order whose bounds
				// contain the cullee's runtime position; if none contains it, the cullee keeps its
				// current area.
				CullingArea[] sortedCullingAreas = cullingManager.GetSortedCullingAreas();
				int num2 = sortedCullingAreas.Length;
				while (num < num2)
				{
					if (sortedCullingAreas[num].IsInBounds(cullee.GetRuntimePosition()))
					{
						cullee.SetCullingArea(sortedCullingAreas[num]);
						break;
					}
					num++;
				}
			}
		}
		if (!waitingToSettle)
		{
			StartCoroutine(WaitToSettle());
		}
		GetDefaultLayer();
	}

	/// <summary>
	/// The first call saves the object's current layer under GUID + "_default_layer", and later
	/// calls return that saved value, so a layer changed at runtime does not replace it.
	/// </summary>
	public virtual int GetDefaultLayer()
	{
		if (gameDataManager.GetData(RuntimeServices.op_Addition(gameDataManager.GetGUID(base.gameObject), "_default_layer"), -1) == -1)
		{
			gameDataManager.SetData(RuntimeServices.op_Addition(gameDataManager.GetGUID(base.gameObject), "_default_layer"), base.gameObject.layer);
		}
		return (int)gameDataManager.GetData(RuntimeServices.op_Addition(gameDataManager.GetGUID(base.gameObject), "_default_layer"), -1);
	}

	/// <summary>
	/// After 0.15 s, moves the saved position onto the parent instead of the object when the object
	/// has a parent and the cullee has an enemy critter, so the critter root moves as one.
	/// </summary>
	public virtual IEnumerator WaitSetPosition()
	{
		string guid = gameDataManager.GetGUID(base.gameObject);
		yield return new WaitForSeconds(0.15f);
		Transform positionTransform = _transform;
		if ((bool)_transform.parent && (bool)cullee && (bool)cullee.GetEnemyCritterOnNavMesh())
		{
			positionTransform = _transform.parent;
		}
		// Objects with RigidbodyHealth keep their scene position; every other object gets the
		// saved one, lifted 0.15 upward when RaiseOnStart is set and no critter is attached.
		if (!hasRigidbodyHealth)
		{
			if (RaiseOnStart)
			{
				if ((bool)cullee && !cullee.GetEnemyCritterOnNavMesh())
				{
					positionTransform.position = gameDataManager.GetPositionByGUID(guid) + Vector3.up * 0.15f;
				}
				else
				{
					positionTransform.position = gameDataManager.GetPositionByGUID(guid);
				}
			}
			else
			{
				positionTransform.position = gameDataManager.GetPositionByGUID(guid);
			}
		}
		// If the restored position is below -100, the object is moved to a randomly chosen object
		// tagged SpawnPoint.
		if (!(positionTransform.position.y >= -100f))
		{
			GameObject[] array = GameObject.FindGameObjectsWithTag("SpawnPoint");
			Transform transform = array[UnityEngine.Random.Range(0, array.Length)].transform;
			_transform.position = transform.position;
		}
	}

	public virtual Rigidbody GetRigidbody()
	{
		return _rigidbody;
	}

	/// <summary>
	/// Continuous dynamic detection helps a fast throw register hits; WaitToSettle sets detection
	/// back to Discrete after the next settle window.
	/// </summary>
	public virtual void PrepareThrow()
	{
		_rigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
	}

	/// <summary>
	/// Marks the object thrown, starts the drop orientation unless it is already running,
	/// optionally tracks the flight for a hit, and saves the release time.
	/// </summary>
	public virtual void HandleThrow(bool checkThrowCollision)
	{
		RigidbodyAudio rigidbodyAudio = this;
		wasThrown = true;
		if (OnDropLocalRotation != Vector3.zero && !isOrientingDrop)
		{
			StartCoroutine(OrientDrop());
		}
		if (checkThrowCollision)
		{
			StartCoroutine(rigidbodyAudio.CheckThrowCollision());
		}
		releasedTime = Time.time;
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataManager.GetGUID(base.gameObject), "_released_time"), releasedTime);
	}

	public virtual IEnumerator HandleCheckThrow()
	{
		yield return new WaitForSeconds(0.25f);
		handlingThrow = false;
	}

	public virtual bool WasThrown()
	{
		return wasThrown;
	}

	/// <summary>
	/// Each frame, casts a ray from last frame's position toward the current one, twice as long as
	/// that step, and ignores the listed utility and player layers. At the first hit on another
	/// transform, it stops the body at the hit point, plays a low-pitched collide clip and ends;
	/// until then it keeps running every frame.
	/// </summary>
	private IEnumerator CheckThrowCollision()
	{
		Vector3 lastPosition = Vector3.zero;
		int layerMask = ~(1 << LayerMask.NameToLayer("Ignore Raycast") | 1 << LayerMask.NameToLayer("Invisible") | 1 << LayerMask.NameToLayer("CullingLayer") | 1 << LayerMask.NameToLayer("BlockDatagraph") | 1 << LayerMask.NameToLayer("IgnorePickUp") | 1 << LayerMask.NameToLayer("PlayerLayer") | 1 << LayerMask.NameToLayer("ExamineLayer") | 1 << LayerMask.NameToLayer("PlayerAudioLayer") | 1 << LayerMask.NameToLayer("InventoryLayer") | 1 << LayerMask.NameToLayer("HiddenWall") | 1 << LayerMask.NameToLayer("InteractIgnorePickUp"));
		bool found = default(bool);
		while (!found)
		{
			Vector3 direction = _transform.position - lastPosition;
			Ray ray = new Ray(lastPosition, direction);
			// On the first frame lastPosition is still zero, so no ray is cast; it is only a
			// starting point.
			if (lastPosition != Vector3.zero)
			{
				int num = Physics.RaycastNonAlloc(ray, throwHits, direction.magnitude * 2f, layerMask);
				int i = 0;
				while (i < num)
				{
					RaycastHit hit = throwHits[i];
					if (hit.transform != _transform)
					{
						handlingThrow = true;
						if (_rigidbody.isKinematic)
						{
							_rigidbody.isKinematic = false;
							_rigidbody.useGravity = true;
						}
						_rigidbody.velocity = Vector3.zero;
						_transform.position = hit.point;
						rigidbodyAudio.clip = CollideSound[UnityEngine.Random.Range(0, CollideSound.Length)];
						rigidbodyAudio.volume = GetRandomVolume();
						// The fixed 0.75 pitch and minDistance of 5 stay set until the next normal
						// play resets them from the cached values.
						rigidbodyAudio.pitch = 0.75f;
						rigidbodyAudio.minDistance = 5f;
						rigidbodyAudio.loop = false;
						rigidbodyAudio.Play();
						StartCoroutine(HandleCheckThrow());
						found = true;
						break;
					}
					i++;
				}
			}
			lastPosition = _transform.position;
			yield return null;
		}
	}

	/// <summary>
	/// With ApproximateVolume above zero, the result is that value scaled by 0.85 to 1; for example
	/// 0.5 gives 0.425 to 0.5, with no clamp. Otherwise it scales inversely with the renderer's
	/// diagonal and is clamped to 0.2 to 0.8: size 2 gives about 0.37 to 0.43, size 0.5 clamps to
	/// 0.8, and size 10 clamps to 0.2.
	/// </summary>
	public virtual float GetRandomVolume()
	{
		float result;
		if (ApproximateVolume > 0f)
		{
			result = ApproximateVolume * UnityEngine.Random.Range(0.85f, 1f);
		}
		else
		{
			float num = 0.86602f / objectSize * UnityEngine.Random.Range(0.85f, 1f);
			result = Mathf.Clamp(num, 0.2f, 0.8f);
		}
		return result;
	}

	/// <summary>
	/// Sets waitingToSettle before its first yield, so StartCoroutine returns with the flag already
	/// true. OnCollisionEnter plays impact audio only while this 3 to 3.5 s window is open, and the
	/// volume is zeroed at the start of each window.
	/// </summary>
	public virtual IEnumerator WaitToSettle()
	{
		waitingToSettle = true;
		rigidbodyAudio.volume = 0f;
		yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 3.5f));
		settled = true;
		rigidbodyAudio.volume = GetRandomVolume();
		_rigidbody.collisionDetectionMode = CollisionDetectionMode.Discrete;
		waitingToSettle = false;
	}

	public virtual bool IsInitialized()
	{
		return initialized;
	}

	/// <summary>
	/// Handle does not choose a clip, so this must be called first for the handling sound to be the
	/// one that plays.
	/// </summary>
	public virtual void SetHandleAudio()
	{
		if ((bool)rigidbodyAudio && PlayerHandleSound.Length > 0)
		{
			rigidbodyAudio.clip = PlayerHandleSound[UnityEngine.Random.Range(0, PlayerHandleSound.Length)];
		}
	}

	/// <summary>
	/// Starts a fade-in only when idle and silent, and a fade-out only when idle and playing, so at
	/// most one fade runs at a time through this entry point.
	/// </summary>
	public virtual void Handle(bool doPlay)
	{
		if (doPlay)
		{
			if (!isBusy && !rigidbodyAudio.isPlaying)
			{
				StartCoroutine(PlayHandleAudio());
			}
		}
		else if (!isBusy && rigidbodyAudio.isPlaying)
		{
			StartCoroutine(StopHandleAudio());
		}
	}

	/// <summary>
	/// Restarts the current clip at zero volume and raises it by 5 per second toward a random
	/// target; for a 0.5 target that takes 0.1 s. A fade-out that has begun ends the loop early.
	/// </summary>
	public virtual IEnumerator PlayHandleAudio()
	{
		isBusy = true;
		handlePlaying = true;
		rigidbodyAudio.volume = 0f;
		rigidbodyAudio.pitch = rigidbodyAudioPitch + UnityEngine.Random.Range(-0.1f, 0.1f);
		rigidbodyAudio.minDistance = rigidbodyAudioMinDistance;
		rigidbodyAudio.loop = false;
		rigidbodyAudio.Play();
		float maxVolume = GetRandomVolume();
		while (!handleStopping && rigidbodyAudio.volume < maxVolume)
		{
			rigidbodyAudio.volume = Mathf.Clamp(rigidbodyAudio.volume + Time.deltaTime * 5f, 0f, maxVolume);
			yield return null;
		}
		handlePlaying = false;
		isBusy = false;
	}

	/// <summary>
	/// Lowers the volume by 5 per second, clamped to a fresh random ceiling, so a volume above that
	/// ceiling drops to it on the first step. It then pauses rather than stops, and ends early if a
	/// fade-in is in progress.
	/// </summary>
	public virtual IEnumerator StopHandleAudio()
	{
		isBusy = true;
		handleStopping = true;
		float maxVolume = GetRandomVolume();
		while (!handlePlaying && rigidbodyAudio.volume > 0f)
		{
			rigidbodyAudio.volume = Mathf.Clamp(rigidbodyAudio.volume - Time.deltaTime * 5f, 0f, maxVolume);
			yield return null;
		}
		rigidbodyAudio.Pause();
		handleStopping = false;
		isBusy = false;
	}

	/// <summary>
	/// Clearing the release time to 0 marks the object as currently held, both in memory and in
	/// saved data.
	/// </summary>
	public virtual void PickedUp()
	{
		isPickedUp = true;
		ResetReleaseTime();
	}

	public virtual void ResetReleaseTime()
	{
		releasedTime = 0f;
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataManager.GetGUID(base.gameObject), "_released_time"), releasedTime);
	}

	public virtual float GetReleasedTime()
	{
		return releasedTime;
	}

	/// <summary>
	/// Saves the release time, pushes the body with the storm's wind impulse when the storm allows
	/// it, and sets OnReleasePDK only the first time, when it has no value yet.
	/// </summary>
	public virtual void Released()
	{
		isPickedUp = false;
		releasedTime = Time.time;
		gameDataManager.SetData(RuntimeServices.op_Addition(gameDataManager.GetGUID(base.gameObject), "_released_time"), releasedTime);
		if ((bool)outdoorStorm && outdoorStorm.DoApplyStormWindForceRigidbodyAudio())
		{
			_rigidbody.AddForce(outdoorStorm.StormWindForceRigidbodyAudio, ForceMode.Impulse);
		}
		if (!string.IsNullOrEmpty(OnReleasePDK) && !gameDataManager.HasPlayerDataValue(OnReleasePDK))
		{
			gameDataManager.SetPlayerData(OnReleasePDK, true);
		}
		if (OnDropLocalRotation != Vector3.zero && !isOrientingDrop)
		{
			StartCoroutine(OrientDrop());
		}
	}

	/// <summary>
	/// Over 0.6 s, blends local Euler angles toward OnDropLocalRotation and angular velocity toward
	/// zero. Vector3.Lerp clamps its factor, so the last frame, where the factor can pass 1, lands
	/// exactly on the target.
	/// </summary>
	public virtual IEnumerator OrientDrop()
	{
		isOrientingDrop = true;
		float duration = 0.6f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0f;
		Vector3 start = _transform.localEulerAngles;
		Vector3 end = OnDropLocalRotation;
		Vector3 angularStart = _rigidbody.angularVelocity;
		Vector3 angularEnd = Vector3.zero;
		while (timeDiff < duration)
		{
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			_rigidbody.angularVelocity = Vector3.Lerp(angularStart, angularEnd, amount);
			_transform.localEulerAngles = Vector3.Lerp(start, end, amount);
			yield return null;
		}
		isOrientingDrop = false;
	}

	/// <summary>
	/// Death and ExitGame loads remove the handler; GameDataManager and the storm are refreshed for
	/// any load other than Death, ExitGame or Introduction. CullingManager is looked up on every
	/// load and kept only if found.
	/// </summary>
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
		{
			gameDataManager = GameDataManager.GetInstance();
			LoadOutdoorStorm();
		}
		GameObject gameObject = GameObject.Find("CullingManager");
		if ((bool)gameObject)
		{
			cullingManager = (CullingManager)gameObject.GetComponent(typeof(CullingManager));
		}
	}

	/// <summary>
	/// When any enemy critters are registered, every one except this object is told it heard this
	/// transform. Otherwise, live critters found on the Clues layer within SetHeardThisRadius are
	/// told instead. Each companion bot other than this object then hears it with about a 70%
	/// chance.
	/// </summary>
	public virtual void SendHeardSomethingMessages(Collision collision)
	{
		if (NavigationMeshManager.EnemyCritters.Count > 0)
		{
			EnemyCritterOnNavMesh enemyCritterOnNavMesh;
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(NavigationMeshManager.EnemyCritters);
			while (enumerator.MoveNext())
			{
				object current = enumerator.Current;
				if (!(current is EnemyCritterOnNavMesh))
				{
					current = RuntimeServices.Coerce(current, typeof(EnemyCritterOnNavMesh));
				}
				enemyCritterOnNavMesh = (EnemyCritterOnNavMesh)current;
				if ((bool)enemyCritterOnNavMesh && enemyCritterOnNavMesh.GetTransform() != _transform)
				{
					enemyCritterOnNavMesh.SetHeardSomething(_transform);
					UnityRuntimeServices.Update(enumerator, enemyCritterOnNavMesh);
				}
			}
		}
		else
		{
			List<EnemyCritterOnNavMesh> list = FindCrittersInProximity(_transform.position, SetHeardThisRadius);
			EnemyCritterOnNavMesh enemyCritterOnNavMesh2;
			IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(list);
			while (enumerator2.MoveNext())
			{
				object current2 = enumerator2.Current;
				if (!(current2 is EnemyCritterOnNavMesh))
				{
					current2 = RuntimeServices.Coerce(current2, typeof(EnemyCritterOnNavMesh));
				}
				enemyCritterOnNavMesh2 = (EnemyCritterOnNavMesh)current2;
				enemyCritterOnNavMesh2.SetHeardSomething(_transform);
				UnityRuntimeServices.Update(enumerator2, enemyCritterOnNavMesh2);
			}
		}
		if (NavigationMeshManager.CompanionBots.Count <= 0)
		{
			return;
		}
		CompanionBotOnNavMesh companionBotOnNavMesh;
		IEnumerator enumerator3 = UnityRuntimeServices.GetEnumerator(NavigationMeshManager.CompanionBots);
		while (enumerator3.MoveNext())
		{
			object current3 = enumerator3.Current;
			if (!(current3 is CompanionBotOnNavMesh))
			{
				current3 = RuntimeServices.Coerce(current3, typeof(CompanionBotOnNavMesh));
			}
			companionBotOnNavMesh = (CompanionBotOnNavMesh)current3;
			if ((bool)companionBotOnNavMesh && companionBotOnNavMesh.GetTransform() != _transform && !(UnityEngine.Random.value <= 0.3f))
			{
				companionBotOnNavMesh.SetHeardSomething(_transform);
				UnityRuntimeServices.Update(enumerator3, companionBotOnNavMesh);
			}
		}
	}

	/// <summary>
	/// Alerts only for relative speeds above 2.5. Objects that have a Health which is not dead stay
	/// silent, and the one-second wait limits alerts to one per second.
	/// </summary>
	private IEnumerator SendAudibleCollision(Collision collision)
	{
		sendingAudibleCollision = true;
		if (!(collision.relativeVelocity.magnitude <= 2.5f))
		{
			bool doSend = true;
			if ((bool)health && !health.IsDead())
			{
				doSend = false;
			}
			if (doSend)
			{
				SendHeardSomethingMessages(collision);
			}
		}
		yield return new WaitForSeconds(1f);
		isResting = true;
		sendingAudibleCollision = false;
	}

	/// <summary>
	/// Saves the pose two seconds after the first call; calls made while a save is pending do
	/// nothing, so a burst of collisions leads to one save.
	/// </summary>
	public virtual IEnumerator SavePositionAndRotation()
	{
		if (!isSavingPositionAndRotation)
		{
			isSavingPositionAndRotation = true;
			yield return new WaitForSeconds(2f);
			gameDataManager.SetPositionAndEulerAngles(_transform, false);
			isSavingPositionAndRotation = false;
		}
	}

	/// <summary>
	/// Returns critters in the sphere that are on the Clues layer, tagged EnemyCritter, and have a
	/// Health that is not dead and has an amount above zero; an empty list when none match.
	/// </summary>
	public virtual List<EnemyCritterOnNavMesh> FindCrittersInProximity(Vector3 center, float radius)
	{
		int value = LayerMask.NameToLayer("Clues");
		int mask = 1 << value;
		Collider[] array = Physics.OverlapSphere(center, radius, mask);
		List<EnemyCritterOnNavMesh> list = new List<EnemyCritterOnNavMesh>();
		if (array != null && array.Length > 0)
		{
			int num = 0;
			Collider[] array2 = array;
			int num2 = array2.Length;
			while (num < num2)
			{
				if (array2[num].gameObject.CompareTag("EnemyCritter"))
				{
					EnemyCritterOnNavMesh enemyCritterOnNavMesh = (EnemyCritterOnNavMesh)array2[num].gameObject.GetComponent(typeof(EnemyCritterOnNavMesh));
					if (enemyCritterOnNavMesh != null)
					{
						Health health = enemyCritterOnNavMesh.GetHealth();
						if ((bool)health && !health.IsDead() && health.Amount > 0)
						{
							list.Add(enemyCritterOnNavMesh);
						}
					}
				}
				num++;
			}
		}
		return list;
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	public virtual bool IsResting()
	{
		return isResting;
	}

	public virtual void OnCollisionExit()
	{
		isResting = false;
	}

	public virtual void MuteCollisionAudio()
	{
		mute = true;
	}

	public virtual void UnmuteCollisionAudio()
	{
		mute = false;
	}

	/// <summary>
	/// Walks up parents until there is no parent or the parent is tagged PropsCuller; for a hand
	/// under a Player root under a PropsCuller object, it returns the Player root.
	/// </summary>
	public virtual Transform GetRootTransform(Transform t)
	{
		return (!((bool)t.parent && !t.parent.CompareTag("PropsCuller"))) ? t : GetRootTransform(t.parent);
	}

	/// <summary>
	/// The pose save is scheduled before the mute and sleep checks, so muted or sleeping bodies
	/// still have their position saved.
	/// </summary>
	public virtual void OnCollisionEnter(Collision col)
	{
		if (enabled && initialized && !isSavingPositionAndRotation && (bool)_rigidbody && !_rigidbody.isKinematic)
		{
			StartCoroutine(SavePositionAndRotation());
		}
		if (!enabled || mute || _rigidbody.IsSleeping())
		{
			return;
		}
		isResting = false;
		if (initialized && !sendingAudibleCollision && (bool)_rigidbody && !_rigidbody.isKinematic)
		{
			StartCoroutine(SendAudibleCollision(col));
		}
		if (!waitingToSettle)
		{
			StartCoroutine(WaitToSettle());
		}
		Transform rootTransform = GetRootTransform(col.gameObject.transform);
		// Plays no sound during a throw hit, while a sound is already playing, against anything
		// under a Player-tagged root, within 1.25 s of the last sound, or when the collision has
		// no contacts.
		if (handlingThrow || !rigidbodyAudio.enabled || !waitingToSettle || rigidbodyAudio.isPlaying || rootTransform.CompareTag("Player") || (lastAudioTime >= 0f && Time.time - lastAudioTime <= 1.25f) || col.contacts.Length <= 0)
		{
			return;
		}
		// Uses the contact with the lowest z; when several are equal, the earliest one is kept.
		ContactPoint contact = col.contacts[0];
		int i = 0;
		for (int num = col.contacts.Length; i < num; i++)
		{
			if (!(col.contacts[i].point.z >= contact.point.z))
			{
				contact = col.contacts[i];
			}
		}
		PlayCollisionAudio(contact);
	}

	public virtual bool IsCollisionAudioPlaying()
	{
		return rigidbodyAudio.isPlaying;
	}

	/// <summary>
	/// The surface name is "Ground" for a TerrainCollider or a collider without a shared material,
	/// and otherwise that material's name. Concrete and Ground both use DropSound, HollowMetal uses
	/// HollowMetalSound, and any other surface uses CollideSound only when the object is not held
	/// or forceAudio is set.
	/// </summary>
	public virtual void PlayCollisionAudio(ContactPoint contact, bool forceAudio = false)
	{
		string text = null;
		if (RuntimeServices.EqualityOperator(contact.otherCollider.GetType(), typeof(TerrainCollider)))
		{
			text = "Ground";
		}
		else if ((bool)contact.otherCollider.sharedMaterial)
		{
			text = ((Object)contact.otherCollider.sharedMaterial).name;
		}
		else
		{
			text = "Ground";
		}
		if (text == "Concrete")
		{
			if (DropSound != null && DropSound.Length > 0)
			{
				rigidbodyAudio.clip = DropSound[UnityEngine.Random.Range(0, DropSound.Length)];
				rigidbodyAudio.volume = GetRandomVolume();
				rigidbodyAudio.pitch = rigidbodyAudioPitch + UnityEngine.Random.Range(-0.1f, 0.1f);
				rigidbodyAudio.minDistance = rigidbodyAudioMinDistance;
				rigidbodyAudio.loop = false;
				rigidbodyAudio.Play();
			}
		}
		else if (text == "Ground")
		{
			if (DropSound != null && DropSound.Length > 0)
			{
				rigidbodyAudio.clip = DropSound[UnityEngine.Random.Range(0, DropSound.Length)];
				rigidbodyAudio.volume = GetRandomVolume();
				rigidbodyAudio.pitch = rigidbodyAudioPitch + UnityEngine.Random.Range(-0.1f, 0.1f);
				rigidbodyAudio.minDistance = rigidbodyAudioMinDistance;
				rigidbodyAudio.loop = false;
				rigidbodyAudio.Play();
			}
		}
		else if (text == "HollowMetal")
		{
			if (HollowMetalSound != null && HollowMetalSound.Length > 0)
			{
				rigidbodyAudio.clip = HollowMetalSound[UnityEngine.Random.Range(0, HollowMetalSound.Length)];
				rigidbodyAudio.volume = GetRandomVolume();
				rigidbodyAudio.pitch = rigidbodyAudioPitch + UnityEngine.Random.Range(-0.1f, 0.1f);
				rigidbodyAudio.minDistance = rigidbodyAudioMinDistance;
				rigidbodyAudio.loop = false;
				rigidbodyAudio.Play();
			}
		}
		else if (!isPickedUp || forceAudio)
		{
			if (CollideSound != null && CollideSound.Length > 0)
			{
				rigidbodyAudio.clip = CollideSound[UnityEngine.Random.Range(0, CollideSound.Length)];
				rigidbodyAudio.volume = GetRandomVolume();
				rigidbodyAudio.pitch = rigidbodyAudioPitch + UnityEngine.Random.Range(-0.1f, 0.1f);
				rigidbodyAudio.minDistance = rigidbodyAudioMinDistance;
				rigidbodyAudio.loop = false;
				rigidbodyAudio.Play();
			}
		}
		// Recorded even when no clip played, so OnCollisionEnter still waits 1.25 s before trying
		// again.
		lastAudioTime = Time.time;
	}

	public virtual void Main()
	{
	}
}
