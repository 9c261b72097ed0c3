/*
 * Restores power for the current level when activated. If the level's stored energy is below 1, it
 * raises a warning flag, waits, sets the energy to 50000 and saves. It then plays a sound if a
 * FacilityPowerAudio object exists, clears the warning and sets the RestoredPowerPDK flag. While
 * isRestoringPower is set, further activations do not start a second sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TriggerLevelPower : MonoBehaviour
{
	[Tooltip("Set a PDK when the power is restored")]
	public string RestoredPowerPDK;

	private Transform _transform;
	private ResourceManager resourceManager;
	private GameDataManager gameDataManager;
	private FacilityPowerAudio facilityPowerSound;
	private bool isRestoringPower;

	public virtual IEnumerator Activate ()
	{
		if (!isRestoringPower) {
			// Activate waits for the whole sequence, so a caller that yields on it resumes about
			// 4.5 seconds later when power was restored.
			yield return StartCoroutine(RestorePower());
		}
	}

	public virtual void Awake ()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		resourceManager = (ResourceManager) GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
		GameObject powerSound  = GameObject.Find("FacilityPowerAudio");
		if (powerSound) {
			facilityPowerSound = (FacilityPowerAudio) powerSound.GetComponent(typeof(FacilityPowerAudio));
		}
	}

	private IEnumerator RestorePower ()
	{
		isRestoringPower = true;
		LevelResource lr = resourceManager.GetCurrentLevelResource();
		// A level with energy of 1 or more skips straight to clearing isRestoringPower.
		if (lr.GetTotalEnergy() < 1.0F) {
			gameDataManager.SetPlayerData("facility_warning_state", true);
			yield return new WaitForSeconds(1.5F);
			lr.SetTotalEnergy(50000.0F);
			resourceManager.SaveLevelResources();
			yield return new WaitForSeconds(0.5F);
			if (facilityPowerSound) {
				facilityPowerSound.PlayPowerDownSound();
			}
			gameDataManager.SetPlayerData("facility_warning_state", false);
			gameDataManager.SetPlayerData(RestoredPowerPDK, true);
			yield return new WaitForSeconds(2.5F);
		}
		isRestoringPower = false;
	}
}
