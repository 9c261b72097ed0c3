using System.Collections;
using UnityEngine;

/// <summary>
/// Gives the item tool the spanner's stop behaviour; starting is handled in ElectricSpanner.Update,
/// so StartUsing does nothing.
/// </summary>
[System.Serializable]
public class ElectricSpannerItemToolListener : ItemToolListener
{
	public ElectricSpanner electricSpanner;
	public ElectricSpannerItemToolListener()
	{
	}

	public virtual void StartUsing()
	{
	}

	public virtual void StopUsing()
	{
		electricSpanner.Stop();
	}
}

/// <summary>
/// Handheld tool that fires a looping arc, light and sound while action button 9 is held and the
/// player is holding this spanner.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class ElectricSpanner : MonoBehaviour
{
    // Cached transform for faster references in code.  
	private Transform _transform;

	public AudioClip ClickSound;
	private AudioSource electricSpannerAudio;
	public bool StartOn = false;

    private PowerConsumer powerConsumer;

    private GameDataManager gameDataManager;
    private ItemTool itemTool;

    private ParticleSystem part;
	private Light particleLights;
    private Rewired.Player replayer;
    private PlayerManager playerManager;
	private float counter = 0;

	private bool isActivated = false;
	private ElectricSpannerItemToolListener electricSpannerToolListener = new ElectricSpannerItemToolListener();

    // Use this for initialization
	public virtual void Awake()
	{
		// Cache the transform of whatever object this script is on for faster future references
		this._transform = transform;

		// Needs an object tagged "Player" that has a PlayerManager, or Awake fails.
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		this.playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		this.replayer = Rewired.ReInput.players.GetPlayer(0);

		this.gameDataManager = GameDataManager.GetInstance();

		// Configure the item tool so this spanner has it's own behaviour
		this.itemTool = (ItemTool)this._transform.GetComponent(typeof(ItemTool));
		
		// Make sure we have the proper components to contribute to the world
		this.powerConsumer = (PowerConsumer)gameObject.transform.GetComponent(typeof(PowerConsumer));

		// Spanner audio
		Cullee cullee = (Cullee)gameObject.transform.GetComponent(typeof(Cullee));
		AudioManager audioManager = AudioManager.GetInstance();
		this.electricSpannerAudio = audioManager.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_electricspanner", cullee);
		this.electricSpannerAudio.clip = this.ClickSound;
		this.electricSpannerAudio.priority = 50;

		// Extra sfx
		this.part = (ParticleSystem)this._transform.Find("LightningEmitter").GetComponent(typeof(ParticleSystem));
		this.particleLights = (Light)this._transform.Find("LightningEmitter/ParticleLights").GetComponent(typeof(Light));
		
		// Emission doubles as the firing flag read by IsFiring, so it must begin false.
		this.part.enableEmission = false;
		this.particleLights.enabled = false;
		this.isActivated = false;
	}

	public virtual IEnumerator Start()
	{
		this.electricSpannerToolListener.electricSpanner = this;
		this.itemTool.SetItemToolListener(this.electricSpannerToolListener);
		this.itemTool.SetActivateWithSwing(false); // Set this to true if the item has some sort of looping mechanism
		this.itemTool.SetActivateToggleable(false); // Set this to true if the item has some sort of looping mechanism

		// The saved value is loaded here, but the delayed Stop below still makes sure nothing is
		// firing on the first frames.
		this.isActivated = gameDataManager.GetData(this.gameDataManager.GetGUID(this._transform.gameObject), false);

		// Waiting until the end of the first frame makes this Stop run after Update has already
		// started.
		yield return new WaitForEndOfFrame();
		Stop();
	}

    // Update is called once per frame
	public virtual void Update()
	{
		// Watch for the item action input while this spanner is equipped
		if(this.replayer.GetButtonDown(9))
		{
			// Must be holding this spanner!
			if(this.playerManager.HasExamineObject() && this.playerManager.GetExamineObject().IsItemEquipped() && this.playerManager.GetExamineObject().GetTransform() == this._transform)
				this.isActivated = true;
		}
		else if(this.replayer.GetButtonUp(9))
		{
			// Must be holding this spanner!
			if(this.playerManager.HasExamineObject() && this.playerManager.GetExamineObject().IsItemEquipped() && this.playerManager.GetExamineObject().GetTransform() == this._transform)
				this.isActivated = false;
		}

        bool isFiring = IsFiring();

		// Stops as soon as activation drops, even before the branches below run.
		if(!isActivated && IsFiring())
			Stop();

		// Saves activation every frame under the object's GUID.
		this.gameDataManager.SetData(this.gameDataManager.GetGUID(this._transform.gameObject), isActivated);

		// Behaviour if an item was activated
		if(isActivated)
		{
			if(this.replayer.GetButton(9))
			{
				if(!isFiring)
					StartFiring();
			}
			else if(isFiring)
				StopFiring();
		}
		else
		{
			if(isFiring)
				StopFiring();
		}

        // counter accumulates frame time, so this block runs roughly once per second.
        this.counter += Time.deltaTime;
        if(this.counter > 1)
        {
            if(isFiring)
            {
                this.powerConsumer.UsePowerPerSecond();
            }
            this.counter = 0;

            // If we fired and used the last of the power, stop the spanner
            if(!this.powerConsumer.HasPower())
				Stop();
        }
	}

	public virtual IEnumerator Activate()
	{
		// This is handled in Update so activate does nothing initially
		yield return null;
	}


	/// <summary>
	/// Firing state is read from particle emission rather than kept in a separate field.
	/// </summary>
	public virtual bool IsFiring()
	{
		return this.part.enableEmission;
	}

	public virtual void StartFiring()
	{
		this.part.enableEmission = true;
		this.part.Play();
		this.particleLights.enabled = true;
		this.electricSpannerAudio.Play();
		// loop is set after Play; it still holds for that playback, so the sound repeats until
		// StopFiring.
		this.electricSpannerAudio.loop = true;
	}
	public virtual void Stop()
	{
		StopFiring();
	}
	public virtual void StopFiring()
	{
		this.part.enableEmission = false;
		this.part.Stop();
		this.particleLights.enabled = false;
		this.electricSpannerAudio.Stop();
	}
}
