/*
 * Shows a datagraph object's descriptions on the helmet HUD as typed text when a player-data bool
 * key with the same name turns true. Awake sets up a 2D audio source and finds the hidden HUD
 * images and text, and Start registers a listener that calls HandlePDKTransmission. That method
 * splits the descriptions into packets of up to ten lines and starts a coroutine that types each
 * packet in turn. Two flags keep a new transmission from starting partway through.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This Behaviour provides setup and syncing info for the transmission text file (not the visual circuit transmission type).
/// It types out to the screen chunks and sections of a given PDK key.
/// Limitations: currently max of 10 lines per chunk.
/// </summary>
[System.Serializable]
public class PlayerTransmissionText : MonoBehaviour
{
    public AudioClip TurnOnSound;
    public AudioClip TurnOffSound;
    public AudioClip TypingSound;
    private AudioSource transmissionAudio;

    // references
    private Transform _transform;
    private Image transmissionBackground;
    private Image scanlines;
    private TextMeshProUGUI transmissionText;
    private PlayerDatagraph playerDatagraph;

    // internal
    private TransmissionTextListener transmissionTextListener = new TransmissionTextListener();
    private bool isHandlingPDKTransmission;
    private List<StringBuilder> textTransmissionPackets = new List<StringBuilder>();
    private bool isHandlingType;

    public virtual void Awake()
    {
        _transform = transform;
        playerDatagraph = (PlayerDatagraph)_transform.GetComponent(typeof(PlayerDatagraph));
        AudioManager audioManager = AudioManager.GetInstance();
        transmissionAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_transmission");
        transmissionAudio.clip = TypingSound;
        // Spatial blend 0 makes the sound fully 2D, panned slightly right. Priority 2 is near the
        // top, since lower numbers win in Unity.
        transmissionAudio.spatialBlend = 0;
        transmissionAudio.panStereo = .25f;
        transmissionAudio.priority = 2;

        // Requires this exact child path and these names under this object. The three HUD parts
        // stay hidden until a transmission plays.
        Transform canvas = _transform.Find("Neck/PlayerCamera/HelmetHUD/HUDCanvas");
        transmissionBackground = (Image)canvas.Find("TextTransmissionBackground").GetComponent(typeof(Image));
        scanlines = (Image)transmissionBackground.transform.Find("ScanLines").GetComponent(typeof(Image));
        transmissionText = (TextMeshProUGUI)canvas.Find("TextTransmission").GetComponent(typeof(TextMeshProUGUI));
        transmissionBackground.enabled = false;
        scanlines.enabled = false;
        transmissionText.enabled = false;
    }

    public virtual void Start()
    {
        // The back-reference is set before registering, so the first callback can already reach
        // this component.
        transmissionTextListener.playerTransmissionText = this;
        GameDataManager.GetInstance().AddPlayerDataKeyListener(transmissionTextListener);
    }

    public virtual bool IsHandlingPDKTransmission()
    {
        return isHandlingPDKTransmission;
    }

    /// <summary>
    /// Handle breaking up the transmission tag into chunks that the text mesh can reasonably handle in whole + visible chunks
    /// </summary>
    /// <param name="pdk"></param>
    public virtual void HandlePDKTransmission(string pdk)
    {
        // Only keys that name a datagraph object trigger anything, and a request that arrives
        // while a packet is typing is dropped.
        if (!isHandlingType && playerDatagraph.getCaptureDatagraph().HasDatagraphObject(pdk))
        {
            textTransmissionPackets.Clear();
            DatagraphObject datagraphObject = playerDatagraph.getCaptureDatagraph().GetDatagraphObject(pdk);

            // Counts lines in the current packet, and every tenth line starts a new builder. So 23
            // descriptions give packets of 10, 10 and 3, and no descriptions give one empty
            // packet.
            int counter = 0;

            // for now, since the textmesh pro seems to break at 17/18 lines with one string, chunk out the lines
            StringBuilder sb = new StringBuilder();
            textTransmissionPackets.Add(sb);
            foreach (string desc in datagraphObject.descriptions)
            {
                if (counter == 10)
                {
                    counter = 0;
                    sb = new StringBuilder();
                    textTransmissionPackets.Add(sb);
                }
                sb.Append(desc);
                sb.Append("\n");
                counter++;
            }
                
            StartCoroutine(HandleTextTransmissionPackets(textTransmissionPackets));
        }
    }

    public virtual IEnumerator HandleTextTransmissionPackets(List<StringBuilder> packets)
    {
        isHandlingPDKTransmission = true;
        foreach (StringBuilder sbi in packets)
        {
            yield return StartCoroutine(HandleType(sbi.ToString()));
        }
        isHandlingPDKTransmission = false;
    }

    public virtual IEnumerator HandleType(string txt)
    {
        isHandlingType = true;
        transmissionAudio.PlayOneShot(TurnOnSound);
        transmissionText.text = txt;
        transmissionText.enabled = true;
        transmissionBackground.enabled = true;
        scanlines.enabled = true;

        // Forcing a mesh update makes characterCount reflect the new text before the reveal
        // starts.
        transmissionText.ForceMeshUpdate();
        int totalVisibleChars = transmissionText.textInfo.characterCount;

        int counter = 0;
        // Since counter never exceeds the total inside the loop, visibleCount equals counter. One
        // more character shows every 0.017 seconds, with a one second hold once all are visible:
        // for 3 characters the shown counts go 0, 1, 2, 3, then the loop breaks.
        while (true)
        {
            // The typing clip is restarted whenever it stops during the reveal.
            if (!transmissionAudio.isPlaying) transmissionAudio.Play();
            int visibleCount = counter % (totalVisibleChars + 1);
            transmissionText.maxVisibleCharacters = visibleCount;

            if (visibleCount >= totalVisibleChars) yield return new WaitForSeconds(1f);
            counter += 1;

            if (counter > totalVisibleChars) break;
            yield return new WaitForSeconds(0.017f);
        }

        // After the one second hold, a further half second passes before the text and panels hide.
        yield return new WaitForSeconds(.5f);
        transmissionText.enabled = false;
        transmissionBackground.enabled = false;
        scanlines.enabled = false;

        transmissionAudio.PlayOneShot(TurnOffSound);
        isHandlingType = false;
    }
}

[System.Serializable]
public class TransmissionTextListener : PlayerDataKeyListener
{
    public PlayerTransmissionText playerTransmissionText;

    public virtual void HandleKey(string key, int v)
    {
        // do nothing
    }

    /// <summary>
    /// Only true bool values start a transmission, and only when none is already running; int
    /// values and false are ignored.
    /// </summary>
    public virtual void HandleKey(string key, bool v)
    {
        if (v && !playerTransmissionText.IsHandlingPDKTransmission()) playerTransmissionText.HandlePDKTransmission(key);
    }
}
