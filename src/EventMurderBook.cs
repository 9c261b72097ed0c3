/*
 * Runs a two-step scripted event keyed on the saved "event_murder_book" stage. ActivateCallback
 * acts only when the trigger id equals the current stage; it then starts the matching coroutine
 * and advances the stage. At stage 1, id 1 shows the freezer blood decals and, 5 s later, makes
 * every shadow check flicker. At stage 2, id 2 hides the decals again after 6 s.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class EventMurderBook : EventCallback {
    private SceneManagerHelper sceneManagerHelper;
    public Transform[] FreezerBloodDecals;
    public ShadowRenderCheck BloodyFreezerShadowRenderCheck;
    public Transform AlertSoundSource;
    private GameDataManager gameDataManager;
    public ShadowRenderCheck[] ShadowRenderChecks;
    /// <summary>
    /// The decals start hidden so they only appear through HandleStorageDoorOpen.
    /// </summary>
    public void Start() { 
        gameDataManager = GameDataManager.GetInstance();
        sceneManagerHelper = (SceneManagerHelper) 
            GameObject.FindGameObjectWithTag("Player")
            .GetComponent(typeof(SceneManagerHelper));
        foreach (Transform ui in FreezerBloodDecals) {
            ui.gameObject.SetActiveRecursively(false);
        }
    }

    public IEnumerator HandleFreezerDoorOpen() {
        yield return new WaitForSeconds(5);
        yield return new WaitForSeconds(1);
        foreach (Transform ui in FreezerBloodDecals) {
            ui.gameObject.SetActiveRecursively(false);
        }

        yield return new WaitForSeconds(1);
    }

    public IEnumerator HandleStorageDoorOpen() {
        foreach (Transform ui in FreezerBloodDecals) {
            ui.gameObject.SetActiveRecursively(true);
        }
        yield return new WaitForSeconds(5);
        foreach (var shadowRenderCheck in ShadowRenderChecks) {
            StartCoroutine(shadowRenderCheck.StartFlicker(1));
        }
    }

    /// <summary>
    /// Stage 0, stage 3 or a mismatched id does nothing. For example, stage 1 receiving id 2 is
    /// ignored, so the steps can only run in order.
    /// </summary>
    public override void ActivateCallback(int id) {
		int eventMurderBook = gameDataManager.GetPlayerData("event_murder_book", 0);
		if (eventMurderBook == 2 && id == 2) {
			StartCoroutine(HandleFreezerDoorOpen());
			gameDataManager.SetPlayerData("event_murder_book", 3);
		} else if (eventMurderBook == 1 && id == 1) {
			StartCoroutine(HandleStorageDoorOpen());
			gameDataManager.SetPlayerData("event_murder_book", 2);
		}
	}
}
