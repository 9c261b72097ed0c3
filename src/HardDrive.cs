/*
 * Adds its media lists to the player camera's gallery when activated, then after one second
 * releases any examined object and hides the examine camera. Awake finds the player by the
 * "Player" tag and caches the camera and blinking lights; Start stops blinking for an empty image
 * list.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

[Serializable]
public class HardDrive : MonoBehaviour
{
	public Texture2D[] MediaImages;

	public MovieTexture[] MediaMovies;

	private Transform _transform;

	private PlayerCamera playerCamera;

	private BlinkingLightGroup blinkingLightGroup;

	private MenuUIHandler menuUIHandler;

	private GameDataManager gameDataManager;

	private PlayerManager playerManager;

	private TextMeshProUGUI textLabel;

	private bool _activated;

	public virtual void Awake()
	{
		_transform = transform;
		Transform playerTransform = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
		playerCamera = playerManager.GetPlayerCamera();
		blinkingLightGroup = (BlinkingLightGroup)_transform.GetComponentInChildren(typeof(BlinkingLightGroup));
		menuUIHandler = playerManager.GetMenuUIHandler();
		gameDataManager = GameDataManager.GetInstance();
		_activated = false;
	}

	public virtual void Start()
	{
		// A null image array leaves blinking on; only a non-null empty array disables it, whatever
		// MediaMovies holds.
		if (MediaImages != null && MediaImages.Length == 0)
		{
			blinkingLightGroup.StopBlinking();
			blinkingLightGroup.DisableBlinking = true;
		}
	}

	public virtual IEnumerator Activate()
	{
		// Runs on every activation, before any check.
		playerCamera.AddToGallery(MediaImages, MediaMovies);
		// && binds tighter than ||, so _activated gates only the movie case. With images, the
		// coroutine runs on every activation; with movies alone, it runs only until
		// showMediaGallery sets _activated.
		if ((MediaImages != null && MediaImages.Length > 0) || (MediaMovies != null && MediaMovies.Length > 0 && !_activated))
		{
			StartCoroutine(showMediaGallery());
		}
		yield return null;
	}

	public virtual IEnumerator showMediaGallery()
	{
		// Set before the wait, so a movies-only activation within that second does not start
		// another run.
		_activated = true;
		yield return new WaitForSeconds(1f);
		if (playerManager.HasExamineObject())
		{
			playerManager.ReleaseExamineObject(false);
		}
		if (playerManager.IsShowingExamineCamera())
		{
			playerManager.HideExamineCamera();
		}
	}
}
