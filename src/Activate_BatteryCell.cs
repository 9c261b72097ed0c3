/*
 * Keeps a battery cell's charge level, shows it on a child "BatteryText" text mesh and stores it
 * per game object through GameDataManager. Attached and Unattached switch the cell between in use,
 * charging and idle, and each plays a sound and refreshes the text. Awake must run before Start,
 * since the coroutine started in Start needs the text, game time and data manager that Awake looks
 * up. The Handle coroutine changes the level about every ten seconds, then writes it to the text
 * and to saved data.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class Activate_BatteryCell : MonoBehaviour
{
	public float StartPowerLevel;

	public float ModifierRate;

	private Transform _transform;

	private float powerLevel;

	private TextMesh batteryText;

	private GameTime gameTime;

	private AudioSource batteryAudio;

	public AudioClip AttachSound;

	public AudioClip UnattachSound;

	private bool charging;

	private bool inUse;

	private GameDataManager gameDataManager;

	private string symbol;

	public Activate_BatteryCell()
	{
		StartPowerLevel = 98.5f;
		ModifierRate = 0.1f;
		powerLevel = 98f;
		inUse = true;
		symbol = ":";
	}

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		// The level saved by Handle for this game object is restored here, and StartPowerLevel,
		// clamped to 0–99.9, is only the default for a cell with nothing saved.
		powerLevel = gameDataManager.GetData(_transform.gameObject, Mathf.Clamp(StartPowerLevel, 0f, 99.9f));
		Transform batteryTextTransform = _transform.Find("BatteryText");
		batteryText = (TextMesh)batteryTextTransform.GetComponent(typeof(TextMesh));
		gameTime = (GameTime)gameDataManager.transform.GetComponent(typeof(GameTime));
		AudioManager instance = AudioManager.GetInstance();
		batteryAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_battery");
	}

	public virtual IEnumerator Activate()
	{
		yield return null;
	}

	public virtual void Start()
	{
		SetText();
		StartCoroutine(Handle());
	}

	public virtual void Attached(string val)
	{
		batteryAudio.clip = AttachSound;
		batteryAudio.Play();
		// Only the exact value "charging" starts charging, and null, empty or any other string
		// marks the cell as in use.
		if (!string.IsNullOrEmpty(val) && val == "charging")
		{
			inUse = false;
			charging = true;
		}
		else
		{
			inUse = true;
			charging = false;
		}
		SetText();
	}

	public virtual void Unattached(string val)
	{
		batteryAudio.clip = UnattachSound;
		batteryAudio.Play();
		inUse = false;
		charging = false;
		SetText();
		int num = (int)gameDataManager.GetData("battery_attachment_count", 0);
	}

	public virtual void SetText()
	{
		// Idle shows ':', in use shows '-' and charging shows '+', with in use checked first. For
		// example, a cell in use at 98.5 shows "-98.50" followed by the rich-text suffix.
		symbol = ":";
		if (inUse)
		{
			symbol = "-";
		}
		else if (charging)
		{
			symbol = "+";
		}
		batteryText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(symbol, powerLevel.ToString("f2")), "<color=red>-%</color>");
	}

	public virtual float GetPowerLevel()
	{
		return powerLevel;
	}

	public virtual IEnumerator Handle()
	{
		float randomRate = UnityEngine.Random.Range(0.01f, 0.1f);
		int totalBatteryAttachments = (int)gameDataManager.GetData("battery_attachment_count", 0);
		// A single wait object is reused for every tick, so each cell's period is 10 s plus one
		// random 0.01–0.1 s offset picked once.
		WaitForSeconds waiter = new WaitForSeconds(10f + randomRate);
		while (true)
		{
			if (enabled)
			{
				float modifier = ModifierRate;
				if (inUse)
				{
					int activeBatteryAttachmentCount = (int)gameDataManager.GetData("battery_active_count", 0);
					totalBatteryAttachments = (int)gameDataManager.GetData("battery_attachment_count", 0);
					// Drain is scaled by the total attachment count over the active count. For
					// example, a rate of 0.1 with 3 attachments and 2 active gives 0.15 per tick,
					// and 0.1125 at night.
					modifier = ((activeBatteryAttachmentCount > 0) ? (modifier * (float)totalBatteryAttachments / (float)(activeBatteryAttachmentCount * 1)) : (modifier * (float)totalBatteryAttachments));
					if (gameTime.IsNight())
					{
						modifier *= 0.75f;
					}
					powerLevel = Mathf.Clamp(powerLevel - modifier, 0f, 99.9f);
				}
				else if (charging)
				{
					// Charging adds 17.3 times the rate, so the default 0.1 gives 1.73 per tick,
					// capped at 99.9.
					powerLevel = Mathf.Clamp(powerLevel + modifier * 17.3f, 0f, 99.9f);
				}
				SetText();
				gameDataManager.SetData(_transform.gameObject, powerLevel);
			}
			yield return waiter;
		}
	}

	public virtual void Main()
	{
	}
}
