/*
 * Tracks the player's progress through a fixed set of objectives and their tasks, and shows that
 * progress on the HUD. LoadObjectivesAndLocations fills the objective and location lists once.
 * HandlePDK then matches each key reported as true against objective and task keys and starts a
 * coroutine that announces the completion; one flag per kind blocks announcements from
 * overlapping. UpdateCyririxObjectivesSummary rebuilds the checklist text from saved data, and
 * Update shows it only while the player is investigating once the data-packet key is set. Setup is
 * spread over Awake, Start and the scene-loaded handler: Awake builds two looped audio sources,
 * Initialize caches player components and registers a key listener once, and HUDInitialize repeats
 * the HUD lookup.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Rewired;
using TMPro;
using UnityEngine.UI;

[System.Serializable]
public class GameTask : MonoBehaviour
{
    /// <summary>
    /// Looped by the first audio source built in Awake. The volume and pitch fields below are
    /// copied into that source there, so changing them later leaves the source as it was.
    /// </summary>
    public AudioClip MenuBackgroundSound;
    public float MenuBackgroundSoundVolume = 0.4F;
    public float MenuBackgroundSoundPitch = 1.0F;
    /// <summary>
    /// Clip for the second looped source built in Awake. SetHUDElements and HideProgressText stop
    /// that source whenever it is playing.
    /// </summary>
    public AudioClip FocusSlotTargetOuterSound;
    Material concentrationFontMaterial;
    TextMeshProUGUI currentPuzzleClue;
    Color currentPuzzleClueColor;
    Image currentPuzzleClueCursor;
    RectTransform currentPuzzleClueCursorRectTransform;
    Vector3 currentPuzzleClueCursorDefaultPosition;
    Color memoryDefaultColor;
    Camera playerCamera;
    Player replayer;
    private Transform player;
    PlayerProfile playerProfile;
    NarrativePlayerDataKeyManager narrativePlayerDataKeyManager;
    MenuUIHandler menuUIHandler;
    PlayerImageEffects playerImageEffects;
    PlayerAttributes playerAttributes;
    PlayerManager playerManager;
    MouseController mouseController;
    RoboticVoice roboticVoice;
    PhysicsFPSWalker physicsFPSWalker;
    SceneManagerHelper sceneManagerHelper;
    Image focusSlotTarget;
    Image focusSlotTargetOuter;
    Vector3 focusSlotTargetScale;
    RectTransform focusSlotTargetRectTransform;
    RectTransform focusSlotTargetBackgroundRectTransform;
    RectTransform objectvePointerRectTransform;
    Image puzzleClueGradient;
    AudioSource focusSlotTargetOuterAudio;
    RectTransform focusSlotNorthPanel;
    Vector3 defaultSciFiBackgroundScale;
    AudioSource gameTaskAudio;
    AudioManager audioManager;
    /// <summary>
    /// Current cell of a 13-cell grid, 0 to 12. The Get...NavIndex methods look up its neighbour in
    /// the key maps below.
    /// </summary>
    int navIndex = 0;
    List<CyririxObjective> cyririxObjectives = new List<CyririxObjective>();
    List<CyririxLocation> cyririxLocations = new List<CyririxLocation>();
    /// <summary>
    /// Set from saved data in LoadObjectivesAndLocations, by HandlePDK, or by the polling in
    /// Update. Once it is true, Update stops polling and lets the clue panel show.
    /// </summary>
    private bool informedOFDataPackets = false;
    /// <summary>
    /// This flag and the next stay set for the whole run of their completion coroutine. While one
    /// is set, HandlePDK skips matching keys of that kind rather than queuing them.
    /// </summary>
    private bool isHandlingCompletedCyririxTask = false;
    private bool isHandlingCompletedCyririxObjective = false;
    /// <summary>
    /// Receives gameTaskHandler in Start before it is added to the JSON manager's listeners.
    /// </summary>
    private GameTaskJSON gameTaskJSON = new GameTaskJSON();
    private GameTaskHandler gameTaskHandler;
    private JSONManager jsonManager;
    private Transform _transform;
    /// <summary>
    /// Guards the Initialize calls in Start and OnSceneLoaded, so the key listener is added to
    /// GameDataManager once.
    /// </summary>
    private bool initialized = false;
    private GameDataManager gameDataManager;
    private PlayerAudio playerAudio;
    private PlayerHelmet playerHelmet;
    private PlayerVocalAudio playerVocalAudio;
    /// <summary>
    /// Given the player helmet and a reference to this component in Initialize, then registered
    /// with GameDataManager.
    /// </summary>
    private TaskPlayerDataKeyListener taskPlayerDataKeyListener = new TaskPlayerDataKeyListener();
    private Transform hudCanvas;
    private RectTransform focusPanel;

    /// <summary>
    /// Each row is {from, to}. The cells form two columns, 0–6 and 7–12. Up steps back one cell and
    /// wraps within its column, e.g. 0→6 and 7→12.
    /// </summary>
    private int[][] upKeyMap = new int[][] {
        new int[] {0, 6},
        new int[] {1, 0},
        new int[] {2, 1},
        new int[] {3, 2},
        new int[] {4, 3},
        new int[] {5, 4},
        new int[] {6, 5},
        new int[] {7, 12},
        new int[] {8, 7},
        new int[] {9, 8},
        new int[] {10, 9},
        new int[] {11, 10},
        new int[] {12, 11}
    };

    /// <summary>
    /// Down steps forward one cell and wraps within its column: 3→4, 6→0, 12→7.
    /// </summary>
    private int[][] downKeyMap = new int[][] {
        new int[] {0, 1},
        new int[] {1, 2},
        new int[] {2, 3},
        new int[] {3, 4},
        new int[] {4, 5},
        new int[] {5, 6},
        new int[] {6, 0},
        new int[] {7, 8},
        new int[] {8, 9},
        new int[] {9, 10},
        new int[] {10, 11},
        new int[] {11, 12},
        new int[] {12, 7}
    };

    /// <summary>
    /// Left swaps columns by pairing i with i+7 for 0–5 (e.g. 2↔9). Cell 6 has no partner because
    /// the second column holds only six cells, so it maps to itself.
    /// </summary>
    private int[][] leftKeyMap = new int[][] {
        new int[] {0, 7},
        new int[] {1, 8},
        new int[] {2, 9},
        new int[] {3, 10},
        new int[] {4, 11},
        new int[] {5, 12},
        new int[] {6, 6},
        new int[] {7, 0},
        new int[] {8, 1},
        new int[] {9, 2},
        new int[] {10, 3},
        new int[] {11, 4},
        new int[] {12, 5}
    };

    /// <summary>
    /// Same pairs as leftKeyMap, so left and right both jump to the opposite column.
    /// </summary>
    private int[][] rightKeyMap = new int[][] {
        new int[] {0, 7},
        new int[] {1, 8},
        new int[] {2, 9},
        new int[] {3, 10},
        new int[] {4, 11},
        new int[] {5, 12},
        new int[] {6, 6},
        new int[] {7, 0},
        new int[] {8, 1},
        new int[] {9, 2},
        new int[] {10, 3},
        new int[] {11, 4},
        new int[] {12, 5}
    };

    /// <summary>
    /// Runs the flash as a coroutine on this component, so it stops if this GameObject is
    /// deactivated or destroyed.
    /// </summary>
    public virtual void FlashColor(TextMeshProUGUI tmp, Color target, float duration)
    {
        StartCoroutine(UIUtility.FlashColor(tmp, target, duration));
    }

    /// <summary>
    /// Only true values are handled; a false value for any key does nothing here.
    /// </summary>
    public virtual void HandlePDK(string key, bool val)
    {
        if (val)
        {
            if (!this.informedOFDataPackets && key == "informed_of_data_packets")
            {
                this.informedOFDataPackets = true;
            }

            // The achievement is set only when Steam is initialized, and StoreStats then pushes
            // it. The same key is also a task key below, so it both grants the achievement and
            // announces that task.
            if (SteamManager.Initialized && key == "CommTowerRebooted")
            {
                Steamworks.SteamUserStats.SetAchievement("CommTowerRebooted");
                Steamworks.SteamUserStats.StoreStats();
            }

            // Objectives are scanned in the order LoadObjectivesAndLocations added them. A
            // matching objective key breaks the whole scan, while a matching task key breaks only
            // the inner loop. The task coroutine sets its flag before StartCoroutine returns, so
            // any later task match is still skipped.
            foreach (CyririxObjective ho in cyririxObjectives)
            {
                // If the key matches an objective whose handler is busy, control falls through to
                // checking that objective's tasks instead.
                if (ho.GetCompletePDK() == key && !this.isHandlingCompletedCyririxObjective)
                {
                    StartCoroutine(HandleCompletedHevObjective(ho));
                    break;
                }
                else
                {
                    foreach (CyririxTask ht in ho.GetCyririxTasks())
                    {
                        if (ht.GetCompletePDK() == key && !this.isHandlingCompletedCyririxTask)
                        {
                            StartCoroutine(HandleCompleteCyririxTask(ht));
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Matches by reference, so only the exact task instance stored in cyririxObjectives is found;
    /// returns null if the task belongs to no objective.
    /// </summary>
    private CyririxObjective FindCyririxObjective(CyririxTask ht)
    {
        foreach (CyririxObjective ho in this.cyririxObjectives)
        {
            foreach (CyririxTask lht in ho.GetCyririxTasks())
            {
                if (lht == ht)
                {
                    return ho;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Shows the task description in orange with its reward on a smaller second line, as
    /// "&lt;color=orange&gt;description\n&lt;size=60%&gt;reward&lt;/size&gt;&lt;/color&gt;\n". It
    /// then holds the flag so another task announcement cannot overlap.
    /// </summary>
    private IEnumerator HandleCompleteCyririxTask(CyririxTask ht)
    {
        this.isHandlingCompletedCyririxTask = true;
        playerAudio.PlayPuzzleClueSoundFX();
        StringBuilder sb = new StringBuilder();
        sb.Append("<color=orange>");
        sb.Append(ht.GetTaskDescription());
        sb.Append("\n");
        sb.Append("<size=60%>");
        sb.Append(ht.GetRewardDescription());
        sb.Append("</size></color>\n");
        CyririxObjective ho = FindCyririxObjective(ht);
        playerAudio.PlayPuzzleCompleteSoundFX();
        playerProfile.ShowAcuity(sb.ToString());
        // Four-second lockout. Task keys that arrive during it are not announced later.
        yield return new UnityEngine.WaitForSeconds(4);
        this.isHandlingCompletedCyririxTask = false;
    }

    /// <summary>
    /// Black bars frame the full-screen text. The summary is rebuilt first, so the checklist
    /// reflects saved data when it is next shown.
    /// </summary>
    private IEnumerator HandleCompletedHevObjective(CyririxObjective ho)
    {
        this.isHandlingCompletedCyririxObjective = true;
        playerImageEffects.EnableBlackBars();
        UpdateCyririxObjectivesSummary();
        playerAudio.PlayPuzzleSoundFX();
        float soundFxLength = playerAudio.GetPuzzleSoundFX().length + 0.1f;
        // Waits for the robotic voice's full-screen text coroutine to finish; the flag stays set
        // through it and for 3 more seconds after the bars go.
        yield return StartCoroutine(roboticVoice.ShowFullScreenText(ho.GetObjectiveDescription(), 5f));
        playerImageEffects.DisableBlackBars();
        yield return new UnityEngine.WaitForSeconds(3);
        this.isHandlingCompletedCyririxObjective = false;
    }
    
    /// <summary>
    /// Builds one line per objective, ticked when that objective's completion key is saved. For
    /// example, with only the first objective's key saved, the text is the header, a blank line,
    /// "[x] " plus its location, then nine "[ ] " lines for the remaining objectives.
    /// </summary>
    public virtual void UpdateCyririxObjectivesSummary()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append("<b>Find Naic-29 Secure Terminals:</b>\n\n");
        foreach (CyririxObjective ho in this.cyririxObjectives)
        {
            if (gameDataManager.HasPlayerDataValue(ho.GetCompletePDK()))
            {
                sb.Append("[x] ");
                sb.Append(ho.GetLocation());
            }
            else
            {
                sb.Append("[ ] ");
                sb.Append(ho.GetLocation());
            }
            sb.Append("\n");
        }
        // The text is written only once SetHUDElements has found the clue component; before that,
        // the string is built and dropped.
        if (currentPuzzleClue)
        {
            currentPuzzleClue.text = sb.ToString();
        }
    }

    /// <summary>
    /// Runs before Start, so both audio sources exist before SetHUDElements reads the reticule
    /// source.
    /// </summary>
    public virtual void Awake()
    {
        this._transform = transform;
        this.gameDataManager = GameDataManager.GetInstance();
        // A local variable is used here; the audioManager field is set only in Initialize.
        AudioManager audioManager = AudioManager.GetInstance();

        // Setup the background music for the ship and futuristic menu system
        this.gameTaskAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_gametask_soundfx");
        gameTaskAudio.clip = MenuBackgroundSound;
        gameTaskAudio.loop = true;
        // A spatialBlend of 0 makes the source 2D, so its volume does not depend on where the
        // listener stands.
        gameTaskAudio.spatialBlend = 0;
        gameTaskAudio.volume = MenuBackgroundSoundVolume;
        gameTaskAudio.pitch = MenuBackgroundSoundPitch;
        gameTaskAudio.reverbZoneMix = 0;

        this.focusSlotTargetOuterAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Narration, "_gametask_reticule");
        focusSlotTargetOuterAudio.clip = FocusSlotTargetOuterSound;
        focusSlotTargetOuterAudio.loop = true;
        focusSlotTargetOuterAudio.spatialBlend = 0;
        focusSlotTargetOuterAudio.reverbZoneMix = 0;
        replayer = ReInput.players.GetPlayer(0);
    }
    
    /// <summary>
    /// Expects objects tagged PlayerDataManager and GameDataManager to exist in the scene.
    /// </summary>
    public virtual void Start()
    {
        GameObject playerDataManager = GameObject.FindWithTag("PlayerDataManager");
        narrativePlayerDataKeyManager = (NarrativePlayerDataKeyManager)playerDataManager.GetComponent(typeof(NarrativePlayerDataKeyManager));
        roboticVoice = (RoboticVoice)playerDataManager.GetComponent(typeof(RoboticVoice));
        jsonManager = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
        // The handler is attached to gameTaskJSON before gameTaskJSON is added as a JSON listener.
        this.gameTaskHandler = new GameTaskHandler();
        this.gameTaskJSON.gameTaskHandler = this.gameTaskHandler;
        this.jsonManager.AddJSONListener(this.gameTaskJSON);
        //Tasks
        if (this.cyririxObjectives.Count == 0)
        {
            // The count check stops the lists from being duplicated when OnSceneLoaded also loads
            // them.
            LoadObjectivesAndLocations();
        }

        // A level that is not playable, other than Dream, still gets its HUD elements looked up.
        // Player components and the key listener then wait for a later OnSceneLoaded.
        if ((GameDataManager.IsLevelPlayable() || SceneManager.GetActiveScene().name == "Dream") && !this.initialized)
        {
            this.Initialize();
        }
        else
        {
            HUDInitialize();
        }
        // Runs after the HUD lookup, which clears the clue text, so the checklist is not wiped.
        UpdateCyririxObjectivesSummary();
        // Subscribed here; OnSceneLoaded removes the subscription on Death, ExitGame or
        // EscapeLoadGame.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    /// <summary>
    /// Fills both lists with fixed data. The order of the Add calls sets the order of the summary
    /// lines and of the HandlePDK scan. The location order decides which entry
    /// GetCurrentCyririxLocation returns first.
    /// </summary>
    void LoadObjectivesAndLocations() {
        // Read from saved data, so a loaded game can show the clue panel without waiting for the
        // key again.
        this.informedOFDataPackets = gameDataManager.HasPlayerDataValue("informed_of_data_packets");

        CyririxObjective cyririxObjective = null;
        CyririxTask cyririxTask = null;

        // Start Door and Main Quarters
        cyririxObjective = new CyririxObjective("Quantum Radio Broadcasting\n<size=60%><color=orange>Main Quarters</color></size>", "MainQuartersRebooted", "<i>Main Quarters Command Center</i>");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Found Comm Board", "inventory_spooky_radio_comm_board", "Found the Quantum Radio comms board");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Found Reboot Code", "found_main_quarters_reboot_code", "Found the Quantum Radio reboot code");
        cyririxObjective.AddCyririxTask(cyririxTask);

        // Main Quarters
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>Main Quarters</color></size>", "NAIC29_Hibernation_Imported", "Main Quarters");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Found your gear", "fully_equipped", "Increased health to peak capacity");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Listened to mission briefing", "finish_watching_briefing_video", "Learn about NAIC");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Retrieved hacking device", "inventoried_hacking_device", "Pin entries can be unlocked without power");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Retrieved Defibrillator", "inventoried_first_defibrillator", "Discharge electricity in an emergency");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Retrieved First Aid", "inventoried_first_aid", "Restore health in an emergency");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Retrieved Zenilex", "inventoried_zenilex", "Reduce radiation in an emergency");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Retrieved CZ/Pentacid", "inventoried_pentacid", "Reduce radiation poisoning in an emergency");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Retrieved Poxilin", "inventoried_poxilin", "Reduce infections in an emergency");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Retrieved Ion Emulsifier", "inventoried_ion_emulsifier", "Defend against aggressive lifeforms");
        cyririxObjective.AddCyririxTask(cyririxTask);
        // This task's key is the one HandlePDK and Update also watch for the data-packet flag.
        // Setting it both announces the task and unlocks the clue panel.
        cyririxTask = new CyririxTask("Retrieved Instructions", "informed_of_data_packets", "Found a new purpose on NAIC");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Restored Power", "restored_hibernation_power", "Restored power back to Main Quarters");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Imported Evidence Dossier", "imported_evidence_dossier", "Found evidence against Nomoni");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Taking MQ", "inventory_mq_head", "Found some help for the journey");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Fixed Solar Panel Array", "q7_solar_panels_fixed", "Found a way to fix the solar panel array");
        cyririxObjective.AddCyririxTask(cyririxTask);
       
        // Bioreserve 1
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>Quadrant 7 Bioreserve</color></size>", "NAIC29_Bioreserve1_Imported", "Quadrant 7 Bioreserve");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Restored Power", "restored_bioreserve_power", "Restored power back to Bioreserve");
        cyririxObjective.AddCyririxTask(cyririxTask);

        // Storage2
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>Quadrant 7 Storage</color></size>", "NAIC29_Storage2_Imported", "Quadrant 7 Storage");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Restored Power", "restored_storage2_power", "Restored power back to Quadrant 7 Storage");
        cyririxObjective.AddCyririxTask(cyririxTask);
        
        // CaveSmall
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>Quadrant 7 Cave</color></size>", "NAIC29_CaveSmall_Imported", "Quadrant 7 Cave");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Restored Power", "restored_cavesmall_power", "Restored power back to Quadrant 7 Cave");
        cyririxObjective.AddCyririxTask(cyririxTask);

        // Storage 1
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>Quadrant 8 Storage</color></size>", "NAIC29_Storage1_Imported", "Quadrant 8 Storage");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Restored Power", "restored_storage1_power", "Restored power back to Quadrant 8 Storage");
        cyririxObjective.AddCyririxTask(cyririxTask);
        // These two tasks share a title but have different keys, so each one is announced on its
        // own key.
        cyririxTask = new CyririxTask("Lowered Water", "turned_large_tank_valve", "Lowered water in storage caves");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Lowered Water", "fixed_quadrant_8_water_valve", "Lowered the water in storage");
        cyririxObjective.AddCyririxTask(cyririxTask);

        // CaveMain
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>Quadrant 8 Cave</color></size>", "NAIC29_CaveMain_Imported", "Quadrant 8 Cave");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Restored Power", "restored_cavemain_power", "Restored power back to Quadrant 8 Cave");
        cyririxObjective.AddCyririxTask(cyririxTask);
        
        // Canyon
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>NAIC-29 Campsite</color></size>", "NAIC29_Canyon_Imported", "Quadrant 8 NAIC-29 Campsite");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Found Resource Station", "opened_canyon_resource_transfer", "Found resource transfer safe station");
        cyririxObjective.AddCyririxTask(cyririxTask);

        // CanyonCommTower
        cyririxObjective = new CyririxObjective("NAIC-29 Data Packet Retrieved\n<size=60%><color=orange>Laboratory</color></size>", "NAIC29_CanyonCommTower_Imported", "Laboratory");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("NAIC-29 Launch Code Hacked", "told_edna_naic29_data_packet_code", "Summoned LUCIE pod for escape");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Finished Blake's Mission", "CommTowerRebooted", "Linked Naic-29 Comm Arrays");
        cyririxObjective.AddCyririxTask(cyririxTask);

        // CyririxFacility
        cyririxObjective = new CyririxObjective("Headed Home\n<size=60%><color=orange>HEV-N Station</color></size>", "end_sleep_in_escape_pod", "HEV-N");
        cyririxObjectives.Add(cyririxObjective);
        cyririxTask = new CyririxTask("Reset Navigation Systems", "pulled_cyririx_facility_lever", "Turned on Navigation Systems for escape");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Transferred Oxygen", "statis_pod_tanks_full", "Added oxygen to escape pod");
        cyririxObjective.AddCyririxTask(cyririxTask);
        cyririxTask = new CyririxTask("Rebooted Systems", "mq_head_inserted", "Rebooted H.E.V.N. Systems");
        cyririxObjective.AddCyririxTask(cyririxTask);

        // CyriRix Locations
        CyririxLocation loc = null;
        // Each location takes a display name, the key set when it loads, and the scene name that
        // GetCurrentCyririxLocation compares with the active scene.
        loc = new CyririxLocation("Main Quarters", "loaded_Hibernation", "Hibernation");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 7", "loading_LandingSite", "LandingSite");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 7 Annex", "loaded_Storage2", "Storage2");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 7 Cave", "loaded_CaveSmall", "CaveSmall");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 7 Bioreserve", "loaded_Bioreserve1", "Bioreserve1");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 8", "loaded_Canyon", "Canyon");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 8 Storage", "loaded_Storage1", "Storage1");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 8 Cave", "loaded_CaveMain", "CaveMain");
        cyririxLocations.Add(loc);
        loc = new CyririxLocation("Quadrant 8 Laboratory", "loaded_Lab1", "Lab1");
        cyririxLocations.Add(loc);
        // Its scene name cannot equal a real scene name, so GetCurrentCyririxLocation never returns
        // this entry.
        loc = new CyririxLocation("Secret NAIC-29 Campsite", "entered_quadrant_8_camp_site", "---");
        cyririxLocations.Add(loc);
    }

    /// <summary>
    /// Expects an object tagged Player that carries a PlayerManager and a child at
    /// Neck/PlayerCamera. Every other cached player reference comes from that manager.
    /// </summary>
    public virtual void Initialize()
    {
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerAudio = playerManager.GetPlayerAudio();
        playerHelmet = playerManager.GetPlayerHelmet();
        menuUIHandler = playerManager.GetMenuUIHandler();
        playerImageEffects = playerManager.GetPlayerImageEffects();
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        playerCamera = (Camera)player.Find("Neck/PlayerCamera").GetComponent(typeof(Camera));
        playerProfile = playerManager.GetPlayerProfile();
        playerAttributes = playerManager.GetPlayerAttributes();
        mouseController = playerManager.GetMouseController();
        physicsFPSWalker = playerManager.GetPhysicsFPSWalker();
        sceneManagerHelper = playerManager.GetSceneManagerHelper();
        // The listener is initialized and given the helmet and this component, and only then added
        // to GameDataManager.
        taskPlayerDataKeyListener.Initialize();
        taskPlayerDataKeyListener.playerHelmet = playerManager.GetPlayerHelmet();
        taskPlayerDataKeyListener.gameTask = this;
        this.gameDataManager = GameDataManager.GetInstance();        
        this.gameDataManager.AddPlayerDataKeyListener(this.taskPlayerDataKeyListener);
        audioManager = AudioManager.GetInstance();

        // The HUD lookup comes last, and initialized is set only after all the steps above, so
        // Update does nothing until then.
        HUDInitialize();
        this.initialized = true;
    }

    /// <summary>
    /// Linear search of the up map for navIndex. It returns 0 if navIndex is outside 0–12; e.g.
    /// navIndex 7 gives 12.
    /// </summary>
    public virtual int GetUpNavIndex()
    {
        for (int i = 0; i < upKeyMap.Length; i++)
        {
            if (upKeyMap[i][0] == navIndex)
            {
                return upKeyMap[i][1];
            }
        }
        return 0;
    }

    /// <summary>
    /// For example, navIndex 12 gives 7, and a value outside 0–12 gives 0.
    /// </summary>
    public virtual int GetDownNavIndex()
    {
        for (int i = 0; i < downKeyMap.Length; i++)
        {
            if (downKeyMap[i][0] == navIndex)
            {
                return downKeyMap[i][1];
            }
        }
        return 0;
    }

    /// <summary>
    /// For example, navIndex 9 gives 2, and navIndex 6 gives 6.
    /// </summary>
    public virtual int GetLeftNavIndex()
    {
        for (int i = 0; i < leftKeyMap.Length; i++)
        {
            if (leftKeyMap[i][0] == navIndex)
            {
                return leftKeyMap[i][1];
            }
        }
        return 0;
    }

    /// <summary>
    /// Gives the same results as GetLeftNavIndex, since the two maps are identical.
    /// </summary>
    public virtual int GetRightNavIndex()
    {
        for (int i = 0; i < rightKeyMap.Length; i++)
        {
            if (rightKeyMap[i][0] == navIndex)
            {
                return rightKeyMap[i][1];
            }
        }
        return 0;
    }

    /// <summary>
    /// Seconds since the last poll of the data-packet key.
    /// </summary>
    private float dataPacketPDKCounter = 0.0f;
    public virtual void Update()
    {
        if (this.initialized)
        {
            if (!this.informedOFDataPackets)
            {
                // Polls about every 1.25 s. The counter is reset before this frame's delta is
                // added, so the next poll comes once it passes 1.25 again.
                if (dataPacketPDKCounter > 1.25f)
                {
                    dataPacketPDKCounter = 0;
                    this.informedOFDataPackets = gameDataManager.HasPlayerDataValue("informed_of_data_packets");
                }
                dataPacketPDKCounter += Time.deltaTime;
            }

            // Relies on SetHUDElements having found the clue and gradient. They are toggled only
            // when the state changes, so enabled is not rewritten every frame.
            if (playerManager.IsInvestigating() && this.informedOFDataPackets)
            {
                if (!currentPuzzleClue.enabled)
                {
                    currentPuzzleClue.enabled = true;
                    puzzleClueGradient.enabled = true;
                }
            }
            else if (currentPuzzleClue.enabled)
            {
                currentPuzzleClue.enabled = false;
                puzzleClueGradient.enabled = false;
            }
        }
    }

    /// <summary>
    /// Finds HUD parts by fixed child names under FocusPanel; the clue text and cursor are children
    /// of FocusSlotHoldPanel.
    /// </summary>
    public virtual void SetHUDElements()
    {
        focusPanel = (RectTransform)hudCanvas.Find("FocusPanel").GetComponent(typeof(RectTransform));

        puzzleClueGradient = (Image)focusPanel.Find("FocusSlotHoldPanel").GetComponent(typeof(Image));
        currentPuzzleClue = (TextMeshProUGUI)puzzleClueGradient.transform.Find("CurrentPuzzleClue").GetComponent(typeof(TextMeshProUGUI));
        // The clue colour and the cursor's anchored position are cached as they are at setup.
        currentPuzzleClueColor = currentPuzzleClue.color;
        currentPuzzleClueCursor = (Image)puzzleClueGradient.transform.Find("CurrentPuzzleClueCursor").GetComponent(typeof(Image));
        currentPuzzleClueCursorRectTransform = (RectTransform)currentPuzzleClueCursor.gameObject.GetComponent(typeof(RectTransform));
        currentPuzzleClueCursorDefaultPosition = currentPuzzleClueCursorRectTransform.anchoredPosition;

        focusSlotTargetRectTransform = (RectTransform)focusPanel.Find("FocusSlotTarget").GetComponent(typeof(RectTransform));
        // FocusSlotTargetOuter is looked up twice: once here for its RectTransform and once below
        // for its Image.
        focusSlotTargetBackgroundRectTransform = (RectTransform)focusPanel.Find("FocusSlotTargetOuter").GetComponent(typeof(RectTransform));

        focusSlotTarget = (Image)focusSlotTargetRectTransform.transform.GetComponent(typeof(Image));
        focusSlotTargetScale = focusSlotTargetRectTransform.localScale;
        focusSlotTargetOuter = (Image)focusPanel.Find("FocusSlotTargetOuter").GetComponent(typeof(Image));

        // Everything starts hidden with empty text; UpdateCyririxObjectivesSummary fills the text
        // later, and Update decides when it shows.
        focusSlotTarget.enabled = false;
        focusSlotTargetOuter.enabled = false;
        currentPuzzleClue.enabled = false;
        puzzleClueGradient.enabled = false;
        currentPuzzleClueCursor.enabled = false;
        currentPuzzleClue.text = "";
        // Uses the reticule source from Awake, so this method must run after Awake.
        if (focusSlotTargetOuterAudio.isPlaying) { focusSlotTargetOuterAudio.Stop(); }
    }

    /// <summary>
    /// Does nothing if no HUDCanvas exists, which leaves earlier HUD references as they were.
    /// </summary>
    public virtual void HUDInitialize()
    {
        if (GameObject.Find("HUDCanvas"))
        {
            hudCanvas = (Transform)GameObject.Find("HUDCanvas").GetComponent(typeof(Transform));
            SetHUDElements();
        }
    }

    /// <summary>
    /// Hides the focus slot target and its outer ring and stops the ring's loop sound.
    /// </summary>
    public virtual void HideProgressText()
    {
        if (focusSlotTarget) { focusSlotTarget.enabled = false; }
        if (focusSlotTargetOuter) { focusSlotTargetOuter.enabled = false; }
        if (focusSlotTargetOuterAudio && focusSlotTargetOuterAudio.isPlaying) { focusSlotTargetOuterAudio.Stop(); }
    }

    /// <summary>
    /// Hides the clue text, its gradient and cursor; Update shows them again while investigating.
    /// </summary>
    public virtual void HideCurrentPuzzleClue()
    {
        if (currentPuzzleClue) { currentPuzzleClue.enabled = false; }
        if (puzzleClueGradient) { puzzleClueGradient.enabled = false; }
        if (currentPuzzleClueCursor) { currentPuzzleClueCursor.enabled = false; }
    }

    /// <summary>
    /// Returns the first location whose scene name equals the active scene's name, or null for any
    /// scene not listed, such as Death.
    /// </summary>
    public virtual CyririxLocation GetCurrentCyririxLocation()
    {
        foreach (CyririxLocation hl in cyririxLocations)
        {
            if (hl.GetSceneName() == SceneManager.GetActiveScene().name)
            {
                return hl;
            }
        }
        return null;
    }

    /// <summary>
    /// Unsubscribing on these three scenes means later scene loads no longer reach this instance.
    /// </summary>
    public virtual void OnSceneLoaded(UnityEngine.SceneManagement.Scene loadedScene, LoadSceneMode mode)
    {
        if (loadedScene.name == "Death" ||
            loadedScene.name == "ExitGame" ||
            loadedScene.name == "EscapeLoadGame")
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        // Introduction keeps the subscription but is otherwise ignored.
        if (loadedScene.name != "Death" &&
           loadedScene.name != "ExitGame" &&
           loadedScene.name != "Introduction" &&
           loadedScene.name != "EscapeLoadGame")
        {
            // Same order as Start: lists first, then the one-time Initialize, then the summary.
            if (this.cyririxObjectives.Count == 0)
            {
                LoadObjectivesAndLocations();
            }
            if (GameDataManager.IsLevelPlayable() || loadedScene.name == "Dream")
            {
                // When play begins in a non-playable scene, Initialize runs here on the first
                // playable scene or Dream that loads.
                if (!this.initialized)
                {
                    this.Initialize();
                }
            }
            UpdateCyririxObjectivesSummary();
        }
    }

    public virtual void Main()
    {
    }
}
