/*
 * Tracks how much power an inventory item or player helmet has used, on a 0 to 60 scale, and shows
 * it on a PowerMeter as a 0 to 100 remaining percentage. Initialize loads the used amount from
 * game data under the GUID plus "_power". It runs once, from Start or a later scene load, and use
 * and recharge calls are ignored until it has run. Each use or recharge clamps and saves the
 * amount, while Update refreshes the meter about once a second. Objects that are neither item nor
 * helmet always report full power.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[Serializable]
public class PowerConsumer : MonoBehaviour
{
	public bool DoDebug;

	[Tooltip("Based off a 60 scale where 1.0 means there's 60 seconds of usage time remaining")]
	public float PowerRatePerSecond = 2f;

	[Tooltip("Based off a 60 scale where 1.0 takes 60 seconds to recharge fully")]
	public float RechargePowerRatePerSecond = 4f;

	[Tooltip("If provided, this will start with some energy already being used. This only gets used once.")]
	public float SecondsPowerUsed;

	[Tooltip("What type of ammo or power does this use?")]
	public AmmoType TypeOfAmmo = AmmoType.None;

	private Transform _transform;

	private GameDataManager gameDataManager;

	private GameDataSerializable gameDataSerializable;

	private PlayerInventory playerInventory;

	private InventoryItem inventoryItem;

	private bool hasPlayerInventory;

	private bool hasInventoryItem;

	private bool hasPowerMeter;

	private bool hasPlayerHelmet;

	private PowerMeter powerMeter;

	private Cullee cullee;

	private float powerUsed;

	private bool initialized;

	private string guid;

	private float counter;

	private float counterMax = 1f;

	private string powerKey;

	public PowerConsumer()
	{
		PowerRatePerSecond = 2f;
		RechargePowerRatePerSecond = 4f;
		TypeOfAmmo = AmmoType.None;
		counterMax = 1f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
		inventoryItem = (InventoryItem)_transform.GetComponent(typeof(InventoryItem));
		if ((bool)inventoryItem)
		{
			hasInventoryItem = true;
		}
		// A meter among the children is found automatically; SetPowerMeter can replace it later.
		powerMeter = (PowerMeter)_transform.GetComponentInChildren(typeof(PowerMeter));
		if ((bool)powerMeter)
		{
			hasPowerMeter = true;
		}
		else
		{
			hasPowerMeter = false;
		}
		PlayerHelmet playerHelmet = (PlayerHelmet)_transform.GetComponent(typeof(PlayerHelmet));
		if ((bool)playerHelmet)
		{
			hasPlayerHelmet = true;
		}
		gameDataManager = GameDataManager.GetInstance();
		GameObject val = GameObject.FindWithTag("Player");
		if ((bool)val)
		{
			Transform val2 = (Transform)val.GetComponent(typeof(Transform));
			PlayerManager playerManager = (PlayerManager)val2.GetComponent(typeof(PlayerManager));
			playerInventory = playerManager.GetPlayerInventory();
			if ((bool)playerInventory)
			{
				hasPlayerInventory = true;
			}
		}
		// Subscribed in Awake so a scene load after this object exists can still run Initialize;
		// OnDestroy removes the handler.
		SceneManager.sceneLoaded += new UnityAction<Scene, LoadSceneMode>(OnSceneLoaded);
	}

	public virtual Cullee GetCullee()
	{
		return cullee;
	}

	public virtual void SetPowerMeter(PowerMeter pm)
	{
		powerMeter = pm;
		if ((bool)powerMeter)
		{
			hasPowerMeter = true;
			powerMeter.SetPowerConsumer(this);
		}
		else
		{
			hasPowerMeter = false;
		}
	}

	public virtual void OnDestroy()
	{
		SceneManager.sceneLoaded -= new UnityAction<Scene, LoadSceneMode>(OnSceneLoaded);
	}

	public virtual void Start()
	{
		Initialize();
		// SecondsPowerUsed is applied once, with the "_used_power" key recording that it was. For
		// example, 10 seconds at the default rate 2, without the ElectroCoupler reduction, adds 20
		// used and leaves 66.7% remaining.
		if (!(SecondsPowerUsed <= 0f) && !gameDataManager.HasPlayerDataValue(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_used_power")))
		{
			UsePowerPerSecond(SecondsPowerUsed);
			gameDataManager.SetPlayerData(RuntimeServices.op_Addition(gameDataSerializable.GUID, "_used_power"), true);
		}
		if (hasPowerMeter)
		{
			powerMeter.SetPowerConsumer(this);
		}
	}

	private string GetGUID()
	{
		// Cached after the first lookup; if this object has no GameDataSerializable, the one on
		// the IdentifyParent's Parent is used.
		if (string.IsNullOrEmpty(guid))
		{
			_transform = transform;
			gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
			if (!gameDataSerializable)
			{
				IdentifyParent identifyParent = (IdentifyParent)_transform.GetComponent(typeof(IdentifyParent));
				if ((bool)identifyParent)
				{
					gameDataSerializable = (GameDataSerializable)identifyParent.Parent.GetComponent(typeof(GameDataSerializable));
				}
			}
			guid = gameDataSerializable.GUID;
		}
		return guid;
	}

	public virtual void SetPowerUsed(float pu)
	{
		powerUsed = pu;
		gameDataManager.SetData(powerKey, powerUsed);
		Debug.Log(RuntimeServices.op_Addition("PowerConsumer: set powerUsed to ", powerUsed));
	}

	public virtual void Initialize()
	{
		if (!initialized)
		{
			gameDataManager = GameDataManager.GetInstance();
			powerKey = RuntimeServices.op_Addition(GetGUID(), "_power");
			// With nothing saved, used power starts at 0, which means full.
			powerUsed = gameDataManager.GetData(powerKey, 0.0f);
			initialized = true;
		}
		UpdatePowerMeter();
	}

	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// Death and ExitGame loads unsubscribe this handler, so no later scene load reaches it.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
		{
			SceneManager.sceneLoaded -= new UnityAction<Scene, LoadSceneMode>(OnSceneLoaded);
		}
		// Initialises only in playable levels other than Death, ExitGame and Introduction, and
		// only if Start has not already done so.
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && GameDataManager.IsLevelPlayable() && !initialized)
		{
			Initialize();
		}
	}

	public virtual void Update()
	{
		if (initialized && hasPowerMeter)
		{
			if (counter > counterMax)
			{
				counter = 0;
				// The meter refreshes on a random interval of 1 to 1.1 seconds.
				counterMax = UnityEngine.Random.Range(1f, 1.1f);
				UpdatePowerMeter();
			}
			counter += Time.deltaTime;
		}
	}

	public virtual void UpdatePowerMeter()
	{
		float num = 255f;
		float num2 = 165f;
		int num3 = 0;
		float num4 = 255f;
		if (hasPowerMeter)
		{
			float remainingPower = GetRemainingPower();
			powerMeter.Value = remainingPower;
			// Below 25% remaining the meter is tinted orange (255, 165, 0); otherwise it is set
			// back to its default colour.
			if (remainingPower < 25f)
			{
				// The alpha byte is 255 out of 255, so the flash colour is fully opaque.
				powerMeter.FlashColor(new Color32((byte)num, (byte)num2, (byte)num3, (byte)num4));
			}
			else
			{
				powerMeter.ResetColor();
			}
		}
	}

	public virtual bool IsLowOnPower()
	{
		// Low means more than 50 of 60 used, which is under about 16.7% remaining.
		return (hasInventoryItem || hasPlayerHelmet) && powerUsed > 50.0;
	}

	public virtual float GetPowerUsed()
	{
		return powerUsed;
	}

	public virtual bool HasPower()
	{
		// Power runs out at 60 used, the clamp ceiling.
		return !(hasInventoryItem || hasPlayerHelmet) || powerUsed < 60.0;
	}

	public virtual Transform GetTransform()
	{
		return _transform;
	}

	public virtual InventoryItem GetInventoryItem()
	{
		return inventoryItem;
	}

	public virtual bool DoReducePowerConsumption()
	{
		// The reduction applies only when the player holds this item and any item similar to
		// ElectroCoupler.
		return (!((hasInventoryItem || hasPlayerHelmet) && hasPlayerInventory && playerInventory.HasItem(inventoryItem) && playerInventory.HasSimilarItem("ElectroCoupler")) ? 0 : 1) != 0;
	}

	public virtual float GetRemainingPower()
	{
		// For example, 15 used gives 100 - 15/60*100 = 75 remaining.
		return (!(hasInventoryItem || hasPlayerHelmet)) ? 100f : (100f - powerUsed / 60f * 100f);
	}

	public virtual void RechargePerSecond()
	{
		// The default recharge step is 1.2 seconds' worth: 1.2 * 4 = 4.8 units at the default
		// rate.
		RechargePerSecond(1.2f);
	}

	public virtual void RechargePerSecond(float numSeconds)
	{
		if (initialized && (hasInventoryItem || hasPlayerHelmet))
		{
			// Clamped to 0..60 and saved at once, so recharging never goes below zero used.
			powerUsed = Mathf.Clamp(powerUsed - numSeconds * RechargePowerRatePerSecond, 0f, 60f);
			gameDataManager.SetData(powerKey, powerUsed);
		}
	}

	public virtual void UsePowerPerSecond(float numSeconds)
	{
		if (initialized && (hasInventoryItem || hasPlayerHelmet))
		{
			if (DoReducePowerConsumption())
			{
				// ElectroCoupler cuts consumption by 30%: one second at rate 2 uses 1.4 instead of
				// 2.
				numSeconds *= 0.7f;
			}
			powerUsed = Mathf.Clamp(powerUsed + numSeconds * PowerRatePerSecond, 0f, 60f);
			gameDataManager.SetData(powerKey, powerUsed);
		}
	}

	public virtual void UsePowerPerSecond()
	{
		UsePowerPerSecond(1f);
	}

	public virtual void Main()
	{
	}
}
