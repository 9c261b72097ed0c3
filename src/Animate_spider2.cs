/*
 * Drives a physics spider through an upright-keeping torque in FixedUpdate, a randomized animation
 * setup in Start, and a choice each frame of Idle, Walk, Rear, Dead or Squirm. That choice follows
 * the state of a Weak NPC component that Start adds. Walking moves the transform forward directly
 * rather than through the rigidbody, at a speed that ramps within each walk period. PickedUp and
 * Released toggle the NPC's activity, and the Dead pose is forced while the spider is carried. A
 * sceneLoaded handler refreshes the GameDataManager reference and removes itself.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityScript.Lang;
using Boo.Lang;

[Serializable]
public class Animate_spider2 : MonoBehaviour
{
    public float StepDistance;
    public float AnimationSpeed;
    private bool isPickedUp;
    private float animationModifier;
    private float runSpeed;
    private NPC npc;
    private Transform _transform;
    private Rigidbody _rigidbody;
    private Animation _animation;
    private GameDataManager gameDataManager;
    private float predictedUpStability;
    private float predictedUpSpeed;
    private float walkCounter;
    
    public Animate_spider2() : base()
    {
        StepDistance = 5.3f;
        AnimationSpeed = 2.81f;
        predictedUpStability = 0.3f;
        predictedUpSpeed = 2f;
    }

    public virtual void Awake()
    {
        _transform = transform;
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        _animation = (Animation)_transform.GetComponent(typeof(Animation));
        SceneManager.sceneLoaded += (UnityEngine.Events.UnityAction<Scene, LoadSceneMode>)OnSceneLoaded;
    }

    public virtual void OnDestroy()
    {

    }

    public virtual void FixedUpdate()
    {
        if (base.enabled && !npc.IsDead() && !npc.IsUpsideDown())
        {
            Vector3 _worldUp = Vector3.up;
            // Predicts where the up axis will point after the current spin. Angular speed in rad/s
            // is converted to degrees (57.29578 = 180/pi), scaled by predictedUpStability /
            // predictedUpSpeed (0.3 / 2 by default), and used to rotate up about the spin axis.
            Vector3 _predictedUp = Quaternion.AngleAxis(_rigidbody.angularVelocity.magnitude * 57.29578f * predictedUpStability / predictedUpSpeed, _rigidbody.angularVelocity) * _transform.up;
            // The cross product with world up gives a torque axis that tips the predicted up back
            // toward vertical; it is zero when already upright.
            Vector3 _torqueVector = Vector3.Cross(_predictedUp, _worldUp);
            _rigidbody.AddTorque(_torqueVector * predictedUpSpeed * predictedUpSpeed);
        }
    }


    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // Only a load of Introduction leaves the handler subscribed; any other scene unsubscribes
        // it, and scenes other than Death and ExitGame also fetch a fresh GameDataManager.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
            SceneManager.sceneLoaded -= (UnityEngine.Events.UnityAction<Scene, LoadSceneMode>)OnSceneLoaded;
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
        {
            SceneManager.sceneLoaded -= (UnityEngine.Events.UnityAction<Scene, LoadSceneMode>)OnSceneLoaded;
            gameDataManager = GameDataManager.GetInstance();
        }
    }
    
    public virtual void Start()
    {
        gameDataManager = GameDataManager.GetInstance();
        // A random 0.01 to 0.09 is added so several spiders do not animate in step; runSpeed below
        // is taken after this.
        AnimationSpeed += UnityEngine.Random.Range(0.01f, 0.09f);
        npc = (Weak)_transform.gameObject.AddComponent(typeof(Weak));
        npc.SetTransformName(_transform.name);
        npc.SetEnergyLevel(90f);
        npc.SetScanRadius(7f);
        runSpeed = AnimationSpeed * 1.5f;
        foreach(AnimationState a in _animation)
        {
            a.speed = AnimationSpeed;
        }
        _animation.animatePhysics = true;
        _animation["Idle"].wrapMode = WrapMode.Loop;
        _animation["Walk"].wrapMode = WrapMode.Loop;
        _animation["Rear"].wrapMode = WrapMode.Loop;
        _animation["Dead"].wrapMode = WrapMode.Loop;
        _animation["Squirm"].wrapMode = WrapMode.Loop;
        _animation["Rear"].speed = 1.3f;
        // Half a Walk clip in seconds at the chosen speed; a 1 s clip at speed 2.85 gives 0.5 /
        // 2.85, about 0.175 s. Update uses it as the period of walkCounter.
        animationModifier = _animation["Walk"].length * 0.5f * (1f / AnimationSpeed);
        _animation.Play("Idle");
    }

    public virtual void PickedUp()
    {
        isPickedUp = true;
        npc.SetActive(false);
    }

    public virtual void Released()
    {
        isPickedUp = false;
        npc.SetActive(true);
    }

    public virtual void Update()
    {
        if (base.enabled)
        {
            if (npc.IsDead())
            {
                _animation.CrossFade("Dead", 0.3f, PlayMode.StopAll);
                if (npc.IsConsumed())
                    gameDataManager.RemoveFromGame(_transform.gameObject);
            }
            else
            {
                if (npc.HasTarget() || npc.IsScared())
                {
                    _animation["Walk"].speed = runSpeed;
                    _animation.CrossFade("Walk", 0.3f);
                }
                else
                {
                    _animation["Walk"].speed = AnimationSpeed;
                    if (npc.IsAttacking())
                        _animation.Blend("Rear");
                    else
                        _animation.CrossFade("Walk", 0.3f);
                }
                // Later calls in the same frame override earlier ones: Rear is blended on top when
                // attacking, being picked up forces Dead, and being upside down forces Squirm
                // ahead of the Idle check.
                if (npc.IsAttacking()) _animation.Blend("Rear", 1f, 0.1f);
                if (isPickedUp) _animation.CrossFade("Dead", 0.3f, PlayMode.StopAll);
                if (npc.IsUpsideDown())
                    _animation.CrossFade("Squirm", 0.3f, PlayMode.StopAll);
                else if (!isPickedUp && npc.IsResting() && !npc.IsTurning())
                    _animation.CrossFade("Idle", 0.5f, PlayMode.StopAll);
                if (_animation.IsPlaying("Walk") && !_animation.IsPlaying("Idle") && !_animation.IsPlaying("Dead") && !_animation.IsPlaying("Squirm"))
                {
                    walkCounter += Time.deltaTime;
                    // walkCounter grows with time and drops back to 0.05 once it reaches
                    // animationModifier, so the forward step grows through each period and then
                    // restarts.
                    if (!(walkCounter < animationModifier))
                        walkCounter = 0.05f;
                    _transform.Translate(Vector3.forward * StepDistance * _animation["Walk"].speed * walkCounter * Time.deltaTime);
                }
            }
        }
    }

    public virtual void Main()
    {

    }
}
