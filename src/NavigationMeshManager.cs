/*
 * Keeps static, scene-wide navigation state for nav-mesh AI: a cache of five random walkable
 * positions per registered NavMeshClient, a list of pending destinations per NavMeshAgent, and the
 * food sources, critter homes, enemy critters and companion bots of the current level. Awake
 * gathers the scene's NavMeshAgents and hooks the scene load and unload events, while Start and
 * each qualifying scene load call Refresh, which empties and refills the client cache.
 * SetDestination only records a position, and Update later applies at most one recorded
 * destination per frame, cycling through the agent list. GetNextDestination and GetNearDestination
 * give clients a fixed destination, a cached point, a fresh sample or their home.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

[Serializable]
public class NavigationMeshManager : MonoBehaviour
{
	
	/// <summary>
	/// Found on the object tagged "Player"; Update does nothing until it is found, which
	/// hasSceneManagerHelper tracks.
	/// </summary>
	private SceneManagerHelper sceneManagerHelper;
	
	/// <summary>
	/// Rebuilt by Refresh and set to null on destroy and on scene unload, so readers must handle
	/// null between levels.
	/// </summary>
	[NonSerialized] public static Transform[] FoodSources;
	[NonSerialized] public static Transform[] CritterHomes;
	
	[NonSerialized] public static List<EnemyCritterOnNavMesh> EnemyCritters = new List<EnemyCritterOnNavMesh>();
	[NonSerialized] public static List<CompanionBotOnNavMesh> CompanionBots = new List<CompanionBotOnNavMesh>();
	
	/// <summary>
	/// Each registered client maps to five cached positions; Vector3.zero marks an empty slot, so a
	/// sampled point exactly at the world origin counts as empty.
	/// </summary>
	[NonSerialized] private static Dictionary<NavMeshClient, Vector3[]> navMeshClients = new Dictionary<NavMeshClient, Vector3[]>();
	
	/// <summary>
	/// One entry per agent; a position of Vector3.zero means nothing is pending for that agent.
	/// </summary>
	[NonSerialized] private static List<NavMeshDestination> navAgentDestinations = new List<NavMeshDestination>();
	
	/// <summary>
	/// -1 means nothing has registered since the last Reset; Update waits until this time is more
	/// than two seconds in the past.
	/// </summary>
	[NonSerialized] private static float lastRegisterTime = -1;
	
	/// <summary>
	/// Round-robin cursor Update uses to visit one entry of navAgentDestinations per frame.
	/// </summary>
	[NonSerialized] private static int navDestIndex = 0;

	/// <summary>
	/// Search radius IsAgentOnNavMesh uses when the agent itself reports it is off the mesh.
	/// </summary>
	[NonSerialized] private static float onMeshThreshold = 2;
	
	private bool hasSceneManagerHelper = false;
	
	/// <summary>
	/// Searches only while no helper is held; a missing player or component leaves
	/// hasSceneManagerHelper false, and OnSceneLoaded tries again on later loads.
	/// </summary>
	public virtual void TryLoadSceneManagerHelper()
	{
		if (!this.sceneManagerHelper)
		{
			GameObject player;
			player = GameObject.FindWithTag("Player");
			if (player)
			{
				Transform playerTransform;
				playerTransform = (Transform) player.GetComponent(typeof(Transform));
				this.sceneManagerHelper = (SceneManagerHelper) ((Component) playerTransform).GetComponent(typeof(SceneManagerHelper));
				if (this.sceneManagerHelper) this.hasSceneManagerHelper = true;
			}
		}
	}	
	
	/// <summary>
	/// Agents already in the scene are registered before the scene events are hooked; both handlers
	/// can later unhook themselves.
	/// </summary>
	public virtual void Awake()
	{
		this.LoadNavMeshAgentDestinations();
		
		TryLoadSceneManagerHelper();
		SceneManager.sceneLoaded += OnSceneLoaded;
		SceneManager.sceneUnloaded += HandleSceneUnloaded;
	}
	
	/// <summary>
	/// The linear search keeps one entry per agent; a null agent never matches an existing entry,
	/// so it is added as a new one. Every call, duplicate or not, refreshes lastRegisterTime, which
	/// pushes Update's dispatching back by two seconds.
	/// </summary>
	public static void RegisterNavMeshDestination(NavMeshAgent navAgent)
	{
		bool alreadyExists;
		alreadyExists = false;
		foreach (NavMeshDestination navAgentDestination in navAgentDestinations)
		{
			if (navAgent && navAgentDestination.navAgent && navAgentDestination.navAgent == navAgent)
			{
				alreadyExists = true;
				break;
			}
		}
		if (!alreadyExists)
		{
			NavMeshDestination navAgentDestination = new NavMeshDestination();
			navAgentDestination.navAgent = navAgent;
			navAgentDestination.position = Vector3.zero;
			navAgentDestinations.Add(navAgentDestination);
		}
		NavigationMeshManager.lastRegisterTime = Time.time;
	}
	
	public virtual void LoadNavMeshAgentDestinations()
	{
		// Reset drops every pending destination and the cursor before the rescan, so destinations
		// recorded before a scene load are lost.
		NavigationMeshManager.Reset();
		NavMeshAgent[] navAgents;
		navAgents = UnityEngine.Object.FindObjectsOfType(typeof(NavMeshAgent)) as NavMeshAgent[];
		for (int index = 0; index < navAgents.Length; index++)
		{
			RegisterNavMeshDestination(navAgents[index]);
		}
	}
	
	/// <summary>
	/// Clears the static lists that outlive this instance; navAgentDestinations is left until the
	/// next Reset.
	/// </summary>
	public virtual void OnDestroy()
	{
		EnemyCritters.Clear();
		CompanionBots.Clear();
		
		FoodSources = null;
		CritterHomes = null;
		
		DebugLogging.Log("NavigationMeshManager: <color=yellow>emptying navMeshClients...</color>", DebugLevel.Def);
		navMeshClients.Clear();
	}
	
	public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
	{
		NavigationMeshManager activator;
		activator = this;
		// Death and ExitGame loads stop further load callbacks; those two and Introduction skip
		// the refresh entirely.
		if (loadedScene.name == "Death" || loadedScene.name == "ExitGame") SceneManager.sceneLoaded -= OnSceneLoaded;
		if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
		{
			// Refresh runs before the agent rescan and applies its own
			// GameDataManager.IsLevelPlayable check.
			activator.Refresh();
			TryLoadSceneManagerHelper();
			LoadNavMeshAgentDestinations();
		}
	}
	
	public virtual void Start()
	{
		NavigationMeshManager activator;
		activator = this;
		activator.Refresh();
	}
	
	private void HandleSceneUnloaded(Scene unloadedScene)
	{
		OnSceneUnloaded();
	}
	
	/// <summary>
	/// The handler unhooks itself on the first unload of any scene, so later unloads no longer
	/// clear the state through this path; clients dropped here are registered again by
	/// GetNextDestination.
	/// </summary>
	public virtual void OnSceneUnloaded()
	{
		SceneManager.sceneUnloaded -= HandleSceneUnloaded;
		DebugLogging.Log("NavigationMeshManager: <color=yellow>emptying navMeshClients...</color>", DebugLevel.Def);
		navMeshClients.Clear();
		EnemyCritters.Clear();
		CompanionBots.Clear();
		FoodSources = null;
		CritterHomes = null;
	}
	
	/// <summary>
	/// For every empty slot, up to 30 random points inside a sphere of the client's max range are
	/// tried, each snapped to the nearest Walkable point within 1.5 times the client height; a slot
	/// stays zero if all 30 tries miss. With high ground preferred, about 80% of tries replace y
	/// with a height above the client, e.g. client at y 2 and preferred height 3 gives y between
	/// 2.1 and 5.
	/// </summary>
	private static void HandleNavMeshDestinationCache()
	{
		foreach (NavMeshClient navMeshClient in navMeshClients.Keys)
		{
			Vector3[] destinations;
			destinations = navMeshClients[navMeshClient];
			for (int index = 0; index < destinations.Length; index++)
			{
				if (destinations[index] == Vector3.zero)
				{
					int i;
					for (i = 0; i < 30; i++)
					{
						Vector3 randomDirection;
						randomDirection = navMeshClient.GetTransform().position + (UnityEngine.Random.insideUnitSphere * navMeshClient.GetNavMeshMaxRange());
						if (navMeshClient.GetNavMeshPreferHighGround() && UnityEngine.Random.value > 0.2f)
						{
							randomDirection.y = navMeshClient.GetTransform().position.y + UnityEngine.Random.Range(0.1f, navMeshClient.GetNavMeshPreferredHeight());
						}
						NavMeshHit hit;
						hit = new NavMeshHit();
						int mask;
						// An unknown area name yields -1, which & 31 turns into bit 31.
						mask = (1 << (NavMesh.GetAreaFromName("Walkable") & 31));
						if (NavMesh.SamplePosition(randomDirection, out hit, (navMeshClient.GetHeight() * 1.5f), mask))
						{
							// Only an array element changes, not the dictionary itself, so
							// iterating Keys stays valid.
							navMeshClients[navMeshClient][index] = hit.position;
							break;
						}
					}
				}
			}
		}
	}
	
	public static bool IsCloseEnough(NavMeshClient nmc, Vector3 dest)
	{
		Vector3 position;
		position = nmc.GetCurrentNavMeshPosition();
		return IsCloseEnough(position, dest);
	}
	
	/// <summary>
	/// Each axis matches if the values agree when rounded to one decimal, or failing that, to whole
	/// numbers; Math.Round rounds halves to even. So 2.6 and 3.4 pass (both round to 3) while 2.4
	/// and 2.6 fail (2.4/2.6, then 2/3).
	/// </summary>
	public static bool IsCloseEnough(Vector2 v1, Vector2 v2)
	{
		bool xSuccess;
		xSuccess = (Math.Round(v1.x, 1) == Math.Round(v2.x, 1));
		bool ySuccess;
		ySuccess = (Math.Round(v1.y, 1) == Math.Round(v2.y, 1));
		if (!xSuccess)
		{
			xSuccess = (Math.Round(v1.x) == Math.Round(v2.x));
		}
		if (!ySuccess)
		{
			ySuccess = (Math.Round(v1.y) == Math.Round(v2.y));
		}
		return (xSuccess && ySuccess);
	}
	
	/// <summary>
	/// Same two-stage rounding test as the Vector2 overload, applied to all three axes; every axis
	/// must pass.
	/// </summary>
	public static bool IsCloseEnough(Vector3 v1, Vector3 v2)
	{
		bool xSuccess;
		xSuccess = (Math.Round(v1.x, 1) == Math.Round(v2.x, 1));
		bool ySuccess;
		ySuccess = (Math.Round(v1.y, 1) == Math.Round(v2.y, 1));
		bool zSuccess;
		zSuccess = (Math.Round(v1.z, 1) == Math.Round(v2.z, 1));
		if (!xSuccess)
		{
			xSuccess = (Math.Round(v1.x) == Math.Round(v2.x));
		}
		if (!ySuccess)
		{
			ySuccess = (Math.Round(v1.y) == Math.Round(v2.y));
		}
		if (!zSuccess)
		{
			zSuccess = (Math.Round(v1.z) == Math.Round(v2.z));
		}
		return (xSuccess && ySuccess && zSuccess);
	}
	
	/// <summary>
	/// New clients get five empty slots, which only HandleNavMeshDestinationCache fills during
	/// Refresh, so a client registered after a refresh gets cached points only at the next one.
	/// </summary>
	public static void Register(NavMeshClient nmc)
	{
		if (!navMeshClients.ContainsKey(nmc))
		{
			DebugLogging.Log("NavigationMeshManager: <color=yellow>registered NavMeshClient </color> " + nmc, DebugLevel.Def);
			navMeshClients.Add(nmc, new Vector3[5]);
		}
	}
	
	/// <summary>
	/// Setting lastRegisterTime to -1 stops Update's dispatching until the next registration.
	/// </summary>
	public static void Reset()
	{
		NavigationMeshManager.navAgentDestinations.Clear();
		NavigationMeshManager.navDestIndex = 0;
		NavigationMeshManager.lastRegisterTime = -1;
	}
	
	/// <summary>
	/// Only stores the position for Update to apply later; a position of Vector3.zero is
	/// indistinguishable from "nothing pending" and is never dispatched.
	/// </summary>
	public static void SetDestination(NavMeshAgent navAgent, Vector3 position)
	{
		bool success;
		success = false;
		if (NavigationMeshManager.navAgentDestinations != null && NavigationMeshManager.navAgentDestinations.Count > 0)
		{
			foreach (NavMeshDestination navAgentDestination in NavigationMeshManager.navAgentDestinations)
			{
				if (navAgentDestination.navAgent == navAgent)
				{
					// Assigning through the foreach variable compiles only because
					// NavMeshDestination is a reference type, so this updates the stored entry.
					navAgentDestination.position = position;
					success = true;
					break;
				}
			}
		}
		if (!success) Debug.Log("NavigationMeshManager: <color=red>unable to set destination for navAgent</color>", navAgent.gameObject);
	}
	
	/// <summary>
	/// Stops and clears the path only when the agent is enabled and reports isOnNavMesh; since that
	/// check is also required, the sampled fallback in IsAgentOnNavMesh never lets this pass on its
	/// own. Any exception is swallowed and reported as false.
	/// </summary>
	public static bool StopReset(NavMeshAgent navAgent)
	{
		try
		{
			if (navAgent.enabled && IsAgentOnNavMesh(navAgent) && navAgent.isOnNavMesh)
			{
				navAgent.Stop();
				navAgent.ResetPath();
				return true;
			}
		}
		catch
		{
		}
		Debug.Log("StopReset false " + IsAgentOnNavMesh(navAgent) + " " + navAgent.enabled);
		return false;
	}
	
	public static bool IsAgentOnNavMesh(NavMeshAgent navAgent)
	{
		Vector3 agentPosition;
		agentPosition = navAgent.transform.position;
		NavMeshHit hit;
		hit = new NavMeshHit();
		int mask;
		mask = (1 << NavMesh.GetAreaFromName("Walkable"));
		// True if the agent reports being on the mesh, or if a Walkable point lies within
		// onMeshThreshold (2 units) of its transform.
		return (navAgent.isOnNavMesh || NavMesh.SamplePosition(agentPosition, out hit, onMeshThreshold, mask));
	}

	public virtual void Update()
	{
		// Dispatch waits for the helper, for no level load in progress, and for more than two
		// seconds since the last registration.
		if (this.hasSceneManagerHelper && NavigationMeshManager.navAgentDestinations.Count > 0 && !this.sceneManagerHelper.IsLoadingLevel() && NavigationMeshManager.lastRegisterTime >= 0f && Time.time - NavigationMeshManager.lastRegisterTime > 2)
		{
			if (NavigationMeshManager.navDestIndex >= NavigationMeshManager.navAgentDestinations.Count) NavigationMeshManager.navDestIndex = 0;
			NavMeshDestination navAgentDestination;
			navAgentDestination = NavigationMeshManager.navAgentDestinations[NavigationMeshManager.navDestIndex];
			NavMeshAgent navAgent;
			navAgent = navAgentDestination.navAgent;
			if (navAgent && navAgent.enabled && navAgent.isOnNavMesh)
			{
				Vector3 position;
				position = navAgentDestination.position;
				try
				{
					if (position != Vector3.zero)
					{
						navAgent.SetDestination(position);
						// Cleared only after SetDestination returns normally; if it throws, the
						// position stays and is retried on the next lap.
						navAgentDestination.position = Vector3.zero;
					}
				}
				catch
				{
				}
			}
			// The cursor advances even when the agent was skipped, so its stored position waits
			// for the next lap; with three entries, each is visited every third qualifying frame.
			NavigationMeshManager.navDestIndex++;
		}
	}
	
	/// <summary>
	/// Returns Vector3.zero when nothing Walkable lies within sampleDistance, so a miss looks the
	/// same as a hit at the origin.
	/// </summary>
	public static Vector3 SampleNavMesh(Vector3 pos, float sampleDistance)
	{
		Vector3 sampledPos;
		sampledPos = Vector3.zero;
		NavMeshHit hit;
		hit = new NavMeshHit();
		int mask;
		mask = (1 << NavMesh.GetAreaFromName("Walkable"));
		if (NavMesh.SamplePosition(pos, out hit, sampleDistance, mask)) sampledPos = hit.position;
		return sampledPos;
	}
	
	/// <summary>
	/// Tries 30 random points within half the client's max range, rejecting a hit at the origin,
	/// and falls back to GetNextDestination if all miss.
	/// </summary>
	public static Vector3 GetNearDestination(NavMeshClient nmc)
	{
		int i;
		for (i = 0; i < 30; i++)
		{
			Vector3 randomDirection;
			randomDirection = nmc.GetTransform().position + (UnityEngine.Random.insideUnitSphere * nmc.GetNavMeshMaxRange() * 0.5f);
			NavMeshHit hit;
			hit = new NavMeshHit();
			int mask;
			mask = (1 << (NavMesh.GetAreaFromName("Walkable") & 31));
			if (NavMesh.SamplePosition(randomDirection, out hit, (nmc.GetHeight() * 1.5f), mask) && hit.position != Vector3.zero)
			{
				return hit.position;
			}
		}
		return GetNextDestination(nmc);
	}

	public static Vector3 GetNextDestination(NavMeshClient nmc)
	{
		// Fixed destinations win with probability equal to the rate, e.g. a rate of 0.25 picks one
		// about a quarter of the time.
		if (nmc.GetFixedDestinationRate() > 0 && nmc.GetFixedDestinations() != null && nmc.GetFixedDestinations().Length > 0 && !(UnityEngine.Random.value > nmc.GetFixedDestinationRate()))
		{
			return nmc.GetFixedDestinations()[nmc.GetFixedDestinationIndex()];
		}
		// Otherwise the first non-empty cached slot is handed out and emptied; slots used up here
		// are not refilled until the next Refresh, after which the client is sent home.
		if (navMeshClients.ContainsKey(nmc))
		{
			Vector3 nextDestination;
			nextDestination = new Vector3();
			for (int index = 0; index < navMeshClients[nmc].Length; index++)
			{
				Vector3 dest;
				dest = navMeshClients[nmc][index];
				if (dest != Vector3.zero)
				{
					nextDestination = dest;
					navMeshClients[nmc][index] = Vector3.zero;
					return nextDestination;
				}
			}
			for (int index = 0; index < navMeshClients[nmc].Length; index++)
			{
				navMeshClients[nmc][index] = Vector3.zero;
			}
		}
		else
		{
			// An unknown client is registered here and sent home this time.
			DebugLogging.Log("NavMeshManager: <color=red>" + nmc.GetTransform().name + " is not registered!</color>", DebugLevel.Def);
			Register(nmc);
		}
		return nmc.GetHome();
	}
	
	private void Refresh()
	{
		NavigationMeshManager activator;
		activator = this;
		// For a non-playable level, the previous lists, arrays and cache are left as they were.
		if (GameDataManager.IsLevelPlayable())
		{
			// The cache is rebuilt from scratch each playable level: every registered client's
			// slots are emptied, then filled again below.
			foreach (Vector3[] slots in navMeshClients.Values) Array.Clear(slots, 0, slots.Length);
			DebugLogging.Log("NavigationMeshManager: <color=yellow>refreshing nav mesh AI objects...</color>", DebugLevel.Def);
			LoadFoodSources();
			LoadHomeTransforms();
			activator.LoadCritters();
			LoadCompanionBots();
			HandleNavMeshDestinationCache();
		}
	}
	
	/// <summary>
	/// Looks for the component on each EnemyCritter-tagged object and its children; objects without
	/// it are logged and skipped.
	/// </summary>
	private void LoadCritters()
	{
		EnemyCritters.Clear();
		GameObject[] critterNodes;
		critterNodes = GameObject.FindGameObjectsWithTag("EnemyCritter");
		if (critterNodes != null)
		{
			EnemyCritterOnNavMesh critter;
			for (int index = 0; index < critterNodes.Length; index++)
			{
				critter = (EnemyCritterOnNavMesh) critterNodes[index].GetComponentInChildren(typeof(EnemyCritterOnNavMesh));
				if (critter) EnemyCritters.Add(critter);
				else DebugLogging.LogWarning("NavigationMeshManager: <color=red>EnemyCritterOnNavMesh is null</color> " + critterNodes[index].name, critterNodes[index]);
			}
		}
		DebugLogging.LogWarning("NavigationMeshManager: loaded " + EnemyCritters.Count + " critters");
	}
	
	/// <summary>
	/// Unlike LoadCritters, only the SentryRobot-tagged object itself is searched, not its
	/// children.
	/// </summary>
	private static void LoadCompanionBots()
	{
		CompanionBots.Clear();
		GameObject[] critterNodes;
		critterNodes = GameObject.FindGameObjectsWithTag("SentryRobot");
		if (critterNodes != null)
		{
			CompanionBotOnNavMesh critter;
			for (int index = 0; index < critterNodes.Length; index++)
			{
				critter = (CompanionBotOnNavMesh) critterNodes[index].GetComponent(typeof(CompanionBotOnNavMesh));
				if (critter) CompanionBots.Add(critter);
				else DebugLogging.LogWarning("NavigationMeshManager: <color=red>CompanionBotOnNavMesh is null</color> " + critterNodes[index].name, critterNodes[index]);
			}
		}
		DebugLogging.LogWarning("NavigationMeshManager: loaded " + CompanionBots.Count + " companion bots");
	}
	
	/// <summary>
	/// Falls back to two named objects when nothing is tagged FoodSource; any that are missing are
	/// skipped, so the array can be empty but is never null.
	/// </summary>
	private static void LoadFoodSources()
	{
		List<Transform> foodSources;
		foodSources = new List<Transform>();
		GameObject[] foodSourceObjects;
		foodSourceObjects = GameObject.FindGameObjectsWithTag("FoodSource");
		for (int index = 0; index < foodSourceObjects.Length; index++)
		{
			foodSources.Add(foodSourceObjects[index].transform);
		}
		if (foodSources.Count == 0)
		{
			GameObject foodSource;
			foodSource = GameObject.Find("NutritionDispenser1");
			if (foodSource) foodSources.Add((Transform) foodSource.GetComponent(typeof(Transform)));
			GameObject foodSource2;
			foodSource2 = GameObject.Find("OldLabBed2");
			if (foodSource2) foodSources.Add((Transform) foodSource2.GetComponent(typeof(Transform)));
		}
		FoodSources = foodSources.ToArray();
	}
	
	/// <summary>
	/// Uses the same two fallback objects as LoadFoodSources, so without CritterHome tags the homes
	/// and food sources are the same transforms.
	/// </summary>
	private static void LoadHomeTransforms()
	{
		List<Transform> homeSources;
		homeSources = new List<Transform>();
		GameObject[] critterHomeObjects;
		critterHomeObjects = GameObject.FindGameObjectsWithTag("CritterHome");
		for (int index = 0; index < critterHomeObjects.Length; index++)
		{
			homeSources.Add(critterHomeObjects[index].transform);
		}
		if (homeSources.Count == 0)
		{
			GameObject homeSource;
			homeSource = GameObject.Find("NutritionDispenser1");
			if (homeSource) homeSources.Add((Transform) homeSource.GetComponent(typeof(Transform)));
			GameObject homeSource2;
			homeSource2 = GameObject.Find("OldLabBed2");
			if (homeSource2) homeSources.Add((Transform) homeSource2.GetComponent(typeof(Transform)));
		}
		CritterHomes = homeSources.ToArray();
	}
}
