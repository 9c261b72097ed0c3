/*
 * Runs the landing-site scene logic. Awake gathers player components from the Player and
 * PlayerDataManager tagged objects. Start sets a music flag and starts three coroutines that keep
 * running while the object exists: radiation damage driven by StormTimeOfDay, oxygen damage while
 * outdoors, and a narrative sequence driven by player-data keys. Each flag is written to
 * GameDataManager only if it is not already present.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class LandingSite : MonoBehaviour
{
	private UnityEngine.Transform _transform;

	public TimeOfDay StormTimeOfDay;

	private ResourceManager resourceManager;

	private GameDataManager gameDataManager;

	private PlayerInteractiveRobot playerInteractiveRobot;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private PlayerHelmet playerHelmet;

	private PlayerManager playerManager;

	private PlayerImageEffects playerImageEffects;

	private UnityEngine.Camera playerCamera;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		resourceManager = (ResourceManager)UnityEngine.GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		UnityEngine.Transform playerTransform = (UnityEngine.Transform)UnityEngine.GameObject.FindWithTag("Player").GetComponent(typeof(UnityEngine.Transform));
		playerManager = (PlayerManager)((UnityEngine.Component)playerTransform).GetComponent(typeof(PlayerManager));
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
		playerHelmet = playerManager.GetPlayerHelmet();
		playerImageEffects = playerManager.GetPlayerImageEffects();
		// The camera must sit at the child path Neck/PlayerCamera under the player.
		playerCamera = (UnityEngine.Camera)((UnityEngine.Component)playerTransform.Find("Neck/PlayerCamera")).GetComponent(typeof(UnityEngine.Camera));
	}

	public virtual void Start()
	{
		if (!gameDataManager.HasPlayerDataValue("start_landingsite_music"))
		{
			gameDataManager.SetPlayerData("start_landingsite_music", true);
		}
		StartCoroutine(HandleEnvironmentRadiationDamage());
		StartCoroutine(HandleEnvironmentOxygenDamage());
		StartCoroutine(ShowNarrativeScreen());
	}

	public virtual IEnumerator ShowNarrativeScreen()
	{
		// The sequence runs only when the handled_dream key already exists; otherwise the
		// coroutine ends at once.
		if (!gameDataManager.HasPlayerDataValue("handled_dream"))
		{
			yield break;
		}
		StartCoroutine(playerImageEffects.HandlePreStartDreamModifications(playerCamera, 9.5f));
		// Waits 10 s, a little longer than the 9.5 s passed to the dream effect, before stopping
		// it.
		yield return new UnityEngine.WaitForSeconds(10f);
		playerImageEffects.StopPreStartDreamModifications();
		while (playerManager.IsShowingAcuityOrLeftConsoleText())
		{
			yield return null;
		}
		yield return new UnityEngine.WaitForSeconds(1f);
		if (!gameDataManager.HasPlayerDataValue("naicstatusbrief4"))
		{
			gameDataManager.SetPlayerData("naicstatusbrief4", true);
		}
		// Polls every 5 seconds, with no time limit, until the import key exists, and then sets
		// the next status-brief flag.
		while (!gameDataManager.HasPlayerDataValue("NAIC29_Key6_Imported"))
		{
			yield return new UnityEngine.WaitForSeconds(5f);
		}
		if (!gameDataManager.HasPlayerDataValue("naicstatusbrief10"))
		{
			gameDataManager.SetPlayerData("naicstatusbrief10", true);
		}
	}

	public virtual IEnumerator HandleEnvironmentRadiationDamage()
	{
		while (true)
		{
			if (StormTimeOfDay.InStorm())
			{
				// During a storm, a new High handler starts only when none is running. Each one is
				// awaited, so this loop pauses until it finishes.
				if (!playerAttributesFeedback.IsHandlingEnvironmentRadiation())
				{
					yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.High));
				}
			}
			else
			{
				// Outside a storm, the None handler is started and awaited on every pass.
				yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.None));
			}
			// Yielding one frame keeps the endless loop from running many passes within a single
			// frame.
			yield return null;
		}
	}

	public virtual IEnumerator HandleEnvironmentOxygenDamage()
	{
		while (true)
		{
			if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
			{
				// Medium oxygen damage starts only outdoors when no handler is running; indoors,
				// nothing is started here.
				if (!playerHelmet.IsIndoors())
				{
					yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
				}
			}
			yield return null;
		}
	}

	public virtual void Main()
	{
	}
}
