/*
 * Toggles a trailer camera mode with Shift+0. WaitForPlayer polls until the player exists, records
 * each of its cameras and whether it was enabled, and if no AlternateCamera is assigned, loads a
 * "PlayerCameraTrailer" prefab whose FreeCamera starts disabled. Turning the mode on shows all
 * culling areas, hides the HUD, places the free camera at the player and turns off the player
 * cameras. Turning it off reverses each step, and the toggle depends on WaitForPlayer having found
 * the player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using neo.Rendering;
using neo.Rendering.Culling;

/// <summary>
/// Pairs a player camera with whether it was enabled when it was recorded.
/// </summary>
[System.Serializable]
public class PlayerCameraState {

    public Camera playerCamera;
    public bool defaultEnabled;

}

[System.Serializable]
public class TrailerCameraUtility : MonoBehaviour {

	public Camera AlternateCamera;
	public FreeCamera FreeCam;

	private Transform _transform = null;

	private CullingManager cullingManager = null;

	private List<PlayerCameraState> playerCameras; 
	private Transform player;
	private SceneManagerHelper sceneManagerHelper = null;
	private PlayerManager playerManager = null;

	private bool useTrailerCamera = false;
    
    /// <summary>
    /// Built in the constructor so the list exists before WaitForPlayer fills it.
    /// </summary>
    public TrailerCameraUtility() => playerCameras = new List<PlayerCameraState>();

    public virtual void Start() => StartCoroutine(WaitForPlayer());

    public virtual IEnumerator WaitForPlayer () {
		// The condition is checked again only after each five-second wait, so one more wait passes
		// after the player is found before the coroutine ends.
		while (!player) {
			if (GameObject.FindWithTag("Player")) {
				player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
				playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
				sceneManagerHelper = (SceneManagerHelper)player.GetComponent(typeof(SceneManagerHelper));

				// GetComponentsInChildren skips cameras on inactive objects, so those are never
				// recorded or switched.
				Camera[] cameras = player.GetComponentsInChildren<Camera>();
				foreach (Camera cam in cameras) {
					PlayerCameraState pcs = new PlayerCameraState();
					pcs.playerCamera = cam;
					pcs.defaultEnabled = cam.enabled;
					playerCameras.Add(pcs);
				}

				// With AlternateCamera set, FreeCam is used only if it was assigned in the
				// Inspector.
				if (!AlternateCamera) {
					GameObject model = Resources.Load("PlayerCameraTrailer", typeof(GameObject)) as GameObject;
					GameObject modelT = (GameObject)Instantiate(model, Vector3.zero, Quaternion.identity);
					FreeCam = (FreeCamera)modelT.GetComponent(typeof(FreeCamera));
					FreeCam.Disable();
                }
            }
			yield return new WaitForSeconds(5f);
        }
    }

    public virtual void Update() {
		if (Input.GetKeyDown(KeyCode.Alpha0) && Input.GetKey(KeyCode.LeftShift)) {
            useTrailerCamera = !useTrailerCamera;
            if (useTrailerCamera) {
                // The CullingManager is found by object name on every toggle.
                cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
                cullingManager.ShowAllCullingAreas();

                if(AlternateCamera) AlternateCamera.enabled = true;
                sceneManagerHelper.DisableStatusBar();
                sceneManagerHelper.DisableOverlayCanvases();
                playerManager.SetBypassReticules(true);
                if (FreeCam) {
                    FreeCam.transform.position = player.position;
                    FreeCam.Enable();
                }

                foreach (var pcs in playerCameras) {
                    pcs.playerCamera.enabled = false;
                }
            } else {         
                cullingManager = (CullingManager)GameObject.Find("CullingManager").GetComponent(typeof(CullingManager));
                cullingManager.HideAllCullingAreas();

                if(AlternateCamera) AlternateCamera.enabled = false;
                sceneManagerHelper.FadeInStatusBar();
                sceneManagerHelper.EnableOverlayCanvases();
                playerManager.SetBypassReticules(false);
                if (FreeCam) FreeCam.Disable();

                // Cameras return to the state recorded when the player was found, not to their
                // state just before the toggle.
                foreach (var pcs in playerCameras) {
                    pcs.playerCamera.enabled = pcs.defaultEnabled;
                }
            }
        }
    }
}
