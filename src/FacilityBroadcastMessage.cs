/*
 * Holds the settings for one announcement: phrase name, pause after playing, audio sources, and
 * helmet and subtitle flags; marked serializable so Unity can store its public fields.
 */
using UnityEngine;

[System.Serializable]
public class FacilityBroadcastMessage
{
    public string phraseName;
    public float waitAfterPlay = 0.5f;
    public AudioSource[] audioSources;
    public bool originatesFromHelmet;
    public bool ignoreSubtitle;
    public FacilityBroadcastMessageType facilityBroadcastMessageType = FacilityBroadcastMessageType.Speakers;

    public FacilityBroadcastMessage(string name, FacilityBroadcastMessageType type) {
        phraseName = name;
        facilityBroadcastMessageType = type;
    }

    /// <summary>
    /// Leaves the message type at its Speakers default.
    /// </summary>
    public FacilityBroadcastMessage(string name) {
        phraseName = name;
    }
}
