/*
 * Tracks energy and water reserves per game area. A dictionary of LevelResource entries, keyed by
 * scene name, is read from and written back to player data through GameDataManager, and nine
 * default entries are seeded when the save is empty. Initialize starts from Start or from the
 * sceneLoaded handler; it finds the player, the area table, the scene's water and battery objects
 * and its speaker units. It then starts three coroutines: MonitorLevelResources drains areas the
 * player is not in and saves every 2 seconds, HandleBroadcastMessages plays queued announcements
 * one at a time, and MonitorResources queues low-reserve warnings every 480 seconds. InitAwake
 * must run before the table is seeded, because the defaults read display names from LevelNameMap
 * and clips from roboticVoice.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[Serializable]
public class ResourceManager : MonoBehaviour
{
    /// <summary>
    /// Static, so every instance and every scene shares one map; LoadLevelNameMap fills it with
    /// indexer assignments, so calling it again overwrites the same nine keys instead of throwing
    /// on duplicates.
    /// </summary>
    [NonSerialized]
    public static Dictionary<string, string> LevelNameMap = new Dictionary<string, string>();

    private WaterResource waterResource;
    private BatteryCells batteryCell;
    private SpeakerUnit[] speakerUnits;
    private AudioSource[] speakerAudioSources;

    private Transform player;
    private PlayerHelmet playerHelmet;
    private GameTime gameTime;
    private WaterTransferHandle waterTransferHandle;
    private EnergyTransferHandle energyTransferHandle;

    private Person person;
    private RoboticVoice roboticVoice;
    private AudioManager audioManager;
    private GameDataManager gameDataManager;

    private Transform _transform;

    /// <summary>
    /// Compared in IsPlayerNearSpeaker against a squared distance, so this is a squared radius: 200
    /// means about 14.1 world units.
    /// </summary>
    public float PlayerNearbySpeakerDistance = 200f;
    public AudioClip[] EdnaHelmetMessages;

    /// <summary>
    /// Read from player data key "last_edna_helmet_index", with a default of 0, when Initialize
    /// runs in a playable level.
    /// </summary>
    private int lastEdnaHelmetMessageIndex;
    private LevelResource vrLevelResource;
    private LevelResource cyririxLevelResource;
    private LevelResource tempLevelResource;
    /// <summary>
    /// Replaced wholesale by the dictionary returned from player data in LoadLevelResources; its
    /// keys are compared with the active scene name to find the player's own area.
    /// </summary>
    private Dictionary<string, LevelResource> levelResources = new Dictionary<string, LevelResource>();
    /// <summary>
    /// Once true, neither Initialize nor MonitorLevelResources calls LoadResources again.
    /// </summary>
    private bool loadedResources;
    /// <summary>
    /// Guards Start and OnSceneLoaded against starting a second Initialize; it is cleared at the
    /// start of Initialize and by Reset, and stays false when no object tagged Player exists.
    /// </summary>
    private bool initialized;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private PlayerManager playerManager;

    [NonSerialized]
    private static List<FacilityBroadcastMessage> broadcastMessageQueue = new List<FacilityBroadcastMessage>();

    [NonSerialized]
    static bool loadingLevel;

    float lastPositiveMessage = 16.4f;


    	/// <summary>
    	/// Passes the percentage through unchanged; LevelResource.TransferWater decides how much
    	/// actually moves between the two areas.
    	/// </summary>
    	public virtual
    void TransferWater(LevelResource fromLR, LevelResource toLR, float percentage)
    {
        float actualTransfered = fromLR.TransferWater(toLR, percentage);
    }

    
    /// <summary>
    /// Same delegation as TransferWater, for energy.
    /// </summary>
    public virtual
    void TransferEnergy(LevelResource fromLR, LevelResource toLR, float percentage)
    {
        float actualTransfered = fromLR.TransferEnergy(toLR, percentage);
    }

    
    /// <summary>
    /// A saved area entry wins when its key equals the active scene name. VR and Cyririx scenes are
    /// matched by prefix and get lazily created entries that are kept in fields, not in
    /// levelResources, so they are never saved or drained. Any other unlisted scene shares one
    /// Temporary entry.
    /// </summary>
    public virtual
    LevelResource GetCurrentLevelResource()
    {
        if (levelResources.ContainsKey(SceneManager.GetActiveScene().name))
        {
            return levelResources[SceneManager.GetActiveScene().name];
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("VR"))
        {
            if (vrLevelResource == null)
            {
                // The warning clips are fetched when the entry is first created, so roboticVoice
                // must already be set by InitAwake or Initialize before the first lookup in a VR
                // scene.
                vrLevelResource = new LevelResource("VR", "Virtual Realilty", 0f, 0f, 0f, 500f, 500f, 4000f, 2000f, roboticVoice.GetAudioClip("EnergyReservesAreLow"), roboticVoice.GetAudioClip("WaterReservesAreLow"), 0.005f);
            }
            return vrLevelResource;
        }
        else if (SceneManager.GetActiveScene().name.StartsWith("Cyririx"))
        {
            if (cyririxLevelResource == null)
            {
                cyririxLevelResource = new LevelResource("HEV-N", "Cyririx Facility", 0f, 0f, 0f, 700f, 700f, 8000f, 4000f, roboticVoice.GetAudioClip("EnergyReservesAreLow"), roboticVoice.GetAudioClip("WaterReservesAreLow"), 0.005f);
            }
            return cyririxLevelResource;
        }
        else
        {
            if (tempLevelResource == null)
            {
                tempLevelResource = new LevelResource("Temporary", "Temporary", 0f, 0f, 0f, 700f, 700f, 8000f, 4000f, roboticVoice.GetAudioClip("EnergyReservesAreLow"), roboticVoice.GetAudioClip("WaterReservesAreLow"), 0.005f);
            }
            return tempLevelResource;
        }
    }

    
    /// <summary>
    /// Returns the live dictionary, not a copy, so changes made by callers are written out by the
    /// next SaveLevelResources.
    /// </summary>
    public virtual
    Dictionary<string, LevelResource> GetLevelResources() => levelResources;
    
    
    public virtual
    void LoadLevelNameMap()
    {
        LevelNameMap["Hibernation"] = "Main Quarters";
        LevelNameMap["LandingSite"] = "Quadrant 7 Facilities";
        LevelNameMap["Storage2"] = "Quadrant 7 Storage";
        LevelNameMap["CaveSmall"] = "Quadrant 7 Cave";
        LevelNameMap["Bioreserve1"] = "Quadrant 7 Bioreserve";
        LevelNameMap["Canyon"] = "Quadrant 8 Facilities";
        LevelNameMap["Storage1"] = "Quadrant 8 Storage";
        LevelNameMap["CaveMain"] = "Quadrant 8 Cave";
        LevelNameMap["Lab1"] = "Laboratory";
    }

    
    /// <summary>
    /// Needs a GameDataManager instance carrying GameTime and an object tagged PlayerDataManager
    /// carrying RoboticVoice; it must run before LoadLevelResources seeds defaults, since those
    /// index LevelNameMap.
    /// </summary>
    public virtual
    void InitAwake()
    {
        _transform = transform;

        LoadLevelNameMap();
        gameDataManager = GameDataManager.GetInstance();
        gameTime = (GameTime)gameDataManager.transform.GetComponent(typeof(GameTime));

        roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));
        audioManager = AudioManager.GetInstance();
    }

    
    /// <summary>
    /// The sceneLoaded handler added here is removed only when Death, ExitGame or EscapeLoadGame
    /// loads.
    /// </summary>
    public virtual
    void DoAwake()
    {
        InitAwake();

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    
    /// <summary>
    /// Clears the static queue so that messages pending when this component goes away are not
    /// played by a later instance.
    /// </summary>
    public virtual
    void OnDestroy()
    {
        broadcastMessageQueue.Clear();
    }

    
    /// <summary>
    /// Binds the scene objects named WaterTower1, BatteryPack1, WaterTransferHandle and
    /// EnergyTransferHandle, and throws UnityException if the water or battery component is
    /// missing.
    /// </summary>
    public virtual
    void LoadResources()
    {
        // Find water resources
        waterResource = (WaterResource)GameObject.Find("WaterTower1").GetComponent(typeof(WaterResource));
        batteryCell = (BatteryCells)GameObject.Find("BatteryPack1").GetComponent(typeof(BatteryCells));
        waterTransferHandle = (WaterTransferHandle)GameObject.Find("WaterTransferHandle").GetComponent(typeof(WaterTransferHandle));
        energyTransferHandle = (EnergyTransferHandle)GameObject.Find("EnergyTransferHandle").GetComponent(typeof(EnergyTransferHandle));

        if (!waterResource)
        {
            throw new UnityException("No WaterResource found!");
        }

        if (!batteryCell)
        {
            throw new UnityException("No BatteryCells found!");
        }

        // Both components are woken here, battery before water, after their presence has been
        // checked.
        batteryCell.DoAwake();
        waterResource.DoAwake();

        loadedResources = true;
    }

    
    /// <summary>
    /// Coroutine that binds the player and the scene, then starts the monitoring coroutines; it
    /// does nothing in the Death, ExitGame and EscapeLoadGame scenes.
    /// </summary>
    public virtual
    IEnumerator Initialize()
    {
        if (SceneManager.GetActiveScene().name == "Death" || SceneManager.GetActiveScene().name == "ExitGame" || SceneManager.GetActiveScene().name == "EscapeLoadGame")
        {
            yield break;
        }

        // Cleared first so the flag does not stay true from an earlier scene while this run is
        // still binding objects.
        initialized = false;

        if (GameObject.FindWithTag("Player"))
        {
            player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
            playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
            playerHelmet = playerManager.GetPlayerHelmet();
            person = playerManager.GetPerson();
            playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();

            roboticVoice = (RoboticVoice)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(RoboticVoice));

            // Loads the area table before anything else reads it; the monitors started below
            // iterate levelResources.
            LoadLevelResources();

            var isPlayable = GameDataManager.IsLevelPlayable();
            if (isPlayable && !loadedResources)
            {
                LoadResources();
            }
            LoadSpeakerUnits();
            if (isPlayable)
            {
                // The monitors run only in levels GameDataManager reports as playable; in other
                // levels only the bindings and speaker list are refreshed.
                lastEdnaHelmetMessageIndex = gameDataManager.GetPlayerData("last_edna_helmet_index", 0);
                StartCoroutine(MonitorLevelResources());
            }

            initialized = true;

            if (isPlayable)
            {
                // Staggered start: broadcasts begin 2 seconds after initialization and the first
                // low-reserve check 1 second after that, so any warning it queues is handled by a
                // loop that is already running.
                yield return new WaitForSeconds(2f);
                StartCoroutine(HandleBroadcastMessages());
                yield return new WaitForSeconds(1f);
                StartCoroutine(MonitorResources());
            }
        }
    }

    
    /// <summary>
    /// Stops every coroutine on this component, monitors included, and clears initialized so that
    /// the next Start or scene load runs Initialize again.
    /// </summary>
    public virtual
    void Reset()
    {
        StopAllCoroutines();
        initialized = false;
    }

    
    public virtual
    void LoadLevelResources()
    {
        if (gameDataManager)
        {
            // The current dictionary is passed as the default, so with no saved table the
            // (possibly empty) in-memory one is kept and the count check below decides whether to
            // seed.
            levelResources = gameDataManager.GetPlayerData("game_level_resources", levelResources);
            // Each default is added under the key its GetName returns, which must match a scene
            // name for GetCurrentLevelResource and the monitors to find it.
            if (levelResources.Count == 0)
            {
                var r1 = new LevelResource(
                    "Hibernation", 
                    LevelNameMap["Hibernation"], 
                    0.058f, 
                    0.065f, 
                    0, 
                    858, 
                    936, 
                    4000,
                    2000,
                    roboticVoice.GetAudioClip("MainQuartersLowEnergy"),
                    roboticVoice.GetAudioClip("MainQuartersLowWater"),
                    0.005f
                );
                levelResources.Add(r1.GetName(), r1);
                var r2 = new LevelResource(
                    "LandingSite", 
                    LevelNameMap["LandingSite"],
                    0.731f,
                    63.8f,
                    0.02f, 
                    50274f, 
                    903400f, 
                    4000,
                    2000,
                    roboticVoice.GetAudioClip("Quadrant7LowEnergy"),
                    roboticVoice.GetAudioClip("Quadrant7LowWater"),
                    0.01f
                );
                levelResources.Add(r2.GetName(), r2);
                var r3 = new LevelResource(
                    "Storage2", 
                    LevelNameMap["Storage2"],
                    0.04f, 
                    0.035f, 
                    0, 
                    394, 
                    440, 
                    4000,
                    2000,
                    roboticVoice.GetAudioClip("Quadrant7StorageLowEnergy"),
                    roboticVoice.GetAudioClip("Quadrant7StorageLowWater"),
                    0.005f
                );
                levelResources.Add(r3.GetName(), r3);
                var r4 = new LevelResource(
                    "CaveSmall", 
                    LevelNameMap["CaveSmall"],
                    0.031f, 
                    30.8f, 
                    0, 
                    2232 * 0.1f, 
                    11088 * 10f, 
                    4000,
                    900000,
                    roboticVoice.GetAudioClip("Quadrant7CaveLowEnergy"),
                    roboticVoice.GetAudioClip("Quadrant7CaveLowWater"),
                    0.005f
                );
                levelResources.Add(r4.GetName(), r4);
                var r5 = new LevelResource(
                    "Bioreserve1", 
                    LevelNameMap["Bioreserve1"],
                    0.031f, 
                    30.8f, 
                    0, 
                    2632 * 0.1f, 
                    9088 * 10f, 
                    4000,
                    900000,
                    roboticVoice.GetAudioClip("BioreserveLowEnergy"),
                    roboticVoice.GetAudioClip("BioreserveLowWater"),
                    0.005f
                );
                levelResources.Add(r5.GetName(), r5);
                var r6 = new LevelResource(
                    "Canyon", 
                    LevelNameMap["Canyon"],
                    0.734f, 
                    61.3f, 
                    0.02f, 
                    60569.6f, 
                    110340 * 10f,
                    16000,
                    1.8e+6f,
                    roboticVoice.GetAudioClip("Quadrant8LowEnergy"),
                    roboticVoice.GetAudioClip("Quadrant8LowWater"),
                    0.01f
                );
                levelResources.Add(r6.GetName(), r6);
                var r7 = new LevelResource(
                    "Storage1", 
                    LevelNameMap["Storage1"],
                    0.041f, 
                    0.05f, 
                    0, 
                    422, 
                    1971, 
                    4000,
                    2000,
                    roboticVoice.GetAudioClip("Quadrant8StorageLowEnergy"),
                    roboticVoice.GetAudioClip("Quadrant8StorageLowWater"),
                    0.005f
                );
                levelResources.Add(r7.GetName(), r7);
                var r8 = new LevelResource(
                    "CaveMain", 
                    LevelNameMap["CaveMain"],
                    0.031f, 
                    31.9f, 
                    0f, 
                    3348 * 0.1f, 
                    34452 * 10f, 
                    4000,
                    900000,
                    roboticVoice.GetAudioClip("Quadrant8CaveLowEnergy"),
                    roboticVoice.GetAudioClip("Quadrant8CaveLowWater"),
                    0.005f
                );
                levelResources.Add(r8.GetName(), r8);
                var r9 = new LevelResource(
                    "Lab1", 
                    LevelNameMap["Lab1"],
                    0.098f, 
                    0.88f, 
                    0, 
                    8352 * 0.1f, 
                    936, 
                    4000,
                    2000,
                    roboticVoice.GetAudioClip("LaboratoryLowEnergy"),
                    roboticVoice.GetAudioClip("LaboratoryLowWater"),
                    0.005f
                );
                levelResources.Add(r9.GetName(), r9);
                // Saved immediately so that the seeded defaults are what later loads read back.
                SaveLevelResources();
            }
        }
    }

    
    public virtual
    void Start()
    {
        if (!initialized)
        {
            StartCoroutine(Initialize());
        }
    }

    
    /// <summary>
    /// Runs every 2 seconds for as long as the component lives, and does the reserve work only in
    /// playable levels.
    /// </summary>
    public virtual
    IEnumerator MonitorLevelResources()
    {
        while (true)
        {
            if (GameDataManager.IsLevelPlayable())
            {
                if (!loadedResources)
                {
                    LoadResources();
                }
                // After the lab-explosion flag is set in player data, both transfer handles are
                // switched to auto-off on every pass; before that, they are switched to auto-on
                // each time.
                if (gameDataManager.GetPlayerData("has_lab_exploded", false))
                {
                    waterTransferHandle.SetAutoOff();
                    energyTransferHandle.SetAutoOff();
                }
                else
                {
                    waterTransferHandle.SetAutoOn();
                    energyTransferHandle.SetAutoOn();
                }
                // Drains the other areas first, then shows the current area's totals on the two
                // handles, so the displayed numbers are from after this tick.
                UpdateAllLevelResources(2f);
                LevelResource switchLevelResource = GetCurrentLevelResource();
                energyTransferHandle.UpdateTotalText(switchLevelResource.GetTotalEnergy());
                waterTransferHandle.UpdateTotalText(switchLevelResource.GetTotalWater());
            }
            // Saves on every pass, including in non-playable levels, where the table is not
            // changed.
            SaveLevelResources();
            yield return new WaitForSeconds(2f);
        }
    }

    
    public virtual
    void SaveLevelResources()
    {
        gameDataManager.SetPlayerData("game_level_resources", levelResources);
    }

    
    /// <summary>
    /// Editor-only debug keys: Shift+9 adds 2 energy and Shift+8 uses 2 energy in the current area.
    /// </summary>
    public virtual
    void Update()
    {
        if (PlayerManager.IsEditor)
        {
            if (Input.GetKeyDown(KeyCode.Alpha9) && Input.GetKey(KeyCode.LeftShift))
            {
                LevelResource lr = GetCurrentLevelResource();
                lr.AddEnergy(2f);
            }
            if (Input.GetKeyDown(KeyCode.Alpha8) && Input.GetKey(KeyCode.LeftShift))
            {
                LevelResource lr = GetCurrentLevelResource();
                lr.UseEnergy(2f);
            }
        }
    }

    
    /// <summary>
    /// Each entry whose name is not the active scene gets UseEnergy and UseWater at its consumption
    /// rate and AddEnergy at three quarters of it; with a rate of 0.005 the calls pass 0.005,
    /// 0.00375 and 0.005 on each 2-second tick. The entry for the scene the player is in is
    /// skipped.
    /// </summary>
    public virtual
    void UpdateAllLevelResources(float waitTime)
    {
        foreach (KeyValuePair<string, LevelResource> kvp in levelResources)
        {
            LevelResource lr = kvp.Value;
            if (lr.GetName() != SceneManager.GetActiveScene().name)
            {
                lr.UseEnergy(lr.GetConsumptionRate());
                lr.AddEnergy(lr.GetConsumptionRate() * 0.75f);
                lr.UseWater(lr.GetConsumptionRate());
            }
        }
    }

    
    /// <summary>
    /// Collects every SpeakerUnit in the scene and their AudioSources; if none are found, both
    /// arrays keep their previous values.
    /// </summary>
    public virtual
    void LoadSpeakerUnits()
    {
        speakerUnits = FindObjectsOfType(typeof(SpeakerUnit)) as SpeakerUnit[];

        if (speakerUnits != null && speakerUnits.Length > 0)
        {
            var speakersAsList = new List<AudioSource>();
            foreach (var ui in speakerUnits)
            {
                speakersAsList.Add(ui.GetSpeakerAudio());
            }
            speakerAudioSources = speakersAsList.ToArray();
        }
    }

    
    /// <summary>
    /// Halves the current volume on each call, so repeated ducking compounds: 1.0 becomes 0.5, then
    /// 0.25.
    /// </summary>
    public virtual
    void DuckSpeakerUnits()
    {
        if (speakerUnits != null && speakerUnits.Length > 0)
        {
            for (int i = 0; i < speakerUnits.Length; i++)
            {
                var audio = speakerUnits[i].GetSpeakerAudio();
                var volume = audio.volume * 0.5f;
                audio.volume = volume;
            }
        }
    }

    
    /// <summary>
    /// Sets each speaker to the volume AudioManager reports for its source instead of doubling it,
    /// so one call restores the volume however many times it was ducked.
    /// </summary>
    public virtual
    void UnduckSpeakerUnits()
    {
        if (speakerUnits != null && speakerUnits.Length > 0)
        {
            for (int i = 0; i < speakerUnits.Length; i++)
            {
                var audio = speakerUnits[i].GetSpeakerAudio();
                var volume = audioManager.GetSourceVolume(audio);
                audio.volume = volume;
            }
        }
    }

    
    public virtual
    void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // The three end-of-play scenes detach this handler; Introduction neither detaches it nor
        // triggers initialization.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame")
        {
            DebugLogging.LogWarning("ResourceManager: OnLevelWasLoaded()");
            if (!initialized)
            {
                StartCoroutine(Initialize());
            }
            // Flags the level change so that broadcasts queued before or during loading are
            // discarded instead of played in the new scene.
            loadingLevel = true;
        }
    }

    
    /// <summary>
    /// Needs a non-empty speakerUnits array, which callers check with HasSpeakerUnits. Squared
    /// distances are compared, which ranks the same as true distances.
    /// </summary>
    public virtual
    SpeakerUnit FindNearestSpeakerToPlayer()
    {
        // The search starts from element 0 whether or not it is active, so if no active speaker is
        // closer, element 0 is returned even when it is inactive.
        SpeakerUnit found = speakerUnits[0];
        var d = (player.position - speakerUnits[0].GetTransform().position).sqrMagnitude;

        foreach (var ui in speakerUnits)
        {
            if (ui.IsActive())
            {
                var d2 = (player.position - ui.GetTransform().position).sqrMagnitude;
                if (d2 < d)
                {
                    found = ui;
                    d = d2;
                }
            }
        }
        return found;

    }

    
    /// <summary>
    /// Returns true as soon as any active speaker lies within PlayerNearbySpeakerDistance, compared
    /// as a squared distance; speakerUnits must not be null.
    /// </summary>
    public virtual
    bool IsPlayerNearSpeaker()
    {
        foreach (var ui in speakerUnits)
        {
            if (ui.IsActive())
            {
                if ((player.position - ui.GetTransform().position).sqrMagnitude < PlayerNearbySpeakerDistance)
                {
                    return true;
                }
            }
        }

        return false;
    }

    
    public virtual
    bool HasSpeakerUnits()
    {
        return speakerUnits != null && speakerUnits.Length > 0;
    }

    
    /// <summary>
    /// Coroutine that plays queued announcements one at a time and checks the queue once per
    /// second.
    /// </summary>
    public virtual
    IEnumerator HandleBroadcastMessages()
    {
        
        while (true)
        {
            if (loadingLevel)
            {
                broadcastMessageQueue.Clear();
                loadingLevel = false;
            }
            if (broadcastMessageQueue.Count > 0)
            {
                // The message is removed before the waits below, so it is lost if the level has no
                // speakers when its turn comes.
                var nextMessage = broadcastMessageQueue[0];
                broadcastMessageQueue.RemoveAt(0);
                // Waits frame by frame until the robot voice finishes, then in 0.1-second steps
                // while player UI key input is disabled, so announcements never overlap speech or
                // play during such sequences.
                while (roboticVoice.IsPlayingAudio())
                {
                    yield return null;
                }

                while (playerManager.DisabledPlayerUIKeyInput())
                {
                    yield return new WaitForSeconds(0.1f);
                }

                if (HasSpeakerUnits())
                {
                    var rsd = roboticVoice.GetRobotSpeechData(nextMessage.phraseName);
                    FacilityBroadcastMessageType fbmt = nextMessage.facilityBroadcastMessageType;
                    
                    // Speaker messages play from the nearest speaker unit; if that speaker's
                    // AudioSource is disabled, they fall back to the helmet's left in-ear source
                    // and show the sound icon.
                    if (fbmt == FacilityBroadcastMessageType.Speakers)
                    {
                        var nearestSpeaker = FindNearestSpeakerToPlayer().GetSpeakerAudio();
                        // The subtitle is shown before the speech starts, unless the message asks
                        // to skip it.
                        if (!nextMessage.ignoreSubtitle)
                        {
                            roboticVoice.ShowSubtitle(rsd);
                        }
                        if (!nearestSpeaker.enabled)
                        {
                            roboticVoice.PlaySpeech(nextMessage.phraseName, playerHelmet.GetInEarLeftAudioSpeaker());
                            playerHelmet.DoDisplaySoundIcon();
                        }
                        else
                        {
                            roboticVoice.PlaySpeech(nextMessage.phraseName, nearestSpeaker);
                        }
                    }
                    else if (fbmt == FacilityBroadcastMessageType.InEar)
                    {
                        if (!nextMessage.ignoreSubtitle)
                        {
                            roboticVoice.ShowSubtitle(rsd);
                        }
                        // In-ear messages always use the helmet speaker and show the sound icon;
                        // message types other than Speakers and InEar are removed from the queue
                        // without being played.
                        roboticVoice.PlaySpeech(nextMessage.phraseName, playerHelmet.GetInEarLeftAudioSpeaker());
                        playerHelmet.DoDisplaySoundIcon();
                    }
                }
            }
            // Waits one second after each pass, so at most one announcement starts per second.
            yield return new WaitForSeconds(1f);
        }

    }

    
    /// <summary>
    /// Static entry point for any code to queue an announcement; messages sent while loadingLevel
    /// is set are dropped.
    /// </summary>
    public static
    void BroadcastFacilityMessage(FacilityBroadcastMessage bm)
    {
        if (!loadingLevel)
        {
            broadcastMessageQueue.Add(bm);
        }
    }

    
    /// <summary>
    /// Each of the nine counters is read with its own default, raised by a random 0 to 4, and
    /// written back; for example, 208 plus a roll of 3 stores 211.
    /// </summary>
    public virtual
    void IncrementOtherQuadrants()
    {
        var r1 = gameDataManager.GetPlayerData("quadrant_1-2_deposits", 208);
        var r2 = gameDataManager.GetPlayerData("quadrant_3-4_deposits", 182);
        var r3 = gameDataManager.GetPlayerData("quadrant_5-6_deposits", 178);
        var r4 = gameDataManager.GetPlayerData("quadrant_9-10_deposits", 151);
        var r5 = gameDataManager.GetPlayerData("quadrant_11-12_deposits", 139);
        var r6 = gameDataManager.GetPlayerData("quadrant_13-14_deposits", 117);
        var r7 = gameDataManager.GetPlayerData("quadrant_15-16_deposits", 101);
        // The leading zeros in 099 and 091 are ordinary decimal literals in C#, so the defaults
        // are 99 and 91.
        var r8 = gameDataManager.GetPlayerData("quadrant_17-18_deposits", 099);
        var r9 = gameDataManager.GetPlayerData("quadrant_19-20_deposits", 091);

        // The int overload of Random.Range excludes its upper bound, so each step adds 0, 1, 2, 3
        // or 4.
        r1 += UnityEngine.Random.Range(0, 5);
        r2 += UnityEngine.Random.Range(0, 5);
        r3 += UnityEngine.Random.Range(0, 5);
        r4 += UnityEngine.Random.Range(0, 5);
        r5 += UnityEngine.Random.Range(0, 5);
        r6 += UnityEngine.Random.Range(0, 5);
        r7 += UnityEngine.Random.Range(0, 5);
        r8 += UnityEngine.Random.Range(0, 5);
        r9 += UnityEngine.Random.Range(0, 5);

        gameDataManager.SetPlayerData("quadrant_1-2_deposits", r1);
        gameDataManager.SetPlayerData("quadrant_3-4_deposits", r2);
        gameDataManager.SetPlayerData("quadrant_5-6_deposits", r3);
        gameDataManager.SetPlayerData("quadrant_9-10_deposits", r4);
        gameDataManager.SetPlayerData("quadrant_11-12_deposits", r5);
        gameDataManager.SetPlayerData("quadrant_13-14_deposits", r6);
        gameDataManager.SetPlayerData("quadrant_15-16_deposits", r7);
        gameDataManager.SetPlayerData("quadrant_17-18_deposits", r8);
        gameDataManager.SetPlayerData("quadrant_19-20_deposits", r9);
    }

    
    /// <summary>
    /// Every 480 seconds, queues low-energy and low-water warnings for the player's current area,
    /// followed by a beep, and posts an analytics event for each warning.
    /// </summary>
    public virtual
    IEnumerator MonitorResources()
    {
        // These locals share names with the class fields and hide them inside this method.
        WaterResource waterResource = null;
        BatteryCells batteryCell = null;
        SpeakerUnit speakerUnits = null;
        List<string> messages = new List<string>();
        while (true)
        {
            if (GameDataManager.IsLevelPlayable())
            {
                messages.Clear();
                // The loop matches only levelResources entries, so VR, Cyririx and Temporary areas
                // never raise warnings.
                foreach (KeyValuePair<string, LevelResource> kvp in levelResources)
                {
                    LevelResource lr = kvp.Value;
                    if (lr.GetName() == SceneManager.GetActiveScene().name)
                    {
                        if (lr.IsLowOnEnergy())
                        {
                            StartCoroutine(GameDataManager.PostAnalytics(EventCategory.EnergyResource, "low_energy_notification", "true"));
                            messages.Add(lr.GetLowEnergySound());
                        }
                        if (lr.IsLowOnWater())
                        {
                            StartCoroutine(GameDataManager.PostAnalytics(EventCategory.WaterResource, "low_water_notification", "true"));
                            messages.Add(lr.GetLowWaterSound());
                        }
                    }
                }
                foreach (string aud in messages)
                {
                    BroadcastFacilityMessage(new FacilityBroadcastMessage(aud));
                }
                // The beep is queued after the warnings, so the queue plays it after them, and
                // only when at least one warning was raised.
                if (messages.Count > 0)
                {
                    BroadcastFacilityMessage(new FacilityBroadcastMessage(
                        "BroadcastBeep", 
                        FacilityBroadcastMessageType.Speakers
                    ));
                }
            }
            // The first check runs right after the coroutine starts, and later checks run at
            // 8-minute intervals.
            yield return new WaitForSeconds(480f);
        }
    }
}
