/*
 * Slides a door, and optionally rotates it, between two poses, and remembers which pose it is in.
 * Start turns Direction into a world-space offset and, when GameDataManager holds the object as
 * open, jumps straight to the open pose. Activate fires each EventCallback with 2 and then runs
 * MoveDoor. MoveDoor eases from the current pose to the pose that GetEndPosition and
 * GetEndRotation report, over 70% of OpenSound's length, and then toggles isOpen and saves it.
 * While busy is set, further Activate calls do nothing.
 */
#pragma warning disable 109
#pragma warning disable 169
#pragma warning disable 219
#pragma warning disable 414

[System.SerializableAttribute]
[UnityEngine.RequireComponentAttribute(typeof(Activatable))]
public partial class Animate_door :
	UnityEngine.MonoBehaviour
{
	private new UnityEngine.Transform   _transform;
	    [UnityEngine.TooltipAttribute("This can be a fully qualified value, encompassing both direction and distance")]
	    public       UnityEngine.Vector3 Direction;
	    public       UnityEngine.Vector3 Rotation;
	    public       UnityEngine.Vector3 InitialGap;
	    public       int               MaxOpenDegrees;
	    public       UnityEngine.AudioClip OpenSound;
	    public       UnityEngine.AudioClip CloseSound;
	    private      bool              isOpen;
	    private      bool              busy;
	    private      GameDataManager   gameDataManager;
	    private      UnityEngine.AudioSource doorAudio;
	    private      AudioManager      audioManager;
	    private      UnityEngine.Vector3 closedRot;
	    private      Activatable       activatable;
	    public       EventCallback[]   EventCallbacks;

	public Animate_door () 
	{
		Direction = UnityEngine.Vector3.up;
		Rotation = UnityEngine.Vector3.zero;
		InitialGap = UnityEngine.Vector3.zero;
		MaxOpenDegrees = 90;
	}

	public virtual new void Awake ()
	{
		_transform = base.transform;
		gameDataManager = GameDataManager.GetInstance();
		activatable = (Activatable)(((UnityEngine.Component)_transform).GetComponent(typeof(Activatable)));
		audioManager = AudioManager.GetInstance();
		doorAudio = audioManager.AddAudioSource(((UnityEngine.Component)_transform).gameObject, LowPassFilterLayer.Default, "_door");
		doorAudio.priority = 7;
		closedRot = _transform.localEulerAngles;
		closedRot.x = (float)0;
		closedRot.z = (float)0;
	}

	public virtual new void Start ()
	{
		// From here on Direction is in world space; GetEndPosition and the open-state restore
		// below both depend on Start having run.
		Direction = _transform.TransformDirection(Direction);
		isOpen = gameDataManager.GetData(((UnityEngine.Component)_transform).gameObject, false);
		if (isOpen)
		{
			_transform.position = _transform.position + Direction;
			_transform.rotation = _transform.rotation * UnityEngine.Quaternion.Euler(Rotation);
			activatable.SetActivated(true);
		}
		if (InitialGap != UnityEngine.Vector3.zero)
		{
			// Quaternion.Lerp clamps its factor to 1, so this applies the full InitialGap turn in
			// one step.
			_transform.rotation = UnityEngine.Quaternion.Lerp(_transform.rotation, _transform.rotation * UnityEngine.Quaternion.Euler(InitialGap), (float)100);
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
			// StartCoroutine runs MoveDoor up to its first yield immediately, so busy is already
			// true by the time this yields, and a second Activate in the same frame takes the
			// yield break.
			yield return StartCoroutine(MoveDoor());
		}
		else
		{
			yield break;
		}
	}

	public virtual new bool IsBusy ()
	{
		return busy;
	}

	public virtual new bool IsOpen ()
	{
		return isOpen;
	}

	public virtual new UnityEngine.Vector3 GetEndPosition ()
	{
		// A closed door moves by +Direction and an open one by -Direction, measured from wherever
		// the transform is when this is called.
		return (!isOpen) ? (_transform.position + Direction) : (_transform.position - Direction);
	}

	public virtual new UnityEngine.Quaternion GetEndRotation ()
	{
		return (!isOpen) ? (_transform.rotation * UnityEngine.Quaternion.Euler(Rotation)) : (_transform.rotation * UnityEngine.Quaternion.Inverse(UnityEngine.Quaternion.Euler(Rotation)));
	}

	public virtual new System.Collections.IEnumerator MoveDoor ()
	{
		busy = true;
		float   duration = OpenSound.length * 0.7f;
		// Lerp (LinearInterpolate): http://en.wikipedia.org/wiki/Linear_interpolation
		float   startTime = UnityEngine.Time.time;
		float   timeDiff = UnityEngine.Time.time - startTime;
		float   amount = 0;
		UnityEngine.Vector3   doorStartPos = _transform.position;
		UnityEngine.Vector3   endPos = this.GetEndPosition();
		UnityEngine.Quaternion   doorStartRot = _transform.rotation;
		UnityEngine.Quaternion   endRot = this.GetEndRotation();
		bool    doRot = Rotation != UnityEngine.Vector3.zero;
		bool    played = false;
		while (timeDiff < duration)
		{
			timeDiff = UnityEngine.Time.time - startTime;
			amount = timeDiff / duration;
			// Applies smootherstep, 6t^5 - 15t^4 + 10t^3, and then SmoothStep on top of it. At a
			// quarter of the duration, 0.25 becomes about 0.104 and then about 0.030 of the way.
			// SmoothStep clamps to 0..1, so a final frame with t past 1 still lands exactly on the
			// end pose.
			amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
			_transform.position = UnityEngine.Vector3.Lerp(doorStartPos, endPos, UnityEngine.Mathf.SmoothStep((float)0, 1f, amount));
			if (doRot)
			{
				_transform.rotation = UnityEngine.Quaternion.Lerp(doorStartRot, endRot, UnityEngine.Mathf.SmoothStep((float)0, 1f, amount));
			}
			yield return null;
			// The clip starts after the first frame of motion and plays once per move.
			if (!played)
			{
				doorAudio.clip = OpenSound;
				doorAudio.loop = false;
				doorAudio.Play();
				played = true;
			}
		}
		isOpen = !isOpen;
		busy = false;
		// The new state is stored per GameObject, and Start reads it back to restore the door.
		gameDataManager.SetData(((UnityEngine.Component)_transform).gameObject, isOpen);
	}

	public virtual new void Main ()
	{
	}
}
