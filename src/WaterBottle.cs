/*
 * Tracks a per-object count of drinks, saved through GameDataManager. Each drink changes health,
 * stamina or resolve according to DrinkType, and the object swaps to EmptyMesh when the count runs
 * out. Awake finds the player's components by tag and by object names such as Neck and
 * PlayerInventory, and it adds an audio source. Start loads the saved count and a stored starting
 * reduction. Activate drinks through PerformDrink, which saves the new count, and scene loads read
 * that count back.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class WaterBottle : MonoBehaviour
{
	/// <summary>
	/// Remaining drinks; 3 until a saved count replaces it, and Start then clamps it to the range 0
	/// to GetMaxDrinks.
	/// </summary>
	private int drinks = 3;
	
	public AudioClip[] WaterDrinkSound;
	public AudioClip[] RefillSound;
	public AudioClip EmptySound;

	private PlayerManager playerManager;
	private PlayerAttributes playerAttributes;
	private PlayerVocalAudio playerVocalAudio;
	private PlayerInventory playerInventory;
	private PlayerHelmet playerHelmet;
	
	public DrinkableType DrinkType = DrinkableType.Water;
	[Tooltip("If provided, this will be combined with the total number of drinks already taken")]
	public int StartingDrinks;
	public Mesh EmptyMesh;
	
	private Transform _transform;
	private GameDataManager gameDataManager;
	private AudioSource waterAudio;
	private MeshFilter meshFilter;
	private Headbob headbob;
	private bool didStart;
	private bool didAwake;
	/// <summary>
	/// Time.time of the last drink; Activate refuses another drink until more than two seconds have
	/// passed.
	/// </summary>
	private float lastDrink;
	public string PlayerDataKeyName;
	
	public virtual void Awake()
	{
		_transform = transform;
        
        meshFilter = _transform.GetComponent<MeshFilter>() as MeshFilter;
        
        if(!EmptyMesh)
            throw new UnityException("Missing EmptyMesh for consumable item.");
		
		GameObject _playerCharacter = GameObject.FindGameObjectWithTag("Player");
		playerManager = _playerCharacter.GetComponent<PlayerManager>() as PlayerManager;
		headbob = GameObject.Find("Neck").GetComponent<Headbob>() as Headbob;
		playerAttributes = _playerCharacter.GetComponent<PlayerAttributes>() as PlayerAttributes;
        playerVocalAudio = GameObject.Find("PlayerVocals").GetComponent<PlayerVocalAudio>() as PlayerVocalAudio;
        playerHelmet = GameObject.Find("Neck/PlayerCamera/PlayerHelmet").GetComponent<PlayerHelmet>() as PlayerHelmet;
		playerInventory = GameObject.Find("PlayerInventory").GetComponent<PlayerInventory>() as PlayerInventory;
		
		gameDataManager = GameDataManager.GetInstance();
		
		AudioManager audioManager = AudioManager.GetInstance();
		waterAudio = audioManager.AddAudioSource(gameObject, LowPassFilterLayer.Default, "_water");
		
		waterAudio.priority = 50;
		
		didAwake = true;
        
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
	}
	
	public virtual bool DidAwake()
	{
		return didAwake;
	}
    
    public virtual void OnDestroy()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
    }
	
	public virtual void Start()
	{
		string startingDrinksKey = gameDataManager.GetGUID(gameObject) + "_starting_drinks";
		
		// The reduction is saved under a per-object key the first time and read back afterwards,
		// so later edits to the field don't change it.
		StartingDrinks = Mathf.Clamp(StartingDrinks, 0, 3);
		
		if(!gameDataManager.HasData(startingDrinksKey, StartingDrinks))
		{
			gameDataManager.SetData(startingDrinksKey, StartingDrinks);
		}
		else
		{
			StartingDrinks = (int) gameDataManager.GetData(startingDrinksKey, StartingDrinks);
		}
		
		bool hasSavedDrinks = gameDataManager.HasData(gameObject, drinks);
		drinks = gameDataManager.GetData(gameObject, drinks);
		
		// Until a count is saved it is reduced by StartingDrinks; a saved count is already reduced.
		// It is always limited to 0 to 6. For example, a count of 3 with StartingDrinks 1 gives 2.
		drinks = Mathf.Clamp(drinks - (hasSavedDrinks ? 0 : StartingDrinks), 0, GetMaxDrinks());
		
		HandleEmpty();
		
		didStart = true;
	}
    
    public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        if(loadedScene.name == "Death" || loadedScene.name == "ExitGame")
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        if(loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction")
        {
            gameDataManager = GameDataManager.GetInstance();
            // Reloads the saved count after a scene load; no clamping or mesh update follows.
            drinks = gameDataManager.GetData(gameObject, drinks);
        }
    }
	
	public virtual int GetMaxDrinks()
	{
		return 6;
	}
	
	public virtual int GetDrinksLeft()
	{
		return drinks;
	}
	
	public virtual bool HasDrinks()
	{
		return drinks > 0;
	}
	
	public virtual void Refill()
	{
        // Only water bottles refill, one drink at a time, and not while this source is playing
        // anything; RefillSound needs at least one clip.
        if(DrinkType == DrinkableType.Water && !waterAudio.isPlaying)
		{
		    drinks = Mathf.Clamp(drinks + 1, 0, GetMaxDrinks());

            waterAudio.clip = RefillSound[Random.Range(0, RefillSound.Length)];
            waterAudio.Play();
        }
	}
	
	public virtual bool IsEmpty()
	{
		return !HasDrinks();
	}
	
	public virtual void HandleEmpty()
	{
        // The active check matters because Unity can't start a coroutine on an inactive object;
        // the mesh check prevents a second swap.
        if(drinks <= 0 && meshFilter.sharedMesh != EmptyMesh && enabled && _transform.gameObject.activeInHierarchy)
            StartCoroutine(WaitHandleEmpty());
	}
	
	public virtual bool DidStart()
	{
		return didStart;
	}
	
	public virtual IEnumerator WaitHandleEmpty()
	{
		// Waiting lets a drink or refill sound finish before the empty sound replaces it.
		yield return StartCoroutine(AudioManager.WaitUntilPlayed(waterAudio));
		
		waterAudio.clip = EmptySound;
		waterAudio.Play();
		meshFilter.sharedMesh = EmptyMesh;
	}
	
	public virtual void PerformDrink()
	{
		if(!playerManager.IsInspectingExamineObject() && !playerManager.IsPlayerInMenu())
		{
			StartCoroutine(playerManager.InspectExamineObject(0.5f, 0.2f));
		}

        // Sets the named player-data flag only when it isn't already present.
        if(!string.IsNullOrEmpty(PlayerDataKeyName) && !gameDataManager.HasPlayerDataKey(PlayerDataKeyName))
        {
            gameDataManager.SetPlayerData(PlayerDataKeyName, true);
        }
		
        playerVocalAudio.Speech(WaterDrinkSound[Random.Range(0, WaterDrinkSound.Length)]);
		
		// Never drops below 0; with 1 left, the count becomes 0 and the caller then swaps in the
		// empty mesh.
		drinks = Mathf.Clamp(drinks - 1, 0, GetMaxDrinks());
		
		HealthModification healthMod = new HealthModification();
		
        // Water gives 20 stamina and 2 health; energy gives 30 and 5 plus 2.5 resolve; liquid
        // courage costs 15 stamina for 15 resolve.
        if(DrinkType == DrinkableType.Water)
		{
			healthMod.stamina = 20;
			healthMod.health = 2;
			playerAttributes.ApplyHealthModification(healthMod, true);
		}
		else if(DrinkType == DrinkableType.Energy)
		{
			healthMod.stamina = 30;
			healthMod.health = 5;
			playerAttributes.ApplyHealthModification(healthMod, true);
			
			playerAttributes.UpdateResolve(2.5f);
		}
		else if(DrinkType == DrinkableType.LiquidCourage)
		{
			healthMod.stamina = -15;
			playerAttributes.ApplyHealthModification(healthMod, true);

			playerAttributes.UpdateResolve(15);
		}
		
		// This saved count is what Start and OnSceneLoaded read back.
		gameDataManager.SetData(gameObject, drinks);
		
		lastDrink = Time.time;
	}
	
	public virtual IEnumerator Activate()
	{
        if(playerManager.IsPlayerInMenu())
        {
            // lastDrink starts at 0, so no drink is taken in the first two seconds of play; after
            // a drink at 10.0 s, the next is accepted after 12.0 s.
            if(drinks > 0 && Time.time - lastDrink > 2)
            {
                PerformDrink();

                // In a menu the mesh is swapped at once instead of through HandleEmpty, so no
                // empty sound plays.
                if(drinks <= 0 && meshFilter.sharedMesh != EmptyMesh)
                    meshFilter.sharedMesh = EmptyMesh;
            }
        }
		else if(drinks > 0 && Time.time - lastDrink > 2)
		{
			PerformDrink();
            HandleEmpty();
		}
		
		yield return null;
	}
}
