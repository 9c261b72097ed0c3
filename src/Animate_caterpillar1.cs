/*
 * Drives a caterpillar creature. A Weak NPC component, added in Start, decides its behaviour, and
 * this script turns the NPC's state into animation cross-fades in Update and into physics in
 * FixedUpdate. Update picks a clip and, while Walk plays, computes the step offset dir, which
 * FixedUpdate then applies to the rigidbody on every physics step. A caterpillar that starts
 * rolled onto its side or upside down has Unity gravity off and is pressed toward its own local
 * down instead. Normal gravity comes back on a second collision or when it is picked up, and from
 * then on a torque keeps the living caterpillar upright.
 */
#pragma warning disable 109
#pragma warning disable 169
#pragma warning disable 219
#pragma warning disable 414

[System.SerializableAttribute]
public partial class Animate_caterpillar1 :
	UnityEngine.MonoBehaviour
{
	private new UnityEngine.Transform   _transform;
	private new UnityEngine.Rigidbody   _rigidbody;
	    public       float             StepDistance;
	    public       float             AnimationSpeed;
	    private      bool              isPickedUp;
	    public       bool              RandomizeStartPosition;
	    private      NPC               npc;
	    private      GameDataManager   gameDataManager;
	    private new  UnityEngine.Animation _animation;
	    /// <summary>
	    /// Seconds into the current step cycle of the Walk clip; Update wraps it and uses it both
	    /// to gate and to scale each forward step.
	    /// </summary>
	    private      float             walkCounter;
	    private      float             uprightStability;
	    private      float             uprightSpeed;
	    /// <summary>
	    /// Degrees per radian times uprightStability / uprightSpeed, set in Start; with the
	    /// defaults, 57.29578 * 0.3 / 2 gives about 8.59.
	    /// </summary>
	    private      float             predictedUpModifier;
	    /// <summary>
	    /// Set in Update only while Walk plays, and applied by FixedUpdate on every physics step,
	    /// so between recomputations the last value keeps being applied.
	    /// </summary>
	    private      UnityEngine.Vector3 dir;
	    /// <summary>
	    /// Counts every collision entered since the object was created and is never reset.
	    /// </summary>
	    private      int               collisionCount;

	public Animate_caterpillar1 () 
	{
		StepDistance = 5.3f;
		AnimationSpeed = 2.81f;
		RandomizeStartPosition = true;
		uprightStability = 0.3f;
		uprightSpeed = 2f;
	}

	public virtual new void Awake ()
	{
		_transform = base.transform;
		_rigidbody = (UnityEngine.Rigidbody)(((UnityEngine.Component)_transform).GetComponent(typeof(UnityEngine.Rigidbody)));
		_animation = (UnityEngine.Animation)(((UnityEngine.Component)_transform).GetComponent(typeof(UnityEngine.Animation)));
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene,UnityEngine.SceneManagement.LoadSceneMode>(this.OnSceneLoaded);
	}

	public virtual new void OnDestroy ()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene,UnityEngine.SceneManagement.LoadSceneMode>(this.OnSceneLoaded);
	}

	public virtual new void OnSceneLoaded (UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		if (loadedScene.name == "Death")
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene,UnityEngine.SceneManagement.LoadSceneMode>(this.OnSceneLoaded);
		}
		if (loadedScene.name == "ExitGame")
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene,UnityEngine.SceneManagement.LoadSceneMode>(this.OnSceneLoaded);
		}
		// Every scene except Introduction removes the handler, so it stays subscribed only while
		// Introduction scenes load; ordinary level scenes also fetch the GameDataManager singleton
		// again.
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
		{
			UnityEngine.SceneManagement.SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene,UnityEngine.SceneManagement.LoadSceneMode>(this.OnSceneLoaded);
			gameDataManager = GameDataManager.GetInstance();
		}
	}

	public virtual new void Start ()
	{
		gameDataManager = GameDataManager.GetInstance();
		if (RandomizeStartPosition)
		{
			// Random.Range with ints excludes the upper bound, so the index is 0 to 3 and each of
			// the four roll angles is equally likely.
			int   shiftIndex = (new int[]{0,90,180,270})[UnityEngine.Random.Range(0, 4)];
			UnityEngine.Quaternion   startRotation = _transform.rotation;
			UnityEngine.Vector3   startEuler = startRotation.eulerAngles;
			startEuler.z = shiftIndex;
			startRotation.eulerAngles = startEuler;
			_transform.rotation = startRotation;
		}
		// Adds 0.01 to 0.09, so the default 2.81 becomes 2.82 to 2.90 and separate caterpillars
		// animate at slightly different rates.
		AnimationSpeed += UnityEngine.Random.Range(0.01f, 0.09f);
		_rigidbody.useGravity = false;
		// Only an unrolled start, where z reads 0 because eulerAngles reports 0 to 360, gets Unity
		// gravity; the 90, 180 and 270 starts rely on the local-down force in FixedUpdate.
		if (!(_transform.rotation.eulerAngles.z > 0.1f))
		{
			_rigidbody.useGravity = true;
		}
		// The added Weak component is cast to NPC, so Weak must derive from NPC; every later state
		// query goes through this instance.
		npc = ((NPC)(base.gameObject.AddComponent(typeof(Weak))));
		npc.SetTransformName(((UnityEngine.Object)_transform).name);
		npc.SetEnergyLevel(80f);
		npc.SetScanRadius(3f);
		npc.SetStrength(0.3f);
		// Gives every clip the jittered AnimationSpeed; Rear is set to 0.1 afterwards, so that
		// assignment has to stay after this loop.
		System.Collections.IEnumerator    enumerator = UnityScript.Lang.UnityRuntimeServices.GetEnumerator((object)(_animation));
		while (enumerator.MoveNext())
		{
			UnityEngine.AnimationState currentState = ((UnityEngine.AnimationState)(enumerator.Current));
			currentState.speed = AnimationSpeed;
			UnityScript.Lang.UnityRuntimeServices.Update(enumerator, (object)currentState);
		}
		_animation.animatePhysics = true;
		_animation["Idle"].wrapMode = UnityEngine.WrapMode.Loop;
		_animation["Walk"].wrapMode = UnityEngine.WrapMode.Loop;
		_animation["Rear"].wrapMode = UnityEngine.WrapMode.Loop;
		_animation["Dead"].wrapMode = UnityEngine.WrapMode.Loop;
		_animation["Rear"].speed = 0.1f;
		predictedUpModifier = 57.29578f * uprightStability / uprightSpeed;
	}

	public virtual new void PickedUp ()
	{
		isPickedUp = true;
		npc.SetActive(false);
		// Released does not turn gravity off again, so a caterpillar that has been carried stays
		// under normal gravity and the upright torque.
		_rigidbody.useGravity = true;
	}

	public virtual new void Released ()
	{
		isPickedUp = false;
		npc.SetActive(true);
	}

	public virtual new void FixedUpdate ()
	{
		if (((UnityEngine.Behaviour)this).enabled)
		{
			if (!_rigidbody.useGravity)
			{
				// Pushes along the caterpillar's own down axis with gravity's magnitude, which
				// keeps a wall or ceiling start pressed against the surface beneath it.
				UnityEngine.Vector3    worldDown = _transform.TransformDirection(UnityEngine.Vector3.down);
				_rigidbody.AddForce(worldDown * UnityEngine.Physics.gravity.magnitude);
			}
			else
			{
				if (!npc.IsDead())
				{
					// Rotates the current up vector by the angle the body would turn in
					// uprightStability / uprightSpeed seconds at its present angular velocity; for
					// example, 2 rad/s gives 2 * 8.59, about 17.2 degrees. The cross product with
					// world up is a torque back toward upright, scaled by uprightSpeed squared,
					// which is 4 with the defaults.
					UnityEngine.Vector3    predictedUp = UnityEngine.Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * predictedUpModifier, _rigidbody.angularVelocity) * _transform.up;
					UnityEngine.Vector3    torqueVector = UnityEngine.Vector3.Cross(predictedUp, UnityEngine.Vector3.up);
					_rigidbody.AddTorque(torqueVector * uprightSpeed * uprightSpeed);
				}
			}
			_rigidbody.MovePosition(_rigidbody.position + dir);
		}
	}

	public virtual new void OnCollisionEnter (UnityEngine.Collision coll)
	{
		collisionCount++;
		// The first contact leaves gravity as it is; from the second contact on, the caterpillar
		// falls back to normal gravity.
		if (collisionCount > 1)
		{
			_rigidbody.useGravity = true;
		}
	}

	public virtual new void Update ()
	{
		if (((UnityEngine.Behaviour)this).enabled)
		{
			if (npc.IsDead())
			{
				_animation.CrossFade("Dead", 0.3f, UnityEngine.PlayMode.StopAll);
				if (npc.IsConsumed())
				{
					gameDataManager.RemoveFromGame(((UnityEngine.Component)_transform).gameObject);
				}
			}
			else
			{
				// A later CrossFade in the same frame replaces an earlier one, so in the
				// non-attacking branch the picked-up Dead clip or the resting Idle clip wins over
				// Walk. An attacking caterpillar skips the picked-up check entirely.
				if (npc.IsAttacking())
				{
					_animation.CrossFade("Rear", 0.3f, UnityEngine.PlayMode.StopAll);
				}
				else
				{
					if (npc.HasTarget() || npc.IsScared())
					{
						_animation.CrossFade("Walk", 0.3f, UnityEngine.PlayMode.StopAll);
					}
					else
					{
						if (npc.IsAttacking())
						{
							_animation.CrossFade("Rear", 0.3f, UnityEngine.PlayMode.StopAll);
						}
						else
						{
							_animation.CrossFade("Walk", 0.3f, UnityEngine.PlayMode.StopAll);
						}
					}
					if (isPickedUp)
					{
						_animation.CrossFade("Dead", 0.3f, UnityEngine.PlayMode.StopAll);
					}
					else
					{
						if (npc.IsResting() && !npc.IsTurning())
						{
							_animation.CrossFade("Idle", 0.5f, UnityEngine.PlayMode.StopAll);
						}
					}
				}
				if (_animation.IsPlaying("Walk") && !_animation.IsPlaying("Idle") && !_animation.IsPlaying("Dead"))
				{
					walkCounter += UnityEngine.Time.deltaTime;
					// Wraps the counter once it reaches half the Walk clip length divided by
					// AnimationSpeed; for a 1 s clip at speed 2.85 this is about 0.175 s. The
					// reset value 0.05 is still below the 20% threshold of about 0.070 s, so each
					// cycle begins with a pause.
					if (!(walkCounter < _animation["Walk"].length * 0.5f * (1f / AnimationSpeed)))
					{
						walkCounter = 0.05f;
					}
					float   stepAmount = 1f;
					// No forward step in the first 20% of the clip length; this threshold is
					// scaled by 1/AnimationSpeed, like the wrap point.
					if (!(walkCounter >= _animation["Walk"].length * 0.2f * (1f / AnimationSpeed)))
					{
						stepAmount = 0;
					}
					// The step shrinks as the cycle advances. With StepDistance 5.3,
					// AnimationSpeed 2.85, walkCounter 0.1 and a 0.02 s frame, dir is 5.3 * 2.75 *
					// 0.02, about 0.29 along the untransformed forward axis.
					dir = stepAmount * UnityEngine.Vector3.forward * StepDistance * (AnimationSpeed - walkCounter) * UnityEngine.Time.deltaTime;
				}
			}
		}
	}

	public virtual new void Main ()
	{
	}
}
