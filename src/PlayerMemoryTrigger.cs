/*
 * A trigger volume that, while the player is inside, periodically asks PlayerMemory to show the
 * memory tied to MemoryUnlockPDK. Checks happen at a random interval of roughly one second rather
 * than every frame. Presence comes from the trigger callbacks and from a bounds test run at each
 * check. A new request is skipped while a memory is already being shown.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerMemoryTrigger : MonoBehaviour
{
	[Tooltip("Required PDK for showing a memory")]
	public string MemoryUnlockPDK;

	private bool inTrigger;

	private Transform _transform;

	private GameDataManager gameDataManager;

	private Transform player;

	private Collider playerCollider;

	private Collider _collider;

	/// <summary>
	/// Bounds is a struct copied once in Awake, so it does not follow the collider if the object
	/// moves.
	/// </summary>
	private Bounds _bounds;

	private PlayerMemory playerMemory;

	private float counter;

	/// <summary>
	/// The first check comes after 0.94 seconds; later intervals are drawn at random.
	/// </summary>
	private float counterMax = 0.94f;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		_collider = (Collider)_transform.GetComponent(typeof(Collider));
		_bounds = _collider.bounds;
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerCollider = (Collider)player.GetComponent(typeof(Collider));
		playerMemory = (PlayerMemory)player.GetComponent(typeof(PlayerMemory));
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
		if (!(counter <= counterMax))
		{
			counterMax = UnityEngine.Random.Range(0.91f,1.21f);
			// The check uses the presence state from before this tick's bounds refresh below.
			if ((bool)inTrigger && !(MemoryUnlockPDK == null || MemoryUnlockPDK.Length == 0) && !playerMemory.IsShowingMemory())
			{
				StartCoroutine(playerMemory.CheckAndShowMemory(MemoryUnlockPDK));
			}
			// Tests only the player's pivot point, not its whole collider.
			inTrigger = _bounds.Contains(player.position);
			counter = 0f;
		}
		counter += Time.deltaTime;
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		if (col == playerCollider)
		{
			inTrigger = true;
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if (col == playerCollider)
		{
			inTrigger = false;
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position,"PlayerMemoryTrigger.png", true);
	}

	public virtual void Main()
	{
	}
}
