/*
 * Lets the player move a cryo platform up or down. A locked controller only plays the error sound.
 * Otherwise it plays the interact sound and raises or lowers the platform, depending on whether it
 * is currently up. While moving, the busy flag makes Activate do nothing, the pod door ignores the
 * player, and particles play. Lowering first closes the door if it is open.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HibernationPodController : MonoBehaviour
{
	private Transform _transform;

	public bool Locked;

	[Tooltip("The CryoPlatformTrigger this controller controls")]
	public CryoPlatformTrigger CryoPlatform;
	[Tooltip("Start the hibernation pod in the upright position")]
	public bool StartUpright;
	public AudioClip InteractSound;
	public AudioClip ErrorSound;
	public ParticleSystem MovementParticleSystem;
	[Tooltip("This will lock the pod door while it's moving")]
	public StandardDoor PodDoor;

	private AudioSource controllerAudioSource;

	private bool busy;

	public virtual void Awake() 
	{
		_transform = transform;

		AudioManager audioManager = AudioManager.GetInstance();
		controllerAudioSource = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_controller");
	}

	public virtual IEnumerator Activate()
	{
		// When busy, the whole locked/unlocked branch is skipped, so no sound plays and no
		// movement starts.
		if(!busy)
		if(Locked)
		{
			controllerAudioSource.clip = ErrorSound;
			controllerAudioSource.Play();
		}
		else
		{
			controllerAudioSource.clip = InteractSound;
			controllerAudioSource.Play();
			// Movement runs in its own coroutine that Activate does not wait for. The busy flag,
			// set inside Raise and Lower, is what blocks overlapping moves.
			if(!CryoPlatform.IsUp()) StartCoroutine(Raise());
			else StartCoroutine(Lower());
		}
		yield return null;
	}

	public virtual IEnumerator Raise()
	{
		busy = true;
		if(PodDoor) PodDoor.RespondToPlayer = false;
		if(MovementParticleSystem) MovementParticleSystem.Play();
		yield return StartCoroutine(CryoPlatform.Up());
		if(MovementParticleSystem) MovementParticleSystem.Stop();
		if(PodDoor) PodDoor.RespondToPlayer = true;
		busy = false;
	}

	public virtual IEnumerator Lower()
	{
		busy = true;
		if(PodDoor)
		{
			PodDoor.RespondToPlayer = false;
			// Close the hibernation door if open
			if(PodDoor.IsOpen()) yield return StartCoroutine(PodDoor.CloseDoor());
		}
		if(MovementParticleSystem) MovementParticleSystem.Play();
		yield return StartCoroutine(CryoPlatform.Down());
		if(MovementParticleSystem) MovementParticleSystem.Stop();
		if(PodDoor) PodDoor.RespondToPlayer = true;	
		busy = false;
	}
}
