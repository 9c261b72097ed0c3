/*
 * Turns an object whose Health reports death into a dead prop. HandleDeath switches linked
 * colliders, objects and NavMesh obstacles, can make the rigidbodies dynamic, starts the death
 * sound and particles, and saves a per-GUID killing flag through GameDataManager. Update starts
 * _kill when death is first seen; _kill also swaps in a dead mesh and then either spawns a DeadGO
 * copy, which WaitToDestroyGO later deactivates, or damps and sleeps the rigidbody. Awake and
 * Start rebuild the dead state from Health and the saved flag without replaying sound or
 * particles, because hasBeenKilled is set first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

[Serializable]
public class DeadGOMeshHandler : MonoBehaviour
{
    public AudioClip[] BodySounds;
    [Tooltip("When it dies, add a little force to it")]
    public Vector3 DeathForce = Vector3.up;
    [Tooltip("When it dies, add a little torque to it")]
    public Vector3 DeathTorque = Vector3.right;
    [Tooltip("Explosive death force power")]
    public float DeathForceAmount = (float)15;
    public float DeathAngularDrag = (float)20;
    public GameObject DeadGO;
    // Use Mesh to replace a dead mesh?
    [Tooltip("Replace the original mesh with a death mesh.  If not set, no replacement takes place.")]
    public Mesh DeadMesh;
    public bool UpdateToDeadMeshCollider;
    [Tooltip("Dead GO, if set, destroyed once player dist is greater than")]
    public float DestroyDeadDist = (float)30;
    public float WaitToDestroySeconds = (float)30;
    [Tooltip("Sound to play on Death, played by Body Audio")]
    public AudioClip DeathSound;
    /// <summary>
    /// When true, a spawned DeadGO copy is deactivated by WaitToDestroyGO.
    /// </summary>
    public bool SetDeadGOsInactive = true;
    public bool DisableKinematicsOnDeath;
    public ParticleSystem PostDeathParticleSystem;
    public Collider[] RelatedColliders;
    /// <summary>
    /// HandleDeath enables these, while it disables the ToDisableNavMeshObstacles below.
    /// </summary>
    public NavMeshObstacle[] RelatedNavMeshObstacles;
    public GameObject[] RelatedGameObjects;
    public NavMeshObstacle[] ToDisableNavMeshObstacles;
    private Transform _transform;
    private Rigidbody _rigidbody;
    private Transform player;
    private Transform playerCameraTransform;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private Health health;
    private AudioSource bodyAudio;
    private SkinnedMeshRenderer meshedRenderer;
    private MeshFilter meshedFilter;
    /// <summary>
    /// Filled in Awake from GetComponentsInChildren, which also returns the Rigidbody on this
    /// object itself, so the root body is reset along with its children.
    /// </summary>
    private List<Rigidbody> _childenRigidBodies;
    private GameObject _deadGoInstance;
    /// <summary>
    /// killing is the persisted flag; hasBeenKilled records that HandleDeath has run and gates the
    /// death sound and particles.
    /// </summary>
    private bool killing;
    private bool hasBeenKilled;
    private LayerMask playerVisibilityLayer;

    public DeadGOMeshHandler()
    {
    }

    public virtual void Awake()
    {
        DeadGOMeshHandler deadGOMeshHandler = this;
        this._transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        this._rigidbody = (Rigidbody)this._transform.GetComponent(typeof(Rigidbody));
        health = (Health)_transform.GetComponent(typeof(Health));
        // Requires an object tagged Player with a child at Neck/PlayerCamera; the camera position
        // feeds the visibility check in WaitToDestroyGO.
        this.player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        this.playerCameraTransform = (Transform)this.player.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
        // Builds a mask of three named layers; the & 31 keeps each shift count in the 0 to 31
        // range an int mask can hold.
        this.playerVisibilityLayer = (LayerMask)(1 << (LayerMask.NameToLayer("Default") & 31) | 1 << (LayerMask.NameToLayer("Concrete") & 31) | 1 << (LayerMask.NameToLayer("PlayerLayer") & 31));
        
        AudioManager audioManager = AudioManager.GetInstance();
        this.bodyAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_body");
        this.bodyAudio.priority = (int)50;
        this.bodyAudio.pitch = 1f;
        this.bodyAudio.spatialBlend = 1f;
        this.bodyAudio.volume = 1f;
        // Looping is switched off again when the death sound is loaded.
        this.bodyAudio.loop = true;


        this.meshedRenderer = (SkinnedMeshRenderer)this._transform.GetComponentInChildren(typeof(SkinnedMeshRenderer));
        this.meshedFilter = (MeshFilter)this._transform.GetComponentInChildren(typeof(MeshFilter));
        this._childenRigidBodies = new List<Rigidbody>();
        Rigidbody[] childrenRigidbodies = this._transform.GetComponentsInChildren<Rigidbody>();
        if (childrenRigidbodies != null && childrenRigidbodies.Length > 0)
        {
            int c = 0;
            Rigidbody[] d = childrenRigidbodies;
            for (int e = ((Rigidbody[])d).Length; c < e; c++) {
                Rigidbody uia = d[c];
                this._childenRigidBodies.Add(uia);
            }
        }

        // When Health already reports death on load, hasBeenKilled is true before HandleDeath
        // runs, so the restore skips the death sound and particles.
        hasBeenKilled = health.IsDead();
        if (hasBeenKilled || killing)
        {
            HandleDeath();
            deadGOMeshHandler.UpdateDeadMesh();
        }
        
        // Runs even for dead objects, so the post-death system always starts stopped with emission
        // off.
        deadGOMeshHandler.InitializeParticleSystems();
    }

    public virtual void Start()
    {
        // Loaded in Start, after Awake has already checked killing, so the saved flag is restored
        // here.
        killing = gameDataManager.GetData(gameDataSerializable.GUID+"_killing", false);
        // As in Awake, hasBeenKilled is set before HandleDeath so the restore from saved data
        // stays silent.
        if (killing && !hasBeenKilled)
        {
            hasBeenKilled = true;
            HandleDeath();
            UpdateDeadMesh();
        }
    }

    public virtual void Update()
    {
        if (health.IsDead() || killing)
        {
            // StartCoroutine runs _kill up to its first yield, and HandleDeath sets hasBeenKilled
            // in that span, so later frames do not start it again.
            if (!hasBeenKilled){
                StartCoroutine(_kill());
            }
        }
    }

    /// <summary>
    /// Called from Awake, Start and _kill. The collider, object and obstacle changes and the saved
    /// flag are applied on every call, but sound and particles start only while hasBeenKilled is
    /// still false.
    /// </summary>
    public virtual void HandleDeath()
    {
        
        if (this.RelatedColliders!=null && ((Collider[])this.RelatedColliders).Length > 0)
        {
            int c1 = 0;
            Collider[] d1 = this.RelatedColliders;
            for (int e1 = ((Collider[])d1).Length; c1 < e1; c1++) {
                Collider ui = d1[c1];
                ui.enabled = false;
            }
        }
        
        if (RelatedGameObjects!=null && ((GameObject[])this.RelatedGameObjects).Length > 0)
        {
            int c2 = 0;
            GameObject[] d2 = this.RelatedGameObjects;
            for (int e2 = ((GameObject[])d2).Length; c2 < e2; c2++) {
                GameObject up = d2[c2];
                up.SetActive(false);
            }
        }
        
        if (this.RelatedNavMeshObstacles!=null && ((NavMeshObstacle[])this.RelatedNavMeshObstacles).Length > 0)
        {
            int c3 = 0;
            NavMeshObstacle[] d3 = this.RelatedNavMeshObstacles;
            for (int e3 = ((NavMeshObstacle[])d3).Length; c3 < e3; c3++) {
                NavMeshObstacle uaa = d3[c3];
                uaa.enabled = true;
            }
        }
        
        if (this.ToDisableNavMeshObstacles != null && ((NavMeshObstacle[])this.ToDisableNavMeshObstacles).Length > 0)
        {
            int cToDisbale = 0;
            NavMeshObstacle[] d3 = this.ToDisableNavMeshObstacles;
            for (int e3 = ((NavMeshObstacle[])d3).Length; cToDisbale < e3; cToDisbale++) {
                NavMeshObstacle uab = d3[cToDisbale];
                uab.enabled = false;
            }
        }
            
        // The body becomes dynamic, gravity-driven and drag-free only when
        // DisableKinematicsOnDeath is set.
        if ((bool)this._rigidbody && this.DisableKinematicsOnDeath)
        {
            this._rigidbody.drag = 0;
            this._rigidbody.angularDrag = 0;
            this._rigidbody.isKinematic = false;
            this._rigidbody.useGravity = true;
            if (this._childenRigidBodies != null && this._childenRigidBodies.Count > 0)
            {
                // Each body in the list, root included, gets drag cleared, kinematics off, both
                // velocities zeroed and gravity on, so it falls from rest.
                IEnumerator rigidbodyEnumerator = ((IEnumerable)this._childenRigidBodies).GetEnumerator();
                while (rigidbodyEnumerator.MoveNext())
                {
                    object current = rigidbodyEnumerator.Current;
                    if (!(current is Rigidbody))
                        current = Boo.Lang.Runtime.RuntimeServices.Coerce(current, typeof(Rigidbody));
                    
                    Rigidbody rigidbody = (Rigidbody)current;
                    rigidbody.drag = (float)0;
                    UnityScript.Lang.UnityRuntimeServices.Update(rigidbodyEnumerator, (object)rigidbody);
                    
                    rigidbody.angularDrag = (float)0;
                    UnityScript.Lang.UnityRuntimeServices.Update(rigidbodyEnumerator, (object)rigidbody);
                    
                    rigidbody.isKinematic = false;
                    UnityScript.Lang.UnityRuntimeServices.Update(rigidbodyEnumerator, (object)rigidbody);
                    
                    rigidbody.angularVelocity = Vector3.zero;
                    UnityScript.Lang.UnityRuntimeServices.Update(rigidbodyEnumerator, (object)rigidbody);
                    
                    rigidbody.velocity = Vector3.zero;
                    UnityScript.Lang.UnityRuntimeServices.Update(rigidbodyEnumerator, (object)rigidbody);

                    rigidbody.useGravity = true;
                    UnityScript.Lang.UnityRuntimeServices.Update(rigidbodyEnumerator, (object)rigidbody);
                }
            }
        }

        if (!hasBeenKilled)
        {
            if ((bool)this.DeathSound) {
                StartCoroutine(this._playDeathSound());
            }
            if ((bool)this.PostDeathParticleSystem) {
                StartCoroutine(this.PlayParticleSystem(this.PostDeathParticleSystem));
            }
        }

        killing = true;
        hasBeenKilled = true;
        
        // The key is the GUID with "_killing" appended, which is the same key Start reads.
        gameDataManager.SetData(gameDataSerializable.GUID+"_killing", killing);
    }

    /// <summary>
    /// Stops the looping body sound, waits one frame, then plays DeathSound once from the same
    /// source with looping off.
    /// </summary>
    public virtual IEnumerator _playDeathSound()
    {
        this.bodyAudio.enabled = true;
        if ((bool)this.DeathSound)
        {
            this.bodyAudio.Stop();
            yield return null;
            this.bodyAudio.clip = this.DeathSound;
            this.bodyAudio.pitch = 1f;
            this.bodyAudio.volume = 1f;
            this.bodyAudio.spatialBlend = (float)1;
            this.bodyAudio.minDistance = (float)10;
            this.bodyAudio.priority = (int)100;
            this.bodyAudio.loop = false;
            bodyAudio.Play();
        }
    }

    /// <summary>
    /// Acts only while killing is false. HandleDeath and the mesh swap run at once; then a DeadGO
    /// copy is spawned with this object's pose and scale, or, with no DeadGO but a rigidbody, the
    /// body moves freely for one second before it is damped and put to sleep.
    /// </summary>
    public virtual IEnumerator _kill()
    {
        if (!killing)
        {
            HandleDeath();
            UpdateDeadMesh();
            if (this.DeadGO != null)
            {
                this._deadGoInstance = (GameObject)UnityEngine.Object.Instantiate(this.DeadGO, this._transform.position, this._transform.rotation);
                this._deadGoInstance.transform.localScale = this._transform.localScale;
                if (this.SetDeadGOsInactive) {
                    StartCoroutine(this.WaitToDestroyGO());
                }
            }
            else if ((bool)this._rigidbody)
            {
                yield return new WaitForSeconds((float)1);
                this._rigidbody.drag = (float)5;
                this._rigidbody.angularDrag = (float)this.DeathAngularDrag;
                this._rigidbody.angularVelocity = Vector3.zero;
                this._rigidbody.velocity = Vector3.zero;
                this._rigidbody.Sleep();
            }
        }
    }

    /// <summary>
    /// Counts whole seconds while the player is closer than DestroyDeadDist, stopping when the
    /// player moves away or the count passes WaitToDestroySeconds. With 30, the 31st increment
    /// breaks after about 31 s. A further random 5 to 10 s follows, plus one second if the player
    /// can see the spot, before the spawned copy is deactivated.
    /// </summary>
    public virtual IEnumerator WaitToDestroyGO()
    {
        int i = (int)0;
        // Distance is measured from this object, not from the spawned copy.
        while (Vector3.Distance(this._transform.position, this.player.position) < this.DestroyDeadDist)
        {
            i++;
            yield return new WaitForSeconds((float)1);
            if (!((float)i <= this.WaitToDestroySeconds))
            {
                break;
            }
        }
        yield return new WaitForSeconds(UnityEngine.Random.Range((float)5, (float)10));
        if (PhysicsUtility.IsPlayerVisible(this._transform.position, this.playerCameraTransform.position, this.playerVisibilityLayer, (float)250))
            yield return new WaitForSeconds((float)1);

        this._deadGoInstance.SetActive(false);
    }

    /// <summary>
    /// Explodes at the object's own position using DeathForceAmount as both force and radius, with
    /// half of it as the upward modifier. With 15, that is force 15, radius 15 and upward 7.5.
    /// </summary>
    public virtual IEnumerator _addDeathForce()
    {
        this._rigidbody.AddExplosionForce(this.DeathForceAmount, this._transform.position, this.DeathForceAmount, this.DeathForceAmount * 0.5f);
        yield return null;
    }
    
    /// <summary>
    /// When UpdateToDeadMeshCollider is set, every collider on this object and its children is
    /// disabled first, whether or not a swap follows. The dead mesh goes to the skinned renderer if
    /// one exists, otherwise to the mesh filter. A convex MeshCollider using it is added only when
    /// the mesh actually changes, so repeated calls do not stack colliders.
    /// </summary>
    private void UpdateDeadMesh()
    {
        MeshCollider meshCollider = null;
        
        if (UpdateToDeadMeshCollider)
        {
            Collider[] colliders = this._transform.GetComponentsInChildren<Collider>();
            int i = 0;
            Collider[] childColliders = colliders;
            for (int j = ((Collider[])childColliders).Length; i < j; i++) {
                Collider ui = childColliders[i];
                ui.enabled = false;
            }
        }
        if ((bool)this.meshedRenderer && (bool)this.DeadMesh)
        {
            if ((UnityEngine.Object)this.meshedRenderer.sharedMesh != (UnityEngine.Object)this.DeadMesh)
            {
                this.meshedRenderer.sharedMesh = this.DeadMesh;
                if (UpdateToDeadMeshCollider)
                {
                    meshCollider = this._transform.gameObject.AddComponent<MeshCollider>() as MeshCollider;
                    meshCollider.convex = true;
                    meshCollider.sharedMesh = this.DeadMesh;
                }
            }
        }
        else if ((bool)this.meshedFilter && (bool)this.DeadMesh && (UnityEngine.Object)this.meshedFilter.sharedMesh != (UnityEngine.Object)this.DeadMesh)
        {
            this.meshedFilter.sharedMesh = this.DeadMesh;
            if (UpdateToDeadMeshCollider)
            {
                meshCollider = this._transform.gameObject.AddComponent<MeshCollider>() as MeshCollider;
                meshCollider.convex = true;
                meshCollider.sharedMesh = this.DeadMesh;
            }
        }
    }
    
    /// <summary>
    /// Emission is turned off so that the emission check in PlayParticleSystem lets the system
    /// start on death.
    /// </summary>
    private void InitializeParticleSystems()
    {
        if ((bool)this.PostDeathParticleSystem)
        {
            this.PostDeathParticleSystem.Stop();
            this.PostDeathParticleSystem.enableEmission = false;
        }
    }
    
    /// <summary>
    /// Starts only when emission is off, so a system already playing is left as is; this method
    /// never stops it.
    /// </summary>
    private IEnumerator PlayParticleSystem(ParticleSystem ps)
    {
        if ((bool)ps && !ps.enableEmission)
        {
            ps.enableEmission = true;
            ps.Play();
        }
        yield return null;
    }
    
    #region UNITY Callback Functions

    public virtual void Main()
    {
    }

    #endregion
}
