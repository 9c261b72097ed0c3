/*
 * Adds this object's media to the player's camera gallery and, on the first activation that has
 * images, opens the photo gallery menu. Awake needs an object tagged Player that carries a
 * PlayerManager, which supplies the camera and the menu handler. Start stops the child
 * BlinkingLightGroup for good when the image array is empty.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class VideoCamera : MonoBehaviour
{
	public Texture2D[] MediaImages;
	public MovieTexture[] MediaMovies;

	private Transform _transform;
	private PlayerCamera playerCamera;
	private BlinkingLightGroup blinkingLightGroup;
	private MenuUIHandler menuUIHandler;
	private GameDataManager gameDataManager;
	private PlayerManager playerManager;
	private TMPro.TextMeshProUGUI textLabel;
	private bool _activated;

	public virtual void Awake () {
		_transform = transform;

		Transform obj = (Transform) GameObject.FindWithTag ("Player").GetComponent (typeof (Transform));
		playerManager = (PlayerManager) obj.GetComponent (typeof (PlayerManager));
		playerCamera = playerManager.GetPlayerCamera ();
		blinkingLightGroup = (BlinkingLightGroup) _transform.GetComponentInChildren (typeof (BlinkingLightGroup));
		menuUIHandler = playerManager.GetMenuUIHandler ();
		gameDataManager = GameDataManager.GetInstance ();
		_activated = false;
	}

	public virtual void Start () {
		if (MediaImages != null && MediaImages.Length == 0) {
			blinkingLightGroup.StopBlinking ();
			blinkingLightGroup.DisableBlinking = true;
		}
	}

	/// <summary>
	/// Adds the media to the gallery on every call but opens the menu only once. StartCoroutine
	/// runs showMediaGallery up to its first yield, so _activated is already true when this method
	/// returns.
	/// </summary>
	public virtual IEnumerator Activate () {
		playerCamera.AddToGallery (MediaImages, MediaMovies);

		if (MediaImages != null && MediaImages.Length > 0 && !_activated)
			StartCoroutine (showMediaGallery ());

		yield return null;
	}

	public virtual IEnumerator showMediaGallery () {
		_activated = true;

		yield return new WaitForSeconds (1);
		
		if (playerManager.HasExamineObject ())
			playerManager.ReleaseExamineObject (false);

		if (playerManager.IsShowingExamineCamera ())
			playerManager.HideExamineCamera ();

		yield return new WaitForSeconds (0.5f);

		menuUIHandler.HandlePhotoGalleryMenu (true);
	}
}
