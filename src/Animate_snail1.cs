/*
 * Animates a snail NPC whose behaviour state comes from a Weak NPC component that Awake adds.
 * Update maps that state to looping clips and, while Walk plays, slides the transform forward in
 * surges. FixedUpdate adds a torque that keeps the body upright until the NPC dies. A scene-loaded
 * handler re-fetches the GameDataManager instance used to remove a consumed snail.
 */
using System;
using System.Collections;
using System.Linq.Expressions;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityScript.Lang;
using Object = UnityEngine.Object;
using Array = System.Array;

[Serializable]
public class Animate_snail1 : MonoBehaviour
{
	public float StepDistance;
	
	public float AnimationSpeed;
	
	private bool isPickedUp;
	
	private float animationModifier;
	
	private NPC npc;
	
	private Transform _transform;
	
	private Rigidbody _rigidbody;
	
	private Animation _animation;
	
	private GameDataManager gameDataManager;
	
	private float walkCounter;
	
	private float uprightStability;
	
	private float uprightSpeed;
	
	private float predictedUpModifier;
	
	public Animate_snail1()
	{
		this.StepDistance = 5.3f;
		this.AnimationSpeed = 2.81f;
		this.uprightStability = 0.3f;
		this.uprightSpeed = 2f;
	}
	
	public void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		_animation = (Animation)_transform.GetComponent(typeof(Animation));
		// Added in Awake so that Start and every later frame can configure and query the NPC.
		npc = (((Component)_transform).gameObject.AddComponent(typeof(Weak)) as Weak);
		SceneManager.sceneLoaded += this.OnSceneLoaded;
	}
	
	public void OnDestroy()
	{
		SceneManager.sceneLoaded -= this.OnSceneLoaded;
	}
	
	public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// Death and ExitGame only unsubscribe. Introduction keeps the handler. Any other scene
		// unsubscribes after re-fetching the manager, so the handler acts at most once.
		if( loadedScene.name == "Death" || loadedScene.name == "ExitGame" )
		{
			SceneManager.sceneLoaded -= this.OnSceneLoaded;
		}
		if( loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" )
		{
			SceneManager.sceneLoaded -= this.OnSceneLoaded;
			gameDataManager = GameDataManager.GetInstance();
		}
	}
	
	public void Start()
	{
		gameDataManager = GameDataManager.GetInstance();
		// A random 0.01–0.09 boost keeps several snails from animating in lockstep; it is applied
		// before the surge length below is derived.
		AnimationSpeed += UnityEngine.Random.Range(0.01f, 0.09f);
		npc.SetTransformName(((Object)_transform).name);
		npc.SetEnergyLevel(80f);
		npc.SetScanRadius(1f);
		npc.SetStrength(0.3f);
		{
			// Sets the jittered speed on every clip of the Animation component, not only on Walk.
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator((object)_animation);
			while (enumerator.MoveNext())
			{
				object obj = enumerator.Current;
				var val = obj;
				if( !(val is AnimationState) )
				{
					val = RuntimeServices.Coerce(val, typeof(AnimationState));
				}
				var val2 = (AnimationState)val;
				val2.speed = AnimationSpeed;
				UnityRuntimeServices.Update(enumerator, val2);
			}
		}
		_animation.animatePhysics = true;
		_animation["Walk"].wrapMode = WrapMode.Loop;
		_animation["Idle"].wrapMode = WrapMode.Loop;
		_animation["Dead"].wrapMode = WrapMode.Loop;
		_animation["Rear"].wrapMode = WrapMode.Loop;
		// Half a Walk cycle in seconds at the base speed: the length of each surge.
		animationModifier = _animation["Walk"].length * 0.5f * (1f / AnimationSpeed);
		predictedUpModifier = (57.29578f * uprightStability / uprightSpeed);
	}
	
	public void PickedUp()
	{
		isPickedUp = true;
		npc.SetActive(false);
	}
	
	public void Released()
	{
		isPickedUp = false;
		npc.SetActive(true);
	}
	
	public void FixedUpdate()
	{
		if( enabled && !npc.IsDead() )
		{
			Vector3 predictedUp = Quaternion.AngleAxis((_rigidbody.angularVelocity.magnitude * predictedUpModifier), _rigidbody.angularVelocity) * _transform.up;
			// Torque toward world up, with a 0.15 s look-ahead from uprightStability/uprightSpeed.
			Vector3 torqueVector = Vector3.Cross(predictedUp, Vector3.up);
			_rigidbody.AddTorque(torqueVector * uprightSpeed * uprightSpeed);
		}
	}
	
	public void Update()
	{
		if( enabled )
		{
			if( npc.IsDead() )
			{
				_animation.CrossFade("Dead", 0.3f, PlayMode.StopAll);
				if( npc.IsConsumed() )
				{
					gameDataManager.RemoveFromGame(((Component)_transform).gameObject);
				}
			}
			else
			{
				if( npc.IsAttacking() )
				{
					_animation.CrossFade("Rear", 0.3f, PlayMode.StopAll);
				}
				else
				{
					// Both branches choose Walk, so a living snail that is not attacking defaults
					// to walking. The checks below may replace that choice in the same frame.
					if( npc.HasTarget() || npc.IsScared() )
					{
						_animation.CrossFade("Walk", 0.3f, PlayMode.StopAll);
					}
					else if( npc.IsAttacking() )
					{
						_animation.CrossFade("Rear", 0.3f, PlayMode.StopAll);
					}
					else
					{
						_animation.CrossFade("Walk", 0.3f, PlayMode.StopAll);
					}
					// Being carried wins over resting: a held snail shows Dead, and Idle only
					// follows a rest that is not mid-turn.
					if( isPickedUp )
					{
						_animation.CrossFade("Dead", 0.3f, PlayMode.StopAll);
					}
					else if( npc.IsResting() && !npc.IsTurning() )
					{
						_animation.CrossFade("Idle", 0.5f, PlayMode.StopAll);
					}
				}
				if( _animation.IsPlaying("Walk") && !_animation.IsPlaying("Idle") && !_animation.IsPlaying("Dead") )
				{
					walkCounter += Time.deltaTime;
					if( walkCounter >= animationModifier )
					{
						// Resetting to 0.02 instead of 0 restarts the surge slowly without
						// stopping it outright.
						walkCounter = 0.02f;
					}
					// Distance grows with walkCounter within each surge, e.g. 5.3 × speed 2.85 ×
					// counter 0.25 × 0.02 s ≈ 0.076 units this frame.
					_transform.Translate(Vector3.forward * StepDistance * _animation["Walk"].speed * walkCounter * Time.deltaTime);
				}
			}
		}
	}
	
	public void Main()
	{
	}
}
