/*
 * Drives full-screen colour fades over a UI image, with optional master-volume fades and hiding of
 * menu and subtitles. Awake finds the canvas image and audio manager and subscribes to scene
 * loads. Start gathers the player-side references and fades in on playable levels. FadeOut records
 * its colour in lastVisualTransitionColor, and FadeIn reverses from that same colour, so after a
 * fade to white the scene returns from white. isBusy is raised while a fade runs and is read
 * through IsBusy. Scene loads, except for a few named scenes, trigger a four-second fade-in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.SceneManagement;
[Serializable]
public class VisualTransition : MonoBehaviour
{
    Transform _transform;
    Image fullScreenColorImage;
    AudioManager audioManager;
    DynamicFogPresets dynamicFogPresets;
    PlayerVocalAudio playerVocalAudio;
    RoboticVoice roboticVoice;
    GameTask gameTask;
    MenuUIHandler menuUIHandler;
    bool isBusy = false; 
    VisualTransitionColor lastVisualTransitionColor;
    bool isFadingInFromColor = false;
    public void Awake()
    {
        _transform = transform;
        GameObject gameDataManager = GameDataManager.GetInstance().gameObject;
        // The image is looked up only when the GameDataManager instance's game object exists;
        // otherwise fullScreenColorImage stays null.
        if (gameDataManager){
            fullScreenColorImage = (Image)GameObject.Find("Canvas/FullScreenColorImage").GetComponent(typeof(Image)); 
        }
        audioManager = AudioManager.GetInstance(); 
        // The handler is removed again only in OnSceneLoaded, when Death, ExitGame or
        // EscapeLoadGame loads.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    public void OnDestroy() {
    }
    public void Start()
    {
        Transform playerTransform = GameObject.FindWithTag("Player").transform;
        PlayerManager playerManager = (PlayerManager)playerTransform.GetComponent(typeof(PlayerManager));
        playerVocalAudio = playerManager.GetPlayerVocalAudio();
        Transform dataManagerObject = (Transform)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(Transform));
        roboticVoice = (RoboticVoice)dataManagerObject.GetComponentInChildren(typeof(RoboticVoice));
        menuUIHandler = playerManager.GetMenuUIHandler();
        GameDataManager gameDataManager = GameDataManager.GetInstance(); 
        gameTask = playerManager.GetGameTask();
        dynamicFogPresets = playerManager.GetDynamicFogPresets();
        // Introduction is excluded here and in OnSceneLoaded, so that scene gets no automatic
        // fade-in.
        if (SceneManager.GetActiveScene().name != "Introduction" && GameDataManager.IsLevelPlayable()){
            StartCoroutine(FadeIn(4.0f, true));
        }
    }
    public void HideAllSubtitles(){
        // Each reference goes through Unity's implicit bool check, so missing components are
        // skipped rather than called.
        if (menuUIHandler && menuUIHandler.IsMenuActive()) menuUIHandler.HideMenu();
        if (roboticVoice && roboticVoice.HasSubtitles()) roboticVoice.HideSubtitles();  
        if (playerVocalAudio && playerVocalAudio.HasSubtitles()) playerVocalAudio.HideSubtitles(); 
    }
    /// <summary>
    /// Shows the overlay at full opacity at once and records the colour, so the next FadeIn starts
    /// from black.
    /// </summary>
    public void SetBlack(){
        HideAllSubtitles();
        fullScreenColorImage.color = Color.black;
        fullScreenColorImage.enabled = true;
        lastVisualTransitionColor = VisualTransitionColor.Black;
    }  
    public void SetWhite(){
        HideAllSubtitles();
        fullScreenColorImage.color = Color.white;
        fullScreenColorImage.enabled = true;
        lastVisualTransitionColor = VisualTransitionColor.White;
    }
    public IEnumerator FadeOut(float duration, bool fadeOutAudio, VisualTransitionColor visualTransitionColor) { 
        isBusy = true;
        lastVisualTransitionColor = visualTransitionColor;
        HideAllSubtitles();
        // Any colour value other than Black or White falls back to black.
        switch (lastVisualTransitionColor){
            case VisualTransitionColor.Black:
                yield return StartCoroutine(FadeOutToColor(duration, fadeOutAudio, Color.black));
                break;
            case VisualTransitionColor.White:
                yield return StartCoroutine(FadeOutToColor(duration, fadeOutAudio, Color.white));
                break;
            default: 
                    yield return StartCoroutine(FadeOutToColor(duration, fadeOutAudio, Color.black));
                break; 
        }
        isBusy = false;
    }
    public IEnumerator FadeIn(float duration, bool fadeInAudio){
        isBusy = true;
        HideAllSubtitles();
        // The colour comes from the last SetBlack, SetWhite or FadeOut; before any of these calls,
        // the field holds the enum's default value.
        switch (lastVisualTransitionColor){
            case VisualTransitionColor.Black:
                yield return StartCoroutine(FadeInFromColor(duration, fadeInAudio, Color.black));
                break;
            case VisualTransitionColor.White:
                yield return StartCoroutine(FadeInFromColor(duration, fadeInAudio, Color.white));
                break;
            default:
                yield return StartCoroutine(FadeInFromColor(duration, fadeInAudio, Color.black));
                break; 
        }
        isBusy = false;
    }
    IEnumerator FadeOutToColor(float duration, bool fadeOutAudio, Color fadeColor) {  
        isBusy = true;
        // The audio fade is started without waiting on it and lasts 75% of the duration, so with 4
        // s the volume finishes at 3 s while the image takes 4 s.
        if (fadeOutAudio) StartCoroutine(audioManager.FadeOutMasterVolume(duration * 0.75f));
        Color trans = fadeColor;
        // Starting from the target colour at zero alpha means only the opacity changes during the
        // ramp.
        trans.a = 0;
        fullScreenColorImage.color = trans;
        fullScreenColorImage.enabled = true;
        yield return StartCoroutine(UIUtility.ChangeColor(fullScreenColorImage, trans, fadeColor, duration));
        isBusy = false;
    }
    public bool IsBusy(){
        return isBusy;
    }  
    IEnumerator FadeInFromColor(float duration, bool fadeInAudio, Color fadeInColor) {
        // A call made while another fade-in is running does nothing and returns at once, so a
        // caller yielding on it does not wait.
        if (!isFadingInFromColor){
            isBusy = true;
            isFadingInFromColor = true;
            fullScreenColorImage.color = fadeInColor;
            fullScreenColorImage.enabled = true;
            // The solid colour holds for a quarter of the duration first: with 4 s, the screen
            // stays covered for 1 s, then the 4 s ramp and the 3 s audio fade start together,
            // about 5 s in all.
            yield return new WaitForSeconds(duration*0.25f);
            if (fadeInAudio) StartCoroutine(audioManager.FadeInMasterVolume(duration * 0.75f));
            Color trans = fadeInColor;
            trans.a = 0;
            yield return StartCoroutine(UIUtility.ChangeColor(fullScreenColorImage, fadeInColor, trans, duration));
            isFadingInFromColor = false;
            isBusy = false;
        }   
    }
    public void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode) { 
        if (loadedScene.name=="Death" || loadedScene.name=="ExitGame" || loadedScene.name == "EscapeLoadGame"){
            // After one of these scenes loads, this object stops reacting to later scene loads.
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
        // Every other scene load starts a fade-in from the last recorded colour; these four scenes
        // are left without it.
        if (loadedScene.name != "Death" && loadedScene.name != "ExitGame" && loadedScene.name != "Introduction" && loadedScene.name != "EscapeLoadGame"){
            StartCoroutine(FadeIn(4.0f, true));
        }
    }
}
