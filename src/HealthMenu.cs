/*
 * Drives a health screen. ShowHealthMenu shows the panel and starts a coroutine that redraws
 * body-part damage overlays, attribute meters and labels once a second, while a second coroutine
 * pulses the selected label. Update runs only while the menu is open. It reads Rewired input and
 * moves a selection index among six body-part labels through four from/to lookup tables. On action
 * 1 it starts ApplyFirstAid for the selected part, which takes the first first-aid item with units
 * from the player's inventory and applies it over one second. HideHealthMenu clears the active
 * flag and stops all coroutines, undoing an unfinished application.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Boo.Lang.Runtime;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityScript.Lang;
using Object = UnityEngine.Object;

[Serializable]
public class HealthMenu : MonoBehaviour
{
    public Transform HealthPanel;

    public AudioClip OpenMenuSound;

    public AudioClip CloseMenuSound;

    public AudioClip NavigateMenuSound;

    public PowerMeter ConstitutionMeter;

    public PowerMeter HealthMeter;

    public PowerMeter StaminaMeter;

    public PowerMeter RadiationMeter;

    public PowerMeter OxygenMeter;

    public TextMeshProUGUI HealthHeadText;

    public TextMeshProUGUI HealthTorsoText;

    public TextMeshProUGUI HealthLeftArmText;

    public TextMeshProUGUI HealthRightArmText;

    public TextMeshProUGUI HealthLeftLegText;

    public TextMeshProUGUI HealthRightLegText;

    public Image HeadRed;

    public Image TorsoRed;

    public Image LeftArmRed;

    public Image RightArmRed;

    public Image LeftLegRed;

    public Image RightLegRed;

    public Color HealthColorMax;

    public Color HealthColorMin;

    public TextMeshProUGUI InstructionText;

    public PlayerAttributes PlayerAttr;

    public Color TextInactiveColor;

    public Color TextActiveColor;

    private Transform _transform;

    private AudioSource healthMenuAudio;

    private PlayerInventory playerInventory;

    private PlayerAttributesFeedback playerAttributesFeedback;

    private PlayerProfile playerProfile;

    private GameTask gameTask;

    private GameDataManager gameDataManager;

    private GameTime gameTime;

    /// <summary>
    /// Rewired player 0, fetched in Awake and fetched again by OnSceneLoaded after most scene
    /// loads.
    /// </summary>
    private Rewired.Player replayer;

    /// <summary>
    /// Child of ConstitutionMeter whose width is driven by the resolve value.
    /// </summary>
    private RectTransform resolveMeter;

    /// <summary>
    /// Original size, kept so only the width changes when resolve is drawn.
    /// </summary>
    private Vector2 resolveMeterDefaultSizeDelta;

    private TextMeshProUGUI environmentalConditionsText;

    /// <summary>
    /// Six selectable labels, filled by Start in navigation order: 0 head, 1 right arm, 2 torso, 3
    /// left arm, 4 right leg, 5 left leg. navIndex, the key maps, HealBodyPart and the first-aid
    /// hint in RefreshHealthValues all use this numbering.
    /// </summary>
    private TextMeshProUGUI[] healthKeyOptions = new TextMeshProUGUI[6];

    private Transform player;

    private int navIndex;

    /// <summary>
    /// -1 means no label is highlighted yet. Update compares this with navIndex to move the
    /// highlight, and ShowHealthMenu resets it to -1 so the first Update after opening applies the
    /// highlight.
    /// </summary>
    private int lastNavIndex = -1;

    /// <summary>
    /// True while the menu is open. Update returns early and both coroutines leave their loops once
    /// it is false.
    /// </summary>
    private bool isActive;

    /// <summary>
    /// Each row is {from, to}: pressing up while navIndex equals from selects to. For example, from
    /// 2 (torso) up goes to 0 (head). An index with no row makes the lookup fall back to 0.
    /// </summary>
    private int[][] upKeyMap = new int[][]
    {
        new int[] { 0, 4 },
        new int[] { 1, 0 },
        new int[] { 2, 0 },
        new int[] { 3, 0 },
        new int[] { 4, 1 },
        new int[] { 5, 3 }
    };

    /// <summary>
    /// Down moves in the same {from, to} layout: from 0 (head) down goes to 2 (torso), and from 2
    /// it goes on to 4 (right leg).
    /// </summary>
    private int[][] downKeyMap = new int[][]
    {
        new int[] { 0, 2 },
        new int[] { 1, 4 },
        new int[] { 2, 4 },
        new int[] { 3, 5 },
        new int[] { 4, 1 },
        new int[] { 5, 3 }
    };

    /// <summary>
    /// Left moves: from 1 (right arm) left goes to 3 (left arm), and 4 and 5 swap between the legs.
    /// </summary>
    private int[][] leftKeyMap = new int[][]
    {
        new int[] { 0, 1 },
        new int[] { 1, 3 },
        new int[] { 2, 1 },
        new int[] { 3, 2 },
        new int[] { 4, 5 },
        new int[] { 5, 4 }
    };

    /// <summary>
    /// Right moves: from 0 right goes to 3 (left arm), and 1 and 3 swap with each other.
    /// </summary>
    private int[][] rightKeyMap = new int[][]
    {
        new int[] { 0, 3 },
        new int[] { 1, 2 },
        new int[] { 2, 3 },
        new int[] { 3, 1 },
        new int[] { 4, 5 },
        new int[] { 5, 4 }
    };

    /// <summary>
    /// Set while ApplyFirstAid holds an item out. It blocks a second application and tells
    /// HideHealthMenu that an item must be put away.
    /// </summary>
    private bool isBusy;

    /// <summary>
    /// The item held out by ApplyFirstAid, so HideHealthMenu can hide it if the coroutine is
    /// stopped mid-wait.
    /// </summary>
    private Transform busyFirstAidTransform;

    private Rigidbody busyFirstAidRigidbody;

    /// <summary>
    /// Seconds since the environmental text was last written. It is never set back to -1 and only
    /// advances while the menu is open, so a reopened menu continues the count where it stopped.
    /// </summary>
    private float textCounter = -1f;

    /// <summary>
    /// Redraws every gauge from PlayerAttr. It is called on opening, once a second by
    /// UpdateHealthValues, on each selection change, and before and after a first-aid application.
    /// </summary>
    public virtual void RefreshHealthValues()
    {
        // Each overlay tint is 1 minus one percent of the part's health, used for RGB and alpha
        // alike. Health 100 gives 0, an invisible overlay; health 25 gives 0.75, a mostly opaque
        // tint.
        float num = 1f - PlayerAttr.GetHeadHealth() * 0.01f;
        float num2 = 1f - PlayerAttr.GetTorsoHealth() * 0.01f;
        float num3 = 1f - PlayerAttr.GetLeftArmHealth() * 0.01f;
        float num4 = 1f - PlayerAttr.GetRightArmHealth() * 0.01f;
        float num5 = 1f - PlayerAttr.GetLeftLegHealth() * 0.01f;
        float num6 = 1f - PlayerAttr.GetRightLegHealth() * 0.01f;
        HeadRed.color = new Color(num, num, num, num);
        TorsoRed.color = new Color(num2, num2, num2, num2);
        LeftArmRed.color = new Color(num3, num3, num3, num3);
        RightArmRed.color = new Color(num4, num4, num4, num4);
        LeftLegRed.color = new Color(num5, num5, num5, num5);
        RightLegRed.color = new Color(num6, num6, num6, num6);
        ConstitutionMeter.Value = PlayerAttr.GetConstitution();
        HealthMeter.Value = PlayerAttr.GetHealth();
        StaminaMeter.Value = PlayerAttr.GetStamina();
        OxygenMeter.Value = PlayerAttr.GetOxygen();
        RadiationMeter.Value = PlayerAttr.GetRadiation();
        // The resolve value becomes the bar's width in UI units directly, while the height keeps
        // its original value.
        resolveMeter.sizeDelta = new Vector2(PlayerAttr.GetResolve(), resolveMeterDefaultSizeDelta.y);
        // Labels are reset to plain names on every redraw, so the first-aid hint below stays only
        // on the label selected now.
        HealthHeadText.text = "Head";
        HealthTorsoText.text = "Torso";
        HealthLeftArmText.text = "Left Arm";
        HealthRightArmText.text = "Right Arm";
        HealthLeftLegText.text = "Left Leg";
        HealthRightLegText.text = "Right Leg";
        // With usable first aid, the selected label gains a smaller second line naming the input
        // for action 1, the action Update reads to start HealBodyPart. The branches follow the
        // healthKeyOptions numbering, not the order of the label fields above.
        if (HasFirstAid())
        {
            int num7 = navIndex;
            if (num7 == 0)
            {
                HealthHeadText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("Head\n<size=60%>", InputHandler.GetInputTypeDescription(1)), " apply first aid</size>");
            }
            else if (num7 == 1)
            {
                HealthRightArmText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("Right Arm\n<size=60%>", InputHandler.GetInputTypeDescription(1)), " apply first aid</size>");
            }
            else if (num7 == 2)
            {
                HealthTorsoText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("Torso\n<size=60%>", InputHandler.GetInputTypeDescription(1)), " apply first aid</size>");
            }
            else if (num7 == 3)
            {
                HealthLeftArmText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("Left Arm\n<size=60%>", InputHandler.GetInputTypeDescription(1)), " apply first aid</size>");
            }
            else if (num7 == 4)
            {
                HealthRightLegText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("Right Leg\n<size=60%>", InputHandler.GetInputTypeDescription(1)), " apply first aid</size>");
            }
            else if (num7 == 5)
            {
                HealthLeftLegText.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition("Left Leg\n<size=60%>", InputHandler.GetInputTypeDescription(1)), " apply first aid</size>");
            }
        }
    }

    public virtual string GetTaskQueueText()
    {
        StringBuilder stringBuilder = new StringBuilder();
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Starts the highlight pulse, then refreshes once a second until isActive turns false. Both
    /// loops only run if isActive is already true when this starts.
    /// </summary>
    public virtual IEnumerator UpdateHealthValues()
    {
        StartCoroutine(HandleSelectedPresentation());
        while (isActive)
        {
            RefreshHealthValues();
            yield return new WaitForSeconds(1f);
        }
    }

    public virtual void ShowHealthMenu()
    {
        HealthPanel.gameObject.SetActive(true);
        UpdateInstructionText();
        // Selection always restarts at the head when the menu opens.
        navIndex = 0;
        lastNavIndex = -1;
        // Every label goes back to the inactive colour, clearing any highlight or pulse left from
        // the last opening. This needs Start to have filled the array.
        TextMeshProUGUI[] array = healthKeyOptions;
        int num = 0;
        int length = array.Length;
        while (num < length)
        {
            array[num].color = TextInactiveColor;
            num = ++num;
        }

        RefreshHealthValues();
        // Set before StartCoroutine, because the coroutine body runs up to its first yield at once
        // and would skip its loop while the flag is still false.
        isActive = true;
        StartCoroutine(UpdateHealthValues());
    }

    public virtual bool IsMenuOpen()
    {
        return isActive;
    }

    public virtual void HideHealthMenu()
    {
        isActive = false;
        HealthPanel.gameObject.SetActive(false);
        // Stops the refresh loop, the highlight pulse and any ApplyFirstAid still running. A first
        // aid stopped during its one-second wait is finished here and isBusy is cleared.
        StopAllCoroutines();
        if (isBusy)
        {
            busyFirstAidRigidbody.isKinematic = false;
            busyFirstAidTransform.gameObject.SetActive(false);
            isBusy = false;
        }
    }

    public virtual void Awake()
    {
        _transform = transform;
        // Child objects are found by fixed paths under HealthPanel and ConstitutionMeter. If a
        // path finds nothing, the GetComponent call on the null result throws.
        environmentalConditionsText = (TextMeshProUGUI)HealthPanel.Find("NeuralTextPanel/EnvironmentalConditionsText")
            .GetComponent(typeof(TextMeshProUGUI));
        replayer = ReInput.players.GetPlayer(0);
        AudioManager instance = AudioManager.GetInstance();
        // Menu sounds play through an audio source that AudioManager adds to this object. Doppler
        // is set to 0 so the player's movement does not shift their pitch.
        healthMenuAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Helmet, "_healthmenu");
        healthMenuAudio.dopplerLevel = 0f;
        gameDataManager = GameDataManager.GetInstance();
        gameTask = (GameTask)gameDataManager.GetTransform().GetComponent(typeof(GameTask));
        gameTime = (GameTime)gameDataManager.transform.GetComponent(typeof(GameTime));
        resolveMeter = (RectTransform)ConstitutionMeter.transform.Find("Image/ResolveMeter")
            .GetComponent(typeof(RectTransform));
        resolveMeterDefaultSizeDelta = resolveMeter.sizeDelta;
        // The handler stays subscribed across scene loads until one of the scenes tested in
        // OnSceneLoaded arrives.
        SceneManager.sceneLoaded +=
            new UnityEngine.Events.UnityAction<Scene, LoadSceneMode>(OnSceneLoaded);
    }

    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // Death, ExitGame and EscapeLoadGame end the subscription: the handler removes itself so
        // it is not called again.
        if (loadedScene.name == "Death" || loadedScene.name == "ExitGame" ||
            loadedScene.name == "EscapeLoadGame")
        {
            SceneManager.sceneLoaded -=
                new UnityEngine.Events.UnityAction<Scene, LoadSceneMode>(OnSceneLoaded);
        }

        // Any other scene except Introduction fetches Rewired player 0 again, so replayer is
        // refreshed after each such load.
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" &&
            loadedScene.name != "EscapeLoadGame")
        {
            replayer = ReInput.players.GetPlayer(0);
        }
    }

    public virtual void Start()
    {
        // Needs an object tagged Player with a PlayerManager component; the inventory, profile and
        // attributes-feedback source all come from it.
        player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        PlayerManager playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerInventory = playerManager.GetPlayerInventory();
        playerProfile = playerManager.GetPlayerProfile();
        playerAttributesFeedback = playerManager.GetPlayerAttributesFeedback();
        _ = (JSONManager)GameObject.FindWithTag("GameDataManager").GetComponent(typeof(JSONManager));
        healthMenuAudio.volume = 0.7f;
        // This fill order defines the navigation numbering. ShowHealthMenu, Update and
        // HandleSelectedPresentation index this array, so it must be filled before they run.
        healthKeyOptions[0] = HealthHeadText;
        healthKeyOptions[1] = HealthRightArmText;
        healthKeyOptions[2] = HealthTorsoText;
        healthKeyOptions[3] = HealthLeftArmText;
        healthKeyOptions[4] = HealthRightLegText;
        healthKeyOptions[5] = HealthLeftLegText;
    }

    public virtual void UpdateInstructionText()
    {
        StringBuilder stringBuilder = new StringBuilder();
        // Keyboard shows the names of actions 30 to 33, the four keys read in Update's keyboard
        // branch, then action 23 labelled Exit. Controllers show axis 14, used for up and down in
        // Update, then action 0 labelled Exit.
        if (InputHandler.GetControllerType() == ControllerType.Keyboard)
        {
            stringBuilder.Append(InputHandler.GetInputTypeDescription(30));
            stringBuilder.Append(InputHandler.GetInputTypeDescription(31));
            stringBuilder.Append(InputHandler.GetInputTypeDescription(32));
            stringBuilder.Append(InputHandler.GetInputTypeDescription(33));
            stringBuilder.Append(" Navigate ");
            stringBuilder.Append(InputHandler.GetInputTypeDescription(23));
            stringBuilder.Append(" Exit");
        }
        else
        {
            stringBuilder.Append(InputHandler.GetInputTypeDescription(14));
            stringBuilder.Append(" Navigate ");
            stringBuilder.Append(InputHandler.GetInputTypeDescription(0));
            stringBuilder.Append(" Exit ");
        }

        InstructionText.text = stringBuilder.ToString();
    }

    /// <summary>
    /// Scans upKeyMap for the row whose first entry equals navIndex and returns its second entry.
    /// If no row matches, it returns 0 (head). The other three direction lookups work the same way
    /// on their own tables.
    /// </summary>
    public virtual int GetUpNavIndex()
    {
        int num = 0;
        int num2;
        while (true)
        {
            if (num >= upKeyMap.Length)
            {
                num2 = 0;
                break;
            }

            if (upKeyMap[num][0] == navIndex)
            {
                num2 = upKeyMap[num][1];
                break;
            }

            num = ++num;
        }

        return num2;
    }

    /// <summary>
    /// Same lookup over downKeyMap.
    /// </summary>
    public virtual int GetDownNavIndex()
    {
        int num = 0;
        int num2;
        while (true)
        {
            if (num >= downKeyMap.Length)
            {
                num2 = 0;
                break;
            }

            if (downKeyMap[num][0] == navIndex)
            {
                num2 = downKeyMap[num][1];
                break;
            }

            num = ++num;
        }

        return num2;
    }

    /// <summary>
    /// Same lookup over leftKeyMap.
    /// </summary>
    public virtual int GetLeftNavIndex()
    {
        int num = 0;
        int num2;
        while (true)
        {
            if (num >= leftKeyMap.Length)
            {
                num2 = 0;
                break;
            }

            if (leftKeyMap[num][0] == navIndex)
            {
                num2 = leftKeyMap[num][1];
                break;
            }

            num = ++num;
        }

        return num2;
    }

    /// <summary>
    /// Same lookup over rightKeyMap.
    /// </summary>
    public virtual int GetRightNavIndex()
    {
        int num = 0;
        int num2;
        while (true)
        {
            if (num >= rightKeyMap.Length)
            {
                num2 = 0;
                break;
            }

            if (rightKeyMap[num][0] == navIndex)
            {
                num2 = rightKeyMap[num][1];
                break;
            }

            num = ++num;
        }

        return num2;
    }

    /// <summary>
    /// Returns true at the first inventory item that has a FirstAid component with units left. An
    /// empty inventory, or one holding only spent or non-first-aid items, gives false.
    /// </summary>
    private bool HasFirstAid()
    {
        List<InventoryItem> inventoryItems = playerInventory.GetInventoryItems();
        IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(inventoryItems);
        while (true)
        {
            if (!enumerator.MoveNext())
            {
                return false;
            }

            object current = enumerator.Current;
            InventoryItem inventoryItem = (InventoryItem)(current is InventoryItem
                ? current
                : RuntimeServices.Coerce(current, typeof(InventoryItem)));
            Transform transform = inventoryItem.transform;
            UnityRuntimeServices.Update(enumerator, inventoryItem);
            FirstAid firstAid = (FirstAid)transform.GetComponent(typeof(FirstAid));
            // The bool cast is Unity's object test, false for a missing or destroyed component.
            if ((bool)firstAid && firstAid.HasUnits())
            {
                break;
            }
        }

        return true;
    }

    public virtual IEnumerator ApplyFirstAid(HealthBodyPart hbp)
    {
        // A call made while another application is still in its one-second wait does nothing, so
        // repeated presses cannot stack.
        if (!isBusy)
        {
            isBusy = true;
            FirstAid firstAid = null;
            List<InventoryItem> items = playerInventory.GetInventoryItems();
            Transform faTransform = null;
            Rigidbody faRigidbody = null;
            IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(items);
            // Items with no FirstAid component or no units are skipped. Only the first usable item
            // is applied, and break ends the search after it. If none qualifies, the loop runs out
            // and only isBusy is cleared.
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                object obj = current is InventoryItem ? current : RuntimeServices.Coerce(current, typeof(InventoryItem));
                InventoryItem ii = (InventoryItem)obj;
                faTransform = ii.transform;
                UnityRuntimeServices.Update(enumerator, ii);
                faRigidbody = (Rigidbody)faTransform.GetComponent(typeof(Rigidbody));
                firstAid = (FirstAid)faTransform.GetComponent(typeof(FirstAid));
                if (!firstAid || !firstAid.HasUnits())
                {
                    continue;
                }

                // The item is placed 1.5 units opposite the player's facing direction and made
                // kinematic, so physics does not move it while it is shown.
                faTransform.position = player.position + player.forward * -1.5f;
                faRigidbody.isKinematic = true;
                faTransform.gameObject.SetActive(true);
                // Refreshing right after Activate shows any change it made without waiting for the
                // next once-a-second tick.
                firstAid.Activate(hbp);
                RefreshHealthValues();
                // Recorded before the wait, so HideHealthMenu can put the item away if the
                // coroutine is stopped during it.
                busyFirstAidTransform = faTransform;
                busyFirstAidRigidbody = faRigidbody;
                yield return new WaitForSeconds(1f);
                // After the wait, physics is restored and the item is hidden again.
                faRigidbody.isKinematic = false;
                faTransform.gameObject.SetActive(false);
                RefreshHealthValues();
                break;
            }

            isBusy = false;
        }
    }

    /// <summary>
    /// Maps navIndex to a body part using the healthKeyOptions numbering and starts ApplyFirstAid.
    /// An index outside 0 to 5 does nothing. It does not check for first aid itself; without any,
    /// ApplyFirstAid finds nothing and just clears isBusy.
    /// </summary>
    public virtual void HealBodyPart()
    {
        int num = navIndex;
        if (num == 0)
        {
            StartCoroutine(ApplyFirstAid(HealthBodyPart.Head));
        }
        else if (num == 1)
        {
            StartCoroutine(ApplyFirstAid(HealthBodyPart.RightArm));
        }
        else if (num == 2)
        {
            StartCoroutine(ApplyFirstAid(HealthBodyPart.Torso));
        }
        else if (num == 3)
        {
            StartCoroutine(ApplyFirstAid(HealthBodyPart.LeftArm));
        }
        else if (num == 4)
        {
            StartCoroutine(ApplyFirstAid(HealthBodyPart.RightLeg));
        }
        else if (num == 5)
        {
            StartCoroutine(ApplyFirstAid(HealthBodyPart.LeftLeg));
        }
    }

    /// <summary>
    /// Returns an orange rich-text title for navIndex. Values 6 to 9 and 11 are prefixed with a
    /// symbol from TextManager. Value 10, or any value outside 0 to 11, gives an empty string.
    /// </summary>
    public virtual string GetSelectedTitleText()
    {
        StringBuilder stringBuilder = new StringBuilder();
        int num = navIndex;
        if (num == 0)
        {
            stringBuilder.Append("<color=orange>Head</color>");
        }
        else if (num == 1)
        {
            stringBuilder.Append("<color=orange>Right Arm</color>");
        }
        else if (num == 2)
        {
            stringBuilder.Append("<color=orange>Left Arm</color>");
        }
        else if (num == 3)
        {
            stringBuilder.Append("<color=orange>Torso</color>");
        }
        else if (num == 4)
        {
            stringBuilder.Append("<color=orange>Right Leg</color>");
        }
        else if (num == 5)
        {
            stringBuilder.Append("<color=orange>Left Leg</color>");
        }
        else if (num == 6)
        {
            stringBuilder.Append(TextManager.Char_Human);
            stringBuilder.Append("<color=orange>Stamina</color>");
        }
        else if (num == 7)
        {
            stringBuilder.Append(TextManager.Char_Sanity);
            stringBuilder.Append("<color=orange>Sanity</color>");
        }
        else if (num == 8)
        {
            stringBuilder.Append(TextManager.Char_Food);
            stringBuilder.Append("<color=orange>Nutrition</color>");
        }
        else if (num == 9)
        {
            stringBuilder.Append(TextManager.Char_Oxygen);
            stringBuilder.Append("<color=orange>Oxygen</color>");
        }
        else if (num == 11)
        {
            stringBuilder.Append(TextManager.Char_Radiation);
            stringBuilder.Append("<color=orange>Radiation</color>");
        }
        else if (num != 10)
        {
            stringBuilder.Append(string.Empty);
        }

        return stringBuilder.ToString();
    }

    public virtual void Update()
    {
        if (!isActive)
        {
            return;
        }

        bool negativeButtonDown;
        bool buttonDown;
        bool buttonDown2;
        bool negativeButtonDown2;
        // Keyboard reads four separate actions. A controller reads two axes, 14 for up and down
        // and 15 for left and right, taking their positive and negative directions as separate
        // presses.
        if (InputHandler.GetControllerType() == ControllerType.Keyboard)
        {
            negativeButtonDown = replayer.GetButtonDown(32);
            buttonDown = replayer.GetButtonDown(33);
            buttonDown2 = replayer.GetButtonDown(30);
            negativeButtonDown2 = replayer.GetButtonDown(31);
        }
        else
        {
            negativeButtonDown = replayer.GetNegativeButtonDown(15);
            buttonDown = replayer.GetButtonDown(15);
            buttonDown2 = replayer.GetButtonDown(14);
            negativeButtonDown2 = replayer.GetNegativeButtonDown(14);
        }

        // Only one direction is taken per frame, checked in the order up, down, left, right, and
        // each plays the navigate sound.
        if (buttonDown2)
        {
            healthMenuAudio.clip = NavigateMenuSound;
            healthMenuAudio.Play();
            navIndex = GetUpNavIndex();
        }
        else if (negativeButtonDown2)
        {
            healthMenuAudio.clip = NavigateMenuSound;
            healthMenuAudio.Play();
            navIndex = GetDownNavIndex();
        }
        else if (negativeButtonDown)
        {
            healthMenuAudio.clip = NavigateMenuSound;
            healthMenuAudio.Play();
            navIndex = GetLeftNavIndex();
        }
        else if (buttonDown)
        {
            healthMenuAudio.clip = NavigateMenuSound;
            healthMenuAudio.Play();
            navIndex = GetRightNavIndex();
        }

        // Action 1 is checked after navigation, so a move and a press in the same frame heal the
        // newly selected part.
        if (replayer.GetButtonDown(1))
        {
            HealBodyPart();
        }

        // On a selection change, the old label returns to the inactive colour; this is skipped
        // while lastNavIndex is still -1 after opening. PlayerAttr.UpdateHealthValue runs before
        // the redraw, so the first-aid hint moves to the new label.
        if (lastNavIndex != navIndex)
        {
            if (lastNavIndex >= 0)
            {
                healthKeyOptions[lastNavIndex].color = TextInactiveColor;
            }

            PlayerAttr.UpdateHealthValue();
            RefreshHealthValues();
            healthKeyOptions[navIndex].color = TextActiveColor;
            lastNavIndex = navIndex;
        }

        // The text is rewritten once more than 1.5 s has built up. Mathf.Approximately catches the
        // starting -1, so the first active frame writes it at once.
        if (textCounter > 1.5f || Mathf.Approximately(textCounter, -1f))
        {
            textCounter = 0f;
            environmentalConditionsText.text = playerAttributesFeedback.GetHealthEffectsDescription();
        }

        textCounter += Time.deltaTime;
    }

    /// <summary>
    /// Pulses the selected label on a one-second cycle. mod rises with frame time for the first
    /// half-second, then falls, and the colour is TextActiveColor scaled by 1 minus mod, alpha
    /// included. At counter 0.5, mod is about 0.5, so the label shows at half colour. Near 1.0, mod
    /// is back near 0 and the label is at full colour before the cycle resets.
    /// </summary>
    public virtual IEnumerator HandleSelectedPresentation()
    {
        float counter = 0f;
        float mod = 0f;
        float max = 1f;
        float half = max * 0.5f;
        while (isActive)
        {
            if (counter <= half)
            {
                mod += Time.deltaTime;
            }
            else
            {
                mod -= Time.deltaTime;
            }

            // Resetting both values after a full second stops small frame-time differences between
            // the rise and the fall from making mod drift.
            if (counter > max)
            {
                counter = 0f;
                mod = 0f;
            }

            // Writes every frame to whichever label is selected now. When the selection changes,
            // Update sets the old label back to the inactive colour.
            healthKeyOptions[navIndex].color = TextActiveColor * (max - mod);
            counter += Time.deltaTime;
            yield return null;
        }
    }

    public virtual void Main()
    {
    }
}
