/*
 * Serializable holder pairing a player-data key string with a float duration.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class PlayerRendererEvent : MonoBehaviour
{
    public string DisableObjectPlayerDataKey;
    public GameObject[] DisableObjectsByPlayerDataKey;
    
    public string ReplaceMeshPlayerDataKey;
    public ReplaceMesh[] ReplaceMeshesByPlayerDataKey;

    private Transform _transform;
    private GameDataManager gameDataManager;
    /// <summary>
    /// Loaded in Start from the GUID-based "_renderers" flag. True means the objects are
    /// deactivated at once instead of being monitored.
    /// </summary>
    private bool disabledRenderers;
    /// <summary>
    /// Loaded in Start from the GUID-based "_meshes" flag, with the same meaning for the mesh swap.
    /// </summary>
    private bool replacedMeshes;
    private GameDataSerializable gameDataSerializable;
    

    public void Awake()
    {
        _transform = transform;
        // The GUID on this component prefixes both saved-flag keys, so the component must be on
        // the same GameObject.
        gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
        gameDataManager = GameDataManager.GetInstance();
    }


    public void Start()
        {
            // Flags are per object, for example GUID "abc" gives the keys "abc_renderers" and
            // "abc_meshes".
            disabledRenderers = gameDataManager.GetPlayerData(gameDataSerializable.GUID + "_renderers", false);
            replacedMeshes = gameDataManager.GetPlayerData(gameDataSerializable.GUID + "_meshes", false);

        // The object list takes precedence: when it is non-empty the mesh branch is never reached,
        // even if a mesh key is set.
        if (DisableObjectsByPlayerDataKey != null && DisableObjectsByPlayerDataKey.Length > 0)
        {
            // The flag is not set yet, so poll until the disable key appears.
            if (!disabledRenderers)
            {
                StartCoroutine(MonitorGameObjects());
            }
            else
            {
                // The change was already applied before, so repeat it immediately with no waiting.
                foreach (GameObject go in DisableObjectsByPlayerDataKey)
                {
                    {
                        go.SetActive(false);
                    }
                }
            }
        }
        else if (!string.IsNullOrEmpty(ReplaceMeshPlayerDataKey))

        {
            // Only reached when the object list is null or empty and a mesh key is named.
            if (!replacedMeshes)
            {
                StartCoroutine(MonitorMeshes());
            }
            else
            {
                // Assigning MeshFilter.mesh gives each filter its replacement mesh right away.
                foreach (ReplaceMesh rm in ReplaceMeshesByPlayerDataKey) {
                    {
                        rm.originalMeshFilter.mesh = rm.replaceMesh;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Runs until the condition is met. The first check happens on the frame the coroutine starts,
    /// and later checks are 5 seconds apart.
    /// </summary>
    public IEnumerator MonitorMeshes()
        {
            while (true)
            {
                // The null/empty test short-circuits, so the manager is only queried for a real
                // key name.
                if (!string.IsNullOrEmpty(ReplaceMeshPlayerDataKey) &&
                    gameDataManager.HasPlayerDataKey(ReplaceMeshPlayerDataKey) &&
                    gameDataManager.HasPlayerDataValue(ReplaceMeshPlayerDataKey))
                {
                    foreach (ReplaceMesh rm in ReplaceMeshesByPlayerDataKey)
                    {
                        rm.originalMeshFilter.mesh = rm.replaceMesh;
                    }

                    // Writes true to the watched key itself, which is separate from the GUID-based
                    // "_meshes" flag read in Start.
                    gameDataManager.SetPlayerData(ReplaceMeshPlayerDataKey, true);
                    break;
                }

                // The swap can lag the key being set by up to 5 seconds.
                yield return new WaitForSeconds(5f);
            }
        }


        /// <summary>
        /// Mirrors MonitorMeshes, but deactivates the listed GameObjects instead of swapping
        /// meshes.
        /// </summary>
        public IEnumerator MonitorGameObjects()
        {
            while (true)
            {
                if (!string.IsNullOrEmpty(DisableObjectPlayerDataKey) &&
                    gameDataManager.HasPlayerDataKey(DisableObjectPlayerDataKey) &&
                    gameDataManager.HasPlayerDataValue(DisableObjectPlayerDataKey))
                {
                    foreach (GameObject go in DisableObjectsByPlayerDataKey)
                    {
                        // Entries that are null or already destroyed are skipped, so one bad slot
                        // does not stop the rest.
                        if (go != null)
                        {
                            go.SetActive(false);
                        }
                    }

                    // Like the mesh monitor, it marks the watched key rather than the GUID-based
                    // "_renderers" flag.
                    gameDataManager.SetPlayerData(DisableObjectPlayerDataKey, true);
                    break;
                }

                yield return new WaitForSeconds(5f);
            }
        }
}
