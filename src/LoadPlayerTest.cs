using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
/// <summary>
/// Builds only the managers and player that are missing from the scene, so a scene opened on its
/// own can run.
/// </summary>
[System.Serializable]
public class LoadPlayerTest : MonoBehaviour //TO BE USED ONLY FOR TESTING
{
	//We can set these objects in the inspector if they exist
	public Transform GameDataMgr;
	public Transform PlayerDataMgr;
    public Transform RewiredInputMgr;

	//Player mac & pc prefab names
	public string PlayerMacPrefabName = "Player Mac";
	public string PlayerPCPrefabName = "Player PC";

	//The name of the last scene the player was in. This is used to initiate a spawning point once the player has loaded.
	//We assume the player wants to start where they left off.
    public string LastSceneNameSpawn;

    bool isEditor = false;

    PlayerProfile playerProfile;
    public virtual void Awake()
	{
        GameObject rewiredGameObjMgr = GameObject.FindWithTag("RewiredInputManager");
        // The Rewired manager is checked on its own, apart from the data managers.
        if (!rewiredGameObjMgr)
        {
            Transform rewiredMgr = Instantiate(RewiredInputMgr);
        }
		if (!GameObject.FindWithTag("GameDataManager"))
		{
			Transform gameDataMgrTransform = Instantiate(GameDataMgr);
			gameDataMgrTransform.gameObject.name = "GameDataManager (Test)";
            // Kept across scene loads so later scenes find it by tag and do not create a second
            // one.
            DontDestroyOnLoad(gameDataMgrTransform);
			GameDataManager gameDataManager = (GameDataManager)gameDataMgrTransform.GetComponent(typeof(GameDataManager));
            
            // Only checked when the game data manager was just made here; otherwise the player
            // data manager and player are never created.
            if (!GameObject.FindWithTag("PlayerDataManager"))
			{
				Transform playerDataMgrTransform =  Instantiate(PlayerDataMgr);
				DontDestroyOnLoad(playerDataMgrTransform);
				RoboticVoice roboticVoice = (RoboticVoice) playerDataMgrTransform.GetComponent(typeof(RoboticVoice));
				ResourceManager resourceManager =(ResourceManager) playerDataMgrTransform.GetComponent(typeof(ResourceManager));
                NarrativePlayerDataKeyManager playerDataKeyManager = (NarrativePlayerDataKeyManager)playerDataMgrTransform.GetComponent(typeof(NarrativePlayerDataKeyManager));


                // Called by hand because these components need their setup right after
                // instantiation, in this order.
                roboticVoice.DoAwake();
				resourceManager.DoAwake();

				if (!GameObject.FindWithTag("Player"))
				{
					Transform playerTransform = null;
                    GameObject myPlayerPrefab = null;
                    
                    //We will change the prefab to load depending on the platform: PC on Windows, Mac otherwise
                    if (Application.platform != RuntimePlatform.WindowsEditor && Application.platform != RuntimePlatform.WindowsPlayer)
                        myPlayerPrefab = (GameObject)Resources.Load(PlayerMacPrefabName, typeof(GameObject));
                    else
                        myPlayerPrefab = (GameObject)Resources.Load(PlayerPCPrefabName, typeof(GameObject));

                    // Throws if the prefab name is not found under Resources.
                    playerTransform = Instantiate(myPlayerPrefab.transform);
                    //Access inventory & Conversations
					PlayerManager playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
                    PlayerAttributes playerAttribs = playerManager.GetPlayerAttributes();
                    
                    // Takes 10 health off the new test player.
                    playerAttribs.ApplyHealthModification(new HealthModification { health = -10f });
                    //Update the new player's player data mgr
                    playerDataKeyManager.RefreshPlayer(playerTransform); 

                    //NOTE: We are making the player not destoryable here
                    DontDestroyOnLoad(playerTransform);

					Conversations conversations = playerManager.GetConversations();
					conversations.DoAwake();

					GameDataSerializable playerGameDataSerializable = (GameDataSerializable)playerTransform.GetComponent(typeof(GameDataSerializable));

					// The player must be registered before Load so its saved data can be restored
					// onto it.
					gameDataManager.AddToSerializables(playerGameDataSerializable.GUID, playerTransform.gameObject);
					// Set before Load so the spawn point comes from this scene name.
					gameDataManager.SetPlayerData("last_scene_name", LastSceneNameSpawn);
					gameDataManager.Load();
                    playerProfile = playerManager.GetPlayerProfile();
				}
			}
		}
	}
	public virtual IEnumerator Start()
	{
        // Waits 2.5 seconds, then 2.5 more in the editor, about 5 seconds in all before the loaded
        // flag is set.
        yield return new WaitForSeconds(2.5f);
        if (PlayerManager.IsEditor) 
        { 
            string scene = SceneManager.GetActiveScene().name;
            DebugLogging.Log("LoadPlayerTest: waiting to set loaded_" + scene + " value", DebugLevel.Info);
            yield return new WaitForSeconds(2.5f);
            GameDataManager gameDataManager = GameDataManager.GetInstance();
            gameDataManager.SetPlayerData("loaded_" + scene, true);
        }
	}
    public virtual PlayerProfile GetPlayerProfile()
    {
        // Null unless Awake spawned the player.
        return playerProfile;
    }
}
