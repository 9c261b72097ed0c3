/*
 * Static helpers for a held slow-motion effect. Awake records the scene's time scale as the
 * default. StartHoldTime stops time, sets four audio layers to the given pitch, and loops each
 * frame until StopHoldTime clears the flag, then restores time and pitch. All state is static, so
 * every instance shares it.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class TimeUtility : MonoBehaviour {

    [System.NonSerialized]
    static private bool isBusy = false;

    [System.NonSerialized]
    static private float defaultTimeScale = 0f;

    [System.NonSerialized]
    static private bool holdSlowMotion = false;

    public virtual void Awake() {
        // Until some instance's Awake runs, the stored default is 0f, and StartHoldTime restores
        // time to that value.
        defaultTimeScale = Time.timeScale;
    }

    static public float GetDefaultTimeScale() {
        return defaultTimeScale;
    }

    static public float GetSlowTime() {
        return 0.3f;
    }

    static public void StopHoldTime() {
        holdSlowMotion = false;
    }

    /// <summary>
    /// Must run as a coroutine; yield return null still resumes every frame while Time.timeScale is
    /// 0, so the loop keeps polling.
    /// </summary>
    static public IEnumerator StartHoldTime(float rate, PlayerAudio playerAudio) {
        isBusy = true;
        holdSlowMotion = true;
        Time.timeScale = 0f;
        playerAudio.PlaySlowMotionSoundFX(1f);
        AudioManager audioManager = AudioManager.GetInstance();
        audioManager.SetPitch(LowPassFilterLayer.Default, rate);
        audioManager.SetPitch(LowPassFilterLayer.Player, rate);
        audioManager.SetPitch(LowPassFilterLayer.Helmet, rate);
        audioManager.SetPitch(LowPassFilterLayer.Ambient, rate);
        while (holdSlowMotion) yield return null;
        Time.timeScale = defaultTimeScale;
        playerAudio.PlaySlowMotionSoundFX(-1f);
        audioManager.RestorePitch(LowPassFilterLayer.Default);
        audioManager.RestorePitch(LowPassFilterLayer.Player);
        audioManager.RestorePitch(LowPassFilterLayer.Helmet);
        audioManager.RestorePitch(LowPassFilterLayer.Ambient);
        isBusy = false;
    }
}
