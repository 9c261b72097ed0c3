/*
 * Animates a spider NPC backed by a Normal NPC component created in Start. Each frame, Update
 * calls Work, which maps NPC state (dead, chasing or scared, attacking, carried, upside down,
 * resting) to clips. While Walk plays, Work moves the spider forward in surges and loops the walk
 * sound. FixedUpdate keeps the body upright except when the NPC is dead or upside down, so a
 * flipped spider stays down and squirms. A scene-loaded handler re-fetches GameDataManager, which
 * removes the spider once it is consumed.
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
public class Animate_spider1 : MonoBehaviour
{
	public float StepDistance;
	
	public float AnimationSpeed;
	
	public float ScanRadius;
	
	public AudioClip WalkSound;
	
	private AudioSource critterAudio;
	
	private bool isPickedUp;
	
	private NPC npc;
	
	private float animationModifier;
	
	private float runSpeed;
	
	private Transform _transform;
	
	private Rigidbody _rigidbody;
	
	private Animation _animation;
	
	private GameDataManager gameDataManager;
	
	private float predictedUpStability;
	
	private float predictedUpSpeed;
	
	private float walkCounter;
	
	public Animate_spider1()
	{
		this.StepDistance = 5.31f;
		this.AnimationSpeed = 2f;
		this.ScanRadius = 9f;
		this.predictedUpStability = 0.3f;
		this.predictedUpSpeed = 2f;
	}
	
	public void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
		_animation = (Animation)_transform.GetComponent(typeof(Animation));
		AudioManager instance = AudioManager.GetInstance();
		// Priority 90 on Unity's 0–256 scale, where lower values win when voices run short.
		critterAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_critter");
		critterAudio.priority = 90;
		SceneManager.sceneLoaded += this.OnSceneLoaded;
	}
	
	public void OnDestroy()
	{
		SceneManager.sceneLoaded -= this.OnSceneLoaded;
	}
	
	public void FixedUpdate()
	{
		if( enabled && !npc.IsDead() && !npc.IsUpsideDown() )
		{
			Vector3 predictionUp = Vector3.up;
			// Predicts the up vector 0.15 s ahead (stability 0.3 / speed 2) from the current spin,
			// then torques it back toward world up.
			Vector3 predictedUp = Quaternion.AngleAxis((_rigidbody.angularVelocity.magnitude * 57.29578f * predictedUpStability / predictedUpSpeed), _rigidbody.angularVelocity) * _transform.up;
			Vector3 torqueVector = Vector3.Cross(predictedUp, predictionUp);
			_rigidbody.AddTorque(torqueVector * predictedUpSpeed * predictedUpSpeed);
		}
	}
	
	public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		// Death and ExitGame only unsubscribe. Introduction keeps the handler. Any other scene
		// unsubscribes after re-fetching the manager.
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
		AnimationSpeed += UnityEngine.Random.Range(0.01f, 0.09f);
		critterAudio.loop = true;
		critterAudio.clip = WalkSound;
		// Created here rather than in Awake, so nothing may query npc before Start runs.
		npc = (((Component)_transform).gameObject.AddComponent(typeof(Normal)) as Normal);
		npc.SetTransformName(((Object)_transform).name);
		npc.SetEnergyLevel(90f);
		npc.SetHealth(90f);
		npc.SetScanRadius(ScanRadius);
		npc.ScanRate = 0.5f;
		npc.SetAttackTurnSpeedModifier(4f);
		// Uses the jittered speed from above, giving a surge of half a Walk cycle at base speed.
		animationModifier = _animation["Walk"].length * 0.5f * (1f / AnimationSpeed);
		{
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
		// Chasing or fleeing plays Walk 1.5 times faster, e.g. 2.05 becomes 3.075. Because the
		// translation multiplies by Walk's speed, ground speed rises by the same factor.
		runSpeed = AnimationSpeed * 1.5f;
		_animation.animatePhysics = true;
		_animation["Idle"].wrapMode = WrapMode.Loop;
		_animation["Walk"].wrapMode = WrapMode.Loop;
		// Rear plays once, so an attack lunge ends by itself and is blended over the walk rather
		// than replacing it.
		_animation["Rear"].wrapMode = WrapMode.Once;
		_animation["Dead"].wrapMode = WrapMode.Loop;
		_animation["Squirm"].wrapMode = WrapMode.Loop;
		_animation["Idle"].speed = 0.3f;
		_animation["Rear"].speed = 2f;
		_animation["Squirm"].speed = UnityEngine.Random.Range(0.9f, 1.2f);
	}
	
	public void Update()
	{
		if( enabled )
		{
			Work();
		}
	}
	
	public void PickedUp()
	{
		critterAudio.Stop();
		isPickedUp = true;
		npc.SetActive(false);
	}
	
	public void Released()
	{
		isPickedUp = false;
		npc.SetActive(true);
	}
	
	public void Work()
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
				if( npc.HasTarget() || npc.IsScared() )
				{
					_animation["Walk"].speed = runSpeed;
					// Skipping the crossfade while Rear plays keeps a lunge from being cut short.
					if( !_animation.IsPlaying("Rear") )
					{
						_animation.CrossFade("Walk", 0.5f);
					}
					if( npc.IsAttacking() )
					{
						_animation.Blend("Rear", 1f, 0.1f);
					}
				}
				else
				{
					_animation["Walk"].speed = AnimationSpeed;
					if( npc.IsAttacking() )
					{
						_animation.Blend("Rear", 1f, 0.1f);
					}
					else
					{
						_animation.CrossFade("Walk", 0.3f);
					}
				}
				// This is not an else-if: a carried spider still reaches the upside-down check,
				// and Squirm then overrides Dead.
				if( isPickedUp )
				{
					_animation.CrossFade("Dead", 0.3f, PlayMode.StopAll);
				}
				if( npc.IsUpsideDown() )
				{
					_animation.CrossFade("Squirm", 0.3f, PlayMode.StopAll);
				}
				else if( !isPickedUp && npc.IsResting() && !npc.IsTurning() )
				{
					_animation.CrossFade("Idle", 0.3f);
				}
				else if( !npc.IsResting() )
				{
					// Stops a leftover Idle as soon as the NPC leaves its rest, so the walk check
					// below can pass.
					_animation.Stop("Idle");
				}
				if( _animation.IsPlaying("Walk") && !_animation.IsPlaying("Idle") && !_animation.IsPlaying("Dead") && !_animation.IsPlaying("Squirm") )
				{
					walkCounter += Time.deltaTime;
					if( walkCounter >= animationModifier )
					{
						// Restarts the surge from 0.02 instead of 0 so motion never fully halts
						// between cycles.
						walkCounter = 0.02f;
					}
					_transform.Translate(Vector3.forward * StepDistance * _animation["Walk"].speed * walkCounter * Time.deltaTime);
					if( !critterAudio.isPlaying )
					{
						critterAudio.Play();
					}
				}
				else if( critterAudio.isPlaying )
				{
					critterAudio.Stop();
				}
			}
		}
	}
	
	public void Main()
	{
	}
}
