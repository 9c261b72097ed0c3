/*
 * Moves a button from its start position to DownPosition once, timed to the length of its press
 * sound, and remembers that it was pressed. Awake caches components and the start position. Start
 * restores the saved pressed state from GameDataManager, stored under the object's GUID. Activate
 * runs the PressDown coroutine, which saves that state and can also set a player data key.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;

[Serializable]
public class AnimateButton : MonoBehaviour
{
    public AudioClip PressDownSound;
    public Transform DownPosition;
    public string SetPDKOnPress;
    private Transform _transform;
    private Vector3 startPosition;
    private GameDataManager gameDataManager;
    private GameDataSerializable gameDataSerializable;
    private AudioSource buttonAudio;
    /// <summary>
    /// pressedDown makes the press one-time; busy blocks a second Activate while the animation is
    /// still running.
    /// </summary>
    private bool pressedDown;
    private bool busy;
    
    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        gameDataSerializable = (GameDataSerializable)_transform.GetComponent(typeof(GameDataSerializable));
        AudioManager _AudioManager = AudioManager.GetInstance();
        buttonAudio = _AudioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_button");
        startPosition = _transform.position;
    }

    public virtual void Start()
    {
        pressedDown = gameDataManager.GetData(gameDataSerializable.GUID + "_pressed_down", false);
        if (pressedDown)
            _transform.position = DownPosition.position;
    }

    public virtual IEnumerator Activate()
    {
        if (!pressedDown && !busy)
            yield return StartCoroutine(PressDown());
    }

    public virtual IEnumerator PressDown()
    {
        busy = true;
        buttonAudio.clip = PressDownSound;
        buttonAudio.Play();
        float _duration = buttonAudio.clip.length;
        float _startTime = Time.time;
        float _timeDiff = Time.time - _startTime;
        float _amount = 0;
            
        while (_timeDiff < _duration)
        {
            _timeDiff = Time.time - _startTime;
            _amount = _timeDiff / _duration;
            // Smootherstep easing 6t^5 - 15t^4 + 10t^3: t = 0.5 gives 0.125 * (0.5 * (3 - 15) +
            // 10) = 0.5, with zero slope at both ends. On the last frame t can exceed 1, and
            // Vector3.Lerp clamps it, so the button ends on DownPosition.
            _amount = (_amount) * _amount * _amount * (_amount * (6f * _amount - 15f) + 10f);
            _transform.position = Vector3.Lerp(startPosition, DownPosition.position, _amount);
            yield return null;
        }
        
        pressedDown = true;
        gameDataManager.SetData(gameDataSerializable.GUID + "_pressed_down", pressedDown);
        if (!String.IsNullOrEmpty(SetPDKOnPress))
            gameDataManager.SetPlayerData(SetPDKOnPress, true);
        busy = false;
    }

    public virtual void Main()
    {

    }
}
