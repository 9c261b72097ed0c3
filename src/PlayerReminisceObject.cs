/*
 * Plays a one-time narrated memory when the object is picked up. Awake builds a non-spatial
 * narration audio source and finds the subtitle voice and the player's image effects. Start loads
 * a saved flag keyed by this object's GUID, and PickedUp plays the clip, shows a subtitle and
 * starts the image effects for the clip's length. Dropped ends the effects early.
 */
using UnityEngine;

public class PlayerReminisceObject : MonoBehaviour {

    public AudioClip ReminiscePhrase;
	public string ReminiscePhraseText;

    private Transform _transform;
    private RoboticVoice roboticVoice;
    private AudioSource reminisceAudio;
    private PlayerImageEffects playerImageEffects;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;

    /// <summary>
    /// Mirrors the saved "&lt;GUID&gt;_reminisced" flag, so the phrase plays once across saves.
    /// </summary>
    private bool reminisced ;

    public void Awake () {
        _transform = transform;

        GameObject playerDataManager = GameObject.FindWithTag("PlayerDataManager");
        roboticVoice = (RoboticVoice) playerDataManager.GetComponent(typeof(RoboticVoice));

        Transform player = (Transform) GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
        PlayerManager playerManager = (PlayerManager) player.GetComponent(typeof(PlayerManager));
        playerImageEffects = playerManager.GetPlayerImageEffects();
        gameDataSerializable = (GameDataSerializable) _transform.GetComponent(typeof(GameDataSerializable));
        gameDataManager = GameDataManager.GetInstance();

        AudioManager audioManager = AudioManager.GetInstance();
		reminisceAudio = audioManager.AddAudioSource( _transform.gameObject, LowPassFilterLayer.Narration, "_reminisce" );
        // With effects and reverb zones bypassed and spatialBlend at 0, the narration plays flat
        // and at the same level wherever the player stands.
        reminisceAudio.bypassEffects = true;
        reminisceAudio.bypassReverbZones = true;
        reminisceAudio.spatialBlend = 0;
	}

    public void Start() {
        reminisced = gameDataManager.GetPlayerData(gameDataSerializable.GUID + "_reminisced", false);
    }

    public void PickedUp() {
        // Needs both a clip and non-empty text. Without either, nothing plays and the flag stays
        // unset.
        if(!reminisced && ReminiscePhrase != null && !string.IsNullOrEmpty(ReminiscePhraseText)) {
            reminisced = true;
            gameDataManager.SetPlayerData(gameDataSerializable.GUID + "_reminisced", reminisced);
            reminisceAudio.clip = ReminiscePhrase;
            reminisceAudio.Play();
            roboticVoice.ShowSubtitle("<color=orange>Nomoni Commander:</color> <color=yellow>" + ReminiscePhraseText + "</color>", ReminiscePhrase.length);
            StartCoroutine(playerImageEffects.EnableReminisceEffects(ReminiscePhrase.length));
        }
    }

    public void Dropped() {
        if(playerImageEffects.IsShowingReminisceEffects()) {
            playerImageEffects.DisableReminisceEffects();
        }
    }

}
