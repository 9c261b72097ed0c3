/*
 * Gathers the physics, light, audio, animation, renderer and script components under one Unity
 * object and switches them on or off as a group when culling code calls Enable or Disable. Awake
 * runs Initialize, which caches the components and snapshots each light and audio source, and then
 * checks the subtree for disallowed duplicate components. Start assigns the preferred culling area
 * and starts a coroutine that waits briefly, rescans audio sources and renderers, and then calls
 * Enable. Per-light and per-audio-source property records keep the state that Enable restores
 * after Disable. Objects tagged "BypassCullee" are left out of most of this handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity component whose cached component arrays and property dictionaries are filled by Initialize
/// and then read by Enable, Disable and the shadow methods.
/// </summary>
[Serializable]
public class Cullee : MonoBehaviour
{
    /// <summary>
    /// When true, AddAudioSource still lists the source but records no AudioSourceProperty, and
    /// Enable and Disable leave every audio source alone.
    /// </summary>
    public bool IgnoreAudioSources;

    public bool IgnoreRenderers;

    /// <summary>
    /// When true, EnableLights and Disable leave all cached lights untouched.
    /// </summary>
    public bool IgnoreLights;

    /// <summary>
    /// When true, Enable and Disable leave the cached particle-system renderers alone.
    /// </summary>
    public bool IgnoreParticleSystems;

    /// <summary>
    /// Enable and Disable return at once when this is set. Because Enable returns before it sets
    /// didStart, DidStart then stays false.
    /// </summary>
    [Tooltip("If this Cullee should be excluded from Culling management. Example could be CompanionBotOnNavMesh that needs to open doors.")]
    public bool IgnoreCulling;

    public bool DoDebug;

    /// <summary>
    /// Assigned through SetCullingArea in Start, but only when it is set.
    /// </summary>
    public CullingArea PreferredCullingArea;

    public bool ForcePreferredCullingArea;

    /// <summary>
    /// Offset in this object's local space. GetRuntimePosition rotates it with TransformDirection,
    /// which ignores scale, and adds it to the position. Example: at position (10,0,0) with a 90°
    /// yaw, an offset of (0,0,2) becomes (2,0,0), which gives (12,0,0).
    /// </summary>
    public Vector3 CullingLocalPosition;

    private Transform _transform;

    private GameObject _gameObject;

    /// <summary>
    /// Hierarchy path from StringUtility.GetPath, set in Initialize. The gizmo methods treat a
    /// non-empty value as a sign that Initialize has run.
    /// </summary>
    private string _name;

    /// <summary>
    /// Only the first element's isKinematic is read when VerifyDuplicateComponents decides
    /// isStatic.
    /// </summary>
    private Rigidbody[] _rigidbodies;

    private Light[] _lights;

    /// <summary>
    /// Built by AddAudioSource, which never adds the same source twice. It can hold sources tagged
    /// BypassCullee, and those have no property record.
    /// </summary>
    private List<AudioSource> _audioSources;

    private Animation[] _animations;

    private Animator[] _animators;

    private Renderer[] _renderers;

    /// <summary>
    /// Renderers of particle systems that are not tagged BypassCullee. Enable and Disable toggle
    /// them.
    /// </summary>
    private Renderer[] _particleSystemRenderers;

    /// <summary>
    /// Scripts in the subtree that Enable and Disable toggle. Initialize fills it, leaving out
    /// objects tagged BypassCullee and a fixed list of exact types.
    /// </summary>
    private MonoBehaviour[] _behaviours;

    private Collider[] _colliders;

    private InventoryItem _inventoryItem;

    private DatagraphPage _datagraphPage;

    private ExtSeamLight _extSeamLight;

    private EnemyCritterOnNavMesh _enemyCritterOnNavMesh;

    private CullingDoor[] _cullingDoors;

    private Health _health;

    private ReflectionProbe _reflectionProbe;

    private InteractiveFire _interactiveFire;

    private Transform _worldCollider;

    private bool _hasWorldCollider;

    /// <summary>
    /// Set true whenever the particle-system array is non-null, which includes an empty array.
    /// </summary>
    private bool hasParticleSystems;

    private float _rendererSize;

    private bool wasEnabled;

    private bool isEnabled;

    /// <summary>
    /// Set by VerifyDuplicateComponents from the RigidbodyAudio count and the first rigidbody. It
    /// stays false when exactly one RigidbodyAudio exists.
    /// </summary>
    private bool isStatic;

    private ShadowRenderCheck shadowRenderCheck;

    private bool didStart;

    /// <summary>
    /// Snapshot of each light's enabled state and intensity, taken in Initialize. EnableLights and
    /// Disable index it directly, so every non-bypass light in _lights needs an entry.
    /// </summary>
    private Dictionary<Light, LightProperty> _lightProperties;

    /// <summary>
    /// Holds a wasPlaying flag per managed audio source. Disable records it and Enable reads it to
    /// restart looping sources.
    /// </summary>
    private Dictionary<AudioSource, AudioSourceProperty> _audioSourceProperties;

    /// <summary>
    /// Each renderer's castShadows value as first seen by LoadRenderers. A later reload keeps the
    /// original value, even if shadows were turned off in between.
    /// </summary>
    private Dictionary<Renderer, bool> _rendererShadows;

    private CullingArea cullingArea;

    private bool initialized;

    private bool didAwake;

    /// <summary>
    /// Set only by EnableShadows and DisableShadows, and only when at least one recorded renderer
    /// originally cast shadows.
    /// </summary>
    private bool enabledShadows;

    /// <summary>
    /// When true, AddAudioSource does not start looping sources itself.
    /// </summary>
    private bool hasAudioLooper;

    /// <summary>
    /// Collections are created here so that Initialize and AddAudioSource can fill them. isEnabled
    /// starts true until Disable runs.
    /// </summary>
    public Cullee()
    {
        _audioSources = new List<AudioSource>();
        isEnabled = true;
        _lightProperties = new Dictionary<Light, LightProperty>();
        _audioSourceProperties = new Dictionary<AudioSource, AudioSourceProperty>();
        _rendererShadows = new Dictionary<Renderer, bool>();
    }

    /// <summary>
    /// Meaningful only after Awake, because VerifyDuplicateComponents sets it.
    /// </summary>
    public virtual bool IsStatic()
    {
        return this.isStatic;
    }

    public virtual ShadowRenderCheck GetShadowRenderCheck()
    {
        return this.shadowRenderCheck;
    }

    /// <summary>
    /// Keeps each area's cullee count in step: the old area is decremented and the new one
    /// incremented. Passing the current area again nets zero, and passing null only decrements.
    /// </summary>
    public virtual void SetCullingArea(CullingArea ca)
    {
        if (this.cullingArea)
            this.cullingArea.DecrementCulleeCount();
        this.cullingArea = ca;
        if (this.cullingArea)
            this.cullingArea.IncrementCulleeCount();
    }

    public virtual Transform GetWorldCollider()
    {
        return this._worldCollider;
    }

    public virtual bool HasWorldCollider()
    {
        return this._hasWorldCollider;
    }

    public virtual CullingArea GetCullingArea()
    {
        return this.cullingArea;
    }

    /// <summary>
    /// Uses GetRuntimePosition, so the CullingLocalPosition offset counts. Returns false when no
    /// area is assigned.
    /// </summary>
    public virtual bool InCurrentCullingArea()
    {
        return this.cullingArea != null && this.cullingArea.IsInBounds(this.GetRuntimePosition());
    }

    /// <summary>
    /// True only when both ca and the current area exist and they are the same object.
    /// </summary>
    public virtual bool InCullingArea(CullingArea ca)
    {
        return ca ? this.cullingArea ? this.cullingArea == ca : false : false;
    }

    public virtual bool HasAudioSources()
    {
        return this._audioSources.Count > 0;
    }

    /// <summary>
    /// Returns the live list, so any change a caller makes also changes what Enable and Disable
    /// iterate.
    /// </summary>
    public virtual List<AudioSource> GetAudioSources()
    {
        return this._audioSources;
    }

    /// <summary>
    /// Throws UnityException when the subtree has more than one Cullee, InventoryItem, Health or
    /// RigidbodyAudio. GameDataSerializable and Activatable are only limited to one per transform.
    /// It also sets _health and isStatic, and it reads _rigidbodies, so Initialize must run first.
    /// </summary>
    private void VerifyDuplicateComponents()
    {
        Cullee[] componentsInChildren = _transform.GetComponentsInChildren<Cullee>();
        if (componentsInChildren != null && componentsInChildren.Length > 1)
            throw new UnityException("More than one component of type Cullee is attached! " + _transform.name);
        InventoryItem[] componentsInChildren2 = _transform.GetComponentsInChildren<InventoryItem>();
        if (componentsInChildren2 != null && componentsInChildren2.Length > 1)
            throw new UnityException("More than one component of type InventoryItem is attached!");
        Health[] componentsInChildren3 = _transform.GetComponentsInChildren<Health>();
        if (componentsInChildren3 != null && componentsInChildren3.Length > 1)
            throw new UnityException("More than one component of type Health is attached!");
        // GetComponentsInChildren returns an empty array rather than null, so indexing is guarded
        // by the length check alone.
        if (componentsInChildren3.Length > 0)
            _health = componentsInChildren3[0];
        RigidbodyAudio[] componentsInChildren4 = _transform.GetComponentsInChildren<RigidbodyAudio>();
        // With no RigidbodyAudio: a first rigidbody that is kinematic gives false, a non-kinematic
        // one gives true, and no rigidbody at all gives true. With exactly one RigidbodyAudio,
        // isStatic is left unchanged.
        if (componentsInChildren4 != null)
            if (componentsInChildren4.Length == 0)
                if (_rigidbodies != null && _rigidbodies.Length > 0)
                    if (_rigidbodies[0].isKinematic)
                        isStatic = false;
                    else
                        isStatic = true;
                else
                    isStatic = true;
            else if (componentsInChildren4.Length > 1)
                throw new UnityException("More than one component of type RigidbodyAudio is attached!");
        // Used as a set of transforms. Example: two GameDataSerializable components on the same
        // child throw, while one each on two children pass. It is cleared and reused for the
        // Activatable check.
        Dictionary<Transform, int> dictionary = new Dictionary<Transform, int>();
        GameDataSerializable[] componentsInChildren5 = _transform.GetComponentsInChildren<GameDataSerializable>();
        if (componentsInChildren5 != null && componentsInChildren5.Length > 0)
        {
            foreach (GameDataSerializable serializable in componentsInChildren5)
            {
                if (dictionary.ContainsKey(serializable.transform))
                    throw new UnityException("More than one component of type GameDataSerializable is attached to " + serializable.transform);
                dictionary.Add(serializable.transform, 1);
            }
        }

        dictionary.Clear();
        Activatable[] componentsInChildren6 = _transform.GetComponentsInChildren<Activatable>();
        if (componentsInChildren6 != null && componentsInChildren6.Length > 0)
        {
            foreach (Activatable activatable in componentsInChildren6)
            {
                if (dictionary.ContainsKey(activatable.transform))
                    throw new UnityException("More than one component of type Activatable is attached to " + activatable.transform);
                dictionary.Add(activatable.transform, 1);
            }
        }
    }

    /// <summary>
    /// Allows at most one AudioSource on this transform and on each direct child. Deeper
    /// descendants are not checked here. Sources set to playOnAwake are only logged, not rejected.
    /// </summary>
    public virtual void VerifyAudioSources()
    {
        bool flag = false;
        // The flag is set on the first iteration, so the second iteration throws. Any count of two
        // or more fails.
        Component[] components = _transform.GetComponents(typeof(AudioSource));
        for (int i = 0; i < components.Length; i++)
        {
            if (flag)
                throw new UnityException("More than one AudioSource is associated to parent " + _transform.name);
            flag = true;
        }

        // Enumerating a Transform yields only its direct children.
        foreach (Transform child in _transform)
        {
            flag = false;
            Component[] childComponents = child.GetComponents(typeof(AudioSource));
            for (int i = 0; i < childComponents.Length; i++)
            {
                if (flag)
                    throw new UnityException("More than one AudioSource is associated to child " + _transform.name);
                flag = true;
            }
        }

        foreach (AudioSource audioSource in _audioSources)
        {
            if (audioSource.playOnAwake)
                DebugLogging.LogError("AudioSource is set to playOnAwake" + audioSource.gameObject);
        }
    }

    /// <summary>
    /// Initialize must come first because VerifyDuplicateComponents reads _transform and
    /// _rigidbodies. didAwake is set only if neither call throws.
    /// </summary>
    public virtual void Awake()
    {
        Cullee cullee = this;
        this.Initialize();
        cullee.VerifyDuplicateComponents();
        this.didAwake = true;
    }

    public virtual bool DidAwake()
    {
        return this.didAwake;
    }

    public virtual bool DidStart()
    {
        return this.didStart;
    }

    /// <summary>
    /// The coroutine calls Enable after a short delay. The preferred area, if any, is assigned
    /// right away without waiting for it.
    /// </summary>
    public virtual void Start()
    {
        Cullee cullee = this;
        this.StartCoroutine(cullee.UpdateRuntimeObjects());
        if (this.PreferredCullingArea)
            this.SetCullingArea(this.PreferredCullingArea);
    }

    public virtual Rigidbody[] GetRigidbodies()
    {
        return this._rigidbodies;
    }

    public virtual float GetRendererSize()
    {
        return this._rendererSize;
    }

    public virtual Renderer[] GetRenderers()
    {
        return this._renderers;
    }

    public virtual Collider[] GetColliders()
    {
        return this._colliders;
    }

    public virtual Vector3 GetPosition()
    {
        return this._transform.position;
    }

    /// <summary>
    /// Uses the cached _transform, so it works only after Initialize.
    /// </summary>
    public virtual Vector3 GetRuntimePosition()
    {
        return (this._transform.position + this._transform.TransformDirection(this.CullingLocalPosition));
    }

    /// <summary>
    /// Reads transform directly, so it works in the editor before Awake has cached anything.
    /// </summary>
    public virtual Vector3 GetEditorPosition()
    {
        return (this.transform.position + this.transform.TransformDirection(this.CullingLocalPosition));
    }

    /// <summary>
    /// Before Initialize (empty _name), draws at the editor position. After it, draws at the
    /// runtime position only while a culling area is assigned.
    /// </summary>
    public virtual void OnDrawGizmosSelected()
    {
        if (!string.IsNullOrEmpty(this._name))
        {
            if (this.cullingArea)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawWireSphere(this.GetRuntimePosition(), 1f);
            }
        }
        else
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireSphere(this.GetEditorPosition(), 1f);
        }
    }

    /// <summary>
    /// Marks initialized cullees that have no culling area with a red sphere at the bare position,
    /// without the CullingLocalPosition offset.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        if (!string.IsNullOrEmpty(this._name) && !this.cullingArea)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(this.transform.position, 1f);
        }
    }

    public virtual string GetName()
    {
        return this._name;
    }

    public virtual Transform GetTransform()
    {
        return this._transform;
    }

    /// <summary>
    /// _rendererShadows holds every loaded non-bypass renderer, so this is true when any renderer
    /// was recorded, whether or not it casts shadows.
    /// </summary>
    public virtual bool HasShadows()
    {
        return this._rendererShadows.Count > 0;
    }

    public virtual bool AreShadowsEnabled()
    {
        return this.enabledShadows;
    }

    /// <summary>
    /// Only renderers recorded as originally casting shadows are changed. Every entry in _renderers
    /// has a key, because LoadRenderers adds both together.
    /// </summary>
    public virtual void DisableShadows()
    {
        if (this._renderers != null)
        {
            foreach (Renderer renderer in this._renderers)
            {
                if (this._rendererShadows[renderer])
                {
                    renderer.castShadows = false;
                    this.enabledShadows = false;
                }
            }
        }
    }

    public virtual void EnableShadows()
    {
        if (this._renderers != null)
        {
            foreach (Renderer renderer in this._renderers)
            {
                if (this._rendererShadows[renderer])
                {
                    renderer.castShadows = true;
                    this.enabledShadows = true;
                }
            }
        }
    }

    /// <summary>
    /// Caches components from the whole subtree and builds the filtered arrays and property
    /// snapshots. hasAudioLooper is decided before audio sources are added, because AddAudioSource
    /// reads it.
    /// </summary>
    public virtual void Initialize()
    {
        this._transform = this.transform;
        this._gameObject = this._transform.gameObject;
        if (!this._gameObject || this._gameObject == null)
            throw new UnityException("Unable to retrieve game object for " + this._transform.name);
        this._name = StringUtility.GetPath(this._transform);
        this._rigidbodies = this._transform.GetComponentsInChildren<Rigidbody>();
        this._lights = this._transform.GetComponentsInChildren<Light>();
        this._animations = this._transform.GetComponentsInChildren<Animation>();
        this._animators = this._transform.GetComponentsInChildren<Animator>();
        this._colliders = this._transform.GetComponentsInChildren<Collider>();
        this._inventoryItem = this._transform.GetComponentInChildren<InventoryItem>();
        this._datagraphPage = this._transform.GetComponentInChildren<DatagraphPage>();
        this._cullingDoors = this._transform.GetComponentsInChildren<CullingDoor>();
        this._extSeamLight = this._transform.GetComponentInChildren<ExtSeamLight>();
        this._enemyCritterOnNavMesh = this._transform.GetComponentInChildren<EnemyCritterOnNavMesh>();
        this._reflectionProbe = this._transform.GetComponent<ReflectionProbe>();
        this._interactiveFire = this._transform.GetComponentInChildren<InteractiveFire>();
        LocalTriggerZone localTriggerZone = this._transform.GetComponent<LocalTriggerZone>();
        // Particle renderers are gathered separately so that Enable and Disable can toggle their
        // visibility.
        ParticleSystem[] componentsInChildren = this._transform.GetComponentsInChildren<ParticleSystem>();
        List<Renderer> list = new List<Renderer>();
        if (componentsInChildren != null)
        {
            hasParticleSystems = true;
            foreach (ParticleSystem particleSystem in componentsInChildren)
            {
                if (!particleSystem.gameObject.CompareTag("BypassCullee"))
                {
                    Renderer renderer = particleSystem.GetComponent<Renderer>();
                    if (renderer)
                        list.Add(renderer);
                }
            }
        }

        _particleSystemRenderers = list.ToArray();
        shadowRenderCheck = this._transform.GetComponentInChildren<ShadowRenderCheck>();
        List<MonoBehaviour> list2 = new List<MonoBehaviour>();
        // This also finds the Cullee itself, which the type filter below removes.
        MonoBehaviour[] componentsInChildren2 = this._transform.GetComponentsInChildren<MonoBehaviour>();
        if (componentsInChildren2 != null && componentsInChildren2.Length > 0)
        {
            foreach (MonoBehaviour behaviour in componentsInChildren2)
            {
                if (!behaviour.gameObject.CompareTag("BypassCullee"))
                {
                    Type type = behaviour.GetType();
                    // Must be known before the audio sources are added at the end of this method,
                    // because AddAudioSource decides from it whether to start looping sources.
                    if (!hasAudioLooper && type == typeof(AudioLooper))
                        hasAudioLooper = true;
                    if (type == typeof(PlayerWorldCollider))
                    {
                        _worldCollider = behaviour.transform;
                        _hasWorldCollider = true;
                    }

                    // The comparisons are exact, so subclasses of these listed types are still
                    // collected and toggled.
                    if (type != typeof(Cullee) && type != typeof(AudioLooper) && type != typeof(Activatable) && type != typeof(TextureOffset) && type != typeof(BatteryCells) && type != typeof(RigidbodyAudio) && type != typeof(InventoryItem) && type != typeof(PowerConsumer) && type != typeof(SolarPanel) && type != typeof(CargoTransportControls) && type != typeof(RawImage) && type != typeof(PositionHandler) && type != typeof(GameDataSerializable) && type != typeof(ShadowRenderCheck) && type != typeof(VideoPlayback) && type != typeof(MysteryShip) && type != typeof(CullingArea) && type != typeof(LineRenderer) && type != typeof(EnableDisableOnVisibility) && type != typeof(TriggerDamageZone))
                    {
                        // The test uses the LocalTriggerZone on this root, not the one found. If
                        // the root's zone has FollowTransform set, every LocalTriggerZone in the
                        // subtree is left out.
                        if (type == typeof(LocalTriggerZone) && localTriggerZone && localTriggerZone.FollowTransform)
                            continue;

                        list2.Add(behaviour);
                    }
                }
            }
        }

        _behaviours = list2.ToArray();
        // Each light gets one LightProperty holding its enabled state and intensity at this
        // moment. Existing entries are kept.
        if (_lights != null)
        {
            foreach (Light light in _lights)
            {
                if (shadowRenderCheck && !shadowRenderCheck.HasLight(light))
                {
                    if (!_lightProperties.ContainsKey(light))
                        _lightProperties.Add(light, new LightProperty(light.enabled, light.intensity));
                }
                else if (!_lightProperties.ContainsKey(light))
                    _lightProperties.Add(light, new LightProperty(light.enabled, light.intensity));
            }
        }

        // Audio sources added later in the scene are picked up again by UpdateRuntimeObjects.
        AudioSource[] componentsInChildren3 = this._transform.GetComponentsInChildren<AudioSource>();
        if (componentsInChildren3 != null && componentsInChildren3.Length > 0)
        {
            foreach (AudioSource audioSource in componentsInChildren3)
            {
                this.AddAudioSource(audioSource);
            }
        }

        this.LoadRenderers();
        initialized = true;
    }

    public virtual Health GetHealth()
    {
        return this._health;
    }

    public virtual EnemyCritterOnNavMesh GetEnemyCritterOnNavMesh()
    {
        return this._enemyCritterOnNavMesh;
    }

    public virtual ExtSeamLight GetExtSeamLight()
    {
        return this._extSeamLight;
    }

    public virtual CullingDoor[] GetCullingDoors()
    {
        return this._cullingDoors;
    }

    public virtual bool IsInitialized()
    {
        return this.initialized;
    }

    public virtual InteractiveFire GetInteractiveFire()
    {
        return this._interactiveFire;
    }

    /// <summary>
    /// Linear search that compares by Unity equality.
    /// </summary>
    public virtual bool HasAudioSource(AudioSource aud)
    {
        if (this._audioSources.Count > 0)
        {
            foreach (AudioSource audioSource in this._audioSources)
            {
                if (aud == audioSource)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The source always joins the list, but it gets a property record only once, and only when
    /// audio is managed and the source is not tagged BypassCullee. Without an AudioLooper, a
    /// looping source is started at once and marked wasPlaying, so Enable restarts it later.
    /// </summary>
    public virtual void AddAudioSource(AudioSource aud)
    {
        if (!this._audioSources.Contains(aud))
            this._audioSources.Add(aud);
        if (!this.IgnoreAudioSources && !aud.gameObject.CompareTag("BypassCullee") && !this._audioSourceProperties.ContainsKey(aud))
        {
            AudioSourceProperty audioSourceProperty = new AudioSourceProperty(aud.isPlaying);
            if (!this.hasAudioLooper && aud.loop)
            {
                audioSourceProperty.wasPlaying = true;
                aud.Play();
            }

            this._audioSourceProperties.Add(aud, audioSourceProperty);
        }
    }

    /// <summary>
    /// Runs once from Start. After a random wait of 0.1–0.15 s it adds any audio sources that
    /// appeared since Awake, validates them, reloads renderers and enables everything.
    /// </summary>
    private IEnumerator UpdateRuntimeObjects()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 0.15f));
        AudioSource[] componentsInChildren = this._transform.GetComponentsInChildren<AudioSource>();
        if (componentsInChildren != null && componentsInChildren.Length > 0)
        {
            foreach (AudioSource audioSource in componentsInChildren)
            {
                this.AddAudioSource(audioSource);
            }
        }

        this.VerifyAudioSources();
        this.LoadRenderers();
        this.Enable();
    }

    /// <summary>
    /// Replaces _renderers only when at least one renderer is found. With none, the previous array
    /// (possibly null) stays in place.
    /// </summary>
    public virtual void LoadRenderers()
    {
        Renderer[] componentsInChildren = this._transform.GetComponentsInChildren<Renderer>();
        if (componentsInChildren != null && componentsInChildren.Length > 0)
        {
            List<Renderer> list = new List<Renderer>();
            foreach (Renderer renderer in componentsInChildren)
            {
                if (!renderer.gameObject.CompareTag("BypassCullee"))
                {
                    list.Add(renderer);
                    if (!this._rendererShadows.ContainsKey(renderer))
                        this._rendererShadows.Add(renderer, renderer.castShadows);
                }
            }

            this._renderers = list.ToArray();
        }
    }

    public virtual void EnableRenderers()
    {
    }

    /// <summary>
    /// Builds a new array holding every light except l, so all copies of it are removed. Its
    /// _lightProperties entry remains. A null _lights becomes an empty array.
    /// </summary>
    public virtual void RemoveLightFromCullee(Light l)
    {
        List<Light> list = new List<Light>();
        if (_lights != null)
        {
            for (int i = 0; i < _lights.Length; i++)
            {
                Light light = _lights[i];
                if (light == l)
                    _lights[i] = null;
                else
                    list.Add(light);
            }
        }

        _lights = list.ToArray();
    }

    /// <summary>
    /// Copies each light's current enabled state into its property and sets a flag. EnableLights
    /// then restores exactly this state instead of the state it computes.
    /// </summary>
    public virtual void UpdateEnableFromLightProperty()
    {
        if (_lights != null)
        {
            foreach (Light light in _lights)
            {
                if (_lightProperties.ContainsKey(light))
                {
                    LightProperty lightProperty = _lightProperties[light];
                    lightProperty.enabled = light.enabled;
                    lightProperty.enableFromLightProperty = true;
                }
            }
        }
    }

    /// <summary>
    /// Restores intensity and enabled state for non-bypass lights, and only while the object is
    /// active in the hierarchy. Example: the property is enabled, but a ShadowRenderCheck reports
    /// manual activation and manual off, so intensity becomes 0 and the light is disabled, unless
    /// enableFromLightProperty forces the stored state.
    /// </summary>
    public virtual void EnableLights()
    {
        if (_gameObject.activeInHierarchy && _lights != null && !IgnoreLights)
        {
            Light[] array = _lights;
            int num = 0;
            while (num < array.Length)
            {
                if (!array[num].gameObject.CompareTag("BypassCullee"))
                {
                    bool flag = default(bool);
                    LightProperty lightProperty = _lightProperties[array[num]];
                    if (lightProperty.enabled)
                    {
                        if (shadowRenderCheck)
                        {
                            // Called once per enabled light, not once per Enable call.
                            shadowRenderCheck.HandleCulleeEnable();
                            if (shadowRenderCheck.WasManuallyActivated())
                                if (shadowRenderCheck.IsManuallyOn())
                                {
                                    array[num].intensity = lightProperty.intensity;
                                    flag = true;
                                }
                                else
                                {
                                    array[num].intensity = 0f;
                                    flag = false;
                                }
                            else
                            {
                                array[num].intensity = lightProperty.intensity;
                                flag = true;
                            }
                        }
                        else
                        {
                            array[num].intensity = lightProperty.intensity;
                            flag = true;
                        }
                    }
                    else
                    {
                        array[num].intensity = 0f;
                        flag = false;
                    }

                    // Once UpdateEnableFromLightProperty has run, the stored enabled state wins
                    // over the computed flag. The light can then be enabled with zero intensity.
                    if (lightProperty.enableFromLightProperty)
                        array[num].enabled = lightProperty.enabled;
                    else
                        array[num].enabled = flag;
                }

                num++;
            }
        }
    }

    /// <summary>
    /// Wakes rigidbodies, restores lights, and turns on the reflection probe, animations,
    /// animators, particle renderers, scripts and audio. This happens only while the object is
    /// active in the hierarchy. didStart is set even when it is inactive, but not when
    /// IgnoreCulling returns early.
    /// </summary>
    public virtual void Enable()
    {
        if (IgnoreCulling) return;
        if (_gameObject.activeInHierarchy)
        {
            if (_rigidbodies != null)
            {
                foreach (Rigidbody rigidbody in _rigidbodies)
                {
                    rigidbody.WakeUp();
                }
            }

            EnableLights();
            EnableRenderers();
            if (_reflectionProbe)
                _reflectionProbe.enabled = true;
            if (_animations != null)
            {
                foreach (Animation animation in _animations)
                {
                    animation.enabled = true;
                }
            }

            if (_animators != null)
            {
                foreach (Animator animator in _animators)
                {
                    animator.enabled = true;
                }
            }

            if (hasParticleSystems && !IgnoreParticleSystems)
            {
                foreach (Renderer renderer in _particleSystemRenderers)
                {
                    renderer.enabled = true;
                }
            }

            if (_behaviours != null)
            {
                foreach (MonoBehaviour monoBehaviour in _behaviours)
                {
                    monoBehaviour.enabled = true;
                }
            }

            // Enables every listed source, including those with no property record. Only looping
            // sources recorded as playing are restarted, so non-looping sounds are not resumed.
            if (_audioSources != null && !IgnoreAudioSources)
            {
                foreach (AudioSource audioSource in _audioSources)
                {
                    audioSource.enabled = true;
                    if (_audioSourceProperties.ContainsKey(audioSource))
                    {
                        AudioSourceProperty audioSourceProperty = _audioSourceProperties[audioSource];
                        if (audioSource.loop && audioSourceProperty.wasPlaying)
                            audioSource.Play();
                    }
                }
            }

            wasEnabled = true;
            isEnabled = true;
        }

        didStart = true;
    }

    public virtual InventoryItem GetInventoryItem()
    {
        return this._inventoryItem;
    }

    public virtual DatagraphPage GetDatagraphPage()
    {
        return this._datagraphPage;
    }

    public virtual GameObject GetGameObject()
    {
        return this._transform.gameObject;
    }

    /// <summary>
    /// Builds a one-line count report with no separators between parts. Example: "12 _behaviors0
    /// _rigidbodies…". The particle part prints "True" instead of a count.
    /// </summary>
    public virtual string GetSummary()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
        if (_behaviours != null)
        {
            stringBuilder.Append(_behaviours.Length.ToString());
            stringBuilder.Append(" _behaviors");
        }
        else
            stringBuilder.Append("0 _behaviors");
        if (_rigidbodies != null)
        {
            stringBuilder.Append(_rigidbodies.Length.ToString());
            stringBuilder.Append(" _rigidbodies");
        }
        else
            stringBuilder.Append("0 _rigidbodies");
        if (_lights != null)
        {
            stringBuilder.Append(_lights.Length.ToString());
            stringBuilder.Append(" _lights");
        }
        else
            stringBuilder.Append("0 _lights");
        if (_renderers != null)
        {
            stringBuilder.Append(_renderers.Length.ToString());
            stringBuilder.Append(" _renderers");
        }
        else
            stringBuilder.Append("0 _renderers");
        if (_audioSources != null)
        {
            stringBuilder.Append(_audioSources.Count.ToString());
            stringBuilder.Append(" _audioSources");
        }
        else
            stringBuilder.Append("0 _audioSources");
        if (_animations != null)
        {
            stringBuilder.Append(_animations.Length.ToString());
            stringBuilder.Append(" _animations");
        }
        else
            stringBuilder.Append("0 _animations");
        if (_animators != null)
        {
            stringBuilder.Append(_animators.Length.ToString());
            stringBuilder.Append(" _animators");
        }
        else
            stringBuilder.Append("0 _animators");
        if (hasParticleSystems)
        {
            stringBuilder.Append(hasParticleSystems.ToString());
            stringBuilder.Append(" _particles");
        }
        else
            stringBuilder.Append("0 _particles");
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Turns off scripts, puts rigidbodies to sleep, and switches off lights, audio, animation and
    /// particle renderers. Of the renderers, only particle-system renderers are switched off here.
    /// It does nothing while the object is inactive in the hierarchy.
    /// </summary>
    public virtual void Disable()
    {
        if (IgnoreCulling) return;
        if (_gameObject.activeInHierarchy)
        {
            if (_behaviours != null)
            {
                foreach (MonoBehaviour monoBehaviour in _behaviours)
                {
                    monoBehaviour.enabled = false;
                }
            }

            if (_rigidbodies != null)
            {
                foreach (Rigidbody rigidbody in _rigidbodies)
                {
                    rigidbody.Sleep();
                }
            }

            if (_lights != null && !IgnoreLights)
            {
                Light[] array7 = _lights;
                int num3 = 0;
                while (num3 < array7.Length)
                {
                    if (!array7[num3].CompareTag("BypassCullee"))
                    {
                        LightProperty lightProperty = _lightProperties[array7[num3]];
                        if (_transform.gameObject.activeInHierarchy)
                        {
                            // A light stays lit only when its property is enabled and a
                            // ShadowRenderCheck exists that reports manual activation and manual
                            // on. Every other case sets intensity to 0 and disables it.
                            if (lightProperty.enabled)
                            {
                                if (shadowRenderCheck)
                                {
                                    shadowRenderCheck.HandleCulleeDisable();
                                    if (shadowRenderCheck.WasManuallyActivated())
                                    {
                                        if (shadowRenderCheck.IsManuallyOn())
                                        {
                                            array7[num3].intensity = lightProperty.intensity;
                                            array7[num3].enabled = true;
                                        }
                                        else
                                        {
                                            array7[num3].intensity = 0f;
                                            array7[num3].enabled = false;
                                        }
                                    }
                                    else
                                    {
                                        array7[num3].intensity = 0f;
                                        array7[num3].enabled = false;
                                    }
                                }
                                else
                                {
                                    array7[num3].intensity = 0f;
                                    array7[num3].enabled = false;
                                }
                            }
                            else
                            {
                                array7[num3].intensity = 0f;
                                array7[num3].enabled = false;
                            }
                        }
                    }

                    num3++;
                }
            }

            if (!IgnoreAudioSources && _audioSources != null)
            {
                foreach (AudioSource audioSource in _audioSources)
                {
                    if (_audioSourceProperties.ContainsKey(audioSource))
                    {
                        AudioSourceProperty audioSourceProperty = _audioSourceProperties[audioSource];
                        // isPlaying is read before the source is disabled, so Enable can later
                        // restart looping sources that were playing.
                        audioSourceProperty.wasPlaying = audioSource.isPlaying;
                        audioSource.enabled = false;
                    }
                }
            }

            if (_animations != null)
            {
                foreach (Animation animation in _animations)
                {
                    animation.enabled = false;
                }
            }

            if (_animators != null)
            {
                foreach (Animator animator in _animators)
                {
                    animator.enabled = false;
                }
            }

            if (hasParticleSystems && !IgnoreParticleSystems)
            {
                foreach (Renderer renderer in _particleSystemRenderers)
                {
                    renderer.enabled = false;
                }
            }

            // Only isEnabled is cleared here. wasEnabled keeps the value set by the last Enable.
            isEnabled = false;
        }
    }

    public virtual bool IsEnabled()
    {
        return this.isEnabled;
    }
}
