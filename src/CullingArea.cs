/*
 * Marks a collider volume as a culling region. It tracks whether the player is inside it (Show or
 * Hide state), caches its bounds and the corners of its top face, and links itself to the door
 * components that reference it. As colliders cross its trigger boundary, it assigns their Cullee
 * objects to a region. Awake caches the transform and collider and finds the CullingManager.
 * Initialize(player) must run next, because trigger events stay ignored until it sets the
 * initialized flag. Every state change calls cullingManager.SetCullingAreaWasModified. The lookups
 * for cullees, audio sources and lights filter the manager's cullee arrays by InCullingArea(this).
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Holds the four corners of the top face of the area's collider bounds, as built by
/// GetFixedCullingPoints; position1 is always bounds.max.
/// </summary>
[System.Serializable]
public struct CullingPoints
{
    public Vector3 position1;
    public Vector3 position2;
    public Vector3 position3;
    public Vector3 position4;

    public CullingPoints(Vector3 pos1, Vector3 pos2, Vector3 pos3, Vector3 pos4)
    {
        this.position1 = pos1;
        this.position2 = pos2;
        this.position3 = pos3;
        this.position4 = pos4;
    }

}

/// <summary>
/// Indoor areas skip the shadow-distance check in Update. Outdoor areas in the Show state redo that
/// check about every two seconds.
/// </summary>
[System.Serializable]
public class CullingArea : MonoBehaviour
{

    /// <summary>
    /// Set in the inspector; InitializePrivate copies these into enabledOnPlayerSpawn, skipping
    /// duplicates.
    /// </summary>
    public CullingArea[] EnabledOnPlayerSpawn;
    public bool Indoors;
    /// <summary>
    /// When false, OnTriggerEnter and OnTriggerExit return at once, so this area never reassigns
    /// cullees.
    /// </summary>
    public bool Enabled = true;
    public bool DoGizmosDebug;
    /// <summary>
    /// Compared with a squared distance after scaling by 0.35: 90000 * 0.35 = 31500, so shadows are
    /// on within about 177.5 units (the square root of 31500).
    /// </summary>
    [Tooltip("The minimum distance this culling area should be to enable shadows")]
    private float playerMinShadowDistance = 90000.0f;
    public string AnalyticsLocationName;

    private Transform _transform;
    private Collider _collider;
    private Transform player;
    private bool _busy;
    private bool showAtStart;
    private CullingManager cullingManager;
    private PlayerManager playerManager;
    private GameDataManager gameDataManager;
    private PlayerInventory playerInventory;
    private Collider playerCollider;
    private int cullingLayer;
    private Collider[] colliders;
    /// <summary>
    /// Copy of the collider bounds taken in InitializePrivate; because Bounds is a struct,
    /// IsInBounds and DoesCullingAreaIntersect use the bounds as they were at that moment.
    /// </summary>
    private Bounds _bounds;
    /// <summary>
    /// Changed only through IncrementCulleeCount and DecrementCulleeCount; nothing here keeps it at
    /// or above zero.
    /// </summary>
    private int culleeCount = 0;
    private int sizeIndex;
    private int distanceIndex;
    private CullingDoorHandler cullingDoorHandler;
    private CullingDoorHandler spawnCullingDoorHandler;
    private StandardDoor standardDoor;
    private TunnelEntranceDoor tunnelEntranceDoor;
    /// <summary>
    /// True when LoadDoors found a culling door handler, a standard door or a tunnel entrance door
    /// that references this area.
    /// </summary>
    private bool isHandledByDoors;
    private AudioManager audioManager;
    private Vector3 colliderBoundsExtents;
    /// <summary>
    /// Start point of the line-of-sight linecasts; Initialize sets it from
    /// GetDefaultVisibilityOrigin.
    /// </summary>
    private Vector3 visibilityOrigin;
    private bool visibilityOriginSet;
    private string transformName;
    /// <summary>
    /// Keyed by the other area's instance ID; each value is the squared distance between the two
    /// transforms, filled once by SetCullingAreaDistances.
    /// </summary>
    private Dictionary<int, float> cullingAreaDistances = new Dictionary<int, float>();
    private List<CullingArea> enabledOnPlayerSpawn = new List<CullingArea>();
    private CullingAreaState cullingAreaState = CullingAreaState.Hide;
    private CullingAreaState lastCullingAreaState = CullingAreaState.None;
    private bool initialized = false;
    /// <summary>
    /// Last player position that a linecast confirmed as visible; a matching position skips the
    /// raycast.
    /// </summary>
    private Vector3 lastVisiblePlayerPosition;
    private float playerDistance;
    /// <summary>
    /// Seconds gathered toward the next distance check; it grows only while the area is in the Show
    /// state.
    /// </summary>
    private float playerDistanceCounter;
    /// <summary>
    /// Starts true, so the first check that finds the player out of range notifies the manager.
    /// </summary>
    private bool isShowingShadows = true;
    /// <summary>
    /// Reused by GetCullees; each call clears it, so a list returned earlier is overwritten.
    /// </summary>
    private List<Cullee> cullees = new List<Cullee>();
    private List<AudioSource> audioSources = new List<AudioSource>();
    private Collider gizmosCollider;
    private CullingPoints cullingPoints;

    /// <summary>
    /// Saves the old state first, then notifies the manager only on a real change; setting Show
    /// twice in a row sends one notification.
    /// </summary>
    public virtual void SetCullingAreaState(CullingAreaState state)
    {
        lastCullingAreaState = cullingAreaState;
        cullingAreaState = state;

        if (lastCullingAreaState != cullingAreaState)
            cullingManager.SetCullingAreaWasModified();
    }

    public virtual CullingAreaState GetCullingAreaState()
    {
        return cullingAreaState;
    }

    public virtual void SetSizeIndex(int index)
    {
        sizeIndex = index;
    }

    public virtual void SetDistanceIndex(int index)
    {
        distanceIndex = index;
    }

    public virtual int GetDistanceIndex()
    {
        return distanceIndex;
    }

    public virtual int GetSizeIndex()
    {
        return sizeIndex;
    }

    /// <summary>
    /// Only for indoor areas: passes the stored player transform to each linked door, and player
    /// stays null until Initialize runs.
    /// </summary>
    public virtual void SetPlayerIndoors()
    {
        if (!Indoors)
            return;

        if (cullingDoorHandler)
            cullingDoorHandler.SetPlayer(player);

        if (standardDoor)
            standardDoor.SetPlayer(player);

        if (tunnelEntranceDoor)
            tunnelEntranceDoor.SetPlayer(player);
    }

    /// <summary>
    /// InitializePrivate runs here and again in Initialize; its Contains checks stop the second run
    /// from duplicating spawn entries. If no object is named "CullingManager", Find returns null
    /// and the GetComponent call throws.
    /// </summary>
    public virtual void Awake()
    {
        InitializePrivate();
        cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
    }

    public virtual Vector3 GetVisibilityOrigin()
    {
        return visibilityOrigin;
    }

    public virtual void SetVisibilityOrigin(Vector3 pos)
    {
        visibilityOrigin = pos;
    }

    /// <summary>
    /// Example: transform y is 10 and bounds.max.y is 30, so the origin y is 10 + (30 - 10) * 0.25
    /// = 15, while x and z follow the transform.
    /// </summary>
    public virtual Vector3 GetDefaultVisibilityOrigin()
    {
        // We want bounds.max.y, measured from the transform, times 0.25
        return new Vector3(_transform.position.x, _transform.position.y + ((_collider.bounds.max.y - _transform.position.y) * 0.25f), _transform.position.z);
    }

    public virtual Vector3 Position()
    {
        return _transform.position;
    }

    public virtual string GetName()
    {
        return transformName;
    }

    public virtual bool IsInitialized()
    {
        return initialized;
    }

    /// <summary>
    /// Reads transform directly, so it works before InitializePrivate has cached _transform.
    /// </summary>
    public virtual Vector3 EditorPosition()
    {
        return transform.position;
    }

    /// <summary>
    /// False when the manager has no cullee for go, or when that cullee belongs to another area.
    /// </summary>
    public virtual bool ContainsCulleeForGameObject(GameObject go)
    {
        Cullee co = cullingManager.FindCullee(go);

        if (co && co.InCullingArea(this))
            return true;

        return false;
    }

    public virtual Vector3 GetPosition()
    {
        return _transform.position;
    }

    /// <summary>
    /// Returns the volume of the world-space bounds; for example, a size of 2 by 3 by 4 gives 24.
    /// It fetches the collider if none is cached yet.
    /// </summary>
    public virtual float GetSizeNormalized()
    {
        if (!_collider)
            _collider = (Collider)((Component)transform).GetComponent(typeof(Collider));

        return _collider.bounds.size.x * _collider.bounds.size.y * _collider.bounds.size.z;
    }

    /// <summary>
    /// Adds the transform's instance ID so that two areas with the same volume give different keys,
    /// such as "24_5012". It needs _transform, so InitializePrivate must have run.
    /// </summary>
    public virtual string GetSizeNormalizedUnique()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(GetSizeNormalized().ToString());
        sb.Append("_");
        sb.Append(_transform.GetInstanceID());
        return sb.ToString();
    }

    public virtual void DecrementCulleeCount()
    {
        --culleeCount;
    }

    public virtual void IncrementCulleeCount()
    {
        ++culleeCount;
    }

    /// <summary>
    /// Caches the transform, name, collider and bounds, and throws a UnityException when no
    /// collider is present. It then builds the spawn list from the inspector entries plus the areas
    /// found under the parent.
    /// </summary>
    public virtual void InitializePrivate()
    {
        _transform = transform;
        transformName = _transform.name;
        _collider = (Collider)_transform.GetComponent(typeof(Collider));
        if (!_collider)
            throw new UnityException("CullingArea transform does not have a collider!");

        _bounds = _collider.bounds;

        if (EnabledOnPlayerSpawn != null && EnabledOnPlayerSpawn.Length > 0)
        {
            for (int i = 0, c = EnabledOnPlayerSpawn.Length; i < c; ++i)
            {
                if (!enabledOnPlayerSpawn.Contains(EnabledOnPlayerSpawn[i]))
                    enabledOnPlayerSpawn.Add(EnabledOnPlayerSpawn[i]);
            }
        }

        // Also add the parent cullingAreas
        if (_transform.parent)
        {
            // GetComponentsInChildren on the parent returns this area, its siblings and any deeper
            // descendants.
            CullingArea[] areas = _transform.parent.GetComponentsInChildren<CullingArea>();
            for (int i = 0, c = areas.Length; i < c; ++i)
            {
                if (!enabledOnPlayerSpawn.Contains(areas[i]))
                    enabledOnPlayerSpawn.Add(areas[i]);
            }
        }
    }

    public virtual List<CullingArea> GetEnabledOnPlayerSpawn()
    {
        return enabledOnPlayerSpawn;
    }

    public virtual Bounds GetBounds()
    {
        return _bounds;
    }

    /// <summary>
    /// Tests whether the two cached axis-aligned boxes overlap; it does not read the live
    /// colliders.
    /// </summary>
    public virtual bool DoesCullingAreaIntersect(CullingArea ca)
    {
        return _bounds.Intersects(ca.GetBounds());
    }

    /// <summary>
    /// Reads the live collider bounds instead of the cache, so it works before initialization.
    /// </summary>
    public virtual bool IsInBoundsEditor(Vector3 pos)
    {
        return ((Collider)transform.GetComponent(typeof(Collider))).bounds.Contains(pos);
    }

    public virtual bool IsInBounds(Vector3 pos)
    {
        return _bounds.Contains(pos);
    }

    /// <summary>
    /// Order matters. InitializePrivate sets _transform and _collider, which GetFixedCullingPoints
    /// and GetDefaultVisibilityOrigin need. SetCullingAreaDistances uses the cullingManager from
    /// Awake. initialized is set last, so triggers stay ignored until every step is done.
    /// </summary>
    public virtual void Initialize(Transform plyr)
    {
        var self = this;
        InitializePrivate();
        _collider = (Collider)_transform.GetComponent(typeof(Collider));

        cullingPoints = self.GetFixedCullingPoints();

        int layer = LayerMask.NameToLayer("CullingLayer");
        _transform.gameObject.layer = layer;

        colliderBoundsExtents = _collider.bounds.extents;
        SetVisibilityOrigin(GetDefaultVisibilityOrigin());

        player = plyr;
        // The player must carry a PlayerManager and a Collider and must have a child named
        // "PlayerInventory"; if that child is missing, Find returns null and GetComponent throws.
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerInventory = (PlayerInventory)player.Find("PlayerInventory").GetComponent(typeof(PlayerInventory));
        playerCollider = (Collider)player.GetComponent(typeof(Collider));
        cullingLayer = LayerMask.NameToLayer("CullingLayer");

        gameDataManager = GameDataManager.GetInstance();
        audioManager = AudioManager.GetInstance();

        LoadDoors();
        SetCullingAreaDistances();
        
        initialized = true;
    }

    /// <summary>
    /// Returns true when a linecast from the visibility origin to pos, limited to the given layers,
    /// hits the player's transform first. If it hits nothing or something else, it returns false.
    /// </summary>
    public virtual bool IsVisibleByPosition(LayerMask layerMasks, Vector3 pos)
    {
        bool ret = false;

        // Uses Unity's Vector3 equality, which treats nearly equal positions as the same.
        if (lastVisiblePlayerPosition == pos)
        {
            ret = true;
        }
        else
        {
            RaycastHit ray = new RaycastHit();
            if (Physics.Linecast(GetVisibilityOrigin(), pos, out ray, layerMasks))
            {
                if (ray.transform == player)
                {
                    lastVisiblePlayerPosition = pos;
                    ret = true;
                }
            }

            if (!ret)
            {
                if (cullingManager.ShowDebug)
                    Debug.DrawLine(GetVisibilityOrigin(), pos, Color.red, 1.0f);
            }
            else
            {
                if (cullingManager.ShowDebug)
                    Debug.DrawLine(GetVisibilityOrigin(), pos, Color.green, 1.0f);
            }
        }

        return ret;
    }

    public virtual float GetPlayerDistance()
    {
        return playerDistance;
    }

    /// <summary>
    /// playerDistance is squared, so the threshold is squared as well; for example, a distance of
    /// 150 gives 22500, which is below 31500, so shadows are on.
    /// </summary>
    public virtual bool IsPlayerInShadowDistance()
    {
        return playerDistance < playerMinShadowDistance * 0.35f;
    }

    /// <summary>
    /// Only outdoor areas in the Show state advance the counter, and the check runs on the first
    /// frame after more than two seconds have built up. In the Hide state the counter and the
    /// cached distance stay frozen.
    /// </summary>
    public virtual void Update()
    {
        if (Indoors)
            return;

        // update every X seconds
        if (cullingAreaState == CullingAreaState.Show)
        {
            if (playerDistanceCounter > 2.0f)
            {
                playerDistanceCounter = 0;
                // Uses sqrMagnitude to avoid a square root; the result is compared with a squared
                // threshold.
                playerDistance = (_transform.position - player.position).sqrMagnitude;

                if (IsPlayerInShadowDistance())
                {
                    if (!isShowingShadows)
                    {
                        cullingManager.SetCullingAreaWasModified();
                        isShowingShadows = true;
                    }
                }
                else
                {
                    if (isShowingShadows)
                    {
                        cullingManager.SetCullingAreaWasModified();
                        isShowingShadows = false;
                    }
                }
            }
            playerDistanceCounter += Time.deltaTime;
        }
    }

    /// <summary>
    /// Uses Dictionary.Add, so a second call, or an area listed twice by the manager, throws on the
    /// duplicate key. Example: positions (0,0,0) and (3,4,0) store 25.
    /// </summary>
    public virtual void SetCullingAreaDistances()
    {
        CullingArea[] ca = cullingManager.GetSortedCullingAreas();
        for (int i = 0, c = ca.Length; i < c; ++i)
            if (ca[i] != this)
                cullingAreaDistances.Add(ca[i].GetInstanceID(), (_transform.position - ca[i].GetTransform().position).sqrMagnitude);
    }

    public virtual CullingDoorHandler GetSpawnCullingDoorHandler()
    {
        return spawnCullingDoorHandler;
    }

    /// <summary>
    /// Searches every door handler in the scene. cullingDoorHandler is the first handler that lists
    /// this area as inclusive. spawnCullingDoorHandler is the first handler that lists it as either
    /// inclusive or exclusive, in the order FindObjectsOfType returns. Fields are never reset, so a
    /// repeat call keeps the earlier handlers.
    /// </summary>
    public virtual void LoadDoors()
    {
        CullingDoorHandler[] ca = (CullingDoorHandler[])FindObjectsOfType(typeof(CullingDoorHandler));
        for (int i = 0, c = ca.Length; i < c; ++i)
        {
            // Culling Door
            for (int ici = 0, cc = ca[i].InclusiveIndoorCullingAreas.Length; ici < cc; ++ici)
            {
                if (ca[i].InclusiveIndoorCullingAreas[ici] == this)
                {
                    if (cullingDoorHandler == null)
                        cullingDoorHandler = ca[i];

                    if (spawnCullingDoorHandler == null)
                        spawnCullingDoorHandler = ca[i];
                }
            }

            for (int eci = 0, cc = ca[i].ExclusiveIndoorCullingAreas.Length; eci < cc; ++eci)
            {
                if (ca[i].ExclusiveIndoorCullingAreas[eci] == this)
                {
                    if (spawnCullingDoorHandler == null)
                        spawnCullingDoorHandler = ca[i];
                }
            }
        }

        // Standard Door
        StandardDoor[] sd = (StandardDoor[])FindObjectsOfType(typeof(StandardDoor));
        for (int i = 0, c = sd.Length; i < c; ++i)
        {
            for (int ici = 0, dc = sd[i].InclusiveCullingAreas.Length; ici < dc; ++ici)
            {
                if (sd[i].InclusiveCullingAreas[ici] == this)
                {
                    // This break leaves only the inner loop, so a later standard door that also
                    // lists this area replaces the earlier one.
                    standardDoor = sd[i];
                    break;
                }
            }
        }

        // Tunnel entrance Door
        TunnelEntranceDoor[] ted = (TunnelEntranceDoor[])FindObjectsOfType(typeof(TunnelEntranceDoor));
        for (int i = 0, c = ted.Length; i < c; ++i)
        {
            // Unlike the standard door search, this stops at the first matching tunnel door.
            if (ted[i].InternalCullingArea == this)
            {
                tunnelEntranceDoor = ted[i];
                break;
            }
        }

        isHandledByDoors = cullingDoorHandler != null || standardDoor != null || tunnelEntranceDoor != null;
    }

    public virtual bool IsHandledByDoors()
    {
        return isHandledByDoors;
    }

    /// <summary>
    /// Ignored until this area and the manager are both initialized and Enabled is true. When the
    /// player enters, the area fills PlayerManager.PreviousCullingArea if it is empty, otherwise
    /// NextCullingArea, and then switches to Show. Other non-trigger colliders have their cullee
    /// looked up.
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        if (!IsInitialized())
            return;

        if (!Enabled)
            return;

        if (!cullingManager.IsInitialized())
            return;

        Cullee c = null;
        // Needs both the tag and the exact stored collider; any other collider tagged Player takes
        // the else branch.
        if (col.CompareTag("Player") && col == playerCollider)
        {
            // NOTE - Player has entered a cullingArea
            if (PlayerManager.PreviousCullingArea)
                PlayerManager.NextCullingArea = this;
            else
                PlayerManager.PreviousCullingArea = this;

            if (!String.IsNullOrEmpty(AnalyticsLocationName))
                StartCoroutine(GameDataManager.PostAnalytics(EventCategory.Location, AnalyticsLocationName, "enter"));

            // An object the player is examining is carried along, so its cullee is placed in an
            // area too.
            if (playerManager.HasExamineObject())
            {
                Transform et = playerManager.GetExamineObject().GetTransform();
                if (et)
                    c = cullingManager.GetCullee(playerManager.GetExamineObject().GetCollider());
            }

            SetCullingAreaState(CullingAreaState.Show);
        }
        else
        {
            if (!col.isTrigger)
                c = cullingManager.GetCullee(col);
        }

        // Unless the cullee is forced to its preferred area, it joins this area when its position
        // is inside the cached bounds. Otherwise it joins whichever area the manager finds at that
        // position, or stays unchanged if there is none. A disabled cullee is enabled only while
        // this area is showing.
        if (c)
        {
            if (!c.ForcePreferredCullingArea)
            {
                if (IsInBounds(c.GetRuntimePosition()))
                {
                    c.SetCullingArea(this);
                }
                else
                {
                    CullingArea ca = cullingManager.FindInCullingArea(c.GetRuntimePosition());
                    if (ca)
                        c.SetCullingArea(ca);
                }
            }

            if (!c.IsEnabled() && cullingAreaState == CullingAreaState.Show)
                c.Enable();
        }
    }

    /// <summary>
    /// Trigger colliders are skipped, and so is the player if its collider is a trigger. When the
    /// player leaves, the two slots hand over: enter A (Previous = A), enter B (Next = B), exit A,
    /// which leaves Previous = B and Next = null. The exit does not change this area's state.
    /// </summary>
    public virtual void OnTriggerExit(Collider col)
    {
        if (!IsInitialized())
            return;

        if (!Enabled)
            return;

        if (!cullingManager.IsInitialized())
            return;

        if (col.isTrigger)
            return;

        if (col.CompareTag("Player") && col == playerCollider)
        {
            PlayerManager.PreviousCullingArea = PlayerManager.NextCullingArea;
            PlayerManager.NextCullingArea = null;
        }
        else
        {
            Cullee c = cullingManager.GetCullee(col);

            if (!c)
                return;

            if (c.ForcePreferredCullingArea)
                return;

            // A leaving cullee moves to the area that holds its position, or is set to null if no
            // area does.
            CullingArea ca = cullingManager.FindInCullingArea(c.GetRuntimePosition());
            if (ca)
                c.SetCullingArea(ca);
            else
                c.SetCullingArea(null);
        }
    }

    public virtual int GetCulleeCount()
    {
        return culleeCount;
    }

    public virtual CullingDoorHandler GetCullingDoorHandler()
    {
        return cullingDoorHandler;
    }

    public virtual bool HasCullingDoorHandler()
    {
        return cullingDoorHandler != null;
    }

    /// <summary>
    /// Collects distinct ExtSeamLight objects from static cullees in this area whose transform name
    /// starts with "ExtSeam1".
    /// </summary>
    public virtual List<ExtSeamLight> GetExtSeamLights()
    {
        List<ExtSeamLight> esl = new List<ExtSeamLight>();

        Cullee[] _cullees = cullingManager.GetFixedStaticCullees();
        for (int i = 0; i < _cullees.Length; ++i)
        {
            Cullee c = _cullees[i];
            if (!c.InCullingArea(this))
                continue;

            if (!c.GetTransform().name.StartsWith("ExtSeam1"))
                continue;

            if (esl.Contains(c.GetExtSeamLight()))
                continue;

            esl.Add(c.GetExtSeamLight());
        }

        return esl;
    }

    /// <summary>
    /// Works like GetExtSeamLights, but the caller supplies the name prefix and the result is
    /// ShadowRenderCheck objects.
    /// </summary>
    public virtual List<ShadowRenderCheck> GetShadowRenderChecks(string parentFilterName)
    {
        List<ShadowRenderCheck> src = new List<ShadowRenderCheck>();

        Cullee[] _cullees = cullingManager.GetFixedStaticCullees();
        for (int i = 0; i < _cullees.Length; ++i)
        {
            Cullee c = _cullees[i];
            if (!c.InCullingArea(this))
                continue;

            if (!c.GetTransform().name.StartsWith(parentFilterName))
                continue;

            if (src.Contains(c.GetShadowRenderCheck()))
                continue;

            src.Add(c.GetShadowRenderCheck());
        }

        return src;
    }

    /// <summary>
    /// Collects in order: fixed static cullees, then fixed dynamic ones, then spawned ones. It
    /// returns the shared cullees list, which the next call clears.
    /// </summary>
    public virtual List<Cullee> GetCullees()
    {
        cullees.Clear();

        Cullee[] fscs = cullingManager.GetFixedStaticCullees();
        Cullee[] fdcs = cullingManager.GetFixedDynamicCullees();
        List<Cullee> spawned = cullingManager.GetSpawnedCullees();

        for (int i = 0; i < fscs.Length; ++i)
        {
            Cullee c = fscs[i];

            if (!c.InCullingArea(this))
                continue;

            cullees.Add(c);
        }

        for (int i = 0; i < fdcs.Length; ++i)
        {
            Cullee c = fdcs[i];

            if (!c.InCullingArea(this))
                continue;

            cullees.Add(c);
        }

        for (int i = 0; i < spawned.Count; ++i)
        {
            Cullee c = spawned[i];

            if (!c.InCullingArea(this))
                continue;

            cullees.Add(c);
        }

        return cullees;
    }

    /// <summary>
    /// Static cullees always add their sources. Dynamic and spawned cullees are left out while
    /// their inventory item is in the player's inventory. The shared list is cleared on each call.
    /// </summary>
    public virtual List<AudioSource> GetAudioSources()
    {
        audioSources.Clear();

        Cullee[] fscs = cullingManager.GetFixedStaticCullees();
        Cullee[] fdcs = cullingManager.GetFixedDynamicCullees();
        List<Cullee> spawned = cullingManager.GetSpawnedCullees();

        for (int i = 0; i < fscs.Length; ++i)
        {
            Cullee c = fscs[i];

            if (!c.InCullingArea(this))
                continue;

            audioSources.AddRange(c.GetAudioSources());
        }

        for (int i = 0; i < fdcs.Length; ++i)
        {
            Cullee c = fdcs[i];

            if (!c.InCullingArea(this))
                continue;

            InventoryItem ii = c.GetInventoryItem();
            bool disableSounds = true;

            // NOTE - Don't disable inventory sounds
            if (ii && ii.InPlayerInventory())
                disableSounds = false;

            if (disableSounds)
                audioSources.AddRange(c.GetAudioSources());
        }

        for (int i = 0; i < spawned.Count; ++i)
        {
            Cullee c = spawned[i];

            if (!c.InCullingArea(this))
                continue;

            InventoryItem ii = c.GetInventoryItem();
            bool disableSounds = true;

            // NOTE - Don't disable inventory sounds
            if (ii && ii.InPlayerInventory())
                disableSounds = false;

            if (disableSounds)
                audioSources.AddRange(c.GetAudioSources());
        }

        return audioSources;
    }

    /// <summary>
    /// Draws an icon plus a sphere at 0.15 alpha: green once initialized and in Show, black once
    /// initialized in any other state, and white before Initialize.
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "CullingArea.png", true);

        // The first else pairs with the inner if, and the second else with the outer one.
        if (initialized)
            if (cullingAreaState == CullingAreaState.Show)
                Gizmos.color = Color.green;
            else
                Gizmos.color = Color.black;
        else
            Gizmos.color = Color.white;

        float trans = 0.15f;
        Color _color = Gizmos.color;
        _color.a = trans;
        Gizmos.color = _color;
        Gizmos.DrawSphere(transform.position, 1.5f);
    }

    /// <summary>
    /// Draws a half-transparent blue box the full size of the bounds (extents times 2). The
    /// collider is fetched lazily because this can run in the editor, where Awake may not have run.
    /// </summary>
    public virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;

        float trans = 0.5f;
        Color _color = Gizmos.color;
        _color.a = trans;
        Gizmos.color = _color;

        if (!gizmosCollider)
            gizmosCollider = (Collider)transform.GetComponent(typeof(Collider));

        Gizmos.DrawCube(
            gizmosCollider.bounds.center,
            new Vector3(
                gizmosCollider.bounds.extents.x * 2,
                gizmosCollider.bounds.extents.y * 2,
                gizmosCollider.bounds.extents.z * 2)
        );
    }

    public virtual CullingPoints GetCullingPoints()
    {
        return cullingPoints;
    }

    /// <summary>
    /// Editor-side version that caches only the transform, name and collider before building the
    /// points; it does not touch the bounds, the spawn list or the manager.
    /// </summary>
    public virtual void InitializeCullingPoints()
    {
        var self = this;
        _transform = transform;
        transformName = _transform.name;
        _collider = (Collider)_transform.GetComponent(typeof(Collider));

        cullingPoints = self.GetFixedCullingPoints();
    }

    /// <summary>
    /// For bounds min (0,0,0) and max (2,3,4) this gives position1 (2,3,4), position2 (0,3,0),
    /// position3 (2,3,0) and position4 (0,3,4), because the constructor receives pv3 before pv2.
    /// </summary>
    private CullingPoints GetFixedCullingPoints()
    {
        Vector3 min = _collider.bounds.min;

        Vector3 max = _collider.bounds.max;

        Vector3 pv1 = new Vector3(min.x, max.y, min.z);

        Vector3 pv2 = new Vector3(min.x, max.y, max.z);

        Vector3 pv3 = new Vector3(max.x, max.y, min.z);

        return new CullingPoints(max, pv1, pv3, pv2);
    }

    /// <summary>
    /// Falls back to the live transform before InitializePrivate has cached one.
    /// </summary>
    public virtual Transform GetTransform()
    {
        return _transform ? _transform : transform;
    }

    public virtual Collider GetCollider()
    {
        return _collider;
    }

    public virtual void Main()
    {
    }
}
