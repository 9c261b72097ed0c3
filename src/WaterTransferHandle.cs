/*
 * Runs the pull handle that moves water between the current level resource and the one chosen on
 * the dial. Each Activate call lowers the handle one notch and adds 25% to the transfer amount. A
 * watcher coroutine waits until pulls stop for about 2.5 seconds, then ProcessTransfer returns the
 * handle, animates the total, asks the resource manager to move the water in the direction
 * FlowState sets, and resets both panels. Dial and handle share a busy lock through SetBusy, and
 * player data keys record the transfer and can start a water-plane drain and a voice line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[RequireComponent(typeof(Activatable))]
[System.Serializable]
public class WaterTransferHandle : MonoBehaviour
{
    public WaterTransferDial WaterDial;
    public TextMeshPro TotalText;
    public TextMeshPro AutoText;
    public TextMeshPro TransferText;

    public WaterFlowState FlowState = WaterFlowState.Receive;

    public AudioClip HandleFullSound;
    public AudioClip HandleNotchSound;
    public AudioClip EffectsSound;
    public float EffectsVolume = 1.0f;
    public AudioClip BeepSound;

    public Transform WaterPlane;
    public float WaterPlaneDrainSpeed = 20;

    public Transform WaterPlaneDrainSoundTransform;
    public Transform AmbientWaterSoundTransform;

    [Tooltip("When set, do not trigger until exists"), Header("PrerequisitePDKS")]
    public string[] PrerequisitePlayerDataKeys;

    private AudioSource handleAudio;
    private AudioSource fxAudio;
    private AudioSource handleDrainAudio;

    private Transform _transform;

    private LevelResource[] levelResources;

    private GameDataManager gameDataManager;

    private AudioManager am;

    private PlayerVocalAudio playerVocalAudio;

    /// <summary>
    /// Fraction of water to transfer, built up in steps of 0.25 by Activate and consumed and reset
    /// to 0 by ProcessTransfer.
    /// </summary>
    private float percentage = 0;
    private bool busy;
    private Vector3 startPosition;

    private bool watching;
    /// <summary>
    /// Time of the most recent accepted pull; WatchHandle measures the quiet period from it.
    /// </summary>
    private float lastActivated;

    public virtual void Awake()
    {
        this._transform = this.transform;

        var player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        var playerManager = (PlayerManager)player.GetComponent(typeof(PlayerManager));
        playerVocalAudio = playerManager.GetPlayerVocalAudio();

        this.gameDataManager = GameDataManager.GetInstance();

        this.am = AudioManager.GetInstance();
        this.handleAudio = this.am.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_handle");
        this.handleAudio.priority = 15;

        this.fxAudio = am.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_fx");
        // The effects clip loops for the whole transfer and is later faded out by
        // FadeOutAudioEffects.
        this.fxAudio.loop = true;
        this.fxAudio.volume = this.EffectsVolume;
        this.fxAudio.clip = this.EffectsSound;
        this.fxAudio.priority = 15;
    }

    public virtual void Start()
    {
        // Runs in Start rather than Awake because the dial builds its list in its own Start.
        this.levelResources = this.WaterDial.GetLevelResources();
        this.startPosition = this._transform.localPosition;

        var resource = this.WaterDial.GetResourceManager().GetCurrentLevelResource();
        this.UpdateTotalText(resource.GetTotalWater());

        this.TransferText.text = "Select Location";
    }

    public virtual void UpdateTotalText(float totalWater)
    {
        this.TotalText.text = totalWater.ToString("f1") + " L";
    }

    public virtual void SetAutoOff()
    {
        this.AutoText.text = this.GetFlowStateText() + "Auto  <color=red>X</color>";
    }

    public virtual void SetAutoOn()
    {
        this.AutoText.text = this.GetFlowStateText() + "Auto  √";
    }

    /// <summary>
    /// Any FlowState other than Send is reported as receiving.
    /// </summary>
    string GetFlowStateText()
    {
        return this.FlowState != WaterFlowState.Send ? "Receiving - " : "Sending - ";
    }

    /// <summary>
    /// Always shows the auto mode as off; SetAutoOn is the only way to show it on.
    /// </summary>
    public virtual void UpdateAutoText()
    {
        this.SetAutoOff();
    }

    /// <summary>
    /// Locks both dial and handle for the whole transfer and clears the handle lock only after the
    /// 5-second completion message and the follow-up checks.
    /// </summary>
    public virtual IEnumerator ProcessTransfer()
    {
        this.busy = true;
        this.TransferText.text = "Transferring To:";
        this.WaterDial.SetBusy(true);

        float duration = 3.0f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        Vector3 currentPosition = this._transform.localPosition;
        float counter = 0;

        this.handleAudio.clip = this.HandleFullSound;
        this.handleAudio.Play();

        this.fxAudio.volume = EffectsVolume;
        this.fxAudio.Play();

        var thisLevelResource = this.WaterDial.GetResourceManager().GetCurrentLevelResource();
        var totalWater = thisLevelResource.GetTotalWater();

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Applies the 6t^5 - 15t^4 + 10t^3 easing curve, then SmoothStep on top of it; at t =
            // 0.5 both give 0.5, so the handle is halfway back after 1.5 of the 3 seconds.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            this._transform.localPosition = Vector3.Lerp(currentPosition, this.startPosition, Mathf.SmoothStep(0, 1.0f, amount));

            // About every 0.2 seconds the shown total moves by a random 0.2 to 1.3 litres, purely
            // for display; receiving caps it at double its current value, sending at its current
            // value and zero.
            if (counter > 0.2f)
            {
                if (this.FlowState == WaterFlowState.Receive)
                    totalWater = Mathf.Clamp(totalWater + UnityEngine.Random.Range(0.2f, 1.3f), 0, totalWater / 0.5f);
                else
                    totalWater = Mathf.Clamp(totalWater - UnityEngine.Random.Range(0.2f, 1.3f), 0, totalWater);

                this.UpdateTotalText(totalWater);
                counter = 0;
            }

            counter += Time.deltaTime;
            yield return null;
        }

        this.StartCoroutine(this.FadeOutAudioEffects());

        var transferLevelResource = this.WaterDial.GetSelectedLevelResource();

        // Receive moves water from the dial's choice into this level's resource, Send moves it the
        // other way, both by the accumulated percentage.
        if (this.FlowState == WaterFlowState.Receive)
        {
            this.WaterDial.GetResourceManager().TransferWater(transferLevelResource, thisLevelResource, this.percentage);

            if (transferLevelResource.GetName() == "Storage1" &&
                !this.gameDataManager.HasPlayerDataKey("emptied_water_from_q8_storage"))
            {
                gameDataManager.SetPlayerData("emptied_water_from_q8_storage", true);
            }
        }
        else
        {
            this.WaterDial.GetResourceManager().TransferWater(thisLevelResource, transferLevelResource, this.percentage);
        }

        this.StartCoroutine(GameDataManager.PostAnalytics(
                EventCategory.WaterResource, "transfer_percentage", this.percentage.ToString()));

        // Replaces the animated display value with the real total after the transfer.
        this.UpdateTotalText(thisLevelResource.GetTotalWater());
        this.percentage = 0;
        this.WaterDial.SetBusy(false);
        this.TransferText.text = "Transfer Complete";

        // The "Transfer Complete" message stays for 5 seconds before the panels return to "Select
        // Location".
        yield return new WaitForSeconds(5);

        this.TransferText.text = "Select Location";
        this.WaterDial.ResetDialText();

        // The drain only starts when a water plane is assigned, the valve key has a value and the
        // active scene is Storage1.
        if (this.WaterPlane)
        {
            if (gameDataManager.HasPlayerDataValue("storage_8_small_valve_turned"))
            {
                if (SceneManager.GetActiveScene().name == "Storage1")
                {
                    this.StartCoroutine(this.DrainQ8StorageWaterPlane());
                }
            }
        }

        // The voice line plays only once, because the key is set before it is played.
        if (!this.gameDataManager.HasPlayerDataValue("said_used_transfer_panel"))
        {
            this.gameDataManager.SetPlayerData("said_used_transfer_panel", true);
            this.playerVocalAudio.PlayVocalAudioType(PlayerVocalAudioType.Phrase_used_transfer_panel, 2.0f);
        }

        this.busy = false;
    }

    public virtual bool IsBusy()
    {
        return this.busy;
    }

    /// <summary>
    /// Lowers the water plane 0.4 units over 1 / WaterPlaneDrainSpeed progress per second, so the
    /// default speed of 20 takes 20 seconds, with an optional looping drain sound during the move.
    /// </summary>
    public virtual IEnumerator DrainQ8StorageWaterPlane()
    {
        float i = 0;
        float rate = 1.0f / this.WaterPlaneDrainSpeed;

        Vector3 startPos = this.WaterPlane.position;

        Vector3 endPos = startPos;
        endPos.y = endPos.y - 0.4f;

        AudioSource drainAudioSource = null;

        if (this.WaterPlaneDrainSoundTransform)
        {
            drainAudioSource = (AudioSource)this.WaterPlaneDrainSoundTransform.GetComponent(typeof(AudioSource));

            drainAudioSource.loop = true;
            drainAudioSource.mute = false;
            drainAudioSource.Play();
        }

        // The drained key is stored as soon as the drain begins, not when the animation finishes.
        gameDataManager.SetPlayerData("q8_storage_drained", true);

        while (i < 1.0f)
        {
            i += Time.deltaTime * rate;
            this.WaterPlane.position = Vector3.Lerp(startPos, endPos, i);
            yield return null;
        }

        if (drainAudioSource)
        {
            drainAudioSource.loop = false;
            drainAudioSource.mute = true;
            drainAudioSource.Stop();
        }

        // Stops the ambient water sound once the plane has finished lowering.
        if (this.AmbientWaterSoundTransform)
        {
            var ambientAudioSource =
                    (AudioSource)this.AmbientWaterSoundTransform.GetComponent(typeof(AudioSource));

            ambientAudioSource.loop = false;
            ambientAudioSource.mute = true;
            ambientAudioSource.Stop();
        }
    }

    /// <summary>
    /// Waits one second, plays the beep, then lowers the effects volume by 0.1 every 0.1 seconds;
    /// from a volume of 1.0 that is ten steps, about one more second, before it stops.
    /// </summary>
    public virtual IEnumerator FadeOutAudioEffects()
    {
        yield return new WaitForSeconds(1);

        this.handleAudio.clip = this.BeepSound;
        this.handleAudio.Play();

        while (fxAudio.volume > 0)
        {
            fxAudio.volume = fxAudio.volume - 0.1f;
            yield return new WaitForSeconds(0.1f);
        }

        fxAudio.Stop();
    }

    /// <summary>
    /// Polls once per second until more than 2.5 seconds have passed since the last pull; each new
    /// pull moves lastActivated forward and extends the wait, so several quick pulls lead to one
    /// transfer.
    /// </summary>
    public virtual IEnumerator WatchHandle()
    {
        this.watching = true;
        float currentTime = Time.time - this.lastActivated;

        while (currentTime <= 2.5f)
        {
            currentTime = Time.time - this.lastActivated;
            yield return new WaitForSeconds(1);
        }

        // Waits for the whole transfer, including its 5-second message, before releasing the dial
        // and the watching flag.
        yield return this.StartCoroutine(this.ProcessTransfer());

        if (!this.gameDataManager.HasPlayerDataKey("used_transfer_panel"))
        {
            this.gameDataManager.SetPlayerData("used_transfer_panel", 1);
        }

        this.WaterDial.SetBusy(false);
        this.watching = false;
    }

    /// <summary>
    /// A pull needs every prerequisite key, no transfer or notch in progress, and a dial selection;
    /// without the prerequisites it only shows "Insufficient Power" and plays the notch sound.
    /// </summary>
    public virtual IEnumerator Activate()
    {
        if (this._hasAllPrerequisites())
        {
            if (!this.busy && this.WaterDial.HasDestination())
            {
                this.WaterDial.SetBusy(true);
                this.busy = true;
                this.lastActivated = Time.time;

                // Only one watcher runs at a time; later pulls just refresh lastActivated.
                if (!this.watching)
                {
                    this.StartCoroutine(this.WatchHandle());
                }

                Vector3 tmpPosition = this._transform.localPosition;
                Vector3 dstPosition = this.startPosition;
                // Each pull drops the handle by 0.25 * percentage from where it is: 0.0625, then
                // 0.125, then 0.1875, 0.375 below start after three pulls. A fourth pull reaches
                // 1.0, wraps percentage to 0 and returns the handle to its start position.
                this.percentage += 0.25f;

                if (this.percentage >= 0.99f)
                {
                    this.percentage = 0;
                }
                else
                {
                    dstPosition = tmpPosition + Vector3.down * 0.25f * this.percentage;
                }

                this.handleAudio.clip = this.HandleNotchSound;
                this.handleAudio.Play();

                float duration = 1.0f;
                float startTime = Time.time;
                float timeDiff = Time.time - startTime;
                float amount = 0;

                while (timeDiff < duration)
                {
                    timeDiff = Time.time - startTime;
                    amount = timeDiff / duration;
                    amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
                    this._transform.localPosition = Vector3.Lerp(tmpPosition, dstPosition, Mathf.SmoothStep(0, 1.0f, amount));
                    yield return null;
                }

                this.busy = false;
            }
        }
        else
        {
            this.AutoText.text = "Insufficient Power";
            this.handleAudio.clip = this.HandleNotchSound;
            this.handleAudio.Play();
        }
    }

    /// <summary>
    /// Returns true when no keys are configured, and false if any listed key lacks a value; every
    /// key is checked with no early exit.
    /// </summary>
    public virtual bool _hasAllPrerequisites()
    {
        var res = true;

        if (this.PrerequisitePlayerDataKeys != null && this.PrerequisitePlayerDataKeys.Length > 0)
        {
            for (int i = 0; i < this.PrerequisitePlayerDataKeys.Length; i++)
            {
                if (!this.gameDataManager.HasPlayerDataValue(this.PrerequisitePlayerDataKeys[i]))
                {
                    res = false;
                }
            }
        }

        return res;
    }
}
