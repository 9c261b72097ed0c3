/// <summary>
/// Holds inspector data for one narrative event keyed by OnTriggerPDKName: key lists to prune and
/// add, two audio file names, a geo tag payload, media images and a dialogue clip, each timed item
/// with its own float delay. No behaviour lives in the class itself. The last three fields are
/// NonSerialized, so Unity does not save them, and they go back to their defaults whenever the
/// object is deserialized.
/// </summary>
[System.Serializable]
public class NarrativePDKEvent {
    [UnityEngine.Tooltip("The PDK that is initially triggered. This is required.")]
    public string OnTriggerPDKName;

    [UnityEngine.Tooltip("PDKs that will be pruned when the OnTriggerPDKName is triggered")]
    public string[] PrunePDKOnTrigger;

    [UnityEngine.Tooltip("PDKs to add or trigger when OnTriggerPDKName is triggered")]
    public string[] AddPDKOnTrigger;

    [UnityEngine.Tooltip("Audio filename to play through Central AI when the OnTriggerPDKName is triggered")]
    public string OnTriggerCentralAIAudioFileName;

    [UnityEngine.Tooltip("Audio filename to play through MQ when the OnTriggerPDKName is triggered")]
    public string OnTriggerMQAudioFileName;

    [UnityEngine.Tooltip("A delay before playing the OnTriggerMQAudioFileName")]
    public float OnTriggerMQAudioDelay;

    [UnityEngine.Tooltip("If true, a custom interactive character data (geo tag) will be sent")]
    public InteractiveCharacterData OnTriggerInteractiveCharacterData;

    [UnityEngine.Tooltip("How long should the geo tag wait before it's displayed on screen")]
    public float OnTriggerInteractiveCharacterDataDelay;

    [UnityEngine.Tooltip("Trigger a media import event for the player")]
    public UnityEngine.Texture2D[] OnTriggerMediaImages;

    [UnityEngine.Tooltip("When triggering a media import event, provide a delay in case a bot or central has to say something first")]
    public float OnTriggerMediaImageDelay = 3.5f;

    [UnityEngine.Tooltip("Sebastian Dialogue to play after the PDK")]
    public UnityEngine.AudioClip OnTriggerSebastianDialogue;

    [UnityEngine.Tooltip("How long after the PDK trigger until the Sebastian dialogue is played")]
    public float OnTriggerSebastianDialogueDelay = 3.0f;

    [System.NonSerialized]
    public string lastPDKValue;

    [System.NonSerialized]
    public bool executed = false;

    [System.NonSerialized]
    public string OnTriggerPDKNameTriggered;
}
