/*
 * Runs timed waves of enemy spawns around this object and keeps a running enemy total in saved
 * game data. Update checks ShouldSpawn every 2 to 2.5 seconds, and a passing check starts
 * HandleSpawnEvent, sometimes with SpawnMulti for extra events. HandleSpawnEvent picks points with
 * GetSpawnPoint, drops a ray to find the ground, and waits on SpawnEnemy for each creature. The
 * isHandlingSpawnEvent flag, lastSpawnTime and spawnEnemyCount are shared by these coroutines and
 * gate each new event. An optional home nest stops spawning once dead, forces a spawn when
 * recently hit, and is killed once the enemy limit is reached.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using System.Collections.Generic;

[Serializable]
public class EnemyCritterSpawnManager : MonoBehaviour
{
    [Tooltip("If provided, the spawning won't trigger until this PDK is set")]
    public string PrerequisitePDK;

    public LayerMask RaycastLayer;

    [Tooltip("Total number of enemies this can spawn"), Space(5)]
    public int MaxNumEnemies = 10;

    [Tooltip("How many enemies should spawn each time")]
    private int maxNumEmeiesPerSpawnEvent = 2;

    [Tooltip("How much time should pass between each spawn event")]
    public float MinDurationBetweenSpawnEvents = 60;
    public float MaxDurationBetweenSpawnEvents = 5;

    [Tooltip("How far the player has to be away from this for a spawn event to happen")]
    public float DistanceShouldSpawnFromPlayer = 100;

    public float InPlayerViewDirectionAccuracy = 0.6f;

    [Tooltip("The enemies that this spawn manager can spawn"), Space(5)]
    public GameObject[] SpawnEnemies;

    [Tooltip("The location and rotation where enemies can spawn")]
    public Transform[] SpawnPoints;

    [Tooltip("Health of a Home Nest. If set and dead spawning stops")]
    public CritterHomeNest HomeNest;

    public float SpawnPointVector3UpDist = 0.2f;

    private Transform _transform;
    private GameDataSerializable gameDataSerializable;
    private GameDataManager gameDataManager;
    private Transform playerCamera;
    private Transform player;
    private PlayerManager playerManager;
    private CullingManager cullingManager;
    private AudioFilterManager audioFilterManager;

    private int spawnEnemyCount;
    private float durationCounter = -1;
    private float lastSpawnTime = -1;
    private float counter = 0;
    private float counterMax = 2;
    private bool isHandlingSpawnEvent;
    private bool isSpawning;

    public void Awake()
    {
        _transform = this.transform;
        // Each manager gets its own check interval, so managers in one scene do not all check on
        // the same frame.
        counterMax = UnityEngine.Random.Range(2f, 2.5f);
        gameDataSerializable = (GameDataSerializable)this._transform.GetComponent(typeof(GameDataSerializable));
        gameDataManager = GameDataManager.GetInstance();
        cullingManager = (CullingManager)UnityEngine.GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
        audioFilterManager = (AudioFilterManager)gameDataManager.transform.GetComponent(typeof(AudioFilterManager));
        player = (Transform)UnityEngine.GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerCamera = (Transform)playerManager.GetPlayerCamera().transform.GetComponent(typeof(Transform));

        if (SpawnEnemies == null || SpawnEnemies.Length == 0)
        {
            throw new UnityException("Missing SpawnEnemies");
        }

        if (SpawnPoints == null || SpawnPoints.Length == 0)
        {
            throw new UnityException("Missing SpawnPoints");
        }

        // The per-event count set in the field initializer is replaced here, so one event can
        // place at most one enemy per spawn point.
        maxNumEmeiesPerSpawnEvent = SpawnPoints.Length;
    }

    public void Start()
    {
        // The count is stored under this object's GUID plus "_enemycount" and defaults to 0, so a
        // reload continues toward MaxNumEnemies rather than starting again.
        spawnEnemyCount = (int)gameDataManager.GetData(gameDataSerializable.GUID + "_enemycount", 0);
    }

    public float Dot(Vector3 forward, Vector3 direction)
    {
        return forward.x * direction.x + forward.y * direction.y + forward.z * direction.z;
    }

    /// <summary>
    /// The result depends only on distance: with the default of 100, a camera 80 units away gives
    /// true and one 120 units away gives false.
    /// </summary>
    public bool IsInPlayerView()
    {
        Vector3 pos = _transform.position;
        Vector3 direction = pos - playerCamera.position;
        Vector3 dirNormalized = direction.normalized;

        float dot = Dot(dirNormalized, playerCamera.forward);
        float dist = Vector3.Distance(pos, playerCamera.position);

        return dist <= DistanceShouldSpawnFromPlayer;
    }

    public void Update()
    {
        // counter adds up frame time and is reset after each check, whatever the check returns.
        if (counter > counterMax)
        {
            if (ShouldSpawn())
            {
                StartCoroutine(HandleSpawnEvent());

                // Random.value lies in 0 to 1, so about 30% of started events also get a
                // SpawnMulti follow-up.
                if (UnityEngine.Random.value > 0.7f)
                    StartCoroutine(SpawnMulti());
            }

            counter = 0;
        }

        counter += Time.deltaTime;

        // In the editor, Shift+9 starts an event at once, skipping the interval, cooldown,
        // distance and nest checks; only the busy flag and the enemy limit still apply.
        if (PlayerManager.IsEditor && Input.GetKeyDown(KeyCode.Alpha9) && Input.GetKey(KeyCode.LeftShift) && !isHandlingSpawnEvent && spawnEnemyCount < MaxNumEnemies) 
            StartCoroutine(HandleSpawnEvent());
    }

    public bool ShouldSpawn()
    {
        if (!isHandlingSpawnEvent)
        {
            if (spawnEnemyCount < MaxNumEnemies)
            {
                // The unbraced ifs nest, so every condition from here on must hold. The cooldown
                // counts from the end of the last event, and a negative lastSpawnTime means none
                // has run yet.
                if (lastSpawnTime < 0 || (Time.time - lastSpawnTime > MinDurationBetweenSpawnEvents))
                    if (HomeNest == null || HomeNest && !HomeNest.GetHealth().IsDead())
                        if (HomeNest && HomeNest.WasRecentlyHit())
                            return true;
                        else if (!String.IsNullOrEmpty(PrerequisitePDK))
                        {
                            // When a prerequisite key is set but the player lacks it, control
                            // falls through to return false.
                            bool hasPDK = gameDataManager.HasPlayerDataValue(PrerequisitePDK);
                            
                            if (hasPDK)
                                return (Vector3.Distance(_transform.position, player.position) <= DistanceShouldSpawnFromPlayer);
                        }
                        else
                            return (Vector3.Distance(_transform.position, player.position) <= DistanceShouldSpawnFromPlayer);
            }
            else
                if (HomeNest && !HomeNest.GetHealth().IsDead())
                    HomeNest.GetHealth().Amount = 0;
        }

        return false;
    }

    public System.Collections.IEnumerator SpawnMulti()
    {
        yield return new WaitForSeconds(2);

        // The integer form of Random.Range excludes 3, so 0, 1 or 2 extra events follow. Each runs
        // to completion before the next starts.
        int amount = UnityEngine.Random.Range(0, 3);
        for (int i = 0; i < amount; i++)
            yield return StartCoroutine(HandleSpawnEvent());
    }

    public System.Collections.IEnumerator HandleSpawnEvent()
    {
        // While this flag is set, ShouldSpawn returns false, so Update starts no new event until
        // this one clears it.
        isHandlingSpawnEvent = true;

        yield return new WaitForSeconds(UnityEngine.Random.Range(MinDurationBetweenSpawnEvents, MaxDurationBetweenSpawnEvents));

        int spawnEnemyIndex = 0;
        int spawnPointIndex = 0;

        // The nest is checked again after the wait because it may have died during the delay.
        if (!HomeNest || (HomeNest && !HomeNest.GetHealth().IsDead()))
        {
            // The loop stops early at the enemy limit. For example, with 3 spawn points,
            // MaxNumEnemies 10 and 9 already spawned, only one enemy is created. An iteration
            // whose raycast misses still uses up one of the attempts.
            for (int i = 0; i < maxNumEmeiesPerSpawnEvent && spawnEnemyCount < MaxNumEnemies; i++)
            {
                // Enemy prefabs are used in turn and wrap back to the first when they run out. The
                // index only moves forward after a successful spawn.
                if (spawnEnemyIndex >= SpawnEnemies.Length)
                    spawnEnemyIndex = 0;

                if (spawnPointIndex >= SpawnPoints.Length)
                    spawnPointIndex = 0;

                Transform spawnPointTarget = GetSpawnPoint();

                // The ray goes straight down from the chosen point, at most 25 units, and hits
                // only layers in RaycastLayer.
                RaycastHit raycast = PhysicsUtility.GetRaycastHit(spawnPointTarget.position, Vector3.down, RaycastLayer, 25f);

                if (raycast.collider)
                {
                    NestSpawnPoint nsp = (NestSpawnPoint)spawnPointTarget.GetComponent(typeof(NestSpawnPoint));

                    if (nsp != null)
                    {      
                        nsp.Open();
                        // The wait gives the nest point time to open before the enemy appears.
                        yield return new WaitForSeconds(0.75f);
                    }
                    
                    if (HomeNest != null)
                        HomeNest.OnSpawn();

                    // The enemy is placed slightly above the hit surface. With the default 0.2 and
                    // a hit at (4, 0, 7), it spawns at (4, 0.2, 7).
                    Vector3 newSpawnPoint = raycast.point + (Vector3.up * SpawnPointVector3UpDist);

                    if (newSpawnPoint != Vector3.zero)
                    {
                        yield return StartCoroutine(SpawnEnemy(SpawnEnemies[spawnEnemyIndex], newSpawnPoint));

                        spawnEnemyIndex += 1;
                        spawnPointIndex += 1;

                        spawnEnemyCount += 1;
                        // The total is saved after every spawn, so a reload in the middle of an
                        // event keeps the partial count.
                        gameDataManager.SetData(gameDataSerializable.GUID + "_enemycount", spawnEnemyCount);
                    }
                    else
                    {
                        Debug.Log("EnemyCritterSpawnManager: unable to spawn enemy, spawn point was Vector3.zero");
                    }
                }
                else
                {
                    Debug.Log("EnemyCritterSpawnManager: unable to spawn enemy, raycast did not hit a surface");
                }
            }

            // The cooldown starts only after an event whose nest check passed, so an event that
            // stops for a dead nest leaves lastSpawnTime unchanged.
            lastSpawnTime = Time.time;
        }

        isHandlingSpawnEvent = false;
    }

    public System.Collections.IEnumerator SpawnEnemy(GameObject enemy, Vector3 pos)
    {   
        isSpawning = true;

        // The enemy is loaded by the prefab's name from the game data manager's resources, not by
        // instantiating the prefab reference directly.
        GameObject enemyCreated = gameDataManager.CreateObjectFromResources(enemy.name);
        Transform enemyTransform = enemyCreated.transform;
        enemyTransform.position = pos;
        // Only the first Cullee found in the enemy's hierarchy is registered with the culling and
        // audio filtering managers.
        Cullee cullee = (Cullee)enemyTransform.GetComponentInChildren(typeof(Cullee));
        cullingManager.RegisterCullee(cullee);
        audioFilterManager.UpdateAudioFiltering(cullee);
        UnityEngine.AI.NavMeshAgent navAgent = (UnityEngine.AI.NavMeshAgent)enemyTransform.GetComponent(typeof(UnityEngine.AI.NavMeshAgent));

        yield return null;

        // The agent is switched off for one second after the first frame and then handed to the
        // navigation manager. The whole coroutine takes about 1.5 seconds plus a frame, and
        // HandleSpawnEvent waits for it.
        navAgent.enabled = false;
        yield return new WaitForSeconds(1);
        navAgent.enabled = true;

        NavigationMeshManager.RegisterNavMeshDestination(navAgent);

        yield return new WaitForSeconds(0.5f);

        isSpawning = false;
    }

    // 30% Spawn Position
    // 70% Player position
    public Transform GetSpawnPoint()
    {
        // The closest point is found by sorting a copy of the array, so SpawnPoints itself keeps
        // its order.
        if (UnityEngine.Random.value < 0.7f)
        {
            List<Transform> lTransform = new List<Transform>();
            lTransform.AddRange(SpawnPoints);
            List<Transform> lTransSort = sortByDistance(player, lTransform);

            return lTransSort[0];
        }
        else
        {
            return SpawnPoints[UnityEngine.Random.Range(0, SpawnPoints.Length)];
        }
    }

    // sorts based on closest to origin, inside the list
    public List<Transform> sortByDistance(Transform origin, List<Transform> targets)
    {
        // Squared distances are compared, which gives the same order as true distances without
        // square roots. After any swap, write becomes -1 and the loop's increment restarts it at
        // 0, so it finishes only after a full pass with no swap. The list is sorted in place,
        // nearest first, and returned. For example, distances 5, 2, 3 become 2, 5, 3 and then 2,
        // 3, 5.
        for (int write = 0; write < targets.Count - 1; write++)
        {   // sort the list
            var distCurrent = (targets[write + 0].position - origin.position).sqrMagnitude;
            var distNext = (targets[write + 1].position - origin.position).sqrMagnitude;
            if (distNext < distCurrent)
            {
                Transform temp = targets[write];
                targets[write] = targets[write + 1];
                targets[write + 1] = temp;
                write = -1;
            }
        }

        return targets;
    }
}
