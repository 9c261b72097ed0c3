/*
 * Runs an in-world computer terminal: a text screen whose menu comes from JSON, is navigated with
 * player input and shows live game data. The screen moves between the Waiting, PinEntry, Menu and
 * SubMenu states. Activate advances it, Update reads navigation and selection, and every redraw
 * goes through RefreshScreen and GetScreenText. GetScreenText rebuilds the menu items from
 * jsonData on each Menu draw and, in SubMenu, runs ReplaceTokens on the chosen item, whose first
 * token decides the text and side effects. LogOut undoes focus, media and UI and returns to
 * Waiting, while isLoggingOut keeps Activate and Update from acting partway through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Rewired;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class ComputerInterface : MonoBehaviour
{
    public TextMeshPro ScreenText;
    public Transform LabComputerRenderTexture;
    public AudioClip NavigationSound;
    public AudioClip SelectionSound;
    public AudioClip[] KeyboardSounds;
    public AudioClip MailSound;
    public AudioClip UnlockedSound;
    public bool RequireSecurityCheck;
    /// <summary>
    /// ReplaceTokens plays only Audio[0], for items with an AUDIO token.
    /// </summary>
    public AudioClip[] Audio;
    public SlideshowVideo MoviePlayback;
    public MysteryShip LucieMysteryShip;
    [Tooltip("Set a PDK only once on exit")]
    public string OnExitPDK;
    public string TerminalDescription = "Work Terminal";
    /// <summary>
    /// The base name of two player data keys: the name plus "_count" holds how many granted dongle
    /// checks have run, and the bare name is set true once that count reaches
    /// RequiresDongleMinMessageCount.
    /// </summary>
    public string RequiresDongleMinMessagePlayerDataKeyName;
    public int RequiresDongleMinMessageCount;
    /// <summary>
    /// Used as the JSON key instead of the terminal's own name while the player's helmet is off the
    /// network; GetScreenText switches back once the helmet connects.
    /// </summary>
    public string BrokenJSONName;
    /// <summary>
    /// While this is set and the player has no value for the key, the screen shows only a network
    /// error, and input just logs out.
    /// </summary>
    public string NetworkPDK;
    /// <summary>
    /// When set, Activate refuses to start, playing the navigation sound instead, until the player
    /// has a value for this key.
    /// </summary>
    public string BiometricUnlock;
    /// <summary>
    /// Makes the Waiting screen show the text captured in Awake instead of TerminalDescription;
    /// ResetInitialScreenText turns it off.
    /// </summary>
    public bool UseInitialScreenText;
    public TerminalType ComputerTerminalType = TerminalType.WallTerminal;
    [Tooltip("Name of the dossier plane object in the hierarchy to reference.  This should be unique per terminal.")]
    public string DossierPlaneName;
    /// <summary>
    /// A non-empty value makes the terminal require a PIN; WaitHandlePinEntry can overwrite it with
    /// a child PinEntry's PassCode.
    /// </summary>
    public string SecurityPin;

    private string openParentheses = "(";

    private Player replayer;
    private Transform _transform;
    private PlayerManager playerManager;
    private PlayerInventory playerInventory;
    private PlayerInteractiveRobot playerInteractiveRobot;
    private PlayerVocalAudio playerVocalAudio;
    private PlayerUI playerUI;
    private AudioSource playbackAudio;
    private AudioSource computerAudio;
    private GameDataManager gameDataManager;
    private JSONNode jsonData;
    private JSONNode jsonPlaybackAudio;
    private GameTask gameTask;

    /// <summary>
    /// These four news arrays are static, so they are shared by every terminal: whichever instance
    /// loads the news file fills them for all, while each instance keeps its own read positions.
    /// </summary>
    [NonSerialized]
    private static NewsData[] sebastianNewsData;

    [NonSerialized]
    private static NewsData[] ednaNewsData;

    [NonSerialized]
    private static NewsData[] gemmaNewsData;

    [NonSerialized]
    private static NewsData[] nasrNewsData;

    /// <summary>
    /// The item opened in SubMenu; GetScreenText clears it on each Menu draw and sets it from
    /// mainMenuIndex on each SubMenu draw.
    /// </summary>
    private CIMenuItem selectedMenuItem;
    private CIMenuItem previousMenuItem;
    private PowerConsumer powerConsumer;
    private PlayerHelmet playerHelmet;
    private PlayerAttributes playerAttributes;
    private PlayerDatagraph playerDatagraph;
    private PlayerHistory playerHistory;
    private PlayerCamera playerCamera;
    private Transform playerCameraTransform;
    private PlayerProfile playerProfile;
    private EscapeMenu escapeMenu;
    private RoboticVoice roboticVoice;
    private InventoryItem inventoryItem;
    private GameStats gameStats;
    private ImageMeter statusBarImageMeter;
    private TextMeshProUGUI messageQueueCount;
    /// <summary>
    /// True while NetworkPDK blocks the terminal; Update then handles only Interact, as a log-out.
    /// </summary>
    private bool hasNetworkPDK;
    private PinEntry pinEntry;
    /// <summary>
    /// Set when the object name contains "tablet" in any case, so a name containing
    /// "settingstablet" sets this flag as well.
    /// </summary>
    private bool isTablet;
    private bool isBriefingRoomMonitor;
    private RawImage newsRawImage;
    private MeshRenderer dossierPlaneRenderer;
    private Material gemmaDossierMat;
    private Material nasrDossierMat;
    private Material ednaDossierMat;
    private Material sebDossierMat;
    private Material nataliyaDossierMat;
    private Material leifDossierMat;
    private Renderer tabletImage1;
    private Renderer tabletImage2;
    private Renderer tabletImage3;
    private Renderer tabletImage4;
    private Renderer tabletImage5;
    private Renderer tabletImage6;
    private bool showingTabletImage;
    private bool isSettingsTablet;
    private bool requiresEncryptionDongle;
    private GameTime gameTime;
    private CyririxFacility cyririxFacility;
    private OutdoorTemperature outdoorTemperature;
    private ResourceManager resourceManager;
    private InteractiveRobotPlayerDataKeyHandler interactiveBotKeyHandler;
    private string initialScreenText;
    private BlinkingLightGroup noticeBlinkingLight;
    /// <summary>
    /// The key into the options JSON; it defaults to the transform's base name and can be swapped
    /// for BrokenJSONName.
    /// </summary>
    private string jsonName;
    private JSONManager jsonManager;
    private bool hasPlayerManager;
    private Camera gameCamera;
    private ComputerVideoPlaybackHandler computerVideoPlaybackHandler;
    /// <summary>
    /// Maps an audio clip name, without extension, to its speaker and subtitle.
    /// </summary>
    private Dictionary<string, PlaybackAudioSubtitle> playbackAudioJSON = new Dictionary<string, PlaybackAudioSubtitle>();
    private ComputerInterfaceJSON computerInterfaceJSON = new ComputerInterfaceJSON();
    /// <summary>
    /// The current screen; it stays Waiting until Activate runs.
    /// </summary>
    private ScreenState screenState = ScreenState.Waiting;
    private ScreenState lastScreenState = ScreenState.Waiting;
    /// <summary>
    /// Time of the last UpdateScreenState call; SubMenu waits 0.1 s after it before a key can send
    /// it back to Menu.
    /// </summary>
    private float lastMenuStateChange;
    /// <summary>
    /// Time of the last move away from Menu or Waiting; selections within 0.5 s of it are ignored,
    /// so the press that opened a screen does not also act inside it.
    /// </summary>
    private float lastMainMenuTime;
    private Person person;
    /// <summary>
    /// An eight-slot buffer reused by GetCurrentUIActions; every caller gets the same array back.
    /// </summary>
    private UIAction[] uiActions = new UIAction[] {UIAction.None, UIAction.None, UIAction.None, UIAction.None, UIAction.None, UIAction.None, UIAction.None, UIAction.None};
    private float lastHandledUIAction;
    /// <summary>
    /// Set for the 2 s an error message stays up; Activate returns early during that time.
    /// </summary>
    private bool isWaitingToResetScreen;
    private RaycastHit[] personHits = new RaycastHit[8];
    private int requiresDongleMessagesRead;
    /// <summary>
    /// Read positions into the shared news arrays; each news draw advances one of them.
    /// </summary>
    private int sebastianNewsIndex;
    private int gemmaNewsIndex;
    private int nasrNewsIndex;
    private int ednaNewsIndex;
    /// <summary>
    /// Set before LogOut starts and cleared at its end, so Update, Activate and the distance check
    /// skip their work while it runs and no second log-out can start.
    /// </summary>
    private bool isLoggingOut;
    private string sebastianNews;
    private string ednaNews;
    private string gemmaNews;
    private string nasrNews;
    private float lastMotivationalMessage;
    /// <summary>
    /// Whether the PIN has been passed; Activate resets it from the pin entry each time.
    /// </summary>
    private bool unlocked;

    /// <summary>
    /// One of these is picked at random for the person info screen, at most once every 25 s.
    /// </summary>
    private string[] motivationalMessages = new string[] {
        "Remember to smile because you're doing great work!",
        "You are most efficient!",
        "Work happy today because you deserve it!",
        "Sleep peacefully later knowing that you've done your best.",
        "Your efforts will bring life to so many!"
    };

    private Transform remoteCameraTransform;
    private Camera remoteCamera;
    private Renderer remoteCameraRenderer;
    /// <summary>
    /// Rebuilt from jsonData on each Menu draw; mainMenuIndex points into it.
    /// </summary>
    private List<CIMenuItem> menuItems = new List<CIMenuItem>();
    private List<string> responses = new List<string>();
    private string[] pinOptions = new string[4];
    private bool checkingPlayerDistance;
    private float distanceCounter;
    private bool lockInput;
    /// <summary>
    /// Seconds a navigation direction has been held; after 0.15 s one more step fires and the timer
    /// restarts.
    /// </summary>
    private float navDownCounter;
    private float navUpCounter;
    /// <summary>
    /// True when the active scene is Introduction; the facing checks then pass and the HUD is left
    /// alone.
    /// </summary>
    private bool isOptionsTabletInMainMenu;
    private float secondCounter;
    private AudioClip logAudioFile;
    private string logAudioSubtitleText;
    /// <summary>
    /// Its Count sets the range over which itemIndex wraps for audio items in SubMenu.
    /// </summary>
    private List<GeoTagAudio> geoTags = new List<GeoTagAudio>();
    private bool pinInitialized;
    /// <summary>
    /// The cursor in the open SubMenu; for settings, 0 to n-1 are the options and n is Exit.
    /// </summary>
    private int itemIndex;
    /// <summary>
    /// The cursor in the main menu list.
    /// </summary>
    private int mainMenuIndex;
    
    public virtual TerminalType GetTerminalType()
    {
        return ComputerTerminalType;
    }
    
    /// <summary>
    /// Finds optional scene objects by name; each reference stays null when its object is absent,
    /// so the status and temperature tokens need those objects in the scene.
    /// </summary>
    public virtual void Initialize()
    {
        _transform = transform;
        
        if (GameObject.Find("CyririxFacility"))
            cyririxFacility = (CyririxFacility) GameObject.Find("CyririxFacility").GetComponent(typeof(CyririxFacility));
        
        if (GameObject.Find("TimeOfDay"))
            outdoorTemperature = (OutdoorTemperature) GameObject.Find("TimeOfDay").GetComponent(typeof(OutdoorTemperature));
    }
    
    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // Death and ExitGame unhook the handler; any other scene rebinds input, player references
        // and scene objects.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame")
            SceneManager.sceneLoaded -= OnSceneLoaded;
        
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame")
        {
            replayer = ReInput.players.GetPlayer(0);
            isOptionsTabletInMainMenu = SceneManager.GetActiveScene().name == "Introduction";
            FindPlayerManager();
            Initialize();
        }
    }

    public virtual void Awake()
    {
        gameDataManager = GameDataManager.GetInstance();
        gameTime = (GameTime) gameDataManager.transform.GetComponent(typeof(GameTime));
        _transform = transform;
        // These flags are lower-case substring tests, so a name such as "SettingsTablet_01" sets
        // both isTablet and isSettingsTablet.
        isTablet = _transform.name.ToLower().Contains("tablet");
        isBriefingRoomMonitor = _transform.name.ToLower().Contains("briefingroom");
        isSettingsTablet = _transform.name.ToLower().Contains("settingstablet");
        gameTask = (GameTask) gameDataManager.GetTransform().GetComponent(typeof(GameTask));
        replayer = ReInput.players.GetPlayer(0);
        jsonName = TransformUtil.GetBaseName(_transform.name);

        Transform imageTransform = _transform.Find("UI/Canvas/RawImage");

        if (imageTransform)
        {
            newsRawImage = (RawImage) imageTransform.GetComponent(typeof(RawImage));
            newsRawImage.enabled = false;
        }

        // Dossier support is set up only when a plane name is given; GameObject.Find must then
        // find that object or Awake throws. The materials load from Resources/DossierMaterials.
        if (!string.IsNullOrEmpty(DossierPlaneName))
        {
            dossierPlaneRenderer = (MeshRenderer) GameObject.Find(DossierPlaneName).GetComponent(typeof(MeshRenderer));
            dossierPlaneRenderer.enabled = false;
            gemmaDossierMat = Resources.Load("DossierMaterials/GemmaDossier") as Material;
            nasrDossierMat = Resources.Load("DossierMaterials/NasrDossier") as Material;
            ednaDossierMat = Resources.Load("DossierMaterials/EdnaDossier") as Material;
            sebDossierMat = Resources.Load("DossierMaterials/SebastianDossier") as Material;
            nataliyaDossierMat = Resources.Load("DossierMaterials/NataliyaDossier") as Material;
            leifDossierMat = Resources.Load("DossierMaterials/LeifDossier") as Material;
        }

        inventoryItem = (InventoryItem) _transform.GetComponent(typeof(InventoryItem));

        AudioManager audioManager = AudioManager.GetInstance();

        //Setup audio sources
        computerAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_computer");
        computerAudio.priority = 10;
        // Two sources: computerAudio for interface sounds, and playbackAudio at half volume for
        // recordings. In Unity a lower priority number is more important, so recordings (9) win
        // over interface sounds (10).
        playbackAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_playback_audio");
        playbackAudio.volume = 0.5f;
        playbackAudio.priority = 9;

        Initialize();

        GameObject personPosGo = new GameObject
        {
            name = _transform.name + " Person Position"
        };

        powerConsumer = (PowerConsumer) _transform.GetComponent(typeof(PowerConsumer));
        // The listener is pointed at this terminal before it is registered, so JSON events reach
        // LoadFromJSON.
        computerInterfaceJSON.computerInterface = this;
        jsonManager = (JSONManager) GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
        jsonManager.AddJSONListener(computerInterfaceJSON);
        statusBarImageMeter = (ImageMeter) _transform.GetComponentInChildren(typeof(ImageMeter));
        Transform mqct = _transform.Find("UI/Canvas/MessageQueueCount");
        
        if (mqct)
            messageQueueCount = (TextMeshProUGUI) mqct.GetComponent(typeof(TextMeshProUGUI));

        // Removed again in OnDestroy; the handler also removes itself once Death or ExitGame
        // loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
        
        if (ScreenText)
            initialScreenText = ScreenText.text;

        noticeBlinkingLight = (BlinkingLightGroup) _transform.GetComponentInChildren(typeof(BlinkingLightGroup));

        // May not find the player yet; OnSceneLoaded tries again.
        FindPlayerManager();
    }

    public virtual void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        jsonManager.RemoveJSONListener(computerInterfaceJSON);
    }

    public virtual Transform GetTransform()
    {
        return _transform;
    }

    public virtual InventoryItem GetInventoryItem()
    {
        return inventoryItem;
    }

    /// <summary>
    /// Binds all player-side references together when an object tagged Player exists, and records
    /// success in hasPlayerManager. The JSON key is chosen here, then the options file is resent so
    /// LoadFromJSON reloads jsonData under that key.
    /// </summary>
    public virtual void FindPlayerManager()
    {
        if (GameObject.FindWithTag("Player"))
        {
            Transform playerTransform = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
            playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));
            playerInventory = playerManager.GetPlayerInventory();
            playerAttributes = playerManager.GetPlayerAttributes();
            playerHistory = playerManager.GetPlayerHistory();
            playerProfile = playerManager.GetPlayerProfile();
            playerDatagraph = playerManager.GetPlayerDatagraph();
            playerUI = playerManager.GetPlayerUI();
            playerInteractiveRobot = playerManager.GetPlayerInteractiveRobot();
            escapeMenu = playerManager.GetEscapeMenu();
            playerVocalAudio = playerManager.GetPlayerVocalAudio();
            // The player must have a Neck/PlayerCamera child.
            playerCameraTransform = playerTransform.Find("Neck/PlayerCamera").transform;
            gameCamera = (Camera) playerCameraTransform.GetComponent(typeof(Camera));
            playerCamera = playerManager.GetPlayerCamera();
            playerHelmet = playerManager.GetPlayerHelmet();

            if (!string.IsNullOrEmpty(BrokenJSONName) && !playerHelmet.IsConnectedToNetwork())
            {
                jsonName = BrokenJSONName;
                jsonManager.ResendJSONListenerEvents(JSONFilename.ComputerInterfaceOptions);
            }
            else
            {
                jsonName = TransformUtil.GetBaseName(_transform.name);
                jsonManager.ResendJSONListenerEvents(JSONFilename.ComputerInterfaceOptions);
            }

            // An object tagged PlayerDataManager must exist and carry these three components.
            GameObject gameDataObject = GameObject.FindWithTag("PlayerDataManager");
            roboticVoice = (RoboticVoice) gameDataObject.GetComponent(typeof(RoboticVoice));
            resourceManager = (ResourceManager) gameDataObject.GetComponent(typeof(ResourceManager));
            gameStats = (GameStats) gameDataObject.GetComponent(typeof(GameStats));

            hasPlayerManager = true;
        }
    }

    /// <summary>
    /// Builds a fallback subtitle record under the requested name, with a fixed error line.
    /// </summary>
    public virtual PlaybackAudioSubtitle GetPlaybackAudioError(string name)
    {
        PlaybackAudioSubtitle pas = new PlaybackAudioSubtitle();
        pas.name = name;
        pas.subtitle = "Error: Unable to play recording.";
        return pas;
    }

    public virtual void ResetJSON()
    {
        playbackAudioJSON.Clear();
    }

    /// <summary>
    /// Walks character_dialog four levels deep: character, dialog group, inner key, then a list of
    /// nodes that each hold audio and dialog. For each clip name the first entry wins. An
    /// "EN_Placeholder" entry goes in first through Dictionary.Add, which throws on a key that
    /// already exists, so ResetJSON must clear the dictionary between loads.
    /// </summary>
    public virtual void LoadFromJSONPlaybackAudio(JSONNode jsonNode)
    {
        PlaybackAudioSubtitle pas = new PlaybackAudioSubtitle();
        pas.name = "Error";
        pas.subtitle = "Unable to play recording.";
        playbackAudioJSON.Add("EN_Placeholder", pas);
        JSONNode characterDialog = jsonNode["character_dialog"];

        if (characterDialog != null)
        {
            foreach (KeyValuePair<string, JSONNode> character in characterDialog)
            {
                foreach (KeyValuePair<string, JSONNode> dialog in character.Value)
                {
                    foreach (KeyValuePair<string, JSONNode> pair in dialog.Value)
                    {
                        foreach (JSONNode dialogNode in pair.Value)
                        {
                            string audio = dialogNode["audio"].Value;
                            string subtitle = dialogNode["dialog"].Value;
                            // Strips the extension at the first dot, so "line_01.ogg" becomes
                            // "line_01"; a dot at index 0 is left in place.
                            if (audio.IndexOf(".") > 0)
                                audio = audio.Substring(0, audio.IndexOf("."));

                            if (!string.IsNullOrEmpty(audio) && audio != string.Empty)
                            {
                                PlaybackAudioSubtitle playbackAudio = new PlaybackAudioSubtitle();
                                // The speaker stored is the character key, not any field inside
                                // the dialog node.
                                playbackAudio.name = character.Key;
                                playbackAudio.subtitle = subtitle;

                                if (!playbackAudioJSON.ContainsKey(audio))
                                    playbackAudioJSON.Add(audio, playbackAudio);
                            }
                            else
                                Debug.LogWarning("ComputerInterface: missing audio value for dialog subtitle " + subtitle);
                        }
                    }
                }
            }
        }
    }

    public virtual void OnCollisionEnter(Collision col)
    {
        // Passes collisions with the terminal on to the pin entry's health component, when there
        // is one.
        if (pinEntry && pinEntry.GetHealth())
            pinEntry.GetHealth().OnCollisionEnter(col);
    }

    public virtual void LoadFromJSON(JSONNode jsonNode)
    {
        // Selects this terminal's section by jsonName; a missing section stops loading with a
        // UnityException.
        jsonData = jsonNode[jsonName];
        
        if (jsonData == null)
            throw new UnityException("Missing jsonData for " + jsonName);
        
        try
        {
            // The loop body is empty: enumerating menu_items is the whole check, and any exception
            // it raises is rethrown as a UnityException that names the terminal.
            foreach (JSONNode menuItem in jsonData["menu_items"]) {}
        }
        catch (Exception e)
        {
            throw new UnityException("Missing jsonData for " + jsonName + ": " + e);
        }
    }
    
    public virtual void LoadFromJSONNews(JSONNode jsonNode)
    {
        JSONNode newData = jsonNode;
        // Each feed's list comes from its own key; a key the file lacks gives an empty list.
        sebastianNewsData = GetNewsData(newData, "sebastian_news");
        gemmaNewsData = GetNewsData(newData, "gemma_news");
        ednaNewsData = GetNewsData(newData, "edna_news");
        nasrNewsData = GetNewsData(newData, "nasr_news");
    }

    public virtual void Start()
    {
        // ci must be set before MoviePlayback can call the handler back at the end of a video.
        computerVideoPlaybackHandler = new ComputerVideoPlaybackHandler();
        computerVideoPlaybackHandler.ci = this;
        TextManager tm = (TextManager) gameDataManager.transform.GetComponent(typeof(TextManager));
        ScreenText.font = tm.GetCurrentTextFont();

        if (statusBarImageMeter)
        {
            statusBarImageMeter.Hide();
            statusBarImageMeter.IgnoreRandomization = true;
        }
        
        if (messageQueueCount)
            messageQueueCount.enabled = false;
        
        if (LabComputerRenderTexture)
            LabComputerRenderTexture.gameObject.SetActive(false);
        
        // Restores the dongle read count from player data, starting from 0.
        requiresDongleMessagesRead = gameDataManager.GetPlayerData(RequiresDongleMinMessagePlayerDataKeyName + "_count", 0);
        
        if (_transform.Find("PersonalEncryptionAttachment") != null)
            requiresEncryptionDongle = true;
        
        // Blocked when NetworkPDK is set and the player has no value for it; GetScreenText checks
        // this again on every draw.
        if (!string.IsNullOrEmpty(NetworkPDK) && !gameDataManager.HasPlayerDataValue(NetworkPDK))
            hasNetworkPDK = true;
        
        isOptionsTabletInMainMenu = SceneManager.GetActiveScene().name == "Introduction";

        if (newsRawImage)
            newsRawImage.enabled = false;

        // Draws the first screen before the PIN coroutine runs.
        RefreshScreen();
        StartCoroutine(WaitHandlePinEntry());
    }

    /// <summary>
    /// Waits 0.1 s, then looks for a PinEntry child. If that entry is already taking input, its
    /// PassCode becomes SecurityPin and its input is switched off until the PIN screen turns it
    /// back on.
    /// </summary>
    public virtual IEnumerator WaitHandlePinEntry()
    {
        yield return new WaitForSeconds(0.1f);
        pinEntry = (PinEntry) _transform.GetComponentInChildren(typeof(PinEntry));

        if (pinEntry && pinEntry.IsEnabledForInput())
        {
            SecurityPin = pinEntry.PassCode;
            pinEntry.EnableForInput(false);
        }
    }

    /// <summary>
    /// Waits 0.1 s, then caches six child renderers by name and hides them; each child must exist,
    /// or Find returns null and GetComponent fails.
    /// </summary>
    public virtual IEnumerator PostCulleeInitialize()
    {
        yield return new WaitForSeconds(0.1f);

        if (!tabletImage1)
            tabletImage1 = (Renderer) _transform.Find("TabletImage1").GetComponent(typeof(Renderer));

        if (!tabletImage2)
            tabletImage2 = (Renderer) _transform.Find("TabletImage2").GetComponent(typeof(Renderer));

        if (!tabletImage3)
            tabletImage3 = (Renderer) _transform.Find("TabletImage3").GetComponent(typeof(Renderer));

        if (!tabletImage4)
            tabletImage4 = (Renderer) _transform.Find("TabletImage4").GetComponent(typeof(Renderer));

        if (!tabletImage5)
            tabletImage5 = (Renderer) _transform.Find("TabletImage5").GetComponent(typeof(Renderer));

        if (!tabletImage6)
            tabletImage6 = (Renderer) _transform.Find("TabletImage6DoN").GetComponent(typeof(Renderer));

        _disableTabletImages();
    }

    /// <summary>
    /// Makes one NewsData per element of the array under jsonKey, in file order.
    /// </summary>
    public virtual NewsData[] GetNewsData(JSONNode jsonData, string jsonKey)
    {
        List<NewsData> newsData = new List<NewsData>();

        foreach (JSONNode data in jsonData[jsonKey])
        {
            NewsData nd = new NewsData(data["title"], data["snippet"], data["image"]);
            newsData.Add(nd);
        }

        return newsData.ToArray();
    }

    /// <summary>
    /// Hides all tablet images and the dossier plane; runs whenever the screen enters Menu.
    /// </summary>
    private void _disableTabletImages()
    {
        if (tabletImage1)
            tabletImage1.enabled = false;

        if (tabletImage2)
            tabletImage2.enabled = false;

        if (tabletImage3)
            tabletImage3.enabled = false;

        if (tabletImage4)
            tabletImage4.enabled = false;

        if (tabletImage5)
            tabletImage5.enabled = false;

        if (tabletImage6)
            tabletImage6.enabled = false;

        showingTabletImage = false;
        if (dossierPlaneRenderer)
            dossierPlaneRenderer.enabled = false;
    }


    /// <summary>
    /// Hides tablet images on entering Menu, stamps lastMenuStateChange and keeps the previous
    /// state. It does not redraw, so callers call RefreshScreen themselves.
    /// </summary>
    public virtual void UpdateScreenState(ScreenState ss)
    {
        if (ss == ScreenState.Menu)
            _disableTabletImages();

        lastMenuStateChange = Time.time;
        lastScreenState = screenState;
        screenState = ss;
    }

    public virtual bool DidScreenStateChange()
    {
        return lastScreenState == screenState;
    }

    /// <summary>
    /// Stops PIN input, opens the Menu and redraws at once, but sets unlocked only after 0.1 s, so
    /// until then any code reading unlocked still sees the terminal as locked.
    /// </summary>
    public virtual void UnlockPin()
    {
        if (pinEntry && pinEntry.IsEnabledForInput())
            pinEntry.EnableForInput(false);

        UpdateScreenState(ScreenState.Menu);
        RefreshScreen();
        StartCoroutine(WaitUnlockMenu());
    }

    public virtual IEnumerator WaitUnlockMenu()
    {
        yield return new WaitForSeconds(0.1f);
        unlocked = true;
    }

    /// <summary>
    /// Runs on interaction, through a chain of early exits. It stops while logging out, while the
    /// player camera is moving, while a pin entry is active or its log-out delay has not passed,
    /// when a required biometric key is missing, and while an error message waits to clear.
    /// Otherwise it scans for the player's Person and focuses the camera. It then moves Waiting to
    /// Menu or Menu to SubMenu, or shows PIN entry when the terminal is locked.
    /// </summary>
    public virtual IEnumerator Activate()
    {
        if (isLoggingOut)
        {
            Debug.Log("ComputerInterface: not activating, still logging out...");
            yield break;
        }
        
        Debug.Log("ComputerInterface: starting activate...");

        if (!AllowInputActivate())
            yield break;

        Debug.Log("ComputerInterface: checking against pin entry " + pinEntry);

        if (pinEntry)
        {
            Debug.Log("ComputerInterface: activate with pin entry - active? " + pinEntry.IsActive() + ", log out time pass =" + pinEntry.DidLogOutTimePass());
            // A pin entry that is still active, or still in its log-out delay, means the last
            // session has not fully closed.
            if (pinEntry.IsActive() || !pinEntry.DidLogOutTimePass()) 
                yield break;
        }

        if (!string.IsNullOrEmpty(BiometricUnlock))
        {
            Debug.Log("ComputerInterface: checking against BiometricUnlock [" + BiometricUnlock + "]");
            if (!gameDataManager.HasPlayerDataValue(BiometricUnlock))
            {
                computerAudio.clip = NavigationSound;
                computerAudio.Play();
                yield break;
            }
        }

        Debug.Log("ComputerInterface: player ui hiding from view...");
        
        if (playerUI)
            playerUI.HideFromView();
        
        Debug.Log("ComputerInterface: checking if pin entry is unlocked...");
        
        if (pinEntry)
        {
            // With a pin entry, unlocked mirrors that entry's state on each activation; without
            // one, activation sets it true.
            unlocked = pinEntry.IsUnlocked();
            
            if (unlocked)
                pinEntry.EnableForInput(false);
        }
        else
            unlocked = true;

        Debug.Log("ComputerInterface: checking if waiting to reset screen " + isWaitingToResetScreen);

        if (isWaitingToResetScreen)
            yield break;

        // Non-tablets scan with GetPerson; tablets keep whatever person was set through SetPerson.
        if (!IsOtherTablet())
            person = GetPerson();

        ScreenText.enabled = true;

        if (!person)
        {
            ScreenText.text = "<color=orange>Unable to scan your person. Please position yourself closer.</color>";
            // WaitToResetScreen restores the screen after 2 s; the flag keeps coroutines from
            // stacking.
            if (!isWaitingToResetScreen)
                yield return StartCoroutine(WaitToResetScreen());
        }
        else
        {
            if (playerUI)
                playerUI.SetComputerInterfaceExamineListener(this);

            if (!IsOtherTablet() && playerManager)
            {
                if (!playerManager.IsShowingExamineCamera()
                && !playerManager.IsFocussedOnTerminal())
                {
                    // Waits out any camera move already under way before starting a new focus.
                    while (playerManager.IsBusyFocussingOnTerminal())
                        yield return null;

                    yield return StartCoroutine(playerManager.FocusOnTerminal(_transform, inventoryItem));
                }
            }

            if (RequiresSecurityPin())
            {
                if (!unlocked)
                {
                    SetForPinEntry();
                }
                else
                {
                    // The pre-change step resets itemIndex and stamps lastMainMenuTime only when
                    // leaving Menu or Waiting; the post-change step plays the selection sound and
                    // redraws.
                    HandlePreMenuStateChange();

                    // Activation is the only way out of Waiting; from Menu it opens the
                    // highlighted item, and from SubMenu or PinEntry it leaves the state as it is.
                    if (screenState == ScreenState.Waiting)
                        UpdateScreenState(ScreenState.Menu);
                    else if (screenState == ScreenState.Menu)
                        UpdateScreenState(ScreenState.SubMenu);

                    HandlePostMenuStateChange();
                }
            }
            else
            {
                HandlePreMenuStateChange();

                if (screenState == ScreenState.Waiting)
                    UpdateScreenState(ScreenState.Menu);
                else if (screenState == ScreenState.Menu)
                    UpdateScreenState(ScreenState.SubMenu);

                HandlePostMenuStateChange();

                // Stops the notice light for good on first use without a PIN; the PIN path leaves
                // the light alone.
                if (noticeBlinkingLight)
                {
                    noticeBlinkingLight.StopBlinking();
                    noticeBlinkingLight.DisableBlinking = true;
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Turns the pin entry on only if it was off, so repeated calls do not register this terminal
    /// again, then shows the PIN screen.
    /// </summary>
    public virtual void SetForPinEntry()
    {
        if (pinEntry && !pinEntry.IsEnabledForInput())
        {
            pinEntry.EnableForInput(true);
            pinEntry.SetActiveForInput(this);
        }

        UpdateScreenState(ScreenState.PinEntry);
        RefreshScreen();
    }

    public virtual void HandlePostMenuStateChange()
    {
        computerAudio.clip = SelectionSound;
        computerAudio.Play();
        RefreshScreen();
    }

    public virtual void HandlePreMenuStateChange()
    {
        if (screenState == ScreenState.Menu || screenState == ScreenState.Waiting)
        {
            itemIndex = 0;
            lastMainMenuTime = Time.time;
        }
    }

    /// <summary>
    /// The player counts as facing when the angle between the camera's forward and the direction to
    /// the terminal is at most 0.75 of the camera's field of view; a 60 degree view gives 45
    /// degrees. The options tablet in the Introduction scene always counts as faced.
    /// </summary>
    public virtual bool IsPlayerFacingTerminal()
    {
        if (isOptionsTabletInMainMenu)
            return true;

        var angle = Vector3.Angle(_transform.position - playerCameraTransform.position, playerCameraTransform.forward);
        bool isFacingTerminal = angle <= gameCamera.fieldOfView * 0.75f;

        return isFacingTerminal;
    }

    public virtual bool IsOtherTablet()
    {
        return isTablet;
    }

    public virtual bool IsBriefingRoomMonitor()
    {
        return isBriefingRoomMonitor;
    }

    /// <summary>
    /// A terminal with no pin entry counts as unlocked.
    /// </summary>
    public virtual bool IsUnlocked()
    {
        return pinEntry == null || pinEntry.IsUnlocked();
    }

    public virtual bool HasPlayerManager()
    {
        return playerManager != null;
    }

    /// <summary>
    /// Joins the elements with no separator: ["a","b"] gives "ab".
    /// </summary>
    public virtual string ConvertStringArrayToString(string[] array)
    {
        // Concatenate all the elements into a StringBuilder.
        System.Text.StringBuilder builder = new System.Text.StringBuilder();

        foreach (string value in array)
            builder.Append(value);

        return builder.ToString();
    }

    public virtual void PickedUp()
    {
    }

    public virtual UIAction GetCurrentActivableUIAction()
    {
        return UIAction.Interact;
    }

    /// <summary>
    /// Slot 0 holds the primary action. PinEntry offers Interact and Inventory. For inventory items
    /// and BirthdayTablet objects, a tablet under the examine camera for this very object offers
    /// Interact, Inventory and Drop, and a tablet not being examined offers Examine; other such
    /// objects leave every slot None. Everything else offers Interact.
    /// </summary>
    public virtual UIAction[] GetCurrentUIActions()
    {
        for (int i = 0; i < uiActions.Length; i++)
            uiActions[i] = UIAction.None;

        if (screenState == ScreenState.PinEntry)
        {
            uiActions[0] = UIAction.Interact;
            uiActions[1] = UIAction.Inventory;
        }
        else if (inventoryItem || _transform.name.StartsWith("BirthdayTablet"))
        {
            if (IsOtherTablet())
            {
                if (playerManager.IsShowingExamineCamera())
                {
                    if (playerManager.CompareExamineObject(_transform))
                    {
                        uiActions[0] = UIAction.Interact;
                        uiActions[1] = UIAction.Inventory;
                        uiActions[2] = UIAction.Drop;
                    }
                }
                else
                    uiActions[0] = UIAction.Examine;
            }
        }
        else
            uiActions[0] = UIAction.Interact;

        return uiActions;
    }

    /// <summary>
    /// Puts a tablet back on a blank Waiting screen and rebinds scene and player references, then
    /// clears the error-wait flag.
    /// </summary>
    public virtual void ResetTabletFromInventory()
    {
        mainMenuIndex = 0;
        itemIndex = 0;
        UpdateScreenState(ScreenState.Waiting);
        RefreshScreen();
        Initialize();
        FindPlayerManager();
        isWaitingToResetScreen = false;
    }

    /// <summary>
    /// Holds the flag for the 2 s an error shows, then redraws, unless PIN entry has taken over in
    /// the meantime.
    /// </summary>
    public virtual IEnumerator WaitToResetScreen()
    {
        isWaitingToResetScreen = true;
        yield return new WaitForSeconds(2f);
        if (screenState != ScreenState.PinEntry)
            RefreshScreen();
        isWaitingToResetScreen = false;
    }

    /// <summary>
    /// Looks up the Person on the player once and caches it; the result stays null while there is
    /// no player manager.
    /// </summary>
    public virtual Person GetPerson()
    {
        if (!person && playerManager)
            person = (Person) playerManager.GetTransform().GetComponent(typeof(Person));

        return person;
    }

    /// <summary>
    /// Counts whole minutes by taking away 60 while more than 60 seconds remain, and rolls every 60
    /// minutes into an hour. Example: 3725 s gives 62 subtractions, leaving 5 seconds, so the
    /// result is {1, 2, 5}.
    /// </summary>
    public virtual int[] FormatTime(float seconds)
    {
        int minutes = 0;
        int hours = 0;

        for (; seconds > 60; seconds -= 60)
        {
            minutes++;

            if (minutes >= 60)
            {
                hours++;
                minutes = 0;
            }
        }

        return new int[] {hours, minutes, Mathf.FloorToInt(seconds)};
    }

    public virtual bool RequiresSecurityPin()
    {
        return !string.IsNullOrEmpty(SecurityPin) && SecurityPin.Length > 0;
    }

    /// <summary>
    /// Only the item's first token picks the branch, and each call also posts an analytics event
    /// with that token's name. GetScreenText calls this on every SubMenu redraw, so side effects
    /// such as playing audio, advancing a news feed or counting dongle reads repeat on each
    /// refresh. Returns false only for CAMERA_TRANSFORM, which makes GetScreenText show a
    /// navigation hint instead of the description.
    /// </summary>
    public virtual bool ReplaceTokens(CIMenuItem item)
    {
        bool allowSelection = true;

        if (item.HasTokens())
        {
            TokenCIMenuItem tk = item.GetToken(0);
            StartCoroutine(GameDataManager.PostAnalytics(EventCategory.Interaction, "computer_terminal", tk.ToString()));

            // Prints each resource as total over maximum times 100 with two decimals, so a ratio
            // of 0.25 shows as "25.00%". TrimEnd drops the last newline before the text replaces
            // the token.
            if (tk == TokenCIMenuItem.TOTAL_POWER)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<size=120%>Energy Resources Levels:</size>\n\n");

                foreach (LevelResource levelResource in resourceManager.GetLevelResources().Values)
                {
                    sb.Append("<color=yellow>");
                    sb.Append(levelResource.GetMenuName());
                    sb.Append(":</color> ");
                    sb.Append((levelResource.GetTotalEnergy() / levelResource.GetMaxEnergy() * 100f).ToString("f2"));
                    sb.Append("%\n");
                }

                string totalPower = sb.ToString();
                totalPower = totalPower.TrimEnd();
                item.ReplaceToken(totalPower);
                playerHistory.LogPlayerEvent(PlayerEvent.CheckPowerLevels);

            }
            else if (tk == TokenCIMenuItem.TOTAL_WATER)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("<size=120%>Water Resource Levels:</size>\n\n");

                foreach (LevelResource levelResource in resourceManager.GetLevelResources().Values)
                {
                    sb.Append("<color=#ADD8E6>");
                    sb.Append(levelResource.GetMenuName());
                    sb.Append(":</color> ");
                    // Water is printed as a raw total, not as a percentage.
                    sb.Append(levelResource.GetTotalWater().ToString("f2"));
                    sb.Append("\n");
                }

                string totalWater = sb.ToString();
                totalWater = totalWater.TrimEnd();
                item.ReplaceToken(totalWater);
                playerHistory.LogPlayerEvent(PlayerEvent.CheckWaterLevels);
            }
            else if (tk == TokenCIMenuItem.CURRENT_TIME)
            {
                item.ReplaceToken(gameTime.GetGameTime());
                playerHistory.LogPlayerEvent(PlayerEvent.CheckCurrentTime);
            }
            else if (tk == TokenCIMenuItem.ENABLE_MEDICAL_HIBERNATION_POD)
            {
                item.ReplaceToken(string.Empty);

                // Sets the flag the first time only; later visits leave its value alone.
                if (!gameDataManager.HasPlayerDataKey("enabled_medical_hibernation_pod"))
                    gameDataManager.SetPlayerData("enabled_medical_hibernation_pod", true);
            }
            else if (tk == TokenCIMenuItem.WALL_VENT_STATUS)
            {
                // Chosen at random on every draw, so the message can change with each refresh.
                if (UnityEngine.Random.value > 0.50f)
                    item.ReplaceToken("Filter levels are satisfactory.");
                else
                    item.ReplaceToken("Filter levels are moderate.");
            }
            else if (tk == TokenCIMenuItem.LOCATE_TABLET)
            {
                item.ReplaceToken("Last known tablet location: " + gameDataManager.GetPlayerData("sebastian_tablet_location", "In Briefing"));
            }
            else if (tk == TokenCIMenuItem.CYRIRIX_STATUS)
            {
                string status = cyririxFacility.GetStatus();
                item.ReplaceToken(status);
            }
            else if (tk == TokenCIMenuItem.QUADRANT_RANKINGS)
            {
                StringBuilder sb = new StringBuilder();
                // The stored counts fall back to the literals given; only the highlighted 07-08
                // row is computed, as its base plus the rocks processed.
                int newDeposits = gameDataManager.GetPlayerData("mining_rocks_processed", 0);
                sb.Append("Quadrant Deposit Rankings:\n");
                sb.Append("Quadrants 01-02 : " + gameDataManager.GetPlayerData("quadrant_1-2_deposits", 208) + "\t\t|\t\t");
                sb.Append("Quadrants 11-12 : " + gameDataManager.GetPlayerData("quadrant_11-12_deposits", 139) + "\n");
                sb.Append("Quadrants 03-04 : " + gameDataManager.GetPlayerData("quadrant_3-4_deposits", 182) + "\t\t|\t\t");
                sb.Append("Quadrants 13-14 : " + gameDataManager.GetPlayerData("quadrant_13-14_deposits", 117) + "\n");
                sb.Append("Quadrants 05-06 : " + gameDataManager.GetPlayerData("quadrant_5-6_deposits", 178) + "\t\t|\t\t");
                sb.Append("Quadrants 15-16 : " + gameDataManager.GetPlayerData("quadrant_15-16_deposits", 101) + "\n");
                sb.Append("<color=yellow>Quadrants 07-08</color> : " + (167 + newDeposits) + "\t\t|\t\t");
                sb.Append("Quadrants 17-18 : " + gameDataManager.GetPlayerData("quadrant_17-18_deposits", 99) + "\n");
                sb.Append("Quadrants 09-10 : " + gameDataManager.GetPlayerData("quadrant_9-10_deposits", 151) + "\t\t|\t\t");
                sb.Append("Quadrants 19-20 : " + gameDataManager.GetPlayerData("quadrant_19-20_deposits", 91) + "\n");

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.DUTY_LOG)
            {
            }
            else if (tk == TokenCIMenuItem.SUPPLY_HISTORY)
            {
                // Each offset grows with the game day count. Example: on day 10 the lines read
                // 310, 220, 130 and 40 days ago, followed by 50 days until the next shipment.
                string supplyShipments = "Water & Supply Shipments Received:" +
                                         "\n<color=green>√</color> " + (300 + gameTime.GetDays()) + " days ago" +
                                         "\n<color=green>√</color> " + (210 + gameTime.GetDays()) + " days ago" +
                                         "\n<color=green>√</color> " + (120 + gameTime.GetDays()) + " days ago" +
                                         "\n<color=red>x</color> " + (30 + gameTime.GetDays()) + " days ago" +
                                         "\n<color=yellow>" + (60 - gameTime.GetDays()) + " days until next shipment</color>";

                if (!gameDataManager.HasPlayerDataKey("learned_of_no_supplies"))
                    gameDataManager.SetPlayerData("learned_of_no_supplies", 1);

                item.ReplaceToken(supplyShipments);
            }
            else if (tk == TokenCIMenuItem.MEDUNIT_DIAGNOSTIC_TEST)
            {
                // Sets game data, not player data, on every visit.
                gameDataManager.SetData("medunit_diagnostic_test", true);
                item.ReplaceToken(string.Empty);
            }
            else if (tk == TokenCIMenuItem.WEATHER_STATUS)
                item.ReplaceToken("The current surface temperature is " + outdoorTemperature.GetTemperature().ToString("f1") + ".\nExpect intermittent storm bursts. Full gear is recommended.");
            else if (tk == TokenCIMenuItem.PERSONNEL_STATUS)
                item.ReplaceToken("Unable to connect");
            else if (tk == TokenCIMenuItem.WORKER_STATUS)
                item.ReplaceToken("Known issues");
            else if (tk == TokenCIMenuItem.LUCIE_POWER)
            {
                // The coupler count picks the power text: 2 is full, 1 is half, anything else is
                // none.
                if (LucieMysteryShip.GetPowerCouplerCount() == 2)
                    item.ReplaceToken("100% power.\nMaximum power available.");
                else if (LucieMysteryShip.GetPowerCouplerCount() == 1)
                    item.ReplaceToken("50% power.\nNot enough power available due to weight restrictions.\nIncrease power with additional power coupler.");
                else
                    item.ReplaceToken("0% power.\nNo power available.\nIncrease power with additional power couplers.");
            }
            else if (tk == TokenCIMenuItem.SURVEILLANCE_LOGS)
            {
            }
            else if (tk == TokenCIMenuItem.REBOOT_CODE)
            {
                // Each parenthesised value is split on "|" and each piece is mapped through
                // KeyCodeManager.GetRebootDialCode, with all results joined; "(1|2,3)" maps "1",
                // "2" and then "3".
                string[] ft = item.GetTokenValue(0);
                StringBuilder sb = new StringBuilder();

                foreach (string token in ft)
                {
                    foreach (string digit in token.Split('|'))
                        sb.Append(KeyCodeManager.GetRebootDialCode(digit));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.LUCIE_DESCEND)
            {
                // Sets the flag the first time only.
                if (!gameDataManager.HasPlayerDataValue("enabled_beacon"))
                    gameDataManager.SetPlayerData("enabled_beacon", true);
            }
            else if (tk == TokenCIMenuItem.LUCIE_ASCEND)
            {
                if (LucieMysteryShip.GetPowerCouplerCount() == 2)
                {
                    item.ReplaceToken("100% power.\nLifting off...");

                    // LiftOff runs once; the player data flag records it, so later visits only
                    // show the text.
                    if (!gameDataManager.GetPlayerData("lucie_lifting_off", false))
                    {
                        LucieMysteryShip.LiftOff();
                        gameDataManager.SetPlayerData("lucie_lifting_off", true);
                    }
                }
                else
                    item.ReplaceToken("Invalid power.\nUnable to lift off. Minimal power available.");
            }
            else if (tk == TokenCIMenuItem.REQUIRES_DONGLE)
            {
                // Check to see if the player has an encryption dongle, they should have one before entering this area. Let the player through if they do have the dongle.
                bool hasDongle = false;
                // Looks for the dongle by transform name among the inventory items.
                foreach (InventoryItem ownedItem in playerInventory.GetInventoryItems())
                {
                    if (ownedItem.GetTransformName() == "PersonalEncryptionDongle")
                    {
                        hasDongle = true;
                        break;
                    }
                }

                // A granted view clears the token; without the dongle the whole description is
                // replaced by the denial text.
                if (hasDongle)
                {
                    // Each granted view adds one read and saves the count; once the count reaches
                    // RequiresDongleMinMessageCount the bare key is set true, and only once.
                    // Example: with a minimum of 3, the third granted view sets it.
                    if (!string.IsNullOrEmpty(RequiresDongleMinMessagePlayerDataKeyName))
                    {
                        requiresDongleMessagesRead++;
                        gameDataManager.SetPlayerData(RequiresDongleMinMessagePlayerDataKeyName + "_count", requiresDongleMessagesRead);

                        if (!gameDataManager.HasPlayerDataKey(RequiresDongleMinMessagePlayerDataKeyName) && requiresDongleMessagesRead >= RequiresDongleMinMessageCount)
                            gameDataManager.SetPlayerData(RequiresDongleMinMessagePlayerDataKeyName, true);
                    }

                    item.ReplaceToken(string.Empty);
                }
                else
                    item.SetDescription("<color=red>Access Denied!</color> You do not have the proper Class A Encryption Dongle on your person.");
            }
            else if (tk == TokenCIMenuItem.RANDOM_FLOAT)
            {
                // The bounds are the first two parenthesised values, as in "(0.5,2)"; the float
                // overload of Random.Range includes both ends, and float.Parse follows the current
                // culture.
                float value1 = float.Parse(item.GetTokenValue(0)[0]);
                float value2 = float.Parse(item.GetTokenValue(0)[1]);
                item.ReplaceToken(string.Empty + UnityEngine.Random.Range(value1, value2));
            }
            else if (tk == TokenCIMenuItem.RANDOM_INT)
            {
                int value1 = int.Parse(item.GetTokenValue(0)[1]);
                int value2 = int.Parse(item.GetTokenValue(0)[2]);
                // The int overload of Random.Range excludes its upper bound.
                item.ReplaceToken(string.Empty + UnityEngine.Random.Range(value1, value2));
            }
            else if (tk == TokenCIMenuItem.RANDOM_CHARS)
            {
                string str = null;
                string chars = "AaBbCcDdEeFfGgHhIiJjKkLlMmNnOoPpQqRrSsTtUuVvWwXxYyZz";

                // Draws five letters from the 52 upper- and lower-case letters; str starts null,
                // and string concatenation treats null as empty.
                for (int i = 0; i < 5; i++)
                    str += chars[UnityEngine.Random.Range(0, chars.Length)];

                item.ReplaceToken(str);
            }
            else if (tk == TokenCIMenuItem.AUDIO)
            {
                if (item.HasTokens())
                {
                    // Makes one play marker per token word and highlights the one at itemIndex.
                    string[] tokens = new string[item.GetTokenValues().Length];

                    for (int i = 0; i < tokens.Length; i++)
                    {
                        if (i == itemIndex)
                            tokens[i] = "<color=yellow>▶</color>";
                        else
                            tokens[i] = "▶";
                    }

                    item.ReplaceTokens(tokens);
                }

                // Plays Audio[0] and, when subtitles are on, looks up the clip name in
                // playbackAudioJSON; a missing entry is only logged.
                if (selectedMenuItem != null && selectedMenuItem.HasAudio() && Audio != null && Audio.Length > 0)
                {
                    playbackAudio.clip = Audio[0];
                    playbackAudio.Play();

                    if (roboticVoice.DoShowSubtitles() && playbackAudio.clip)
                    {
                        if (playbackAudioJSON.ContainsKey(playbackAudio.clip.name))
                        {
                            PlaybackAudioSubtitle pas = playbackAudioJSON[playbackAudio.clip.name];
                            roboticVoice.ShowSubtitle(pas.subtitle, playbackAudio.clip.length, pas.name);
                        }
                        else
                            Debug.Log("ComputerInterface: <color=red>playbackAudioJSON is missing subtitles for " + playbackAudio.clip.name + "</color>");
                    }
                }

                // Replaces the default footer with a Fire-to-exit hint.
                item.SetInstructions("\n\nPress " + InputHandler.GetInputTypeDescription(InputDescription.Fire) + " to Exit");
            }
            else if (tk == TokenCIMenuItem.SETTINGS_INVERTED_LOOK)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Invert the vertical look settings, so up is down and down is up. ");
                sb.Append("Currently it's set to ");
                // The settings screens share one layout: a description, the current stored value,
                // then one line per option with itemIndex highlighted and Exit last. The wrap
                // ranges in Update must match the option counts drawn here.
                if (gameDataManager.GetGameSettings("settings_inverted_look", "disabled") == "enabled")
                    sb.Append("<color=orange>enabled</color>.");
                else
                    sb.Append("<color=orange>disabled</color>.");
                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Disabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Enabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Disabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Enabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Disabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Enabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_MUSIC_VOLUME)
            {
                StringBuilder sb = new StringBuilder();
                // The stored values are normal, quiet and off; the current one is printed exactly
                // as stored.
                sb.Append("Set the volume for the cinematic and narrative based music. ");
                sb.Append("Currently it's set to ");
                string musicVolume = gameDataManager.GetGameSettings("settings_music_volume", "normal");
                sb.Append("<color=orange>");
                sb.Append(musicVolume);
                sb.Append("</color>.");
                sb.Append("\n\n");

                // Four lines, Normal, Quiet, Off and Exit, match itemIndex 0 to 3.
                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_CHARACTER_VOLUME)
            {
                StringBuilder sb = new StringBuilder();
                // The stored values are normal, quiet and loud, printed as stored.
                sb.Append("Set the volume for the characters vocal sound FX such as breathing, grunts, etc. ");
                sb.Append("Currently it's set to ");
                string characterVolume = gameDataManager.GetGameSettings("settings_character_volume", "normal");
                sb.Append("<color=orange>");
                sb.Append(characterVolume);
                sb.Append("</color>.");
                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_DIALOGUE_VOLUME)
            {
                StringBuilder sb = new StringBuilder();
                // The same normal, quiet and loud values as the character volume, under its own
                // key.
                sb.Append("Set the volume for the NPC dialogue - applies to both out loud and in-ear sound (mostly near the right ear if stereo). ");
                sb.Append("Currently it's set to ");
                string dialogVolume = gameDataManager.GetGameSettings("settings_dialogue_volume", "normal");
                sb.Append("<color=orange>");
                sb.Append(dialogVolume);
                sb.Append("</color>.");
                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quiet"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Loud"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_ANTI_ALIASING)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Enable or disable anti-aliasing. Anti-aliasing helps to get rid of the jaggy edges in the game's image. ");
                sb.Append("Currently anti-aliasing is ");
                // The stored values are normal, high and off, with off as the default.
                string antiAliasing = gameDataManager.GetGameSettings("settings_anti_alias", "off");
                sb.Append("<color=orange>");
                sb.Append(antiAliasing);
                sb.Append("</color>.");
                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("High"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("High"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("High"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("Normal"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("High"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_LOCALIZATION)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Enable localization to display subtitles for the selected language. This setting also updates the more important textual aspects in the game. ");
                sb.Append("Currently the localization is set to ");
                string localizationString = gameDataManager.GetGameSettings("settings_localization", "en");
                sb.Append("<color=orange>");
                sb.Append(localizationString);
                sb.Append("</color>.");
                sb.Append("\n\n");

                int j = 0;
                // Languages are listed in SupportedLanguages order, so itemIndex j picks language
                // j and index Length is Exit.
                foreach (string str in JSONManager.SupportedLanguages)
                {
                    if (itemIndex == j)
                        sb.Append(StringUtility.FormatSelected(str));
                    else
                        sb.Append(StringUtility.FormatUnselected(str));

                    sb.Append("\n");
                    j++;
                }

                if (itemIndex == JSONManager.SupportedLanguages.Length)
                    sb.Append(StringUtility.FormatSelected("Exit"));
                else
                    sb.Append(StringUtility.FormatUnselected("Exit"));

                sb.Append("\n\n");
                sb.Append("These changes will take effect when starting or continuing the game.");
                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_MOTION_BLUR)
            {
                StringBuilder sb = new StringBuilder();
                // Anything other than "enabled" is reported as disabled.
                sb.Append("Enable or disable motion blur.  Motion blur helps to provide an illusion of more motion when the player moves. ");
                sb.Append("Currently motion blur is ");
                if (gameDataManager.GetGameSettings("settings_motion_blur", "disabled") == "enabled")
                    sb.Append("<color=orange>enabled</color>.");
                else
                    sb.Append("<color=orange>disabled</color>.");
                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Disabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Enabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Disabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Enabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Disabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Enabled"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_SHADOWS)
            {
                StringBuilder sb = new StringBuilder();
                // Anything other than "hard" is reported as soft.
                sb.Append("Use hard or soft shadows.  Hard shadows have well defined hard edges while soft shadows fade off at the edges. ");
                sb.Append("Currently the shadow type is ");
                if (gameDataManager.GetGameSettings("settings_shadows", "hard") == "hard")
                    sb.Append("<color=orange>hard</color>.");
                else
                    sb.Append("<color=orange>soft</color>.");
                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Hard"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Soft"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Hard"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Soft"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Hard"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Soft"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_LOOK_SENSITIVITY)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Adjust the mouse and controller look sensitivity. The look sensitivity determines how fast the characters head moves when moving the mouse or a stick on a controller. ");
                sb.Append("Currently the look sensitivity type is ");

                //slow,medium,fast
                string sensitivity = gameDataManager.GetGameSettings("settings_look_sensitivity", "na");

                // An unset value, which defaults to "na", or any unknown value is reported as
                // medium.
                if (sensitivity == "slow")
                    sb.Append("<color=orange>slow</color>.");
                else if (sensitivity == "medium")
                    sb.Append("<color=orange>medium</color>.");
                else if (sensitivity == "fast")
                    sb.Append("<color=orange>fast</color>.");
                else
                    sb.Append("<color=orange>medium</color>.");

                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Slow"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Medium"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Fast"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Slow"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Medium"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Fast"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Slow"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Medium"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Fast"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else
                {
                    sb.Append(StringUtility.FormatUnselected("Slow"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Medium"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Fast"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_FIELD_OF_VIEW)
            {
                StringBuilder sb = new StringBuilder();
                // The options map to the stored strings 75, 85, 95 and 105, with 85 as the
                // default.
                sb.Append("Set a preferred field of view, or the extent of the observable world that is seen at any given time. Note that changing the field of view can help to reduce motion sickness. ");
                sb.Append("Currently the field of view is set to ");

                //75,85,95,105
                string fieldOfView = gameDataManager.GetGameSettings("settings_field_of_view", "85");

                if (fieldOfView == "75")
                    sb.Append("<color=orange>75</color>.");
                else if (fieldOfView == "85")
                    sb.Append("<color=orange>85</color>.");
                else if (fieldOfView == "95")
                    sb.Append("<color=orange>95</color>.");
                else if (fieldOfView == "105")
                    sb.Append("<color=orange>105</color>.");

                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("75"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("85"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("95"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("105"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("75"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("85"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("95"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("105"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("75"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("85"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("95"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("105"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("75"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("85"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("95"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("105"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 4)
                {
                    sb.Append(StringUtility.FormatUnselected("75"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("85"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("95"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("105"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_FRAME_RATE)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Set a preferred target frame rate. This is dependent on your preferences and system. <color=yellow>Note: if choosing 30, we recommend enabling V-Sync.</color> ");
                sb.Append("Currently the frame rate is set to ");

                //60,30,-1
                string frameRate = gameDataManager.GetGameSettings("settings_frame_rate", "60");

                // "-1" is the stored value for Unlimited.
                if (frameRate == "60")
                    sb.Append("<color=orange>60</color>.");
                else if (frameRate == "30")
                    sb.Append("<color=orange>30</color>.");
                else if (frameRate == "-1")
                    sb.Append("<color=orange>Unlimited</color>.");

                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("60"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("30"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Unlimited"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("60"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("30"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Unlimited"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("60"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("30"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Unlimited"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("60"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("30"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Unlimited"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_VSYNC)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Synchronizes your frame rate with your monitor's refresh rate to help eliminate 'screen tearing'. ");
                sb.Append("Currently v-sync is set to ");

                //every_vblank,every_second_vblank,off
                string vsync = gameDataManager.GetGameSettings("settings_vsync", "off");

                // Anything other than off or every_vblank is reported as every second vblank.
                if (vsync == "off")
                    sb.Append("<color=orange>off</color>.");
                else if (vsync == "every_vblank")
                    sb.Append("<color=orange>every vblank</color>.");
                else
                    sb.Append("<color=orange>every second vblank</color>.");

                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Every VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Every Second VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Every VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Every Second VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Every VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Every Second VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("Every VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Every Second VBlank"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Off"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                sb.Append("\n\n");
                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_TERRAIN_DRAW)
            {
                StringBuilder sb = new StringBuilder();
                // Anything other than performance is reported as quality.
                sb.Append(
                    "Focus on performance or quality when rendering the terrains. Choosing performance means there may be some pop-in, especially at a distance. Choosing quality means there will be no pop-in.  And by 'pop-in' we mean some polygons appear out of nowhere on certain parts of the terrain. ");
                sb.Append("Currently the terrain is set to focus on ");
                if (gameDataManager.GetGameSettings("settings_terrain_draw", "performance") == "performance")
                    sb.Append("<color=orange>performance</color>.");
                else
                    sb.Append("<color=orange>quality</color>.");
                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                sb.Append("\n\n");
                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_QUALITY)
            {
                StringBuilder sb = new StringBuilder();
                // Anything other than performance or quality is reported as default.
                sb.Append("Choose what quality settings to use. Choosing Performance makes the game run faster while Quality improves the visual fidelity at the cost of performance. Default is a good balance between the two.");
                sb.Append("Currently the quality is set to ");
                string quality = gameDataManager.GetGameSettings("settings_quality", "default");

                if (quality == "performance")
                    sb.Append("<color=orange>performance</color>.");
                else if (quality == "quality")
                    sb.Append("<color=orange>quality</color>.");
                else
                    sb.Append("<color=orange>default</color>.");

                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Default"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Default"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Default"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Default"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                sb.Append("\n\n");
                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_AMBIENT_OCCLUSION)
            {
                StringBuilder sb = new StringBuilder();
                // Anything other than performance or quality is reported as none.
                sb.Append("Focus on performance or quality for ambient occlusion. Choosing performance means there will be a more subtle ambient occlusion effect. Choosing quality means the effect will be more pronounced and provide greater depth. ");
                sb.Append("Currently the ambient occlusion is set to ");
                string ao = gameDataManager.GetGameSettings("settings_ambient_occlusion", "none");

                if (ao == "performance")
                    sb.Append("<color=orange>performance</color>.");
                else if (ao == "quality")
                    sb.Append("<color=orange>quality</color>.");
                else
                    sb.Append("<color=orange>none</color>.");

                sb.Append("\n\n");

                if (itemIndex == 0)
                {
                    sb.Append(StringUtility.FormatSelected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("None"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 1)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("None"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 2)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("None"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Exit"));
                }
                else if (itemIndex == 3)
                {
                    sb.Append(StringUtility.FormatUnselected("Performance"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("Quality"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatUnselected("None"));
                    sb.Append("\n");
                    sb.Append(StringUtility.FormatSelected("Exit"));
                }

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SETTINGS_RESOLUTION)
            {
                StringBuilder sb = new StringBuilder();

                // Refreshes the resolution list before drawing; Update moves through the same
                // InputDetection.Resolutions array, with index Length meaning Exit.
                InputDetection.InitializeResolutions();
                Resolution[] resolutions = InputDetection.Resolutions;
                int j = 0;
                // The sentence shows Screen.currentResolution.
                int currentWidth = Screen.currentResolution.width;
                int currentHeight = Screen.currentResolution.height;
                sb.Append("Choose a resolution to balance the quality and performance and look of the game. The current resolution is ");
                sb.Append(currentWidth.ToString());
                sb.Append("x");
                sb.Append(currentHeight.ToString());
                sb.Append(".");
                sb.Append("\n\n");

                foreach (Resolution resolution in resolutions)
                {
                    StringBuilder sb2 = new StringBuilder();
                    sb2.Append(resolution.width.ToString());
                    sb2.Append("x");
                    sb2.Append(resolution.height.ToString());

                    if (j == itemIndex)
                        sb.Append(StringUtility.FormatSelected(sb2.ToString()));
                    else
                        sb.Append(StringUtility.FormatUnselected(sb2.ToString()));

                    sb.Append("\n");
                    j++;
                }

                if (itemIndex == resolutions.Length)
                    sb.Append(StringUtility.FormatSelected("Exit"));
                else
                    sb.Append(StringUtility.FormatUnselected("Exit"));

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.VIDEO_INSTANT_PLAY)
            {
                // The handler is set first, so the end of the video sends the terminal back to its
                // main menu. The movie index is the first parenthesised value, and nothing plays
                // while the player is busy.
                MoviePlayback.SetVideoPlaybackHandler(computerVideoPlaybackHandler);
                item.ReplaceToken(string.Empty);

                if (!MoviePlayback.IsBusy())
                    MoviePlayback.PlayMovie(int.Parse(item.GetTokenValue(0)[0]));
            }
            else if (tk == TokenCIMenuItem.DOSSIER)
            {
                // The first parenthesised value picks one of six dossier materials loaded in
                // Awake; any other value leaves the plane as it was. DossierPlaneName must be set,
                // since the renderer is looked up only then.
                if (item.GetTokenValue(0)[0] == "GEMMA")
                {
                    item.ReplaceToken(string.Empty);
                    dossierPlaneRenderer.material = gemmaDossierMat;
                    dossierPlaneRenderer.enabled = true;
                }
                else if (item.GetTokenValue(0)[0] == "NASR")
                {
                    item.ReplaceToken(string.Empty);
                    dossierPlaneRenderer.material = nasrDossierMat;
                    dossierPlaneRenderer.enabled = true;
                }
                else if (item.GetTokenValue(0)[0] == "EDNA")
                {
                    item.ReplaceToken(string.Empty);
                    dossierPlaneRenderer.material = ednaDossierMat;
                    dossierPlaneRenderer.enabled = true;
                }
                else if (item.GetTokenValue(0)[0] == "SEB")
                {
                    item.ReplaceToken(string.Empty);
                    dossierPlaneRenderer.material = sebDossierMat;
                    dossierPlaneRenderer.enabled = true;
                }
                else if (item.GetTokenValue(0)[0] == "NATALIYA")
                {
                    item.ReplaceToken(string.Empty);
                    dossierPlaneRenderer.material = nataliyaDossierMat;
                    dossierPlaneRenderer.enabled = true;
                }
                else if (item.GetTokenValue(0)[0] == "LEIF")
                {
                    item.ReplaceToken(string.Empty);
                    dossierPlaneRenderer.material = leifDossierMat;
                    dossierPlaneRenderer.enabled = true;
                }
            }
            else if (tk == TokenCIMenuItem.MAIN_MENU)
            {
                item.ReplaceToken(string.Empty);
                // Clears the token and jumps back to the main menu through LoadMainMenu.
                LoadMainMenu();
            }
            else if (tk == TokenCIMenuItem.CAMERA_TRANSFORM)
            {
                item.ReplaceToken(string.Empty);
                // Returning false makes GetScreenText show only the navigation hint, leaving the
                // screen to the remote camera feed.
                EnableRemoteCamera(item.GetTokenValue(0)[0]);
                allowSelection = false;
            }
            else if (tk == TokenCIMenuItem.OBJECTIVE)
            {
            }
            else if (tk == TokenCIMenuItem.PDK_STRING_VALUE)
            {
                // Shows the stored value for the named key, or "--" when it is missing, and
                // records once under "found_" plus the key that the player has seen it.
                string playerDataKey = item.GetTokenValue(0)[0];
                string value = gameDataManager.GetPlayerData(playerDataKey, "--");

                if (!gameDataManager.HasPlayerDataValue("found_" + playerDataKey))
                    gameDataManager.SetPlayerData("found_" + playerDataKey, true);

                item.ReplaceToken(value);
            }
            else if (tk == TokenCIMenuItem.TRIGGER_ACTIVATE)
            {
                item.ReplaceToken(string.Empty);
                // Activates the named scene object only once, because the "found_" plus name flag
                // blocks repeats; a missing object or component is only logged.
                string objectFind = item.GetTokenValue(0)[0];
                GameObject objFind = GameObject.Find(objectFind);

                if (objFind)
                {
                    Activatable objAct = (Activatable) objFind.GetComponent(typeof(Activatable));
                
                    if(objAct)
                    {
                        Debug.Log("ComputerInterface: activating object " + objAct);
                        if(!gameDataManager.HasPlayerDataValue("found_" + objectFind))
                        {
                            StartCoroutine(objAct.HandleActivate());
                            playerHistory.LogPlayerEvent(PlayerEvent.ActivateFromComputerInterface);
                            gameDataManager.SetPlayerData("found_" + objectFind, true);
                        }
                    }
                    else
                        Debug.Log("ComputerInterface: Unable to find Activatable for object " + objectFind);
                }
                else
                    Debug.Log("ComputerInterface: Unable to find object " + objectFind);
            }
            else if (tk == TokenCIMenuItem.ACTIVATE)
            {
                item.ReplaceToken(string.Empty);
                // Unlike TRIGGER_ACTIVATE, this has no once-only flag and sends the Activate
                // message on every draw.
                string objectFind = item.GetTokenValue(0)[0];
                GameObject objFind = GameObject.Find(objectFind);

                if (objFind)
                    objFind.SendMessage("Activate");
            }
            else if (tk == TokenCIMenuItem.SEBASTIAN_NEWS)
            {
                // Wraps to 0 once past the end, then shows the current article and advances, so
                // each redraw moves one article on.
                if (sebastianNewsIndex > sebastianNewsData.Length - 1)
                    sebastianNewsIndex = 0;

                NewsData nd = sebastianNewsData[sebastianNewsIndex];
                sebastianNewsIndex++;
                sebastianNews = FormatNewsSnippet(nd.snippet, nd.title, string.Empty);
                item.ReplaceToken(sebastianNews);
            }
            else if (tk == TokenCIMenuItem.GEMMA_NEWS)
            {
                // These feeds need a RawImage under UI/Canvas; without one the token is left
                // untouched. The image loads from Resources/News Images under the name NewsData
                // stored without its extension.
                if (newsRawImage)
                {
                    newsRawImage.enabled = true;

                    if (gemmaNewsIndex > gemmaNewsData.Length - 1)
                        gemmaNewsIndex = 0;

                    NewsData nd = gemmaNewsData[gemmaNewsIndex];
                    gemmaNewsIndex++;
                    Texture texture = Resources.Load("News Images/" + nd.imageName) as Texture;
                    gemmaNews = FormatNewsSnippet(nd.snippet, nd.title, "Bookmark:");
                    newsRawImage.texture = texture;
                    item.ReplaceToken(gemmaNews);
                    // Fire redraws and so shows the next article; Up or Down goes back to the main
                    // menu.
                    item.SetInstructions("\n\n" + InputHandler.GetInputTypeDescription(InputDescription.Fire) + " Next\n" +
                                         InputHandler.GetInputTypeDescription(InputDescription.ControlFlow_UpDown) + " Main Menu");
                }
            }
            else if (tk == TokenCIMenuItem.EDNA_NEWS)
            {
                if (newsRawImage)
                {
                    newsRawImage.enabled = true;

                    if (ednaNewsIndex > ednaNewsData.Length - 1)
                        ednaNewsIndex = 0;

                    NewsData nd = ednaNewsData[ednaNewsIndex];
                    ednaNewsIndex++;
                    Texture texture = Resources.Load("News Images/" + nd.imageName) as Texture;
                    ednaNews = FormatNewsSnippet(nd.snippet, nd.title, "Bookmark:");
                    newsRawImage.texture = texture;
                    item.ReplaceToken(ednaNews);
                    item.SetInstructions("\n\n" + InputHandler.GetInputTypeDescription(InputDescription.Fire) + " Next\n" +
                                         InputHandler.GetInputTypeDescription(InputDescription.ControlFlow_UpDown) + " Main Menu");
                }
            }
            else if (tk == TokenCIMenuItem.NASR_NEWS)
            {
                if (newsRawImage)
                {
                    newsRawImage.enabled = true;

                    if (nasrNewsIndex > nasrNewsData.Length - 1)
                        nasrNewsIndex = 0;

                    NewsData nd = nasrNewsData[nasrNewsIndex];
                    nasrNewsIndex++;
                    Texture texture = Resources.Load("News Images/" + nd.imageName) as Texture;
                    nasrNews = FormatNewsSnippet(nd.snippet, nd.title, "Bookmark:");
                    newsRawImage.texture = texture;
                    item.ReplaceToken(nasrNews);
                    item.SetInstructions("\n\n" + InputHandler.GetInputTypeDescription(InputDescription.Fire) + " Next\n" +
                                         InputHandler.GetInputTypeDescription(InputDescription.ControlFlow_UpDown) + " Main Menu");
                }
            }
            else if (tk == TokenCIMenuItem.PERSON_INFO)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("Employee Number (EN): ");
                // Reads the scanned person, which Activate or SetPerson must have provided.
                sb.Append(person.EmployeeNumber);
                sb.Append("\n");

                sb.Append("Nomoni Title Designation: <color=orange>");
                sb.Append(gameStats.GetCurrentPlayerLevelDescription());
                sb.Append("</color>\n");

                sb.Append("Cota Balance: ");
                sb.Append(person.GetLocalCurrency());
                sb.Append("\n\n");

                sb.Append("Days remaining in shift: ");
                // The days left count down from 90 game days.
                sb.Append((90 - gameTime.GetDays()).ToString());
                sb.Append("\n");

                string message = null;

                // A message appears on the first view and then only when more than 25 s have
                // passed; views in between show none.
                if (Mathf.Approximately(lastMotivationalMessage, 0f) || !(Time.time - lastMotivationalMessage <= 25f))
                {
                    message = GetRandomMotivationalMessage();
                    lastMotivationalMessage = Time.time;
                }

                if (!string.IsNullOrEmpty(message))
                    sb.Append(message);

                item.ReplaceToken(sb.ToString());
            }
            else if (tk == TokenCIMenuItem.SEND_CURRENCY_HOME)
            {
                // Needs a network connection and a balance that passes HasLocalCurrency; the flag
                // and the vocal line fire only on the first successful transfer.
                if (playerHelmet.IsConnectedToNetwork())
                {
                    if (person.HasLocalCurrency(100.75f))
                    {
                        float currencySentHome = gameDataManager.GetPlayerData("currency_sent_home", 0f);
                        person.SubtractLocalCurrency(100.75f);
                        currencySentHome += 150f;
                        gameDataManager.SetPlayerData("currency_sent_home", currencySentHome);
                        item.ReplaceToken("Sent 100 Cota home!\nYour family appreciates this EN" + person.EmployeeNumber + ".  Cost of transfer is (0.75).");

                        if (!gameDataManager.HasPlayerDataValue("sent_first_cota_home"))
                        {
                            playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_currency_sent_home);
                            gameDataManager.SetPlayerData("sent_first_cota_home", true);
                        }
                    }
                    else
                        item.ReplaceToken("Sorry, the minimum amount for Cota transfers is (100.0).");
                }
                else
                    item.ReplaceToken("Network communication error. Check Quantum Radio.");
            }
            else if (tk == TokenCIMenuItem.SYNC_DATAGRAPHS)
            {
                int syncedCount = gameDataManager.GetPlayerData("synced_datagraph_count", 0);
                int totalCount = gameDataManager.GetPlayerData("total_datagraph_count", 0);

                if (playerHelmet.HasHelmet())
                    item.ReplaceToken("Thanks for submitting your data!\nYou've synced up " + syncedCount + " of " + totalCount + " datagraphs.");
                else
                    item.ReplaceToken("Please equip a helmet to sync your datagraph data.\nYou've synced up " + syncedCount + " of " + totalCount + " datagraphs.");
            }
            else if (tk == TokenCIMenuItem.EXIT)
            {
                // The text depends on whether a person was scanned; a log-out starts only if one
                // is not already running.
                if (person)
                    item.ReplaceToken("Logging out...");
                else
                    item.ReplaceToken("Sleeping...");

                Debug.Log("ComputerInterface: isLoggingOut=" + isLoggingOut);

                if (!isLoggingOut)
                {
                    isLoggingOut = true;
                    StartCoroutine(LogOut(true));
                }
            }
        }

        return allowSelection;
    }

    public virtual void SetPerson(Person p)
    {
        person = p;
    }

    /// <summary>
    /// The short form also restores the player HUD.
    /// </summary>
    public virtual IEnumerator LogOut(bool unfocusOnTerminal)
    {
        yield return StartCoroutine(LogOut(unfocusOnTerminal, true));
    }

    public virtual bool IsLoggingOut()
    {
        return isLoggingOut;
    }

    /// <summary>
    /// Closes a session in a fixed order. It hides images and the remote camera, stops media,
    /// resets both cursors and sets Waiting. It then waits for any camera move, unfocuses, restores
    /// the HUD and redraws after 0.1 s. Finally it sets OnExitPDK and waits for the pin entry to go
    /// inactive. isLoggingOut stays set throughout and is cleared only near the end, so new
    /// activations are refused until the whole sequence is done.
    /// </summary>
    public virtual IEnumerator LogOut(bool unfocusOnTerminal, bool tryShowPlayerUI)
    {
        Debug.Log("ComputerInterface: attempting to log out at " + Time.time + "...");
        isLoggingOut = true;

        if (newsRawImage)
            newsRawImage.enabled = false;

        if (dossierPlaneRenderer)
            dossierPlaneRenderer.enabled = false;

        DisableRemoteCamera();
        StopMultimediaPlayback();

        if (statusBarImageMeter)
            statusBarImageMeter.Hide();

        mainMenuIndex = 0;
        itemIndex = 0;
        lockInput = false;

        UpdateScreenState(ScreenState.Waiting);

        if (!IsOtherTablet())
        {
            // Tablets never took camera focus in Activate, so they skip the unfocus.
            if (unfocusOnTerminal && playerManager.IsFocussedOnTerminal())
            {
                while (playerManager.IsBusyFocussingOnTerminal())
                    yield return null;

                yield return StartCoroutine(playerManager.UnfocusOnTerminal());
            }
        }

        if (playerUI && tryShowPlayerUI)
        {
            playerUI.SetComputerInterfaceExamineListener(null);
            playerUI.ResetExamineScreenPanel(false);
            playerUI.ShowInView();
        }

        // The delayed redraw needs a running coroutine host, so it is skipped when the component
        // or its object is off.
        if (enabled && _transform.gameObject.activeSelf)
            yield return StartCoroutine(WaitToRefreshScreen());

        if (!string.IsNullOrEmpty(OnExitPDK) && !gameDataManager.HasPlayerDataValue(OnExitPDK))
            gameDataManager.SetPlayerData(OnExitPDK, true);

        if (pinEntry)
            yield return StartCoroutine(pinEntry.WaitToSetInactive());

        if (playbackAudio.isPlaying)
            playbackAudio.Stop();

        Debug.Log("ComputerInterface: finished logging out...");
        isWaitingToResetScreen = false;
        isLoggingOut = false;

        // The settings tablet also hands control back to the helmet and hides itself through the
        // escape menu.
        if (isSettingsTablet)
        {
            if (playerHelmet)
                playerHelmet.ReleaseHelmetInstructions();

            if (escapeMenu)
                StartCoroutine(escapeMenu.HideSettingsTablet());
        }
    }

    /// <summary>
    /// Writes "[x] desc" when any of the keys has a value and "[ ] desc" otherwise; keys ["a","b"]
    /// with only b set give a checked box.
    /// </summary>
    public virtual void HandleDutyLogTask(StringBuilder sb, string desc, string[] playerDataKeys)
    {
        sb.Append("[");
        bool value = false;

        foreach (string playerDataKey in playerDataKeys)
        {
            if (gameDataManager.HasPlayerDataValue(playerDataKey))
                value = true;
        }

        if (value)
            sb.Append("<color=orange>x</color>] ");
        else
            sb.Append(" ] ");

        sb.Append(desc);
    }

    /// <summary>
    /// Stops the movie, and stops the in-ear audio only if that source is playing the clip this
    /// terminal started; the subtitle is hidden only if it is still the one on screen.
    /// </summary>
    public virtual void StopMultimediaPlayback()
    {
        if (MoviePlayback && MoviePlayback.IsPlaying())
            MoviePlayback.Stop();

        if (playerHelmet && roboticVoice)
        {
            AudioSource source = playerHelmet.GetInEarLeftAudioSpeaker();

            if (logAudioFile && source && source.isPlaying && source.clip == logAudioFile)
            {
                source.Stop();

                if (!string.IsNullOrEmpty(logAudioSubtitleText) && roboticVoice.HasSubtitles() && roboticVoice.GetSubtitleText() == logAudioSubtitleText)
                    roboticVoice.HideSubtitles();
            }
        }
    }

    public virtual ScreenState GetMenuState()
    {
        return screenState;
    }

    /// <summary>
    /// Redraws after 0.1 s, so the screen updates a moment after the change that asked for it.
    /// </summary>
    public virtual IEnumerator WaitToRefreshScreen()
    {
        yield return new WaitForSeconds(0.1f);
        RefreshScreen();
    }
    
    /// <summary>
    /// Builds two parts: an orange heading from the prefix and title with up to three wraps, then
    /// the snippet with the wraps left over from two. Each part starts with 38 spaces, the same
    /// indent FormatNewsText gives wrapped lines, so all lines share one left margin.
    /// </summary>
    public virtual string FormatNewsSnippet(string ns, string t, string title)
    {
        var newsTitle = FormatNewsText(title + " " + t, 3);
        // A heading that wrapped twice leaves 0, so the snippet is then not wrapped at all.
        var newsContent = FormatNewsText(ns, 2 - newsTitle.linecount);
        return "                                      <color=orange>" + newsTitle.news + "</color>\n\n" +
               "                                      " + newsContent.news;
    }
        
    /// <summary>
    /// Adds words while the running length, counting each word plus one space, stays under 30; the
    /// word that reaches 30 starts a new line indented by 38 spaces. After maxlines breaks, the
    /// rest is appended unwrapped. Example: eight 4-letter words give 5, 10, 15, 20 and 25, then 30
    /// on the sixth word, which opens line two.
    /// </summary>
    public virtual NewsFormat FormatNewsText(string ns, int maxlines)
    {
        int lineLength = 0;
        int linecount = 0;
        string s = string.Empty;

        foreach (string str in ns.Split(' '))
        {
            if (linecount < maxlines)
            {
                lineLength += str.Length + 1;

                if (lineLength < 30)
                    s += " " + str;
                else
                {
                    s += "\n";
                    for (int j = 0; j < 38; j++)
                        s += " ";
                    s += str;
                    linecount++;
                    // The new line's count restarts at 0 and does not include the word that opened
                    // it.
                    lineLength = 0;
                }
            }
            else
                s += " " + str;
        }

        // The returned count is the number of breaks made; Trim removes the space in front of the
        // first word.
        return new NewsFormat(linecount, s.Trim());
    }

    /// <summary>
    /// Returns to the menu list, or to PIN entry while locked, hiding the dossier and resetting
    /// both cursors.
    /// </summary>
    public virtual void LoadMainMenu()
    {
        if (dossierPlaneRenderer)
            dossierPlaneRenderer.enabled = false;

        if (RequiresSecurityPin())
        {
            if (!unlocked)
                UpdateScreenState(ScreenState.PinEntry);
            else
                UpdateScreenState(ScreenState.Menu);
        }
        else
            UpdateScreenState(ScreenState.Menu);

        mainMenuIndex = 0;
        itemIndex = 0;
        RefreshScreen();
    }

    public virtual void LoadPrivateMessages()
    {
        UpdateScreenState(ScreenState.SubMenu);
        mainMenuIndex = 0;
        itemIndex = 0;
        RefreshScreen();
    }

    /// <summary>
    /// Opens SubMenu with the given item cursor but a main cursor of 0, the first menu item.
    /// </summary>
    public virtual void LoadPrivateDynamicMessages(int i)
    {
        UpdateScreenState(ScreenState.SubMenu);
        mainMenuIndex = 0;
        itemIndex = i;
        RefreshScreen();
    }

    public virtual string GetRandomMotivationalMessage()
    {
        return motivationalMessages[UnityEngine.Random.Range(0, motivationalMessages.Length)];
    }

    /// <summary>
    /// Acts only when LabComputerRenderTexture is assigned: the named object's child camera renders
    /// into the texture on that renderer's material, and the display object is shown. camName must
    /// exist, or Find returns null.
    /// </summary>
    public virtual void EnableRemoteCamera(string camName)
    {
        if (LabComputerRenderTexture)
        {
            remoteCameraTransform = (Transform) GameObject.Find(camName).GetComponent(typeof(Transform));
            remoteCamera = (Camera) remoteCameraTransform.GetComponentInChildren(typeof(Camera));
            remoteCamera.enabled = true;
            LabComputerRenderTexture.gameObject.SetActive(true);
            remoteCameraRenderer = (Renderer) LabComputerRenderTexture.GetComponent(typeof(Renderer));
            remoteCameraRenderer.enabled = true;
            remoteCamera.targetTexture = (RenderTexture) remoteCameraRenderer.material.mainTexture;
        }
    }

    /// <summary>
    /// Undoes EnableRemoteCamera; does nothing before a camera has been enabled.
    /// </summary>
    public virtual void DisableRemoteCamera()
    {
        if (remoteCamera && LabComputerRenderTexture)
        {
            remoteCamera.enabled = false;
            remoteCameraRenderer.enabled = false;
            LabComputerRenderTexture.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the full screen text for the current state, and RefreshScreen writes it to
    /// ScreenText. In Menu it also rebuilds menuItems and in SubMenu it runs ReplaceTokens, so it
    /// has side effects on every redraw.
    /// </summary>
    public virtual string GetScreenText()
    {
        // Once the helmet is on the network, a terminal using BrokenJSONName switches back to its
        // own section and reloads the options.
        if (playerHelmet && playerHelmet.IsConnectedToNetwork() && jsonName != TransformUtil.GetBaseName(_transform.name))
        {
            jsonName = TransformUtil.GetBaseName(_transform.name);
            jsonManager.ResendJSONListenerEvents(JSONFilename.ComputerInterfaceOptions);
        }

        StringBuilder sb = new StringBuilder();

        // A terminal with NetworkPDK shows only the network error while its key is missing. Once
        // the key is set, its menu is rendered as usual.
        if (!string.IsNullOrEmpty(NetworkPDK))
        {
            if (!gameDataManager.HasPlayerDataValue(NetworkPDK))
            {
                // This path plays both error sounds on every redraw while the key is missing.
                computerAudio.clip = NavigationSound;
                computerAudio.Play();
                sb.Append(TextManager.Char_Sanity);
                sb.Append(" <color=orange>");
                sb.Append(TerminalDescription);
                sb.Append("</color>\n\n");
                sb.Append("<color=red><size=125%>Error: Quantum Radio is down</size></color>\n");
                sb.Append("<color=yellow>Unable to connect to secure network</color>");
                sb.Append("\n\n" + InputHandler.GetInputTypeDescription(InputDescription.Fire) + " Exit");

                if (pinEntry && pinEntry.IsEnabledForInput())
                    pinEntry.EnableForInput(false);

                playerCamera.PlayErrorSound();
                hasNetworkPDK = true;
                return sb.ToString();
            }

            hasNetworkPDK = false;
        }

        if (screenState == ScreenState.Menu)
        {
            if (statusBarImageMeter)
                statusBarImageMeter.Hide();

            sb.Append(TextManager.Char_Sanity);
            sb.Append(" <color=orange>");
            sb.Append(TerminalDescription);
            sb.Append("</color>: <color=yellow>");

            // The keyboard and controllers get different navigation hints.
            if (InputHandler.GetControllerType() == ControllerType.Keyboard)
            {
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlModule_UpDown));
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlModule_LeftRight));
            }
            else
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlFlow_UpDown));

            sb.Append(" Navigate ");
            sb.Append(InputHandler.GetInputTypeDescription(InputDescription.Fire));
            sb.Append(" Select ");
            sb.Append("</color>\n\n");

            menuItems.Clear();

            foreach (JSONNode node in jsonData["menu_items"])
            {
                string desc = node["description"];

                // Each line of such a description must end in a 12-character marker, "DAYS_AGO_"
                // plus three digits, which is replaced by those digits plus the game day count. On
                // day 5, "Delivered DAYS_AGO_030" becomes "Delivered 35 Days Ago", and
                // "DAYS_AGO_000" after the start of a line shows 0.
                if (desc.Contains("DAYS_AGO_"))
                {
                    string str = string.Empty;
                    int days;

                    foreach (string newstr in desc.Split('\n'))
                    {
                        days = int.Parse(newstr.Substring(newstr.IndexOf("DAYS_AGO_") + 9, 3)) + gameTime.GetDays();

                        if (newstr.IndexOf("DAYS_AGO_000") > 0)
                            days = 0;

                        str += newstr.Substring(0, newstr.Length - 12) + days + " Days Ago\n";
                    }

                    desc = str;
                }

                bool doAdd = false;
                CIMenuItem item = new CIMenuItem(node["name"], desc);

                // The settings tablet drops the default Exit footer.
                if (isSettingsTablet)
                    item.ResetInstructions();

                try
                {
                    // An "audio" field marks the item as a log entry whose clip plays in-ear when
                    // selected; exceptions from reading the field are ignored.
                    if (node["audio"] != null)
                    {
                        item.AssociatedAudioFilename = node["audio"];
                        item.IsLogAudio = true;
                    }
                }
                catch (Exception)
                {
                }

                // Items whose name holds UNLOCK_PLAYER_DATA_KEY(key) appear only once that key is
                // true, and are shown with the marker cut off: "Logs
                // UNLOCK_PLAYER_DATA_KEY(found_logs)" shows as "Logs ".
                if (item.GetName().Contains("UNLOCK_PLAYER_DATA_KEY"))
                {
                    string pdk = item.ParseParenthesesValue(item.GetName());

                    if (!string.IsNullOrEmpty(pdk) && gameDataManager.GetPlayerData(pdk, false))
                    {
                        const string endWord = "UNLOCK_PLAYER";
                        item.SetName(item.GetName().Substring(0, item.GetName().IndexOf(endWord)));
                        doAdd = true;
                    }
                }
                else
                    doAdd = true;

                if (doAdd)
                    menuItems.Add(item);
            }

            selectedMenuItem = null;
            int k = 0;

            foreach (CIMenuItem item in menuItems)
            {
                // The item at mainMenuIndex is drawn as selected and the rest as unselected.
                if (k == mainMenuIndex)
                    sb.Append(StringUtility.FormatSelected(item.GetName()));
                else
                    sb.Append(StringUtility.FormatUnselected(item.GetName()));

                sb.Append("\n");
                k++;
            }
        }
        else if (screenState == ScreenState.SubMenu)
        {
            if (mainMenuIndex >= 0)
            {
                // mainMenuIndex must fall within menuItems, which the last Menu draw built.
                selectedMenuItem = menuItems[mainMenuIndex];

                if (ReplaceTokens(selectedMenuItem))
                {
                    if (selectedMenuItem != null && selectedMenuItem.HasAudio())
                    {
                        sb.Append(selectedMenuItem.GetDescription());
                        sb.Append(selectedMenuItem.GetInstructions());
                    }
                    else
                    {
                        int currMainMenuItemIndex = 0;

                        foreach (CIMenuItem item in menuItems)
                        {
                            if (item == selectedMenuItem)
                                break;

                            currMainMenuItemIndex++;
                        }

                        // On a Birthday terminal, opening the fourth menu item the first time sets
                        // a flag and plays a vocal line after 2.5 s.
                        if (currMainMenuItemIndex == 3 && _transform.name.Contains("Birthday") && !gameDataManager.HasPlayerDataValue("well_look_at_that"))
                        {
                            gameDataManager.SetPlayerData("well_look_at_that", true);
                            playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_im_an_uncle, 2.5f);
                        }

                        sb.Append(selectedMenuItem.GetDescription());
                        sb.Append(selectedMenuItem.GetInstructions());
                    }
                }
                else
                {
                    sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlFlow_UpDown));
                    sb.Append(" Navigate/Exit to Main Menu");
                }
            }
        }
        else if (screenState == ScreenState.PinEntry)
        {
            sb.Append(TerminalDescription);
            sb.Append("\n\n");

            if (InputHandler.GetControllerType() == ControllerType.Keyboard)
            {
                sb.Append("<size=80%>This is a secure interface. Use ");
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlModule_UpDown));
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlModule_LeftRight));
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlModule_Select));
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.ControlModule_Back));
                sb.Append(" to enter 4 digit pin for access:</size>\n\n");
            }
            else
            {
                sb.Append("<size=80%>This is a secure interface. Use ");
                sb.Append(InputHandler.GetInputTypeDescription(InputDescription.GeneralInput_UpDown));
                sb.Append(" to enter 4 digit pin for access:</size>\n\n");
            }

            // Entering the PIN screen hands input to the pin entry if it is not already taking it.
            if (pinEntry && !pinEntry.IsEnabledForInput())
            {
                pinEntry.EnableForInput(true);
                pinEntry.SetActiveForInput(this);
            }

            if (messageQueueCount)
                messageQueueCount.enabled = false;
        }
        else
        {
            if (UseInitialScreenText)
            {
                sb.Append(initialScreenText);
                sb.Append("\n");
            }
            else
                sb.Append(TerminalDescription);

            // A locked terminal names its requirement, and one tablet name prefix also mentions
            // the dongle.
            if (RequiresSecurityPin() && !unlocked)
            {
                if (_transform.name.StartsWith("EdnaTablet"))
                    sb.Append(": <color=red>Security Dongle</color> and PIN Required");
                else
                    sb.Append(": PIN Required");
            }

            sb.Append(": Waiting for input...\n<size=80%>[<color=orange>Interact</color>] to continue...</size>");
        }

        return sb.ToString();

    }

    /// <summary>
    /// Turns off the stored start text and redraws at once.
    /// </summary>
    public virtual void ResetInitialScreenText()
    {
        UseInitialScreenText = false;
        ScreenText.text = GetScreenText();
    }

    public virtual string GetName()
    {
        return _transform.name;
    }

    /// <summary>
    /// Runs about once every 0.95 s outside Waiting. It logs out when the player is more than about
    /// 6.7 units away (squared 45), or, for an unfocused non-tablet, when the terminal is outside
    /// the player's view, tested at the player's height. isLoggingOut lets both tests together
    /// start at most one log-out.
    /// </summary>
    public virtual void HandlePlayerDistance(float deltaTime)
    {
        if (distanceCounter > 0.95f)
        {
            distanceCounter = 0;

            if (screenState != ScreenState.Waiting && playerManager)
            {
                if ((_transform.position - playerManager.GetTransform().position).sqrMagnitude > 45)
                {
                    if (!isLoggingOut)
                    {
                        isLoggingOut = true;
                        StartCoroutine(LogOut(true));
                    }
                }

                if (!isTablet && !playerManager.IsBusyFocussingOnTerminal() && !playerManager.IsFocussedOnTerminal())
                {
                    if (!PhysicsUtility.IsPositionInView(playerManager.GetTransform(), 
                            new Vector3(_transform.position.x, playerManager.GetTransform().position.y, _transform.position.z),
                        playerManager.GetPlayerGameCamera().fieldOfView))
                    {
                        if (!isLoggingOut)
                        {
                            isLoggingOut = true;
                            StartCoroutine(LogOut(true));
                        }
                    }
                }
            }
        }

        distanceCounter += deltaTime;
    }

    /// <summary>
    /// Blocks navigation while the camera moves to the terminal or while the player is in a menu.
    /// </summary>
    public virtual bool AllowInputUpdate()
    {
        if (playerManager && (playerManager.IsBusyFocussingOnTerminal() || playerManager.IsPlayerInMenu()))
            return false;

        return true;
    }

    public virtual bool AllowInputActivate()
    {
        if (playerManager && playerManager.IsBusyFocussingOnTerminal())
            return false;

        return true;
    }

    /// <summary>
    /// Handles input each frame. Escape or B logs out when the terminal is focused or is the
    /// settings tablet; then, when not logging out, it runs the distance check and handles
    /// navigation for the current state. A held direction repeats every 0.15 s.
    /// </summary>
    public virtual void Update()
    {
        if (lockInput)
            return;

        if (isSettingsTablet || (hasPlayerManager && playerManager.IsFocussedOnTerminal()))
        {
            if (replayer.GetButtonDown(RewiredConsts.Action.Esc) || replayer.GetButtonDown(RewiredConsts.Action.XboxStyle_B))
            {
                if (IsPlayerFacingTerminal())
                {
                    Debug.Log("ComputerInterface: triggering a log out button press at " + Time.time + " - isLoggingOut=" + isLoggingOut);
                    if (!isLoggingOut)
                    {
                        isLoggingOut = true;
                        StartCoroutine(LogOut(true));
                    }
                }
            }
        }

        if (!isLoggingOut)
        {
            HandlePlayerDistance(Time.deltaTime);
            secondCounter += Time.deltaTime;

            if (isOptionsTabletInMainMenu || AllowInputUpdate())
            {
                if (screenState != ScreenState.Waiting)
                {
                    // While the network error shows, Interact is the only input: it logs out if
                    // the player faces the terminal, and then redraws.
                    if (hasNetworkPDK)
                    {
                        if (replayer.GetButtonDown(RewiredConsts.Action.Interact))
                        {
                            if (IsPlayerFacingTerminal())
                            {
                                if (!isLoggingOut)
                                {
                                    isLoggingOut = true;
                                    StartCoroutine(LogOut(true));
                                }
                            }

                            RefreshScreen();
                        }
                    }
                    else
                    {
                        bool navDown;
                        bool navUp;
                        bool navUpHeld;
                        bool navDownHeld;

                        // On keyboard, ControlModule_UpDown moves down and ControlModule_LeftRight
                        // moves up; on controllers the negative side of GeneralInput_UpDown moves
                        // down.
                        if (InputHandler.GetControllerType() == ControllerType.Keyboard)
                        {
                            navDown = replayer.GetButtonDown(RewiredConsts.Action.ControlModule_UpDown); 
                            navUp = replayer.GetButtonDown(RewiredConsts.Action.ControlModule_LeftRight);
                            navUpHeld = replayer.GetButton(RewiredConsts.Action.ControlModule_LeftRight);
                            navDownHeld = replayer.GetButton(RewiredConsts.Action.ControlModule_UpDown);
                        }
                        else
                        {
                            navDown = replayer.GetNegativeButtonDown(RewiredConsts.Action.GeneralInput_UpDown);
                            navUp = replayer.GetButtonDown(RewiredConsts.Action.GeneralInput_UpDown);
                            navUpHeld = replayer.GetButton(RewiredConsts.Action.GeneralInput_UpDown);
                            navDownHeld = replayer.GetNegativeButton(RewiredConsts.Action.GeneralInput_UpDown);
                        }

                        // The first press counts through GetButtonDown; holding the button then
                        // adds a step every 0.15 s.
                        if (navUpHeld)
                        {
                            if (navUpCounter > 0.15f)
                            {
                                navUp = true;
                                navUpCounter = 0;
                            }

                            navUpCounter += Time.deltaTime;
                        }
                        else
                            navUpCounter = 0;

                        if (navDownHeld)
                        {
                            if (navDownCounter > 0.15f)
                            {
                                navDown = true;
                                navDownCounter = 0;
                            }

                            navDownCounter += Time.deltaTime;
                        }
                        else
                            navDownCounter = 0;

                        /*
                         *  MENU
                         */

                        if (screenState == ScreenState.Menu)
                        {
                            if (newsRawImage)
                                newsRawImage.enabled = false;

                            // NAV UP - NAV DOWN
                            if ((navUp || navDown) && IsPlayerFacingTerminal())
                            {
                                StopMultimediaPlayback();

                                computerAudio.clip = NavigationSound;
                                computerAudio.Play();
                                Person p = GetPerson();

                                // Navigation needs a scanned Person; without one an error shows
                                // for 2 s.
                                if (p)
                                {
                                    if (navUp)
                                    {
                                        // Wraps at both ends: up from 0 goes to the last item, and
                                        // down from the last goes to 0.
                                        mainMenuIndex--;

                                        if (mainMenuIndex < 0)
                                            mainMenuIndex = menuItems.Count - 1;
                                    }
                                    else if (navDown)
                                    {
                                        mainMenuIndex++;

                                        if (mainMenuIndex > menuItems.Count - 1)
                                            mainMenuIndex = 0;
                                    }

                                    RefreshScreen();
                                    DisableRemoteCamera();
                                }
                                else
                                {
                                    ScreenText.text = "Unable to scan your person.  Please position yourself closer.";
                                    if (!isWaitingToResetScreen)
                                        StartCoroutine(WaitToResetScreen());
                                }
                            }
                            // ENTER
                            else if (replayer.GetButtonDown(RewiredConsts.Action.Interact))
                            {
                                if (IsPlayerFacingTerminal())
                                {
                                    bool shouldEnter;

                                    // Outside the Introduction options tablet, selection waits
                                    // until the player's UI key input is enabled and no robot clip
                                    // is playing.
                                    if (isOptionsTabletInMainMenu)
                                        shouldEnter = true;
                                    else if (!playerManager.DisabledPlayerUIKeyInput() && !playerInteractiveRobot.IsPlayingAudioClip())
                                        shouldEnter = true;
                                    else
                                        shouldEnter = false;

                                    if (shouldEnter)
                                    {
                                        bool shouldEnterMenu = false;

                                        if (RequiresSecurityPin())
                                        {
                                            if (unlocked)
                                                shouldEnterMenu = true;
                                        }
                                        else
                                            shouldEnterMenu = true;

                                        Debug.Log("ComputerInterface: handling enter button down = " + shouldEnterMenu);

                                        if (shouldEnterMenu)
                                        {
                                            if (screenState == ScreenState.Menu)
                                            {
                                                // Ignores Enter within 0.5 s of the last main menu
                                                // time or the last handled action, so the press that
                                                // opened the menu does not also open an item.
                                                if (!(Time.time - lastHandledUIAction <= 0.5f) && !(Time.time - lastMainMenuTime <= 0.5f))
                                                {
                                                    UpdateScreenState(ScreenState.SubMenu);
                                                    itemIndex = 0;
                                                    RefreshScreen();
                                                }
                                            }
                                        }

                                        UpdatePlayerUIBasedOnScreenState();
                                    }
                                }
                            }
                        }
                        /*
                         *  SUB MENU
                         */
                        else if (screenState == ScreenState.SubMenu)
                        {
                            bool jumpPressed = replayer.GetButtonDown(RewiredConsts.Action.Interact);
                            // disabledKeyInput stays true, letting the key act, unless the player
                            // manager reports UI key input disabled or a robot clip playing.
                            bool disabledKeyInput = true;

                            if (playerManager)
                            {
                                if (playerManager.DisabledPlayerUIKeyInput() || playerInteractiveRobot.IsPlayingAudioClip())
                                    disabledKeyInput = false;
                            }

                            if (navUp || navDown || jumpPressed)
                            {
                                if (IsPlayerFacingTerminal())
                                {
                                    if (disabledKeyInput)
                                    {
                                        computerAudio.clip = NavigationSound;
                                        computerAudio.Play();
                                        Person p = GetPerson();

                                        if (p)
                                        {
                                            if (selectedMenuItem != null && selectedMenuItem.HasAudio())
                                            {
                                                // Audio items need the network: on it, keys move
                                                // among geoTags.Count plus one positions; off it,
                                                // any key returns to Menu.
                                                if (playerHelmet.IsConnectedToNetwork())
                                                {
                                                    if (navUp)
                                                    {
                                                        itemIndex--;

                                                        if (itemIndex < 0)
                                                            itemIndex = geoTags.Count;
                                                    }
                                                    else if (navDown)
                                                    {
                                                        itemIndex++;

                                                        if (itemIndex > geoTags.Count)
                                                            itemIndex = 0;
                                                    }
                                                }
                                                else
                                                {
                                                    UpdateScreenState(ScreenState.Menu);
                                                    RefreshScreen();
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_INVERTED_LOOK"))
                                            {
                                                // Each settings item wraps itemIndex over its option
                                                // count plus Exit, matching the lists ReplaceTokens
                                                // draws; this one has three positions.
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 2;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 2)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_MUSIC_VOLUME"))
                                            {
                                                // Four positions: Normal, Quiet, Off and Exit.
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_CHARACTER_VOLUME"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_DIALOGUE_VOLUME"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.HasAudio())
                                            {
                                                itemIndex++;

                                                if (itemIndex >= selectedMenuItem.GetTokenValues().Length)
                                                    UpdateScreenState(ScreenState.Menu);
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_ANTI_ALIASING"))
                                            {
                                                // Four positions: Normal, High, Off and Exit.
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_MOTION_BLUR"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 2;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 2)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_LOCALIZATION"))
                                            {
                                                // One position per supported language plus Exit at
                                                // index Length.
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = JSONManager.SupportedLanguages.Length;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > JSONManager.SupportedLanguages.Length)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_SHADOWS"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 2;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 2)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_FRAME_RATE"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_FIELD_OF_VIEW"))
                                            {
                                                // Five positions: the four field-of-view values and
                                                // Exit.
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 4;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 4)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_AMBIENT_OCCLUSION"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_LOOK_SENSITIVITY"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_VSYNC"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_TERRAIN_DRAW"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 2;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 2)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_QUALITY"))
                                            {
                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = 3;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > 3)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_RESOLUTION"))
                                            {
                                                // One position per listed resolution plus Exit at
                                                // index Length.
                                                Resolution[] resolutions = InputDetection.Resolutions;

                                                if (navUp)
                                                {
                                                    itemIndex--;

                                                    if (itemIndex < 0)
                                                        itemIndex = resolutions.Length;
                                                }
                                                else if (navDown)
                                                {
                                                    itemIndex++;

                                                    if (itemIndex > resolutions.Length)
                                                        itemIndex = 0;
                                                }
                                            }
                                            else
                                            {
                                                // For any other item a key stops a playing video
                                                // and, once 0.1 s has passed since the last state
                                                // change, returns to Menu.
                                                if (MoviePlayback && MoviePlayback.IsPlaying())
                                                    MoviePlayback.Stop();

                                                if (!(Time.time - lastMenuStateChange <= 0.1f))
                                                {
                                                    UpdateScreenState(ScreenState.Menu);
                                                }
                                            }

                                            // Redraws after every handled key, Enter included,
                                            // before the selection logic below runs.
                                            RefreshScreen();
                                            DisableRemoteCamera();
                                        }
                                        else
                                        {
                                            ScreenText.text = "Unable to scan your person.  Please position yourself closer.";
                                            if (!isWaitingToResetScreen)
                                                StartCoroutine(WaitToResetScreen());
                                        }
                                    }
                                }
                            }

                            if (jumpPressed)
                            {
                                if (IsPlayerFacingTerminal())
                                {
                                    // Selection is ignored within 0.5 s of leaving the main menu.
                                    if (!(Time.time - lastMainMenuTime <= 0.5f))
                                    {
                                        if (selectedMenuItem != null && selectedMenuItem.IsLogAudio)
                                        {
                                            string audioName = selectedMenuItem.AssociatedAudioFilename;

                                            // A .wav or .ogg extension in the JSON name is cut off
                                            // for Resources.Load; the clip plays only if the
                                            // in-ear speaker is idle, otherwise the helmet shows a
                                            // busy message.
                                            if (audioName.EndsWith(".wav") || audioName.EndsWith(".ogg"))
                                                audioName = audioName.Substring(0, audioName.Length - 4);

                                            logAudioFile = Resources.Load("Audio/NarrativeGeoTags/" + audioName) as AudioClip;
                                            AudioSource source = playerHelmet.GetInEarLeftAudioSpeaker();

                                            if (!source.isPlaying)
                                            {
                                                source.clip = logAudioFile;
                                                source.volume = 1f;
                                                source.Play();
                                                playerHelmet.SetMessageText("Terminal media link established. Playing in-ear audio...");
                                                if (roboticVoice.DoShowSubtitles() && !string.IsNullOrEmpty(logAudioSubtitleText))
                                                    roboticVoice.ShowSubtitle(logAudioSubtitleText, source.clip.length);
                                            }
                                            else
                                            {
                                                playerHelmet.SetMessageText("In ear audible implant is busy: unable to play log entry.  Please try again...");
                                                playerCamera.PlayErrorSound();
                                            }

                                            RefreshScreen();
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_INVERTED_LOOK"))
                                        {
                                            // Options 0 and 1 store and save the setting, redraw,
                                            // and apply the inversion to the mouse controller at
                                            // once; option 2 is Exit.
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_inverted_look", "disabled");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                                playerManager.GetMouseController().InvertLook(false);
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_inverted_look", "enabled");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                                playerManager.GetMouseController().InvertLook(true);
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_MUSIC_VOLUME"))
                                        {
                                            // For this setting, as for most of the ones below,
                                            // only the stored value is saved here; Exit plays the
                                            // navigation sound and returns to Menu.
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_music_volume", "normal");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_music_volume", "quiet");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_music_volume", "off");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_CHARACTER_VOLUME"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_character_volume", "normal");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_character_volume", "quiet");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_character_volume", "loud");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_DIALOGUE_VOLUME"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_dialogue_volume", "normal");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_dialogue_volume", "quiet");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_dialogue_volume", "loud");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_ANTI_ALIASING"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_anti_alias", "normal");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_anti_alias", "high");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_anti_alias", "off");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_MOTION_BLUR"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_motion_blur", "disabled");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_motion_blur", "enabled");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_LOCALIZATION"))
                                        {
                                            // A language choice stores the setting, reloads the
                                            // JSON in that language and refreshes the localized
                                            // text, while Exit returns to Menu; the settings are
                                            // saved either way.
                                            if (itemIndex < JSONManager.SupportedLanguages.Length)
                                            {
                                                gameDataManager.SetGameSettings("settings_localization", JSONManager.SupportedLanguages[itemIndex]);
                                                jsonManager.LoadJSON(JSONManager.SupportedLanguages[itemIndex]);
                                                TextManager tm = (TextManager) gameDataManager.transform.GetComponent(typeof(TextManager));
                                                tm.UpdateTextForLocalization();
                                                if (roboticVoice)
                                                    roboticVoice.ShowSubtitle("Updated language settings...", 2.5f);
                                            }

                                            if (itemIndex == JSONManager.SupportedLanguages.Length)
                                                UpdateScreenState(ScreenState.Menu);

                                            gameDataManager.SaveGameSettings();
                                            RefreshScreen();
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_SHADOWS"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_shadows", "hard");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_shadows", "soft");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_FRAME_RATE"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_frame_rate", "60");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_frame_rate", "30");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_frame_rate", "-1");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_FIELD_OF_VIEW"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_field_of_view", "75");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_field_of_view", "85");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_field_of_view", "95");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                gameDataManager.SetGameSettings("settings_field_of_view", "105");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 4)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_AMBIENT_OCCLUSION"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_ambient_occlusion", "performance");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_ambient_occlusion", "quality");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_ambient_occlusion", "none");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_LOOK_SENSITIVITY"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_look_sensitivity", "slow");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_look_sensitivity", "medium");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_look_sensitivity", "fast");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_VSYNC"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_vsync", "every_vblank");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_vsync", "every_second_vblank");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_vsync", "off");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_TERRAIN_DRAW"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                gameDataManager.SetGameSettings("settings_terrain_draw", "performance");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_terrain_draw", "quality");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_QUALITY"))
                                        {
                                            if (itemIndex == 0)
                                            {
                                                // Quality also switches Unity's quality level right
                                                // away (0, 1 or 2, applying expensive changes) and
                                                // mirrors the level in PlayerPrefs.
                                                gameDataManager.SetGameSettings("settings_quality", "performance");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                                QualitySettings.SetQualityLevel(0, true);
                                                PlayerPrefs.SetInt("game_settings_quality", 0);
                                            }
                                            else if (itemIndex == 1)
                                            {
                                                gameDataManager.SetGameSettings("settings_quality", "default");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                                QualitySettings.SetQualityLevel(1, true);
                                                PlayerPrefs.SetInt("game_settings_quality", 1);
                                            }
                                            else if (itemIndex == 2)
                                            {
                                                gameDataManager.SetGameSettings("settings_quality", "quality");
                                                gameDataManager.SaveGameSettings();
                                                RefreshScreen();
                                                QualitySettings.SetQualityLevel(2, true);
                                                PlayerPrefs.SetInt("game_settings_quality", 2);
                                            }
                                            else if (itemIndex == 3)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.IsGameSetting("SETTINGS_RESOLUTION"))
                                        {
                                            Resolution[] resolutions = InputDetection.Resolutions;

                                            // Applies the resolution picked from the same list
                                            // drawn on screen, in fullscreen, and stores its width
                                            // and height in PlayerPrefs; the redraw is delayed 0.1
                                            // s.
                                            if (itemIndex < resolutions.Length)
                                            {
                                                Debug.Log("Setting screen resolution to " + resolutions[itemIndex].width + "x" + resolutions[itemIndex].height);
                                                Screen.SetResolution(resolutions[itemIndex].width, resolutions[itemIndex].height, true);
                                                PlayerPrefs.SetInt("game_settings_resolution_width", resolutions[itemIndex].width);
                                                PlayerPrefs.SetInt("game_settings_resolution_height", resolutions[itemIndex].height);
                                                StartCoroutine(WaitToRefreshScreen());
                                                gameDataManager.SaveGameSettings();
                                            }
                                            else if (itemIndex == resolutions.Length)
                                            {
                                                computerAudio.clip = NavigationSound;
                                                computerAudio.Play();
                                                UpdateScreenState(ScreenState.Menu);
                                                RefreshScreen();
                                            }
                                        }
                                        else if (selectedMenuItem != null && selectedMenuItem.HasNews())
                                            RefreshScreen();
                                    }

                                    // After any selection the HUD follows the new state.
                                    UpdatePlayerUIBasedOnScreenState();
                                }
                            }
                        }
                        
                        else if (screenState == ScreenState.PinEntry)
                        {
                            // While the PIN screen is up, it is redrawn every frame.
                            RefreshScreen();
                            pinInitialized = true;
                        }
                    }
                }
            }
        }
    }

    public virtual void UpdatePlayerUIBasedOnScreenState()
    {
        // The HUD shows only in Waiting; the Introduction options tablet leaves it alone.
        if (playerUI && !isOptionsTabletInMainMenu)
        {
            if (GetScreenState() == ScreenState.Waiting)
                playerUI.ShowInView();
            else
                playerUI.HideFromView();
        }
    }

    public virtual ScreenState GetScreenState()
    {
        return screenState;
    }

    public virtual void RefreshScreen()
    {
        ScreenText.text = GetScreenText();
    }

    /// <summary>
    /// Resets to idle without LogOut's camera and HUD restore steps: it hides the dossier and
    /// camera, resets both cursors, redraws, releases PIN input, stops media and then updates the
    /// HUD.
    /// </summary>
    public virtual void ResetToWaiting()
    {
        if (dossierPlaneRenderer)
            dossierPlaneRenderer.enabled = false;

        DisableRemoteCamera();
        mainMenuIndex = 0;
        itemIndex = 0;
        UpdateScreenState(ScreenState.Waiting);
        RefreshScreen();

        if (pinEntry && pinEntry.IsEnabledForInput())
            pinEntry.EnableForInput(false);

        StopMultimediaPlayback();
        UpdatePlayerUIBasedOnScreenState();
    }

    /// <summary>
    /// Works like ResetToWaiting but lands on Menu and does not redraw;
    /// ComputerVideoPlaybackHandler refreshes afterwards.
    /// </summary>
    public virtual void ResetToMainMenu()
    {
        if (dossierPlaneRenderer)
            dossierPlaneRenderer.enabled = false;

        DisableRemoteCamera();
        mainMenuIndex = 0;
        itemIndex = 0;
        UpdateScreenState(ScreenState.Menu);
        StopMultimediaPlayback();
    }
}
