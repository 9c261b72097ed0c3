/*
 * Models a rock that is mined by holding a mining tool on it until a counter passes a random
 * threshold. When that happens the rock drops its kinematic lock, is pushed upward and releases
 * any linked rocks. While the rock is unreleased, Update runs a notice check and the mining tick;
 * the gas timer runs every frame. Counter, release state and value are stored in GameDataManager
 * under keys built from the object's GUID, and Start reads them back.
 */
using System;
using System.Text;
using UnityEngine;

[Serializable]
public class MiningRock : MonoBehaviour
{
	[NonSerialized]
	public static float DEFAULT_COTA_VALUE = 170000f;

	private float miningTimeThreshold;

	private Transform _transform;

	private float miningCounter;

	public float MiningReleaseForce;

	private bool released;

	private Rigidbody _rigidbody;

	public string PlayerDataKeyNoticedName;

	private PlayerManager playerManager;

	private Transform playerCamera;

	private PlayerHelmet playerHelmet;

	private GameDataManager gameDataManager;

	private float cotaValue;

	private ParticleSystem invisibleGas;

	private Collider[] _colliders;

	private MiningState miningState;

	private float gasCounter;

	private float noticeMaxCounter;

	private float noticeCounter;

	private bool noticed;

	private float miningStateCounter;

	private float miningStateFreqCheck;

	private float consoleMiningCounter;

	private float consoleCounter;

	[Tooltip("These rocks are also released when this rock is released")]
	public MiningRock[] LinkedMiningRocks;

	private MiningTool currentMiningTool;

	private bool aimMining;

	public MiningRock()
	{
		miningTimeThreshold = 5f;
		MiningReleaseForce = 300f;
		PlayerDataKeyNoticedName = "noticed_soviten";
		miningState = MiningState.None;
		noticeMaxCounter = 2f;
		miningStateFreqCheck = 0.15f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		// Randomized per rock: mining needs 5 to 6.5 counter units, and the notice check runs
		// every 1.6 to 2 seconds.
		miningTimeThreshold = UnityEngine.Random.Range(5f, 6.5f);
		gameDataManager = GameDataManager.GetInstance();
		noticeMaxCounter = UnityEngine.Random.Range(1.6f, 2f);
		invisibleGas = (ParticleSystem)_transform.GetComponentInChildren(typeof(ParticleSystem));
		if ((bool)invisibleGas)
		{
			invisibleGas.enableEmission = false;
		}
		_colliders = _transform.GetComponentsInChildren<Collider>();
	}

	public virtual string GetGUID()
	{
		return gameDataManager.GetGUID(_transform.gameObject);
	}

	public virtual void Start()
	{
		bool flag = true;
		Transform transform = GameObject.FindWithTag("Player").transform;
		playerManager = (PlayerManager)transform.GetComponent(typeof(PlayerManager));
		playerCamera = (Transform)transform.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
		playerHelmet = (PlayerHelmet)playerCamera.Find("PlayerHelmet").GetComponent(typeof(PlayerHelmet));
		// Rocks default to kinematic. ReleaseMiningRock stores false under the same object key, so
		// a released rock loads as a free body.
		_rigidbody.isKinematic = gameDataManager.GetData(_transform.gameObject, true);
		noticed = gameDataManager.GetPlayerData(PlayerDataKeyNoticedName, false) == flag;
		miningCounter = gameDataManager.GetData(GetCustomGUID("_mining_counter"), 0f);
		released = gameDataManager.GetData(GetCustomGUID("_released"), false);
		cotaValue = DEFAULT_COTA_VALUE;
		// The first load fixes the value from height, so a rock at y = 2 gets 170000 + 20000 =
		// 190000. Later loads read that stored number back.
		if (!gameDataManager.HasData(GetCustomGUID("_value"), cotaValue))
		{
			cotaValue += _transform.position.y * 10000f;
			gameDataManager.SetData(GetCustomGUID("_value"), cotaValue);
		}
		else
		{
			cotaValue = gameDataManager.GetData(GetCustomGUID("_value"), cotaValue);
		}
	}

	public virtual float GetCotaValue()
	{
		return cotaValue;
	}

	public virtual bool IsReleased()
	{
		return released;
	}

	public virtual string GetCustomGUID(string type)
	{
		StringBuilder stringBuilder = new StringBuilder();
		stringBuilder.Append(gameDataManager.GetGUID(_transform.gameObject));
		stringBuilder.Append(type);
		return stringBuilder.ToString();
	}

	public virtual void HandleInvisibleGas(float deltaTime)
	{
		// Each time the timer passes 1.1 seconds, gas emission is switched off and the timer
		// restarts.
		if (!(gasCounter <= 1.1f))
		{
			gasCounter = 0f;
			if ((bool)invisibleGas)
			{
				invisibleGas.enableEmission = false;
			}
		}
		gasCounter += deltaTime;
	}

	public virtual void Update()
	{
		if (!enabled)
		{
			return;
		}
		if (!released)
		{
			if (!noticed)
			{
				if (!(noticeCounter <= noticeMaxCounter))
				{
					noticeCounter = 0f;
					WatchPlayerDirection();
				}
				noticeCounter += Time.deltaTime;
			}
			HandleMiningCounter(Time.deltaTime);
		}
		HandleInvisibleGas(Time.deltaTime);
	}

	public virtual float GetHealthTotal()
	{
		// Gives the percentage of mining left: threshold 5 and counter 2 give 60. After release
		// the counter sits 0.5 above the threshold, so a threshold of 5 gives -10.
		return (miningTimeThreshold - miningCounter) / miningTimeThreshold * 100f;
	}

	public virtual void ShowMiningCounterToConsole()
	{
		consoleMiningCounter = 0f;
	}

	public virtual void HandleMiningCounter(float deltaTime)
	{
		if (!(miningStateCounter <= miningStateFreqCheck))
		{
			miningStateCounter = 0f;
			bool aimedAtRock = false;
			// Only a held item shooter with a mining tool can aim-mine. The rock counts as aimed
			// at when the tool's raycast hit is one of its own colliders, including child
			// colliders.
			if (playerManager.HasExamineObject() && playerManager.GetExamineObject().IsItemShooter())
			{
				currentMiningTool = playerManager.GetExamineObject().GetItemShooter().GetMiningTool();
				if ((bool)currentMiningTool)
				{
					RaycastHit miningHit = currentMiningTool.GetMiningHit();
					if ((bool)miningHit.collider)
					{
						int num = 0;
						Collider[] colliders = _colliders;
						int length = colliders.Length;
						while (num < length)
						{
							Collider collider = colliders[num];
							if (!(collider != miningHit.collider))
							{
								// MiningConstant set here is set back to None below once the
								// tool no longer points at this rock.
								miningState = MiningState.MiningConstant;
								aimedAtRock = true;
								break;
							}
							num++;
						}
					}
				}
			}
			else
			{
				currentMiningTool = null;
			}
			// Drops constant mining on the tick the aim leaves the rock. This also clears a
			// MiningConstant set by a collision, if aim was on the rock the tick before.
			if (aimMining && !aimedAtRock && miningState == MiningState.MiningConstant)
			{
				miningState = MiningState.None;
			}
			aimMining = aimedAtRock;
			switch (miningState)
			{
			case MiningState.None:
				break;
			case MiningState.MiningConstant:
				// Constant mining adds 0.3 per tick, and ticks come a little over 0.15 seconds
				// apart, so a threshold of 6 takes roughly three seconds of aim.
				miningCounter += miningStateFreqCheck * 2f;
				consoleMiningCounter += miningCounter;
				if (!(consoleMiningCounter <= 0f) && !(consoleCounter <= 3f))
				{
					consoleCounter = 0f;
					ShowMiningCounterToConsole();
				}
				consoleCounter += Time.deltaTime;
				gameDataManager.SetData(GetCustomGUID("_mining_counter"), miningCounter);
				break;
			case MiningState.MiningImpact:
				// An impact adds 0.15 once and resets the state, so it counts for a single tick.
				miningCounter += miningStateFreqCheck;
				consoleMiningCounter += miningCounter;
				ShowMiningCounterToConsole();
				consoleCounter += Time.deltaTime;
				gameDataManager.SetData(GetCustomGUID("_mining_counter"), miningCounter);
				miningState = MiningState.None;
				break;
			}
			// When the threshold is reached, any active tool is told to finish first, and then the
			// rock is released.
			if (!released && !(miningCounter < miningTimeThreshold))
			{
				if ((bool)currentMiningTool && currentMiningTool.IsMining())
				{
					currentMiningTool.FinishMiningRock();
				}
				ReleaseMiningRock();
			}
		}
		miningStateCounter += deltaTime;
	}

	public virtual void HandleCollision(Collider col)
	{
		miningState = MiningState.MiningConstant;
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		if (!_rigidbody.isKinematic)
		{
			return;
		}
		// A tool-bit contact anywhere in the list wins and sets MiningConstant. Otherwise any
		// contact leaves MiningImpact, and a collision with no contacts changes nothing.
		ContactPoint[] contacts = col.contacts;
		int num = 0;
		int length = contacts.Length;
		while (num < length)
		{
			ContactPoint contactPoint = contacts[num];
			if (contactPoint.otherCollider.CompareTag("MiningToolBit"))
			{
				miningState = MiningState.MiningConstant;
				break;
			}
			miningState = MiningState.MiningImpact;
			num++;
		}
	}

	public virtual void ReleaseMiningRock()
	{
		// Setting the counter past the threshold keeps the rock fully mined when it is reloaded.
		miningCounter = miningTimeThreshold + 0.5f;
		gameDataManager.SetData(GetCustomGUID("_mining_counter"), miningCounter);
		_rigidbody.isKinematic = false;
		// AddForce uses the default continuous force mode, so the 300 is applied over one physics
		// step.
		_rigidbody.AddForce(Vector3.up * MiningReleaseForce);
		gameDataManager.SetData(_transform.gameObject, false);
		released = true;
		gameDataManager.SetData(GetCustomGUID("_released"), released);
		miningState = MiningState.None;
		// released is set before this loop runs, so two rocks linked to each other stop after one
		// round instead of recursing.
		MiningRock[] linkedMiningRocks = LinkedMiningRocks;
		// Linked rocks are released as well; rocks already released are skipped.
		foreach (MiningRock miningRock in linkedMiningRocks)
		{
			if (!miningRock.IsReleased())
			{
				miningRock.ReleaseMiningRock();
			}
		}
	}

	public virtual void OnCollisionExit(Collision col)
	{
		if (!_rigidbody.isKinematic)
		{
			return;
		}
		ContactPoint[] contacts = col.contacts;
		int num = 0;
		int length = contacts.Length;
		while (num < length)
		{
			ContactPoint contactPoint = contacts[num];
			if (contactPoint.otherCollider.CompareTag("MiningToolBit"))
			{
				miningState = MiningState.None;
				break;
			}
			num++;
		}
	}

	public virtual float Dot(Vector3 forward, Vector3 direction)
	{
		return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
	}

	public virtual void WatchPlayerDirection()
	{
		// Measured from the camera: if the rock is within sqrt(250), about 15.8 units, and the
		// camera forward is within about 22 degrees of it, the rock becomes noticed.
		Vector3 vector = _transform.position - playerCamera.position;
		float sqrMagnitude = vector.sqrMagnitude;
		if (!(sqrMagnitude >= 250f))
		{
			Vector3 normalized = vector.normalized;
			float num = Dot(normalized, playerCamera.forward);
			// Rocks using the same key name share this flag. Others only pick it up in their next
			// Start.
			if (!(num <= 0.925f) && !gameDataManager.HasPlayerDataKey(PlayerDataKeyNoticedName))
			{
				noticed = true;
				gameDataManager.SetPlayerData(PlayerDataKeyNoticedName, noticed);
			}
		}
	}

	public virtual void Main()
	{
	}
}
