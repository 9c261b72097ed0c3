/*
 * Drives a cave level's scripted start and its ongoing hazards. Awake resolves the managers and
 * player components through tags. Start launches the narrative coroutine and, after 2 seconds,
 * sets a music flag. While the restored-power flag is absent, it then drains level energy, saves,
 * pulses a facility warning flag and plays a power-down sound. Afterward, two endless loops keep a
 * High radiation handler and a Medium oxygen handler running on the player.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class CaveMain : MonoBehaviour
{
	private Transform _transform;

	private ResourceManager resourceManager;

	private GameDataManager gameDataManager;

	private PlayerHelmet playerHelmet;

	private PlayerAttributes playerAttributes;

	private PlayerAttributesFeedback playerAttributesFeedback;

	private PlayerManager playerManager;

	private LevelResource levelResource;

	private PlayerInteractiveRobot playerInteractiveRobot;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		// Objects tagged PlayerDataManager and Player must exist, because neither lookup is
		// null-checked.
		resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		Transform player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
		playerHelmet = playerManager.GetPlayerHelmet();
		playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
		playerAttributes = playerManager.GetPlayerAttributes();
		playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
	}

	/// <summary>
	/// Waits 10 s, then waits while the player manager shows console text, then 1 more second
	/// before setting the briefing flag.
	/// </summary>
	public virtual IEnumerator ShowNarrativeScreen()
	{
		yield return new WaitForSeconds(10f);
		while (playerManager.IsShowingAcuityOrLeftConsoleText())
		{
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		// The flag is written only when absent, so later runs leave it untouched.
		if (!gameDataManager.HasPlayerDataValue("naicstatusbrief7"))
		{
			gameDataManager.SetPlayerData("naicstatusbrief7", true);
		}
	}

	public virtual IEnumerator Start()
	{
		StartCoroutine(ShowNarrativeScreen());
		yield return new WaitForSeconds(2f);
		if (!gameDataManager.HasPlayerDataValue("start_cavemain_music"))
		{
			gameDataManager.SetPlayerData("start_cavemain_music", true);
		}
		// This branch runs on every start until some other code sets restored_cavemain_power.
		if (!gameDataManager.HasPlayerDataValue("restored_cavemain_power"))
		{
			LevelResource levelResource = resourceManager.GetCurrentLevelResource();
			// The warning flag stays true for one second and then goes false, giving listeners a
			// brief pulse.
			gameDataManager.SetPlayerData("facility_warning_state", true);
			levelResource.SetTotalEnergy(0);
			resourceManager.SaveLevelResources();
			yield return new WaitForSeconds(1f);
			gameDataManager.SetPlayerData("facility_warning_state", false);
			FacilityPowerAudio facilityPowerAudio = null;
			GameObject gameObject = GameObject.Find("FacilityPowerAudio");
			if ((bool)gameObject)
			{
				facilityPowerAudio = (FacilityPowerAudio)gameObject.GetComponent(typeof(FacilityPowerAudio));
				if ((bool)facilityPowerAudio)
				{
					facilityPowerAudio.PlayPowerDownSound();
				}
			}
		}
		// The hazard loops start about 2 s after Start, or 3 s when the power-down branch ran.
		StartCoroutine(HandleEnvironmentRadiationDamage());
		StartCoroutine(HandleEnvironmentOxygenDamage());
	}

	public virtual IEnumerator HandleEnvironmentRadiationDamage()
	{
		while (true)
		{
			if (!playerAttributesFeedback.IsHandlingEnvironmentRadiation())
			{
				// Yielding on StartCoroutine waits for the handler to finish, so at most one
				// radiation handler from this loop runs at a time.
				yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentRadiation(EnvironmentRadiationLevel.High));
			}
			yield return null;
		}
	}

	public virtual IEnumerator HandleEnvironmentOxygenDamage()
	{
		while (true)
		{
			if (!playerAttributesFeedback.IsHandlingEnvironmentOxygen())
			{
				// Same pattern as the radiation loop, at Medium oxygen level.
				yield return StartCoroutine(playerAttributesFeedback.HandleEnvironmentOxygen(EnvironmentOxygenLevel.Medium));
			}
			yield return null;
		}
	}

	public virtual void Main()
	{
	}
}
