/*
 * Adds this object's images and movies to the player's camera gallery when activated, and records
 * in saved game data that the transfer happened. Awake caches components reached through the
 * object tagged Player and through this object. Start writes a count label, stops the lights if
 * there is nothing to show, and restores the imported flag. Activate either adds the configured
 * media or, in game-ending mode, adds one letter image and starts a coroutine that stores its code
 * once the gallery menu closes. showMediaGallery blocks input while it clears other views and
 * opens the gallery menu.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang;
using Steamworks;
using UnityEngine.SceneManagement;
using System.Text;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class MediaTransfer : MonoBehaviour
{
	[Tooltip("All of the PDKs that must be set for this zone to work. If not provided, the triggers will happen for both entry and exit")]
	public string[] PrerequisitePDKs;
	public Texture2D[] MediaImages;
	public MovieTexture[] MediaMovies;
	[Tooltip("Use this to append to the scene name when setting the data packet")]
	public string DataPacketSceneNameModifier;
	[Tooltip("If true, this will begin to generate the code to finish the game")]
	public bool IsGameEndingCode;
	public PlayerVocalAudioType SebPhrase;
	
	private Transform _transform;
	private PlayerCamera playerCamera;
	private BlinkingLightGroup blinkingLightGroup;
	private MenuUIHandler menuUIHandler;
	private GameDataManager gameDataManager;
	private PlayerManager playerManager;
	private PlayerVocalAudio playerVocalAudio;
	private TextMeshProUGUI textLabel;
	private GameDataSerializable gameDataSerializable;
	private bool imported = false;
	private int gameEndingIndex = 0;
	private Collider gizmosCollider;
	
	public virtual void Awake ()
	{
		_transform = transform;
		
		// Assumes an object tagged Player exists and carries a PlayerManager, since every later
		// lookup goes through it.
		Transform player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
		playerCamera = playerManager.GetPlayerCamera();
		playerVocalAudio = playerManager.GetPlayerVocalAudio();
		blinkingLightGroup = (BlinkingLightGroup) _transform.GetComponentInChildren(typeof(BlinkingLightGroup));
		menuUIHandler = playerManager.GetMenuUIHandler();
		gameDataManager = GameDataManager.GetInstance();
		gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
		
		// The label is optional; Start writes to it only when it was found here.
		Transform canvasLabel = _transform.Find("Canvas/ImageLabel");
		if(canvasLabel) textLabel = (TextMeshProUGUI) canvasLabel.GetComponent(typeof(TextMeshProUGUI));
	}
	
	public virtual void Start()
	{
		bool needsBar = false;
		
		StringBuilder sb = new StringBuilder();
		// Game-ending mode always reports one image, whatever MediaImages holds, and leaves
		// needsBar false. So with no movies the lights are disabled. Example: 3 images and 2
		// movies give "3 Images\n2 Movies".
		if(IsGameEndingCode)
		{
			sb.Append("1 Image");
		}
		else if(MediaImages != null && MediaImages.Length > 0)
		{
			sb.Append(MediaImages.Length.ToString());
			sb.Append(" Images");
			needsBar = true;
		}
		
		if(MediaMovies != null && MediaMovies.Length > 0)
		{
			if(needsBar) sb.Append("\n");
			sb.Append(MediaMovies.Length.ToString());
			sb.Append(" Movies");
			needsBar = true;
		}
		
		if(textLabel) textLabel.text = sb.ToString();
		
		// needsBar also serves as the "has media" test; with nothing listed the lights stop and
		// DisableBlinking is set.
		if(!needsBar && blinkingLightGroup)
		{
			blinkingLightGroup.StopBlinking();
			blinkingLightGroup.DisableBlinking = true;
		}
		
		// Reads the flag saved by Activate under this object's GUID, defaulting to false when
		// nothing was stored.
		imported = gameDataManager.GetData(gameDataSerializable.GUID + "_successfully_imported", false);	
	}
	
	private bool HasPrerequisitePDKs()
	{
		if(PrerequisitePDKs != null && PrerequisitePDKs.Length > 0)
		{
			// Returns false at the first key the player lacks; a null or empty list counts as
			// satisfied.
			for(int j = 0; j < PrerequisitePDKs.Length; j++) if(!gameDataManager.HasPlayerDataValue(PrerequisitePDKs[j])) return false;
		}
		
		return true;
	}
	
	private IEnumerator SaveGameEndingDialCode(int index, string code)
	{
		Debug.Log("<color=white>MediaTransfer</color>: waiting for player to save game ending code " + index + " as " + code);
		
		// Waits for the gallery to open before pinning the menu into conversation mode.
		yield return StartCoroutine(showMediaGallery());
		menuUIHandler.SetUsingMenuInConversation();
		
		yield return new WaitForSeconds(0.5f);

		playerVocalAudio.SetInterjection();
		// Re-applies conversation mode every 0.1 s while the menu is open, then waits a further
		// second after it closes before saving.
		while(menuUIHandler.IsMenuVisible())
		{
			menuUIHandler.SetUsingMenuInConversation();
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(1f);
		
		// The same key, e.g. "NAIC29_Key3_Imported" for index 3, is stored as player data and used
		// as the Steam achievement ID.
		string uniqueKey = "NAIC29_Key" + index + "_Imported";
		gameDataManager.SetPlayerData(uniqueKey, true);
		gameDataManager.SetPlayerData("NAIC29_Key" + index + "_Value", code);
		
		if(SteamManager.Initialized)
		{
			SteamUserStats.SetAchievement(uniqueKey);
			SteamUserStats.StoreStats();
		}
		
		// Marks the active scene as imported, with the modifier appended to the scene name when
		// one is set.
		if(!string.IsNullOrEmpty(DataPacketSceneNameModifier)) gameDataManager.SetPlayerData("NAIC29_" + SceneManager.GetActiveScene().name + DataPacketSceneNameModifier + "_Imported", true);
		else gameDataManager.SetPlayerData("NAIC29_" + SceneManager.GetActiveScene().name + "_Imported", true);
		
		Debug.Log("<color=white>MediaTransfer</color>: done saving game ending code " + index + " as " + code);
	}
	
	public virtual IEnumerator Activate()
	{
		int numAdded;
		
		if(IsGameEndingCode)
		{
			Debug.Log("MediaTransfer: handling game ending code - already imported? " + gameDataManager.HasPlayerDataValue(transform.name + "_game_ending_imported_successfully"));
			
			if(!gameDataManager.HasPlayerDataValue(transform.name + "_game_ending_imported_successfully"))
			{
				// The index is the count of photographs named "Letter_…" plus one, so holding two
				// letters gives index 3.
				gameEndingIndex = 0;
				foreach(string pname in playerCamera.GetCurrentPhotographNames())
				{
					if(pname.StartsWith("Letter_"))
						gameEndingIndex = gameEndingIndex + 1;
				}
				
				gameEndingIndex = gameEndingIndex + 1;
				Debug.Log("MediaTransfer: set new game ending index " + gameEndingIndex);
				
				string code = KeyCodeManager.GetLetterByIndex(gameEndingIndex);
				Debug.Log("MediaTransfer: datapacket code is " + code);
				
				Texture2D codeImage = Resources.Load("GalleryImages/Letter_" + code) as Texture2D;
				
				numAdded = playerCamera.AddToGallery(new Texture2D[]{codeImage}, MediaMovies);
				
				// Nothing is recorded when the gallery accepted nothing, so a later activation
				// repeats the whole attempt.
				if(numAdded > 0)
				{
					StartCoroutine(SaveGameEndingDialCode(gameEndingIndex, code));
					// Set straight away, while the coroutine is still waiting on the menu, so a
					// second activation is refused even before the code is saved.
					gameDataManager.SetPlayerData(transform.name + "_game_ending_imported_successfully", true);
					imported = true;
					gameDataManager.SetData(gameDataSerializable.GUID + "_successfully_imported", imported);
				}
			}
			else
			{
				Debug.Log("MediaTransfer: already handled game ending code for this terminal");
			}
		}
		else
		{
			numAdded = playerCamera.AddToGallery(MediaImages, MediaMovies);
			
			if(numAdded > 0)
			{
				// The gallery opens only for images; a movies-only transfer is still marked
				// imported.
				if(MediaImages != null && MediaImages.Length > 0) StartCoroutine(showMediaGallery());
				imported = true;
				gameDataManager.SetData(gameDataSerializable.GUID + "_successfully_imported", imported);
			}
		}
		
		// Yields once so callers can run Activate as a coroutine and wait on it.
		yield return null;
		
	}
	
	public virtual bool Imported()
	{
		return imported;
	}
	
	public virtual IEnumerator showMediaGallery()
	{
		// Input stays off from here until the gallery is open and the phrase has started.
		playerManager.SetAllowInput(false);
		yield return new WaitForSeconds(1f);
				
		if(playerManager.IsShowingExamineCamera()) playerManager.HideExamineCamera();
		// Waits for the terminal unfocus to finish so the gallery menu does not open over it.
		if(playerManager.IsFocussedOnTerminal()) yield return StartCoroutine(playerManager.UnfocusOnTerminal());
		
		yield return null;
		
		if(blinkingLightGroup) blinkingLightGroup.StopBlinking();
		
		menuUIHandler.HandlePhotoGalleryMenu(true);
		yield return null;
		
		if(SebPhrase != PlayerVocalAudioType.None) playerVocalAudio.PlayVocalAudioType(SebPhrase);
		
		playerManager.SetAllowInput(true);
	}
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		
		float alpha = 0.1f;
		Color color = Gizmos.color;
		color.a = alpha;
		Gizmos.color = color;
		
		// Needs a Collider on this object. The box is sized from the collider's world bounds but
		// centred on the transform's position.
		if(!gizmosCollider) gizmosCollider = (Collider) transform.GetComponent(typeof(Collider));
		
		Gizmos.DrawWireCube(this.transform.position, new Vector3(gizmosCollider.bounds.extents.x*2, gizmosCollider.bounds.extents.y*2, gizmosCollider.bounds.extents.z*2));
	}
	
	public virtual void Main() { }
}
