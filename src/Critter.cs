/*
 * Runs a creature's behavior as a Unity component. A Decide step picks a target (a threat, the
 * nearest food source or the nearest home) and a transition state. A movement coroutine, ground or
 * flight, runs every frame, steers the rigidbody toward that target and calls Decide about every
 * quarter second. Start restores the saved state through GameDataManager and loads the home and
 * food lists; after that, the state changes only through SetTransitionState, which also saves it
 * and pulses the animator. PickedUp stops every coroutine and Released starts movement again.
 * FixedUpdate adds uprighting torque and flight thrust.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

[System.Serializable]
public class Critter : MonoBehaviour
{
    /// <summary>
    /// These fields hide the inherited Component shortcuts. Awake fills them with cached
    /// references, so every later use of transform, rigidbody and animator in this class reads
    /// these fields.
    /// </summary>
    private new Transform transform;
    private new Rigidbody rigidbody;
    private new Animator animator;
    private GameDataManager gameDataManager;
    /// <summary>
    /// Set by PickedUp and cleared by Released. While it is true, Decide does nothing, HandlePickUp
    /// keeps polling and FixedUpdate skips the uprighting torque.
    /// </summary>
    private bool isPickedUp;
    private float currentSpeed;
    private float currentStepRate;
    private Transform currentTarget;
    private float checkEnvironmentSecs = 1f;
    /// <summary>
    /// Child marker that IsUpsideDown compares against the pivot. Start requires a child named
    /// LowestPoint.
    /// </summary>
    private Transform lowestPoint;
    /// <summary>
    /// Start overwrites this default with the saved value before any movement begins.
    /// </summary>
    TransitionState currentTransitionState = TransitionState.Loop;

    Health health;
    PhysicsFPSWalker physicsFPSWalker;
    PlayerAttributesFeedback playerAttributesFeedback;
    Vector3 lastPosition;

    public float Speed = 1.5f;
    /// <summary>
    /// Ground walking alternates between moving for StepDuration seconds and pausing for
    /// StepHitchDuration seconds. With the defaults, the critter moves 0.22 s and then pauses about
    /// 0.03 s, so one step takes roughly 0.25 s.
    /// </summary>
    public float StepDuration = 0.22f;
    public float StepHitchDuration = 0.03f;
    public LayerMask PredatorLayerMask;
    /// <summary>
    /// Radius of the OverlapSphere in GetThreatAttacker. Only colliders on PredatorLayerMask are
    /// found.
    /// </summary>
    public float CheckDangerRadius = 6;
    public LayerMask RaycastLayer;
    public AudioClip[] MouthSounds;
    public float MouthSoundPitch = 1;
    public AudioClip[] BodySounds;
    public float BodySoundPitch = 1;
    public bool KeepUpright;
    public float TurnRateFlight = 7.5f;
    public float TurnRateGround = 3.5f;
    public AudioClip[] FootstepSound;
    [System.NonSerialized]
    public Transform HomeTransform;
    /// <summary>
    /// While fighting a target that is not close, Decide multiplies Speed by this value and doubles
    /// the animator speed.
    /// </summary>
    public float RunModifier = 4;
    /// <summary>
    /// When health is above 50 but below this value, IsHungry latches feltHunger. The critter then
    /// stays hungry until health reaches 99.
    /// </summary>
    public float HungerHealthThreshold = 88f;

    public bool DoDebug;
    /// <summary>
    /// IsDefensive compares this against squared distances, so the default of 800 reaches about
    /// 28.3 units.
    /// </summary>
    public float MaxDefendRange = 800;
    public bool IsCollisionBasedDamage;
    public float DamagePerCollision = 4;
    public bool IsWinged;
    public float WingedFlightForce = 12;
    public ParticleSystem CombatParticleSystem;
    /// <summary>
    /// Number of particles emitted at once on each HandleCombatAnimation call.
    /// </summary>
    public int CombatParticleSystemEmitRate;

    AudioSource mouthAudio;
    AudioSource bodyAudio;
    Transform[] homeTransforms;
    Transform[] foodSources;
    ParticleSystem bloodSplatterParticleSystem;
    /// <summary>
    /// Start sets this to 5. Both hunger timers wait randomCycleTime * 5, which is 25 seconds.
    /// </summary>
    float randomCycleTime;
    /// <summary>
    /// Save key for the transition state. Start must set it before the first SetTransitionState
    /// call, because that call writes under this key.
    /// </summary>
    string gdmKey;
    string guid;
    float lastCollision;
    /// <summary>
    /// Set by player or critter collisions in OnCollisionEnter. Decide overwrites it from
    /// GetThreatAttacker on every run, so a value set by a collision lasts only until the next
    /// Decide.
    /// </summary>
    Transform attacker;
    /// <summary>
    /// Held for one second after HandleAudibleCollision. While it is set, it outranks every other
    /// threat in GetThreatAttacker.
    /// </summary>
    Transform curiousTarget;
    /// <summary>
    /// Memory of critters with a different tag seen inside the danger radius. GetThreatAttacker
    /// adds entries, and OnCollisionEnter only retaliates against keys found here. This class never
    /// removes entries.
    /// </summary>
    Dictionary<Transform, CritterOpponent> critters = new Dictionary<Transform, CritterOpponent>();
    float lastReplenished;
    float lastWeakened;
    /// <summary>
    /// feltHunger latches hunger until health reaches 99. feltWeak marks that health fell to 50 or
    /// below, and triggers one forced hunger signal 25 s later.
    /// </summary>
    bool feltHunger;
    bool feltWeak = false;
    float lastNearbyHomeCheck;
    float lastFoodSourceCheck;
    Transform lastFoodSource;
    bool isSlow;
    /// <summary>
    /// Squared distance to currentTarget, refreshed only by SetCurrentTargetDistance. Every
    /// threshold compared against it is therefore squared: for example, 50 means about 7.07 units
    /// and 150 about 12.2 units.
    /// </summary>
    float currentTargetDistance;
    /// <summary>
    /// Prevents Decide from stacking several TurnOver coroutines while the critter stays upside
    /// down.
    /// </summary>
    bool isTurningOver;
    /// <summary>
    /// True while Stabalize is still bleeding off velocity.
    /// </summary>
    bool stabalizing;

    //Flight
    public float HoverCorrectionForce = 0.4f;
    float groundDistance;
    /// <summary>
    /// Hover correction from SetFlightDistances. FixedUpdate adds it to the forward thrust as a
    /// relative force.
    /// </summary>
    Vector3 flightTravelDir;
    /// <summary>
    /// Forward thrust in flight. It ramps from 0.5 toward Speed at 2.5 per second and is reset to
    /// 0.5 whenever the critter is not flying or fighting.
    /// </summary>
    float accelerationSpeed;
    /// <summary>
    /// True from Released until the next collision, so only the first impact after a throw can
    /// trigger the mouth sound.
    /// </summary>
    bool wasReleased;
    /// <summary>
    /// Together these shape the uprighting torque. The torque is scaled by predictedUpSpeed
    /// squared, which is 4 with the defaults.
    /// </summary>
    float predictedUpStability = 0.3f;
    float predictedUpSpeed = 2f;
    /// <summary>
    /// Ground critters apply the uprighting torque only in part of a repeating 5-second window that
    /// this counter measures.
    /// </summary>
    float uprightCounter;
    bool doUpright;

    public virtual void Awake()
    {
        // base.transform is needed here because the field above hides the inherited property.
        this.transform = base.transform;
        this.rigidbody = GetComponent(typeof(Rigidbody)) as Rigidbody;
        this.animator = GetComponent(typeof(Animator)) as Animator;
        this.health = GetComponent(typeof(Health)) as Health;

        AudioManager audioManager = AudioManager.GetInstance();
        // Separate mouth and body sources let a cry play over a looping wing sound or a footstep
        // without cutting it off.
        mouthAudio = audioManager.AddAudioSource(this.transform.gameObject, LowPassFilterLayer.Default, "_mouth");
        mouthAudio.priority = 50;
        bodyAudio = audioManager.AddAudioSource(this.transform.gameObject, LowPassFilterLayer.Default, "_body");
        bodyAudio.priority = 50;

        // Unsubscribed in OnDestroy, and also in OnSceneLoaded when the Death or ExitGame scene
        // loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public virtual void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public virtual void LoadHomeTransforms()
    {
        // Gathers every object tagged CritterHome. Only when none exist does it fall back to the
        // two named scene objects.
        List<Transform> transforms = new List<Transform>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("CritterHome"))
        {
            transforms.Add(go.transform);
        }
        if (transforms.Count == 0)
        {
            GameObject c1 = GameObject.Find("NutritionDispenser1");
            if (c1)
            {
                transforms.Add(c1.GetComponent(typeof(Transform)) as Transform);
            }
            GameObject c2 = GameObject.Find("OldLabBed2");
            if (c2)
            {
                transforms.Add(c2.GetComponent(typeof(Transform)) as Transform);
            }
        }
        homeTransforms = transforms.ToArray();
        // GetNearestHome reads index 0 without checking, so an empty list is turned into an
        // exception here.
        if (homeTransforms.Length == 0) throw new UnityException("No homeTransforms found for " + this.transform.name);
    }

    public virtual void LoadFoodSources()
    {
        // Same lookup as LoadHomeTransforms, using the FoodSource tag and the same two fallbacks.
        // An empty result throws because GetBestFoodSource also reads index 0.
        List<Transform> tr = new List<Transform>();
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("FoodSource"))
        {
            tr.Add(go.transform);
        }
        if (tr.Count == 0)
        {
            GameObject c1 = GameObject.Find("NutritionDispenser1");
            if (c1)
            {
                tr.Add(c1.GetComponent(typeof(Transform)) as Transform);
            }
            GameObject c2 = GameObject.Find("OldLabBed2");
            if (c2)
            {
                tr.Add(c2.GetComponent(typeof(Transform)) as Transform);
            }
        }
        foodSources = tr.ToArray();
        if (foodSources.Length == 0) throw new UnityException("No foodSources found for " + this.transform.name);
    }

    /// <summary>
    /// Turns a saved integer back into a state. Any value outside 0 to 6 becomes Loop.
    /// </summary>
    public virtual TransitionState ConvertToTransitionState(int i)
    {
        TransitionState ts = new TransitionState();
        switch (i)
        {
            case 0: ts = TransitionState.Loop; break;
            case 1: ts = TransitionState.Idle; break;
            case 2: ts = TransitionState.Walk; break;
            case 3: ts = TransitionState.Fight; break;
            case 4: ts = TransitionState.Squirm; break;
            case 5: ts = TransitionState.Dead; break;
            case 6: ts = TransitionState.Flight; break;
            default: ts = TransitionState.Loop; break;
        }
        return ts;
    }

    // ---- LIFECYCLE ----

    public virtual IEnumerator Start()
    {
        // Start runs after Awake, so the audio sources configured below already exist.
        lowestPoint = transform.Find("LowestPoint").GetComponent(typeof(Transform)) as Transform;
        mouthAudio.playOnAwake = false;
        mouthAudio.pitch = MouthSoundPitch;
        bodyAudio.playOnAwake = false;
        bodyAudio.pitch = BodySoundPitch;
        GameObject player = GameObject.FindWithTag("Player");
        if (player)
        {
            physicsFPSWalker = player.GetComponent(typeof(PhysicsFPSWalker)) as PhysicsFPSWalker;
            // Both player references are resolved only when a Player-tagged object exists. The
            // player branch of OnCollisionEnter uses both.
            playerAttributesFeedback = GameObject.Find("PlayerAttributesFeedback").GetComponent(typeof(PlayerAttributesFeedback)) as PlayerAttributesFeedback;
        }
        health.HandleDeathEvent(this);
        gameDataManager = GameDataManager.GetInstance();
        gameDataManager.Monitor(this.transform);
        // gameDataManager has to be assigned on the line above, because GetGUID reads it. A
        // missing save entry returns the default 0, which maps to Loop.
        currentTransitionState = ConvertToTransitionState((int) gameDataManager.GetData(GetGUID() + "_transition_state", 0));
        LoadHomeTransforms();
        LoadFoodSources();
        randomCycleTime = 5;
        gdmKey = GetGUID() + "_transition_state";
        // A critter that is already dead, or was saved as dead, re-enters Dead and never starts
        // moving.
        if (health.IsDead() || currentTransitionState == TransitionState.Dead)
        {
            StartCoroutine(SetTransitionState(TransitionState.Dead));
        }
        else
        {
            // A random 0.01 to 0.1 s delay, which Move repeats, so critters loaded together do not
            // all run Decide on the same frames.
            yield return new WaitForSeconds(Random.Range(0.01f, 0.1f));
            StartCoroutine(Move());
        }
    }

    /// <summary>
    /// Fetches the identifier from GameDataManager once and caches it. It must not run before Start
    /// assigns gameDataManager.
    /// </summary>
    string GetGUID()
    {
        if (string.IsNullOrEmpty(guid))
        {
            guid = gameDataManager.GetGUID(this.transform.gameObject);
        }
        return guid;
    }

    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // After Death or ExitGame the critter stops listening to scene loads.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        // Other scenes, except Introduction, re-register this transform with the manager and
        // reload both lists from the new scene. The reload throws if the scene has neither tagged
        // objects nor either fallback.
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
        {
            gameDataManager = GameDataManager.GetInstance();
            gameDataManager.Monitor(this.transform);
            LoadHomeTransforms();
            LoadFoodSources();
        }
    }

    public virtual IEnumerator HandleDeath()
    {
        // Sound and audio are handled first, then every running coroutine on this component is
        // stopped (movement, turn-over, pending state resets) before the Dead state is entered.
        PlayMouthSound();
        bodyAudio.Stop();
        StopAllCoroutines();
        yield return StartCoroutine(SetTransitionState(TransitionState.Dead));
    }

    public virtual Transform GetAttacker()
    {
        return attacker;
    }

    // ---- UTILITIES ----

    public virtual void PlayMouthSound()
    {
        PlayMouthSound(false);
    }

    /// <summary>
    /// Does nothing while the component is disabled or the clip array is empty. Without force, it
    /// will not interrupt a clip that is already playing.
    /// </summary>
    public virtual void PlayMouthSound(bool force)
    {
        if (this.enabled)
        {
            if (force || !mouthAudio.isPlaying)
            {
                if (MouthSounds.Length > 0)
                {
                    mouthAudio.clip = MouthSounds[Random.Range(0, MouthSounds.Length)];
                    mouthAudio.pitch = MouthSoundPitch;
                    mouthAudio.Play();
                }
            }
        }
    }

    /// <summary>
    /// Climbs parents until it reaches the top or a parent tagged PropsCuller. For example, for a
    /// chain Culler(PropsCuller) &gt; Rock &gt; Mesh, Mesh resolves to Rock, not Culler.
    /// </summary>
    public virtual Transform GetRootTransform(Transform t)
    {
        return (t.parent && !t.parent.CompareTag("PropsCuller")) ? GetRootTransform(t.parent) : t;
    }

    public virtual void OnCollisionEnter(Collision col)
    {
        // After a throw, hitting something at a relative speed above 17 makes a living critter cry
        // out.
        if (wasReleased && col.relativeVelocity.magnitude > 17 && currentTransitionState != TransitionState.Dead)
        {
            PlayMouthSound();
        }
        // Contact damage is dealt only by collision-damage critters that are currently in Fight.
        if (IsCollisionBasedDamage && currentTransitionState == TransitionState.Fight)
        {
            // lastCollision is updated at the end of every Fight collision, even one inside the
            // cooldown. With hits at 0, 1.5 and 3 s, only the first counts, because each gap is
            // under 2 s.
            if (Time.time - lastCollision > 2)
            {
                Transform t = GetRootTransform(col.gameObject.transform);
                if (t.CompareTag("Player"))
                {
                    // Starts the player's infection unless one is already running.
                    if (!playerAttributesFeedback.IsTakingInfection()) StartCoroutine(playerAttributesFeedback.SetInfection(transform.position));
                    // A critter lower than the player hits one leg. Otherwise it hits head and
                    // torso and, chosen at random, one arm.
                    if (transform.position.y < physicsFPSWalker.GetPosition().y)
                    {
                        if (Random.value > 0.5f)
                        {
                            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftLeg, transform.position);
                        }
                        else
                        {
                            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightLeg, transform.position);
                        }
                    }
                    else
                    {
                        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, transform.position);
                        playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Torso, transform.position);
                        if (Random.value > 0.5f)
                        {
                            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.LeftArm, transform.position);
                        }
                        else
                        {
                            playerAttributesFeedback.TakeDamageMin(HealthBodyPart.RightArm, transform.position);
                        }
                    }
                    attacker = t;
                    PlayMouthSound();
                }
                else
                {
                    // Non-player roots count only if GetThreatAttacker has already recorded them
                    // in critters.
                    if (critters.ContainsKey(t))
                    {
                        CritterOpponent co = critters[t];
                        Health h = co.OpponentHealth;
                        // Retaliation requires the opponent to have more than 60 health and to be
                        // reachable. Winged critters can reach any height; others need the
                        // opponent no more than 5 units above. This critter takes collision damage
                        // either way.
                        if (h.Amount > 60)
                        {
                            if (IsWinged || !IsTooHigh(t))
                            {
                                attacker = t;
                                PlayMouthSound();
                            }
                        }
                        health.Decrease(HealthDamageType.Collision);
                    }
                }
            }
            lastCollision = Time.time;
        }
        // Any collision consumes the post-release flag.
        wasReleased = false;
    }

    public virtual void HandleAudibleCollision(Transform t)
    {
        // A new sound is ignored while a curious target is still held. The hold ends after one
        // second, or in PickedUp, which clears it because its reset coroutine is stopped.
        if (!curiousTarget)
        {
            curiousTarget = t;
            StartCoroutine(ResetCuriousTarget());
        }
    }

    public virtual IEnumerator ResetCuriousTarget()
    {
        yield return new WaitForSeconds(1);
        curiousTarget = null;
    }

    /// <summary>
    /// True when the target is more than 5 units above this critter; callers treat true as a
    /// reason not to engage.
    /// </summary>
    public virtual bool IsTooHigh(Transform t)
    {
        return t.position.y > (transform.position.y + 5);
    }

    /// <summary>
    /// Threats are checked in priority order: the curious target; then the first Player-rooted
    /// collider in the radius; then a differently tagged critter whose attacker is this critter,
    /// has more than 60 health and is not too high. Roots sharing this critter's tag are ignored.
    /// </summary>
    public virtual Transform GetThreatAttacker()
    {
        if (curiousTarget) return curiousTarget;
        foreach (Collider col in Physics.OverlapSphere(transform.position, CheckDangerRadius, PredatorLayerMask))
        {
            Transform t = col.transform.root;
            if (t != transform)
            {
                if (t.CompareTag("Player")) return t;
                if (!t.CompareTag(transform.tag))
                {
                    // The first sighting registers the opponent with its Health and a timestamp.
                    // That first scan can already return it.
                    if (!critters.ContainsKey(t))
                    {
                        Critter c = t.GetComponent(typeof(Critter)) as Critter;
                        if (c)
                        {
                            Health h = t.GetComponent(typeof(Health)) as Health;
                            CritterOpponent co = new CritterOpponent(c, h);
                            co.LastEncounter = Time.time;
                            critters.Add(t, co);
                            if ((c.GetAttacker() == transform) && h.Amount > 60 && !IsTooHigh(t)) return t;
                        }
                    }
                    else
                    {
                        CritterOpponent co = critters[t];
                        co.LastEncounter = Time.time;
                        if ((co.OpponentCritter.GetAttacker() == transform) && (co.OpponentHealth.Amount > 60) && !IsTooHigh(t)) return t;
                    }
                }
            }
        }
        // Fallback pass over everything remembered. Time.time does not change within a frame, so
        // the 0.001 s window selects exactly the opponents touched by the scan above.
        foreach (KeyValuePair<Transform, CritterOpponent> kv in critters)
        {
            Transform t = kv.Key;
            CritterOpponent co = kv.Value;
            if (co.LastEncounter > Time.time - 0.001f)
            {
                if ( co.OpponentHealth.Amount > 60 && !IsTooHigh(t)) return t;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns false when there is no attacker. HomeTransform must already be set, which Decide
    /// does before calling this.
    /// </summary>
    public virtual bool IsDefensive()
    {
        if (attacker)
        {
            // A squared distance under 50 means within about 7.07 units of home, where the critter
            // defends at any health.
            if ((transform.position - HomeTransform.position).sqrMagnitude < 50) //Too close to home, defend
            {
                return true;
            }
            // Above 60 health it defends anywhere within MaxDefendRange (squared) of home. A
            // weaker critter defends only against a player close enough to it. For example, at 40
            // health a player 10 units away (100 < 800) is fought, but a critter attacker is not.
            if (health.Amount > 60 && (transform.position - HomeTransform.position).sqrMagnitude < MaxDefendRange)
            {
                return true;
            }
            else
            {
                if (attacker.CompareTag("Player"))
                {
                    if ((transform.position - attacker.position).sqrMagnitude < MaxDefendRange) return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// While health is 50 or lower, this only records weakness and returns false. lastWeakened is
    /// refreshed on every such call, so the 25 s wait counts from the last weak call.
    /// </summary>
    public virtual bool IsHungry()
    {
        if (health.Amount > 50)
        {
            // After 25 s without a weak call, the critter returns true once. Later calls fall
            // through to the normal checks.
            if (feltWeak)
            {
                if (Time.time - lastWeakened > randomCycleTime * 5)
                {
                    feltWeak = false;
                    return true;
                }
            }
            // Once hunger has latched, the critter stays hungry until health reaches 99, which
            // also restarts the 25 s replenish timer.
            if (feltHunger)
            {
                if (health.Amount >= 99)
                {
                    lastReplenished = Time.time;
                    feltHunger = false;
                    return false;
                }
                return true;
            }
            else
            {
                if (health.Amount > 99)
                {
                    lastReplenished = Time.time;
                    return false;
                }
                // The timer path signals hunger without latching it. Dropping below the threshold
                // latches it but returns false on this call. For example, at health 80 with the
                // timer at 10 s, this call is false and the next ones are true until 99.
                if (Time.time - lastReplenished > randomCycleTime * 5)
                {
                    return true;
                }
                if (health.Amount < HungerHealthThreshold) feltHunger = true;
            }
        }
        else
        {
            feltWeak = true;
            lastWeakened = Time.time;
        }
        return false;
    }

    public virtual Transform GetNearestHome()
    {
        // Linear scan by squared distance, seeded with the first entry. On a tie the earlier entry
        // wins.
        Transform bestTarget = homeTransforms[0];
        float closestDistanceSqr = (bestTarget.position - transform.position).sqrMagnitude;
        for (int i = 0; i < homeTransforms.Length; i++)
        {
            Transform potentialTarget = homeTransforms[i];
            Vector3 directionToTarget = potentialTarget.position - transform.position;
            float dSqrToTarget = directionToTarget.sqrMagnitude;
            if (dSqrToTarget < closestDistanceSqr)
            {
                closestDistanceSqr = dSqrToTarget;
                bestTarget = potentialTarget;
            }
        }
        return bestTarget;
    }

    /// <summary>
    /// Picks the nearest food source using the same scan as GetNearestHome.
    /// </summary>
    public virtual Transform GetBestFoodSource()
    {
        Transform bestTarget = foodSources[0];
        float d;
        float closestDistanceSqr = (bestTarget.position - transform.position).sqrMagnitude;
        for (int i = 0; i < foodSources.Length; i++)
        {
            Transform potentialTarget = foodSources[i];
            Vector3 directionToTarget = potentialTarget.position - transform.position;
            d = directionToTarget.sqrMagnitude;
            if (d < closestDistanceSqr)
            {
                closestDistanceSqr = d;
                bestTarget = potentialTarget;
            }
        }
        return bestTarget;
    }

    public virtual bool IsCloseToTarget()
    {
        // Within about 7.07 units. The distance can be up to about a second old, because it is
        // refreshed only every few Decide calls.
        return currentTargetDistance < 50;
    }

    public virtual void HandleCombatAnimation()
    {
        if (CombatParticleSystem && currentTarget)
        {
            // Aims the emitter at the target before emitting, and forces the cry so it restarts
            // even if a clip is playing.
            CombatParticleSystem.transform.LookAt(currentTarget);
            CombatParticleSystem.enableEmission = true;
            CombatParticleSystem.Emit(CombatParticleSystemEmitRate);
            PlayMouthSound(true);
        }
    }

    public virtual void HandleFootstep()
    {
        if (this.enabled)
        {
            if (FootstepSound.Length > 0)
            {
                bodyAudio.clip = FootstepSound[Random.Range(0, FootstepSound.Length)];
                // loop is cleared because the flight code reuses bodyAudio for a looping wing
                // sound.
                bodyAudio.loop = false;
                bodyAudio.Play();
            }
        }
    }

    public virtual bool IsSlow()
    {
        return isSlow;
    }

    /// <summary>
    /// isSlow stays true for 2 s, but Decide calls SetSpeed in every branch except upside-down. The
    /// slowed speed therefore lasts only until the next Decide, and at the end the speed is set to
    /// 1 rather than Speed.
    /// </summary>
    public virtual IEnumerator SetSlow()
    {
        isSlow = true;
        SetSpeed(0.1f, 0.1f);
        attacker = null;
        yield return new WaitForSeconds(2);
        SetSpeed(1, 1);
        isSlow = false;
    }

    public virtual void SetSpeed(float speed, float animatorSpeed)
    {
        currentSpeed = speed;
        if (animator) animator.speed = animatorSpeed;
    }

    /// <summary>
    /// Stores a squared distance. With no target, the previous value stays.
    /// </summary>
    public virtual void SetCurrentTargetDistance()
    {
        if (this.enabled)
        {
            if (currentTarget)
            {
                currentTargetDistance = (transform.position - currentTarget.position).sqrMagnitude;
            }
        }
    }

    // ---- BEHAVIOR ----

    public virtual IEnumerator TurnOver()
    {
        // Waits 5 s before pushing, then applies torque on each physics step for 10 s of
        // accumulated step time. isTurningOver stays true throughout, so Decide does not start
        // another one.
        isTurningOver = true;
        yield return new WaitForSeconds(5);
        float counter = 0;
        while (counter < 10)
        {
            // Tilts the current up vector ahead along the spin axis by an angle proportional to
            // the spin. The torque then corrects toward world up before the body overshoots.
            Vector3 predictedUp = Quaternion.AngleAxis(rigidbody.angularVelocity.magnitude * Mathf.Rad2Deg * predictedUpStability / predictedUpSpeed, rigidbody.angularVelocity) * this.transform.up;
            Vector3 torqueVector = Vector3.Cross(predictedUp, Vector3.up);
            rigidbody.AddTorque(torqueVector * predictedUpSpeed * predictedUpSpeed);
            counter += Time.deltaTime;
            yield return new WaitForFixedUpdate();
        }
        isTurningOver = false;
    }

    public virtual void Decide()
    {
        if (this.enabled)
        {
            if (!isPickedUp)
            {
                // Decide resolves in this order: upside-down, then attacker, then hunger, then
                // home.
                HomeTransform = GetNearestHome();
                // Idle critters heal 0.02 to 0.2 on each call, which happens about four times a
                // second.
                if (currentTransitionState == TransitionState.Idle) health.Increase(Random.Range(0.02f, 0.2f));
                // Read before currentTarget changes below, so it describes the previous target's
                // cached distance.
                bool isCloseToTarget = IsCloseToTarget();
                attacker = GetThreatAttacker();
                if (IsUpsideDown())
                {
                    currentTarget = HomeTransform;
                    if (currentTransitionState != TransitionState.Squirm) //Do nothing if already squirming
                    {
                        StartCoroutine(SetTransitionState(TransitionState.Squirm));
                        // The critter squirms toward home while TurnOver rights it.
                        if (!isTurningOver) StartCoroutine(TurnOver());
                    }
                }
                else
                {
                    if (attacker)
                    {
                        currentTarget = attacker;
                        if (IsDefensive())
                        {
                            // Only a state change triggers SetTransitionState, so the animator
                            // pulse and the save are not repeated on every Decide.
                            if (currentTransitionState != TransitionState.Fight) StartCoroutine(SetTransitionState(TransitionState.Fight));
                            lastFoodSource = null;
                            // A close target is fought at base speed. Otherwise the critter runs
                            // at Speed * RunModifier with the animator at double speed.
                            if (isCloseToTarget) SetSpeed(Speed, 1);
                            else SetSpeed(Speed * RunModifier, 2);
                        }
                        else
                        {
                            // The threat is dropped, but currentTarget stays the attacker, so the
                            // critter walks toward it at normal speed.
                            attacker = null;
                            if (currentTransitionState != TransitionState.Walk) StartCoroutine(SetTransitionState(TransitionState.Walk));
                            SetSpeed(Speed, 1);
                        }
                    }
                    else
                    {
                        if (IsHungry())
                        {
                            currentTarget = GetBestFoodSource();
                            SetSpeed(Speed, 1);
                            // This is within about 2.55 units. The cached distance may still
                            // belong to the previous target until the next refresh.
                            if (currentTargetDistance < 6.5f)
                            {
                                if (currentTransitionState != TransitionState.Idle)
                                {
                                    PlayMouthSound();
                                    StartCoroutine(SetTransitionState(TransitionState.Idle));
                                }
                            }
                            else
                            {
                                if (IsWinged)
                                {
                                    // A winged critter flies when it is more than about 12.2 units
                                    // away and walks when nearer.
                                    if (currentTargetDistance > 150)
                                    {
                                        if (currentTransitionState != TransitionState.Flight) StartCoroutine(SetTransitionState(TransitionState.Flight));
                                    }
                                    else if (currentTransitionState != TransitionState.Walk) StartCoroutine(SetTransitionState(TransitionState.Walk));
                                }
                                else if (currentTransitionState != TransitionState.Walk) StartCoroutine(SetTransitionState(TransitionState.Walk));
                            }
                        }
                        else
                        {
                            // Once the critter is within about 7.07 units of home, it idles only
                            // inside about 3.87 units (15 squared). Between those radii it keeps
                            // its current state.
                            if ((currentTarget == HomeTransform) && isCloseToTarget)
                            {
                                SetSpeed(Speed, 1);
                                if (currentTargetDistance < 15)
                                {
                                    if (currentTransitionState != TransitionState.Idle) StartCoroutine(SetTransitionState(TransitionState.Idle));
                                    lastFoodSource = null;
                                }
                            }
                            else
                            {
                                lastFoodSource = null;
                                currentTarget = HomeTransform;
                                SetSpeed(Speed, 1);
                                if (IsWinged && !isCloseToTarget)
                                {
                                    if (currentTransitionState != TransitionState.Flight) StartCoroutine(SetTransitionState(TransitionState.Flight));
                                }
                                else if (currentTransitionState != TransitionState.Walk) StartCoroutine(SetTransitionState(TransitionState.Walk));
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The same stagger as in Start, then the critter's body type selects the movement loop.
    /// </summary>
    public virtual IEnumerator Move()
    {
        yield return new WaitForSeconds(Random.Range(0.01f, 0.1f));

        if (IsWinged)
            StartCoroutine(MoveFlight());
        else
            StartCoroutine(MoveGround());
    }

    public virtual IEnumerator MoveGround()
    {
        // Deciding first guarantees currentTarget is set before the loop reads it.
        Decide();
        SetCurrentTargetDistance();
        float positionCounter = 0;
        float stepCounter = 0;
        float stepHitchCounter = 0;
        int targetCounter = 0;
        while (true)
        {
            if (this.enabled)
            {
                switch (currentTransitionState)
                {
                    case TransitionState.Walk:
                    case TransitionState.Fight:
                        // Yaw-only turn: the height difference is removed so ground critters do
                        // not pitch toward targets above them.
                        Vector3 lookPos = currentTarget.position - rigidbody.position;
                        lookPos.y = 0;
                        Quaternion rotation = Quaternion.LookRotation(lookPos);
                        rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, rotation, Time.deltaTime * TurnRateGround);

                        if (stepCounter < StepDuration)
                        {
                            rigidbody.MovePosition(rigidbody.position + (transform.forward * currentSpeed * Time.deltaTime));
                            stepCounter += Time.deltaTime;
                        }
                        else
                        {
                            if (stepHitchCounter < StepHitchDuration)
                            {
                                stepHitchCounter += Time.deltaTime;
                            }
                            else
                            {
                                stepHitchCounter = 0;
                                stepCounter = 0;
                            }
                        }
                        break;
                    case TransitionState.Idle:
                        break;
                    case TransitionState.Squirm:
                        break;
                    case TransitionState.Dead:
                        break;
                    default:
                        break;
                }
                // Decide runs about every 0.25 s. The distance refresh first fires on the fifth
                // Decide and then on every fourth (counter values 0 to 4), which is roughly once a
                // second.
                if (positionCounter > 0.25f)
                {
                    positionCounter = 0;
                    Decide();
                    lastPosition = transform.position;
                    if (targetCounter > 3)
                    {
                        SetCurrentTargetDistance();
                        targetCounter = 0;
                    }
                    targetCounter++;
                }
                positionCounter += Time.deltaTime;
            }
            yield return null;
        }
    }

    /// <summary>
    /// MoveTowards lowers the speed by up to 1 unit per second each frame and finally reaches
    /// exactly zero, which ends the loop.
    /// </summary>
    public virtual IEnumerator Stabalize()
    {
        stabalizing = true;
        while (rigidbody.velocity != Vector3.zero)
        {
            rigidbody.velocity = Vector3.MoveTowards(rigidbody.velocity, Vector3.zero, Time.deltaTime);
            yield return null;
        }
        stabalizing = false;
    }

    public virtual void SetFlightDistances()
    {
        // Refreshed only with the target distance, about once a second. FixedUpdate keeps applying
        // the last result in between.
        flightTravelDir = PhysicsUtility.GetHoverDirection(rigidbody, this.transform.position, 5.5f, HoverCorrectionForce, RaycastLayer);
    }

    public virtual IEnumerator MoveFlight()
    {
        Decide();
        SetCurrentTargetDistance();
        float hoverForce = Physics.gravity.y * -1 + 2;
        float handleCombatCounter = 0;
        float positionCounter = 0;
        float stepCounter = 0;
        float stepHitchCounter = 0;
        int targetCounter = 0;
        while (true)
        {
            if (this.enabled)
            {
                switch (currentTransitionState)
                {
                    case TransitionState.Flight:
                    case TransitionState.Fight:
                        // A random body clip loops while the critter is airborne, or in Fight.
                        if (!bodyAudio.isPlaying)
                        {
                            bodyAudio.clip = BodySounds[Random.Range(0, BodySounds.Length)];
                            bodyAudio.pitch = BodySoundPitch;
                            bodyAudio.loop = true;
                            bodyAudio.Play();
                        }

                        // Aims one unit below the target's pivot.
                        Vector3 lookPos = (currentTarget.position - new Vector3(0, 1, 0)) - rigidbody.position;
                        Quaternion rotation = new Quaternion();
                        // Close combat within 5 units follows a 1.5 s cycle. For the first 0.25 s
                        // it turns to face the target, until 1.5 s it pitches at 65 degrees per
                        // second about its local x axis, and then it fires HandleCombatAnimation
                        // and restarts.
                        if (currentTransitionState == TransitionState.Fight && currentTargetDistance < 25)
                        {
                            if (handleCombatCounter >= 1.5f)
                            {
                                HandleCombatAnimation();
                                handleCombatCounter = 0;
                            }
                            else if (handleCombatCounter <= 0.25f)
                            {
                                rotation = Quaternion.LookRotation(lookPos);
                                rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, rotation, Time.deltaTime * TurnRateFlight);
                            }
                            else
                            {
                                rigidbody.MoveRotation(rigidbody.rotation * Quaternion.Euler(new Vector3(-1, 0, 0) * Time.deltaTime * 65f));
                            }
                            handleCombatCounter += Time.deltaTime;
                        }
                        else
                        {
                            rotation = Quaternion.LookRotation(lookPos);
                            rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, rotation, Time.deltaTime * TurnRateFlight);
                        }
                        // Angular velocity shrinks by 10% each frame, so steering spin fades.
                        rigidbody.angularVelocity = rigidbody.angularVelocity * 0.9f;
                        // With Speed at 1.5, the ramp from 0.5 takes 0.4 s.
                        if (accelerationSpeed < Speed) accelerationSpeed += Time.deltaTime * 2.5f;
                        break;
                    default:
                        // Not flying: thrust is reset so the next takeoff ramps up again, and the
                        // wing loop is stopped.
                        accelerationSpeed = 0.5f;
                        if (bodyAudio.isPlaying) bodyAudio.Stop();
                        switch (currentTransitionState)
                        {
                            case TransitionState.Walk:
                                // Same yaw-only walk and step pattern as MoveGround.
                                lookPos = currentTarget.position - rigidbody.position;
                                lookPos.y = 0;
                                rotation = Quaternion.LookRotation(lookPos);
                                rigidbody.rotation = Quaternion.Slerp(rigidbody.rotation, rotation, Time.deltaTime * TurnRateGround);

                                if (stepCounter < StepDuration)
                                {
                                    rigidbody.MovePosition(rigidbody.position + (transform.forward * currentSpeed * Time.deltaTime));
                                    stepCounter += Time.deltaTime;
                                }
                                else
                                {
                                    if (stepHitchCounter < StepHitchDuration)
                                    {
                                        stepHitchCounter += Time.deltaTime;
                                    }
                                    else
                                    {
                                        stepHitchCounter = 0;
                                        stepCounter = 0;
                                    }
                                }
                                break;
                            case TransitionState.Idle:
                                break;
                            case TransitionState.Squirm:
                                break;
                            case TransitionState.Dead:
                                break;
                            default:
                                break;
                        }
                        break;
                }
                // Same 0.25 s Decide cadence as MoveGround. The hover direction is refreshed
                // together with the target distance.
                if (positionCounter > 0.25f)
                {
                    positionCounter = 0;
                    Decide();
                    lastPosition = transform.position;
                    if (targetCounter > 3)
                    {
                        SetFlightDistances();
                        SetCurrentTargetDistance();
                        targetCounter = 0;
                    }
                    targetCounter++;
                }
                positionCounter += Time.deltaTime;
            }
            yield return null;
        }
    }

    public virtual void PickedUp()
    {
        if (bodyAudio.isPlaying) bodyAudio.Stop();
        if (currentTransitionState != TransitionState.Dead)
        {
            isPickedUp = true;
            // Stopping every coroutine also stops the ones that would have cleared isTurningOver
            // and curiousTarget, so both are reset here by hand.
            StopAllCoroutines();
            isTurningOver = false;
            curiousTarget = null;
            StartCoroutine(HandlePickUp());
        }
    }

    /// <summary>
    /// Holds the critter still and polls four times a second, squirming while upside down. The loop
    /// ends when Released clears isPickedUp.
    /// </summary>
    public virtual IEnumerator HandlePickUp()
    {
        SetSpeed(0, 1);
        if (currentTransitionState != TransitionState.Idle) StartCoroutine(SetTransitionState(TransitionState.Idle));
        while (isPickedUp)
        {
            if (IsUpsideDown())
            {
                if (currentTransitionState != TransitionState.Squirm) StartCoroutine(SetTransitionState(TransitionState.Squirm));
            }
            else
            {
                if (currentTransitionState != TransitionState.Idle) StartCoroutine(SetTransitionState(TransitionState.Idle));
            }
            yield return new WaitForSeconds(0.25f);
        }
    }

    public virtual bool IsUpsideDown()
    {
        // The LowestPoint child above the pivot means the body is inverted.
        return lowestPoint.position.y > transform.position.y;
    }

    public virtual void Released()
    {
        // Movement was stopped in PickedUp, so a living critter has to restart Move here.
        wasReleased = true;
        isPickedUp = false;
        if (currentTransitionState != TransitionState.Dead)
        {
            SetSpeed(Speed, 1);
            StartCoroutine(SetTransitionState(TransitionState.Walk));
            StartCoroutine(Move());
        }
        else
        {
            // A dead winged critter has its drag removed.
            if (IsWinged)
                rigidbody.drag = 0;
        }
    }

    #region Physics
    public virtual void FixedUpdate() //Rigidbody
    {
        if (this.enabled)
        {
            if (KeepUpright && !isPickedUp && (currentTransitionState != TransitionState.Dead))
            {
                // Winged critters upright continuously once doUpright is set. Ground critters get
                // torque only while the counter is between about 3 and 5 s, after which the
                // counter resets: 3 s off, 2 s on, repeating.
                if (IsWinged)
                    doUpright = true;
                else
                {
                    if (uprightCounter > 3)
                    {
                        doUpright = true;
                        if (uprightCounter > 5)
                        {
                            doUpright = false;
                            uprightCounter = 0;
                        }
                    }
                    uprightCounter += Time.deltaTime;
                }
                if (doUpright)
                {
                    Vector3 predictedUp = Quaternion.AngleAxis(rigidbody.angularVelocity.magnitude * predictedUpSpeed, rigidbody.angularVelocity) * this.transform.up;
                    Vector3 torqueVector = Vector3.Cross(predictedUp, Vector3.up);
                    rigidbody.AddTorque(torqueVector * predictedUpSpeed * predictedUpSpeed);
                }
            }
            if (IsWinged)
            {
                if (currentTransitionState == TransitionState.Flight || currentTransitionState == TransitionState.Fight)
                {
                    // Thrust is applied in local space: hover correction plus forward
                    // acceleration, only while in Flight or Fight.
                    rigidbody.AddRelativeForce(flightTravelDir + Vector3.forward * accelerationSpeed); //Forward force
                }
            }
        }
    }
    #endregion

    /// <summary>
    /// The critter's state and the saved value persist. The animator integer is only pulsed: it is
    /// set to the state's number and returned to 0 after half a second.
    /// </summary>
    IEnumerator SetTransitionState(TransitionState ts)
    {
        currentTransitionState = ts;
        gameDataManager.SetData(gdmKey, (int) currentTransitionState);
        animator.SetInteger("TransitionState", (int) currentTransitionState);
        yield return new WaitForSeconds(0.5f);
        animator.SetInteger("TransitionState", 0);
    }
}
