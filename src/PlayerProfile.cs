/*
 * Shows the player's acuity messages on screen. ShowAcuity fades the text and its background in
 * and starts HideNotificationIcon, which holds the message, may record a clue-recognition time,
 * then fades both out and disables them. For five seconds after Start, and after most scene loads,
 * WaitForActive keeps ShowAcuity from showing anything; ShowInstruction and HideInstruction set
 * text directly and skip that check. Awake must run first: it finds its collaborators by tag and
 * child name and registers an InteractiveCharacterHandler with the JSON manager, and the geo-tag
 * queries go through that same handler.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class PlayerProfile : MonoBehaviour {

    // notification icons etc


    public Image PlayerDataKeyNotification;

    private PlayerVocalAudio playerVocalAudio;
    /// <summary>
    /// Order matters: TriggerNarrativePDKsToIndex sets only the first key here that has no stored
    /// value, so each call moves one step down this list. Keys ending in "_Value" get a letter; all
    /// other keys get true.
    /// </summary>
    [System.NonSerialized]
    public static string[] NarrativePlayerDataKeys = new string[]{
        "informed_of_data_packets", "MainQuartersRebooted", "CommTowerRebooted",
        "NAIC29_Key1_Imported", "NAIC29_Key1_Value", "NAIC29_CaveMain_Imported",
        "NAIC29_Key2_Imported", "NAIC29_Key2_Value", "NAIC29_Hibernation_Imported",
        "NAIC29_Key3_Imported", "NAIC29_Key3_Value", "NAIC29_Bioreserve1_Imported",
        "NAIC29_Key4_Imported", "NAIC29_Key4_Value", "NAIC29_Storage2_Imported",
        "NAIC29_Key5_Imported", "NAIC29_Key5_Value", "NAIC29_CaveSmall_Imported",
        "NAIC29_Key6_Imported", "NAIC29_Key6_Value", "NAIC29_Storage1_Imported",
        "NAIC29_Key7_Imported", "NAIC29_Key7_Value", "NAIC29_Canyon_Imported",
        "NAIC29_Key8_Imported", "NAIC29_Key8_Value", "NAIC29_CanyonCommTower_Imported",
        "told_edna_naic29_data_packet_code", "cyririx_facility_quarters_valve", "cyririx_facility_navigation_valve",
        "cyririx_facility_storage_valve", "statis_pod_tanks_full", "mq_head_inserted",
        "pulled_cyririx_facility_lever"
    }; 


    // acuity elements
    public TextMeshProUGUI AcuityText;
    public float AcuityTextMovementModifier = 4f;
    /// <summary>
    /// ShowInstruction applies this alpha at once. ShowAcuity fades the text up to it over 0.25
    /// seconds.
    /// </summary>
    public float AcuityTextAlpha = 0.8f;
    public Image AcuityTextBackground;

    private Transform acuityTextTransform;
    private Transform acuityTextBackgroundTransform;
    /// <summary>
    /// Stored once so every ShowAcuity fade-in brings the background back to its authored colour,
    /// even after HideNotificationIcon has faded its alpha to zero.
    /// </summary>
    private Color acuityTextBackgroundDefaultColor;
    private GameTask gameTask;
    private Transform player;
    private PlayerInventory playerInventory;
    private PlayerManager playerManager;
    private MenuUIHandler menuUIHandler;
    private PlayerAudio playerAudio;

    /// <summary>
    /// When false, ShowAcuity does nothing except stop a pending hide. WaitForActive clears it and
    /// sets it again.
    /// </summary>
    private bool active;

    private Transform _transform;

    private GameDataManager gameDataManager;
    private JSONManager jsonManager;
    private InteractiveCharacterJSON interactiveCharacterJSON = new InteractiveCharacterJSON();
    private InteractiveCharacterHandler interactiveCharacterHandler;

    /// <summary>
    /// Finds its collaborators by tag and by the "PlayerVocals" child. If either tag or that child
    /// is missing, the calls that follow throw.
    /// </summary>
    public void Awake () {
        _transform = transform;

        jsonManager = (JSONManager) GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
        gameDataManager = GameDataManager.GetInstance();
        player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
        playerVocalAudio = (PlayerVocalAudio) _transform.Find("PlayerVocals").GetComponent(typeof(PlayerVocalAudio));
        gameTask = (GameTask) jsonManager.GetComponent(typeof(GameTask));
        menuUIHandler = playerManager.GetMenuUIHandler();


        // The icon and the acuity text start hidden. The text alpha is set here so a later plain
        // enable shows it at the configured transparency.
        PlayerDataKeyNotification.enabled = false;

        AcuityText.text = string.Empty;
        Color c = AcuityText.color;
        c.a = AcuityTextAlpha;
        AcuityText.color = c;
        AcuityText.enabled = false;
        AcuityTextBackground.enabled = false;
        acuityTextTransform = (Transform) AcuityText.GetComponent(typeof(Transform));
        acuityTextLocalPositions.Add(AcuityText, acuityTextTransform.localPosition);
        acuityTextBackgroundTransform = (Transform) AcuityTextBackground.GetComponent(typeof(Transform));
        acuityTextBackgroundDefaultColor = AcuityTextBackground.color;
        acuityTextBackgroundDefaultPosition = acuityTextBackgroundTransform.localPosition;

        // The JSON listener holds this same handler, so HasGeoTagData and GetGeoTagData read
        // whatever that listener's handler contains.
        interactiveCharacterHandler = new InteractiveCharacterHandler("InteractiveCharacterDialogue", jsonManager, gameDataManager);
        interactiveCharacterJSON.interactiveCharacterHandler = interactiveCharacterHandler;
        jsonManager.AddJSONListener(interactiveCharacterJSON);
        
        playerInventory = playerManager.GetPlayerInventory();
        playerAudio = playerManager.GetPlayerAudio();
        SceneManager.sceneLoaded += OnSceneLoaded;
	}

    public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) {
        // clean up events if exiting game
        if(loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame") {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        // Restarts the five-second inactive window. Runs started earlier are not stopped. Example:
        // Start at 0 s and a scene load at 3 s; active turns false at 3 s, the first run sets it
        // true at 5 s, and the second run sets it true again at 8 s.
        if(loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame") {
            StartCoroutine(WaitForActive());
        }
        
    }

    public void Start() {
         StartCoroutine(WaitForActive());
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a timeScale of 0 keeps active false until time
    /// resumes.
    /// </summary>
    public IEnumerator WaitForActive() {
        active = false;
        yield return new WaitForSeconds(5f);
        active = true;
    }

    public GameTask GetGameTask() {
        return gameTask;
    }

    /// <summary>
    /// Checks only whether the text is enabled, so text from ShowInstruction counts as a
    /// notification too.
    /// </summary>
    public bool IsShowingNotification() { 
        return AcuityText.enabled;
    }

    /// <summary>
    /// Shows the text at the configured alpha with no fade and no hide timer, so it stays until
    /// HideInstruction is called or Update clears it while a menu is visible.
    /// </summary>
    public void ShowInstruction(string txt) {
        AcuityText.text = txt;
        AcuityText.enabled = true;
        Color c = AcuityText.color;
        c.a = AcuityTextAlpha;
        AcuityText.color = c;
        AcuityTextBackground.enabled = true;
        c = AcuityTextBackground.color;
        c.a = AcuityTextAlpha;
        AcuityTextBackground.color = c;
    }

    public void HideInstruction() {
        AcuityText.text = string.Empty;
        AcuityText.enabled = false;
        AcuityTextBackground.enabled = false;
    }

    public void ShowAcuity(string txt) {
        // Stops the hide sequence from an earlier message so its timer can't clear the new one.
        // This stop runs even when active is false.
        StopCoroutine("HideNotificationIcon");

        if (active) {
            StringBuilder sb = new StringBuilder();

            // The "[PIN]" placeholder is replaced by the pin code KeyCodeManager returns for the
            // "sebastian_locker_unlocked" key.
            if(txt.Contains("[PIN]")) {
                txt = txt.Replace("[PIN]", KeyCodeManager.GetPinCode("sebastian_locker_unlocked", gameDataManager));
            }

            sb.Append(txt);

            // Both alphas are set to zero before enabling so the fade coroutines below start from
            // invisible.
            AcuityText.text = sb.ToString();
            Color c = AcuityText.color;
            c.a = 0;
            AcuityText.color = c;
            AcuityText.enabled = true;
            c = AcuityTextBackground.color;
            c.a = 0;
            AcuityTextBackground.color = c;
            AcuityTextBackground.enabled = true;

            Color startColor = AcuityText.color;
            startColor.a = 0f;
            Color destColor = AcuityText.color;
            destColor.a = AcuityTextAlpha;
            StartCoroutine(UIUtility.ChangeColor(AcuityText, startColor, destColor, 0.25f));
            
            startColor = acuityTextBackgroundDefaultColor;
            startColor.a = 0f;
            // The background fades to its stored default colour, not to AcuityTextAlpha, so its
            // final alpha is whatever it was authored with.
            StartCoroutine(UIUtility.ChangeColor(AcuityTextBackground, startColor, acuityTextBackgroundDefaultColor, 0.25f));
            
            StartCoroutine("HideNotificationIcon");
        }
    }

    public Transform GetAcuityTextTransform() {
        return acuityTextTransform;
    }

    /// <summary>
    /// Waits 0.15 s, then holds for 3.5 s and fades out over 4.5 s. Opening the menu ends either
    /// phase early. In every case the text is cleared and both elements are disabled at the end.
    /// </summary>
    private IEnumerator HideNotificationIcon() {
        bool playInterjection = false;

        yield return new WaitForSeconds(0.15f);
        Vector3 textDest = AcuityText.transform.localPosition + (Vector3.up * AcuityTextMovementModifier);
        Vector3 textStart = AcuityText.transform.localPosition;
        
        Vector3 backDest = AcuityTextBackground.transform.localPosition + (Vector3.up * AcuityTextMovementModifier);
        Vector3 backStart = AcuityTextBackground.transform.localPosition;

        float duration = 3.5f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;

        bool playedSound = false;
        // Random.value above 0.3 gives about a 70% chance that the clue check runs once, 1.25 s
        // into the hold phase.
        bool rand = Random.value > 0.3f;

        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f); // smootherstep

            if (menuUIHandler.IsMenuActive()) {
                break;  }

            if (rand && !playedSound && timeDiff > 1.25f) {
                if(playInterjection) {
                    playerVocalAudio.SetInterjection();        
                }
                else if(lastClueRecognitionTime < 0 || !( Time.time - lastClueRecognitionTime <= 300f)) {
                    lastClueRecognitionTime = Time.time;
                }
                playedSound = true;
            }

            yield return null;
        }

        textDest = AcuityText.transform.localPosition + (Vector3.up * AcuityTextMovementModifier);
        textStart = AcuityText.transform.localPosition;
        
        backDest = AcuityTextBackground.transform.localPosition + (Vector3.up * AcuityTextMovementModifier);
        backStart = AcuityTextBackground.transform.localPosition;

        duration = 4.5f;
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        amount = 0;

        while (timeDiff < duration) {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;

            if (menuUIHandler.IsMenuActive()) {
                break;  }

            // Each frame lerps from the current alpha, not the starting one, so the fade speeds up
            // and reaches zero when amount reaches 1. Example: alpha 0.8 at amount 0.5 becomes
            // 0.4, and the next frame starts from 0.4.
            float a = Mathf.Lerp(AcuityText.color.a, 0, amount);
            Color c = AcuityText.color;
            c.a = a;
            AcuityText.color = c;
            
            float b = Mathf.Lerp(AcuityTextBackground.color.a, 0, amount);
            c = AcuityTextBackground.color;
            c.a = b;
            AcuityTextBackground.color = c;

            yield return null;
        }

        AcuityText.text = string.Empty;
        AcuityText.enabled = false;
        AcuityTextBackground.enabled = false;
    }

    /// <summary>
    /// Sets one missing key per call, then stops. "_Value" keys take the letter for gameEndingIndex
    /// and then advance it. Example: the first "_Value" key set gets the letter for index 1, and
    /// the next one gets index 2.
    /// </summary>
    public void TriggerNarrativePDKsToIndex() {
        for(int i=0; i<NarrativePlayerDataKeys.Length; i++) {
            string key = NarrativePlayerDataKeys[i];

            if(!gameDataManager.HasPlayerDataValue(key)) {
                if(key.EndsWith("_Value")) {
                    string val = KeyCodeManager.GetLetterByIndex(gameEndingIndex);
                    Debug.Log("PlayerProfile: setting " + key + " to " + val);
                    gameDataManager.SetPlayerData(key, val);
                    gameEndingIndex += 1;
                }
                else {
                    Debug.Log("PlayerProfile: setting " + key + " to true");
                    gameDataManager.SetPlayerData(key, true);
                }
                break;
            }
        }
    }

    /// <summary>
    /// -1 means no clue-recognition time has been recorded yet.
    /// </summary>
    private float lastClueRecognitionTime = -1;
    /// <summary>
    /// Lives only on this instance: it starts again at 1 each time the component is created,
    /// however many letters were set before.
    /// </summary>
    private int gameEndingIndex = 1;

    private Dictionary<TextMeshProUGUI, Vector3> acuityTextLocalPositions = new Dictionary<TextMeshProUGUI, Vector3>();
    private Vector3 acuityTextBackgroundDefaultPosition;

    private int testIndex = 0;

    public void Update() {
        // Any visible text is cleared every frame while the player manager reports a menu visible.
        // This includes instruction text.
        if (IsShowingNotification() && playerManager.IsMenuVisible()) {
            AcuityText.text = string.Empty;
            AcuityText.enabled = false;
            AcuityTextBackground.enabled = false;
        }

        // Editor-only K key: each press sets the next narrative key.
        if (PlayerManager.IsEditor && Input.GetKeyDown(KeyCode.K)) {
            TriggerNarrativePDKsToIndex();
        }
    }

    /// <summary>
    /// Counts the keys that have any stored value. A key listed twice counts twice, and a
    /// minTasksCompleted of zero or less always returns true.
    /// </summary>
    public bool DidCompleteTasks(int minTasksCompleted, string[] playerDataKeys) {
        int numComplete = 0;

        for(int i=0, l=playerDataKeys.Length; i<l; i++) {
            if(gameDataManager.HasPlayerDataValue(playerDataKeys[i])) {
                numComplete += 1;
            }
        }

        return numComplete >= minTasksCompleted;
    }

    
    public bool HasGeoTagData(string geoTagKey) {
        return interactiveCharacterHandler.HasGeoTagData(geoTagKey);
    }

    public InteractiveCharacterData GetGeoTagData(string geoTagKey) {
        return interactiveCharacterHandler.GetGeoTagData(geoTagKey);
    }

    public int GetTotalGeoTagCount() {
        return interactiveCharacterHandler.GetTotalDialogueCount();
    }

    public int GetFoundGeoTagCount() {
        List<string> textsFound = new List<string>();
        // The empty list is passed as the default, so a player with no stored texts gets 0.
        return gameDataManager.GetPlayerData("narrative_geo_tag_texts", textsFound).Count;
    }

}
