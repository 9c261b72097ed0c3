/*
 * Plays a repeating spark, sound and flickering-light effect for a broken electrical object, and
 * stores its broken count and working flag in GameDataManager under keys built from a GUID.
 * SetGUID must run before SetIsWorking or DoBreak, because it is the only place gameDataManager is
 * fetched. DoBreak marks the object broken and starts HandleBreaking, which keeps cycling until
 * the flag is set back to true.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[System.Serializable]
public class ElectricDamage : MonoBehaviour
{
	private Transform _transform;
	public ParticleSystem BrokenSparks;
	public AudioClip BrokenAudio;
	public Light SparkLight;

	private AudioSource damageSound;

	private GameDataManager gameDataManager;
	private string guid;
	private int brokenCount;
	private bool isWorking = true;
	private string brokenCountKey;
	private string isWorkingKey;

	public virtual void Awake()
	{
		this._transform = transform;

		AudioManager audioManager = AudioManager.GetInstance();
		this.damageSound = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_damage");
		this.damageSound.clip = this.BrokenAudio;
	}

	public virtual void SetGUID(string id)
	{
		if(!this.gameDataManager)
			this.gameDataManager = GameDataManager.GetInstance();

		// Each key is the GUID plus a fixed suffix, so a GUID of abc gives abc_edmg_brokencount
		// and abc_edmg_isworking.
		this.guid = id;
		// Add unique naming here
		this.brokenCountKey = this.guid + "_edmg_brokencount";
		this.isWorkingKey = this.guid + "_edmg_isworking";

		this.brokenCount = (int)this.gameDataManager.GetData(brokenCountKey, 0);
		this.isWorking = this.gameDataManager.GetData(isWorkingKey, true);
	}

	public virtual void Start()
	{
		// Make sure the spark light is dark
		this.SparkLight.range = 4.48f;
		this.SparkLight.intensity = 0.1f;
		this.SparkLight.enabled = false;
		// Make sure the particles are hidden
		this.BrokenSparks.Stop();

		// This doesn't work anymore without SetGUID
		this.brokenCountKey = this.guid + "_edmg_brokencount";
		this.isWorkingKey = this.guid + "_edmg_isworking";
	}

	public virtual bool CanBreak()
	{
		// Only an object that has never broken can break, so a saved count of one or more blocks a
		// second break after reload.
		return (brokenCount == 0);
	}

	public virtual void SetIsWorking(bool working)
	{
		isWorking = working;
		this.gameDataManager.SetData(isWorkingKey, isWorking);
	}

	public virtual bool IsWorking()
	{
		return isWorking;
	}

	public virtual void DoBreak()
	{
		isWorking = false;
		StartCoroutine(HandleBreaking());
		// DoBreak saves the new count but not isWorking, so only the count survives a reload
		// unless SetIsWorking is also called.
		brokenCount++;
		this.gameDataManager.SetData(brokenCountKey, brokenCount);
	}

	public virtual IEnumerator HandleBreaking()
	{
		// Until it's fixed the light stays persistent
		while(!this.isWorking)
		{
			BrokenSparks.Play();
			damageSound.Play();
			SparkLight.enabled = true;
			for(float counter = 0; counter < damageSound.clip.length; counter += Time.deltaTime)
			{
				SparkLight.intensity = Random.Range(0.01f, 0.1f);
				yield return new WaitForSeconds(0.1f);
			}
			SparkLight.enabled = false;
			BrokenSparks.Stop();
			damageSound.Stop();
			// After each burst the effects stay dark for one second before the loop rechecks
			// isWorking, so a repair stops the effect only at the end of a cycle.
			yield return new WaitForSeconds(1.0f);
		}
	}
}
