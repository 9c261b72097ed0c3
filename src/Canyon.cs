/*
 * Sets up the canyon scene's saved player data and its background coroutines. Awake finds the
 * managers by tag and finds the camera at "Neck/PlayerCamera" under the player. Start then fills
 * four two-letter dial codes and joins them into the reboot code. It also flags the canyon music
 * and starts the radiation, oxygen and narrative coroutines. Each write is guarded by a
 * HasPlayerDataValue check, so values that are already stored survive when the scene loads again.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Canyon : MonoBehaviour
{
	Transform _transform;
	/// <summary>
	/// Its InStorm result picks the radiation level applied in HandleEnvironmentRadiationDamage.
	/// </summary>
	public TimeOfDay StormTimeOfDay;

	ResourceManager resourceManager;
	GameDataManager gameDataManager;

	PlayerInteractiveRobot playerInteractiveRobot;
	PlayerAttributesFeedback playerAttributesFeedback;
	PlayerManager playerManager;

	PlayerImageEffects playerImageEffects;
	Camera playerCamera;
	/// <summary>
	/// == AWAKE ==
	/// This function is called when the script instance is being loaded.
	/// </summary>
	public void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance ();
        resourceManager = (ResourceManager)GameObject.FindWithTag ("PlayerDataManager").GetComponent (typeof (ResourceManager));

		Transform playerTransform = (Transform)GameObject.FindWithTag ("Player").GetComponent (typeof (Transform));
		playerManager = (PlayerManager)playerTransform.GetComponent (typeof (PlayerManager));
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot ();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback ();
		playerImageEffects = playerManager.GetPlayerImageEffects ();
		playerCamera = (Camera)playerTransform.Find ("Neck/PlayerCamera").GetComponent (typeof (Camera));
	}
		
	/// <summary>
	/// Joins the KeyCodeManager letters at the two indices into one code. For example, indices 1
	/// and 2 give letter1+letter2. Nothing happens if the key already has a value.
	/// </summary>
	public void GenerateCommDialCode (string pdk, int index1, int index2)
	{
		if (!gameDataManager.HasPlayerDataValue (pdk))
		{
			string letter1 = KeyCodeManager.GetLetterByIndex (index1);
			string letter2 = KeyCodeManager.GetLetterByIndex (index2);
			gameDataManager.SetPlayerData (pdk, letter1 + letter2);
		}
	}

	/// <summary>
	/// == START ==
	/// This function is called on the frame when the script is enabled just before any of the Update methods
	/// is called the first time.
	/// </summary>
	public void Start ()
	{
		// These must run before the reboot code below, which reads the four dials in this order
		// and puts "--" in place of any dial that is missing.
		GenerateCommDialCode ("CommTowerDialLeft1", 1, 2);
		GenerateCommDialCode ("CommTowerDialLeft2", 3, 4);
		GenerateCommDialCode ("CommTowerDialRight1", 5, 6);
		GenerateCommDialCode ("CommTowerDialRight2", 7, 8);

		if (!gameDataManager.HasPlayerDataValue ("comm_tower_radio_reboot_code"))
			gameDataManager.SetPlayerData ("comm_tower_radio_reboot_code", 
				gameDataManager.GetPlayerData ("CommTowerDialLeft1", "--") + 
				gameDataManager.GetPlayerData ("CommTowerDialLeft2", "--") +
				gameDataManager.GetPlayerData ("CommTowerDialRight1", "--") +
				gameDataManager.GetPlayerData ("CommTowerDialRight2", "--")
			);

		if (!gameDataManager.HasPlayerDataValue ("start_canyon_music"))
			gameDataManager.SetPlayerData ("start_canyon_music", true);

		StartCoroutine (HandleEnvironmentRadiationDamage ());
		StartCoroutine (HandleEnvironmentOxygenDamage ());
		StartCoroutine (ShowNarrativeScreen ());
	}

	/// <summary>
	/// Runs only when "handled_dream" is set. The dream effects run for 9.5 s, and the wait lasts
	/// 10 s before they are stopped. The screen then waits for console text to clear and for 1 s
	/// more, sets brief 4b, and checks every 5 s for the Key6 import before it sets brief 9.
	/// </summary>
	public IEnumerator ShowNarrativeScreen ()
	{
		if (gameDataManager.HasPlayerDataValue ("handled_dream"))
		{
			StartCoroutine (playerImageEffects.HandlePreStartDreamModifications (playerCamera, 9.5f));
			yield return new WaitForSeconds (10.0f);
			playerImageEffects.StopPreStartDreamModifications ();

			while (playerManager.IsShowingAcuityOrLeftConsoleText ())
				yield return null;

			yield return new WaitForSeconds (1.0f);
			if (!gameDataManager.HasPlayerDataValue ("naicstatusbrief4b"))
				gameDataManager.SetPlayerData ("naicstatusbrief4b", true);

			while (!gameDataManager.HasPlayerDataValue ("NAIC29_Key6_Imported"))
				yield return new WaitForSeconds (5.0f);
			
			if (!gameDataManager.HasPlayerDataValue ("naicstatusbrief9"))
				gameDataManager.SetPlayerData ("naicstatusbrief9", true);
		}
	}

	/// <summary>
	/// In a storm, High handling starts only if none is running, and the loop waits for it to
	/// finish. Outside a storm, None handling is started and waited on at each pass.
	/// </summary>
	public IEnumerator HandleEnvironmentRadiationDamage ()
	{
		for (;;)
		{
			if (StormTimeOfDay.InStorm ()) // storm going on....
			{
				if (!playerAttributesFeedback.IsHandlingEnvironmentRadiation ())
					yield return StartCoroutine (playerAttributesFeedback.HandleEnvironmentRadiation (EnvironmentRadiationLevel.High));
			}
			else
				yield return StartCoroutine (playerAttributesFeedback.HandleEnvironmentRadiation (EnvironmentRadiationLevel.None));

			// Keeps the loop to one pass per frame. Without it, a storm pass where handling is
			// already running would loop forever without yielding.
			yield return null;
		}
	}

	/// <summary>
	/// Keeps Medium oxygen handling running, starting it again each time the last run ends. The
	/// yield null below keeps the loop from spinning inside one frame.
	/// </summary>
	public IEnumerator HandleEnvironmentOxygenDamage ()
	{
		for (;;)
		{
			if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen ())
				yield return StartCoroutine (playerAttributesFeedback.HandleEnvironmentOxygen (EnvironmentOxygenLevel.Medium));

			yield return null;
		}
	}
}
