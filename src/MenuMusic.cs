using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;
using UnityScript.Lang;
using System.Collections;
using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;
using System.Collections.Generic;

// instantiate as an object for main menu
[System.Serializable]
public class MenuMusic : MonoBehaviour
{
    public AudioClip[] MenuMusicClips;
    private PlayerManager playerManager;
    private float chromaticAberration;
    private VignetteAndChromaticAberration vignette;
    private AudioSource menuAudio;

    public virtual void Awake()
    {
        AudioManager audioMan = AudioManager.GetInstance();
        menuAudio = audioMan.AddAudioSource(gameObject, LowPassFilterLayer.Default, '_' + "menu");
        menuAudio.bypassReverbZones = true; // ignore zone mixing in menu to maintain uniform Audio
        // Subscribes on Awake; the handler is removed when one of the listed ending scenes
        // loads or when this object is destroyed.
        SceneManager.sceneLoaded += this.OnSceneLoaded;
    }

    public virtual void OnDestroy()
    {
        SceneManager.sceneLoaded -= this.OnSceneLoaded;
    }

    public virtual void Start()
    {
        playerManager = (PlayerManager) GameObject.FindGameObjectWithTag("Player").GetComponent(typeof(PlayerManager));
        vignette = (VignetteAndChromaticAberration) playerManager.transform.Find("PlayerCamera").GetComponent(typeof(VignetteAndChromaticAberration));
        chromaticAberration = vignette.chromaticAberration;
        // Random.Range with int arguments excludes the max, so every clip index is reachable; an
        // empty array throws here.
        menuAudio.clip = MenuMusicClips[Random.Range(0, MenuMusicClips.Length)];
        menuAudio.loop = true;
        menuAudio.Play();
        // Keeps the music going through the scene change until OnSceneLoaded lets the track
        // finish.
        Object.DontDestroyOnLoad(gameObject);
    }

      public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // remove scene manager reference when changing menu scenes for performance
        if(loadedScene.name == "Death" || loadedScene.name == "ExitGame" || loadedScene.name == "EscapeLoadGame") {
            SceneManager.sceneLoaded -= this.OnSceneLoaded;
        }
        // Any gameplay scene loaded while the active scene isn't the intro ends the menu music.
        if(loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame") {
            if(SceneManager.GetActiveScene().name == "Introduction") { // don't run in intro
                return;
            }
            if(playerManager) {
                playerManager.UnfreezeKeyboard();
                PlayerVocalAudio vocals = playerManager.GetPlayerVocalAudio();
                // Restores the chromatic aberration value captured in Start.
                vignette.chromaticAberration = chromaticAberration;
            }
            // Stops looping so the current track runs out, then the object destroys itself.
            menuAudio.loop = false; // play till end
            StartCoroutine(DeleteWhenFinished());
        }
    }
    
    public virtual IEnumerator DeleteWhenFinished()
    {
        yield return StartCoroutine(AudioManager.WaitUntilPlayed(menuAudio));
        Object.Destroy(gameObject);
    }
}
