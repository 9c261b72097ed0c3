/*
 * Tracks which communications board sits in a trigger-collider socket and mirrors it into player
 * data, a status light and a text display. OnTriggerEnter records the first non-player object as
 * the board. OnTriggerExit, or a periodic bounds check in Update, clears it. Update also drives
 * two throttled tasks: a power monitor that writes the board's player-data key, and a display
 * refresh that derives commRadioBoardState from the board name's four-character prefix.
 */
using System;
using UnityEngine;
using System.Linq;

[Serializable]
public class CommRadioSocket : MonoBehaviour
{
    public string PlayerDataKeyName;

    /// <summary>
    /// When false, UpdateDisplay still switches the light to opening for a named board but leaves
    /// the text and commRadioBoardState untouched.
    /// </summary>
    public bool DoUpdateDisplay = true;

    public ObjectInteractionTrigger ObjectInteractionTriggerObj;

    private UnityEngine.Transform _transform;

    private UnityEngine.Collider _slotArea;

    private GameDataManager gameDataManager;

    private DoorStatusLight commRadioLight;

    private ResourceManager resourceManager;

    private LevelResource levelResource;

    public TMPro.TextMeshPro DisplayText;

    /// <summary>
    /// Only UpdateDisplay recomputes this, roughly every 1.7 s, so it can lag behind the actual
    /// slot contents.
    /// </summary>
    private CommRadioBoardState commRadioBoardState = CommRadioBoardState.Invalid;

    /// <summary>
    /// The board currently in the socket, or null; set by OnTriggerEnter and cleared by
    /// _handleRemovedBoard.
    /// </summary>
    private UnityEngine.Transform slotObject;

    /// <summary>
    /// These three timers each accumulate frame delta time and are reset to zero when their task
    /// runs.
    /// </summary>
    private float monitorPowerCounter;

    private float counter;

    private float displayCounter;

    public virtual void Awake()
    {
        _transform = gameObject.transform;
        _slotArea = (UnityEngine.Collider)_transform.GetComponent(typeof(UnityEngine.Collider));
        // Requires an object tagged PlayerDataManager that holds a ResourceManager; the level
        // resource itself is fetched in Start.
        resourceManager = (ResourceManager)UnityEngine.GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        gameDataManager = GameDataManager.GetInstance();
        // Requires a child named SingleDoorStatusLight with a DoorStatusLight; it stays in the
        // waiting state until a board is recognised.
        commRadioLight = (DoorStatusLight)((UnityEngine.Component)_transform.Find("SingleDoorStatusLight")).GetComponent(typeof(DoorStatusLight));
        commRadioLight.SetWaiting();
    }

    public virtual CommRadioBoardState GetCommRadioBoardState()
    {
        return commRadioBoardState;
    }

    public virtual void Start()
    {
        levelResource = resourceManager.GetCurrentLevelResource();
    }

    /// <summary>
    /// Climbs parents until a transform has no parent or its parent is tagged PropsCuller. A
    /// collider deep under the player therefore resolves to the Player-tagged root; e.g.
    /// Player/Hand/Collider returns Player when Player's parent is null or a PropsCuller.
    /// </summary>
    public virtual UnityEngine.Transform GetRootTransform(UnityEngine.Transform t)
    {
        if ((bool)t.parent && !((UnityEngine.Component)t.parent).CompareTag("PropsCuller"))
        {
            return GetRootTransform(t.parent);
        }
        return t;
    }

    public virtual void OnTriggerEnter(UnityEngine.Collider col)
    {
        UnityEngine.Transform rootTransform = GetRootTransform(((UnityEngine.Component)col).gameObject.transform);
        if (!((UnityEngine.Component)rootTransform).CompareTag("Player") && !(bool)slotObject)
        {
            // The first non-player collider to enter an empty slot becomes the slotted board; making it kinematic
            // stops physics pulling it out of the socket.
            slotObject = ((UnityEngine.Component)col).transform;
            UnityEngine.Rigidbody rigidbody = (UnityEngine.Rigidbody)((UnityEngine.Component)slotObject).GetComponent(typeof(UnityEngine.Rigidbody));
            if ((bool)rigidbody)
            {
                rigidbody.isKinematic = true;
            }
        }
    }

    public virtual void OnTriggerExit(UnityEngine.Collider col)
    {
        CommRadioSocket commRadioSocket = this;
        UnityEngine.Transform rootTransform = GetRootTransform(((UnityEngine.Component)col).gameObject.transform);
        // Only the exact transform recorded as slotObject counts; other objects leaving the
        // trigger are ignored.
        if (!((UnityEngine.Component)rootTransform).CompareTag("Player") && ((UnityEngine.Component)col).transform == commRadioSocket.slotObject)
        {
            commRadioSocket._handleRemovedBoard();
        }
    }

    /// <summary>
    /// The length check matches SaveCommBoardData, which needs a four-character prefix.
    /// </summary>
    private void _handleRemovedBoard()
    {
        ((TMPro.TMP_Text)DisplayText).text = "Missing Quantum Radio communications board";
        if ((bool)slotObject && ((UnityEngine.Object)slotObject).name.Length > 3)
        {
            SaveCommBoardData(((UnityEngine.Object)slotObject).name, false);
        }
        slotObject = null;
    }

    private void MonitorPowerLevel(float deltaTime)
    {
        // Runs once the counter passes 0.75 s. With total energy under 0.1, a slotted board's key
        // is cleared. With power and a board, its key is set true. With power and no board, the
        // key of every prefab name on ObjectInteractionTriggerObj is cleared. With no power and no
        // board, nothing is written.
        if (!(monitorPowerCounter <= 0.75f))
        {
            monitorPowerCounter = 0;
            if (!(levelResource.GetTotalEnergy() >= 0.1f))
            {
                if ((bool)slotObject)
                {
                    SaveCommBoardData(((UnityEngine.Object)slotObject).name, false);
                }
            }
            else if ((bool)slotObject)
            {
                SaveCommBoardData(((UnityEngine.Object)slotObject).name, true);
            }
            else
            {
                int num = 0;
                string[] objectPrefabNames = ObjectInteractionTriggerObj.ObjectPrefabNames;
                var length = objectPrefabNames.Length;
                while (num < length)
                {
                    SaveCommBoardData(objectPrefabNames[num], false);
                    num++;
                }
            }
        }
        monitorPowerCounter += deltaTime;
    }

    public virtual void Update()
    {
        // enabled gates only the bounds check; power monitoring and display refresh run
        // regardless.
        if (enabled)
        {
            if (!(counter <= 1.1f))
            {
                counter = 0;
                // Roughly every 1.1 s, a board whose position has left the collider's bounds is
                // treated as removed, even if no trigger exit was received.
                if ((bool)slotObject && !_slotArea.bounds.Contains(slotObject.position))
                {
                    _handleRemovedBoard();
                }
            }
            counter += UnityEngine.Time.deltaTime;
        }
        MonitorPowerLevel(UnityEngine.Time.deltaTime);
        UpdateDisplay(UnityEngine.Time.deltaTime);
    }

    /// <summary>
    /// Runs once the counter passes 1.7 s. It maps the slotted board's name prefix to display text,
    /// light state and commRadioBoardState. OldL and Main both resolve to the Main state.
    /// </summary>
    public virtual void UpdateDisplay(float deltaTime)
    {
        if (!(displayCounter <= 1.7f))
        {
            if ((bool)slotObject && ((UnityEngine.Object)slotObject).name.Length > 3)
            {
                commRadioLight.Blink = false;
                commRadioLight.SetOpening();
                if (DoUpdateDisplay)
                {
                    // The enclosing length check guarantees at least four characters here.
                    string text = ((UnityEngine.Object)slotObject).name.Substring(0, 4);
                    if (text == "Ogre")
                    {
                        ((TMPro.TMP_Text)DisplayText).text = "Virus loaded:\nReboot to confirm payload injection.";
                        // A virus board shows the invalid light blinking; the other recognised
                        // boards keep the steady opening light set above.
                        commRadioLight.SetInvalid();
                        commRadioLight.Blink = true;
                        commRadioBoardState = CommRadioBoardState.Virus;
                    }
                    else if (text == "OldL")
                    {
                        TMPro.TextMeshPro displayText = DisplayText;
                        ((TMPro.TMP_Text)displayText).text = "Naic Main Quantum Radio connected";
                        commRadioBoardState = CommRadioBoardState.Main;
                    }
                    else if (text == "Main")
                    {
                        TMPro.TextMeshPro displayText2 = DisplayText;
                        ((TMPro.TMP_Text)displayText2).text = "Naic Main Quantum Radio connected";
                        commRadioBoardState = CommRadioBoardState.Main;
                    }
                    else if (text == "AltO")
                    {
                        TMPro.TextMeshPro displayText3 = DisplayText;
                        ((TMPro.TMP_Text)displayText3).text = "Naic Alternate Quantum Radio connected";
                        commRadioBoardState = CommRadioBoardState.MainAlt;
                    }
                    else if (text == "DONM")
                    {
                        TMPro.TextMeshPro displayText4 = DisplayText;
                        ((TMPro.TMP_Text)displayText4).text = "D.O.N. Quantum Radio connected";
                        commRadioBoardState = CommRadioBoardState.DON;
                    }
                    else
                    {
                        // Any unrecognised prefix falls back to Invalid with the waiting light.
                        TMPro.TextMeshPro displayText5 = DisplayText;
                        ((TMPro.TMP_Text)displayText5).text = "Invalid Comm Board";
                        commRadioLight.SetWaiting();
                        commRadioBoardState = CommRadioBoardState.Invalid;
                    }
                }
            }
            else
            {
                TMPro.TextMeshPro displayText6 = DisplayText;
                ((TMPro.TMP_Text)displayText6).text = "<color=yellow>Missing Quantum Radio communications board</color>";
                commRadioBoardState = CommRadioBoardState.Invalid;
                commRadioLight.SetWaiting();
            }
            displayCounter = 0;
        }
        displayCounter += deltaTime;
    }

    /// <summary>
    /// Uses the same prefixes as UpdateDisplay to pick a player-data key. OldL and Main share one
    /// key. Names shorter than four characters or with unknown prefixes write nothing.
    /// </summary>
    public virtual void SaveCommBoardData(string slotObjectName, bool put)
    {
        if (string.IsNullOrEmpty(slotObjectName) || slotObjectName.Length < 4)
        {
            return;
        }
        string text = slotObjectName.Substring(0, 4);
        if (text == "Ogre")
        {
            SetPlayerDataKey("replaced_spooky_radio_comm_boards", put);
        }
        else if (text == "OldL")
        {
            SetPlayerDataKey("placed_main_quarters_board", put);
        }
        else if (text == "Main")
        {
            SetPlayerDataKey("placed_main_quarters_board", put);
        }
        else if (text == "AltO")
        {
            SetPlayerDataKey("placed_alt_main_quarters_board", put);
        }
        else if (text == "DONM")
        {
            SetPlayerDataKey("replaced_don_spooky_circuit_board", put);
        }
    }

    /// <summary>
    /// Writes only when the key is missing or holds a different value, so the repeated
    /// power-monitor ticks don't rewrite unchanged data.
    /// </summary>
    public virtual void SetPlayerDataKey(string name, bool val)
    {
        if (gameDataManager.HasPlayerDataKey(name))
        {
            bool playerData = gameDataManager.GetPlayerData(name, false);
            if (playerData != val)
            {
                gameDataManager.SetPlayerData(name, val);
            }
        }
        else
        {
            gameDataManager.SetPlayerData(name, val);
        }
    }

    /// <summary>
    /// A case-insensitive prefix match on the live slot rather than the cached board state. It is
    /// true only while a board is recorded and its position lies inside the collider's bounds.
    /// </summary>
    public virtual bool IsBoardInSlot(string nameStartsWith)
    {
        bool result;
        if ((bool)slotObject && _slotArea.bounds.Contains(slotObject.position))
        {
            result = ((UnityEngine.Object)slotObject).name.ToLower().StartsWith(nameStartsWith.ToLower());
        }
        else
        {
            result = false;
        }
        return result;
    }

    public virtual void PlayHackCompleteAudio()
    {
    }

    public virtual void Main()
    {
    }
}
