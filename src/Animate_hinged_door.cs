/*
 * Swings a hinged door about its local X axis in time with its open or close sound, and keeps the
 * open state in GameDataManager. Activate fires each EventCallback with 2 and starts HandleDoor
 * unless a swing is already running. HandleDoor sets busy, plays the matching clip and turns the
 * door one degree for each second of that clip. Start restores a saved open door by applying the
 * same turn at once.
 */
#pragma warning disable 109
#pragma warning disable 169
#pragma warning disable 219
#pragma warning disable 414

[System.SerializableAttribute]
[UnityEngine.RequireComponentAttribute(typeof(Activatable))]
public partial class Animate_hinged_door :
	UnityEngine.MonoBehaviour
{
	private new UnityEngine.Transform   _transform;
	    public       UnityEngine.Vector3 Direction;
	    /// <summary>
	    /// Its sign follows the door state: it starts at 1 and is negated on every toggle and when
	    /// Start restores an open door, so with the default it is positive while closed and
	    /// negative while open.
	    /// </summary>
	    public       float             DoorPositionModifier;
	    public       UnityEngine.AudioClip OpenSound;
	    public       UnityEngine.AudioClip CloseSound;
	    private      bool              isOpen;
	    private      bool              busy;
	    private      UnityEngine.Transform door;
	    private      GameDataManager   gameDataManager;
	    private      UnityEngine.AudioSource doorAudio;
	    public       EventCallback[]   EventCallbacks;

	public Animate_hinged_door () 
	{
		Direction = UnityEngine.Vector3.up;
		DoorPositionModifier = 1f;
	}

	public virtual new void Awake ()
	{
		_transform = base.transform;
		gameDataManager = GameDataManager.GetInstance();
		AudioManager      audioManager = AudioManager.GetInstance();
		doorAudio = audioManager.AddAudioSource(((UnityEngine.Component)_transform).gameObject, LowPassFilterLayer.Default, "_door");
		doorAudio.priority = 7;
	}

	public virtual new void Start ()
	{
		door = _transform;
		if ((UnityEngine.Object)door == (UnityEngine.Object)null)
		{
			door = _transform.parent;
		}
		if ((UnityEngine.Object)door == (UnityEngine.Object)null)
		{
			throw new UnityEngine.UnityException("Unable to find door for " + ((UnityEngine.Object)_transform).name);
		}
		Direction = _transform.TransformDirection(Direction);
		isOpen = gameDataManager.GetData(((UnityEngine.Component)_transform).gameObject, false);
		if (isOpen)
		{
			// Turned as HandleDoor turns it open, a degree for each second of the open sound.
			door.Rotate(UnityEngine.Vector3.right * OpenSound.length);
			DoorPositionModifier *= -1.00f;
		}
	}

	public virtual new System.Collections.IEnumerator Activate ()
	{
		if (!busy)
		{
			if (EventCallbacks != null)
			{
				int         i = 0;
				EventCallback[]  ranOnce = EventCallbacks;
				for (; i < ranOnce.Length; ++i)
				{
					ranOnce[i].ActivateCallback(2);
				}
			}
			// HandleDoor sets busy before its first yield, and StartCoroutine runs it that far
			// immediately, so a repeat Activate in the same frame does nothing.
			yield return StartCoroutine(HandleDoor());
		}
		else
		{
			yield break;
		}
	}

	public virtual new bool IsOpen ()
	{
		return isOpen;
	}

	public virtual new System.Collections.IEnumerator HandleDoor ()
	{
		busy = true;
		float   duration = default(float);
		// The clip is chosen by the state before the swing, and its length sets how long the swing
		// runs; for a 2 s clip the loop runs for about 2 s.
		if (isOpen)
		{
			duration = CloseSound.length;
			doorAudio.clip = CloseSound;
		}
		else
		{
			duration = OpenSound.length;
			doorAudio.clip = OpenSound;
		}
		doorAudio.Play();
		// Lerp (LinearInterpolate): http://en.wikipedia.org/wiki/Linear_interpolation
		float   startTime = UnityEngine.Time.time;
		float   timeDiff = UnityEngine.Time.time - startTime;
		float   amount = 0;
		UnityEngine.Vector3   doorStartPos = door.position;
		UnityEngine.Vector3   endPos = doorStartPos + Direction * DoorPositionModifier;
		while (timeDiff < duration)
		{
			timeDiff = UnityEngine.Time.time - startTime;
			amount = timeDiff / duration;
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			// Adding deltaTime degrees each frame sums to roughly the clip length in degrees,
			// about 2 degrees for a 2 s clip. The last pass begins before the time check ends the
			// loop, so the total can exceed that by up to one frame.
			door.Rotate(UnityEngine.Vector3.right * UnityEngine.Time.deltaTime);
			yield return null;
		}
		// The state flips and is saved only after the swing finishes; busy is cleared last.
		isOpen = !isOpen;
		DoorPositionModifier *= -1f;
		gameDataManager.SetData(((UnityEngine.Component)_transform).gameObject, isOpen);
		busy = false;
	}

	public virtual new void Main ()
	{
	}
}
