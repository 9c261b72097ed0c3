/*
 * Animates a UI Image as a level meter: each frame its height eases toward a target from 0 to 100
 * and its colour eases toward TargetColor, with a new random target every 0.6 to 1 s unless
 * IgnoreRandomization is set. In OnlyBlink mode the size is left alone, and a coroutine alternates
 * between transparent black and yellow every BlinkPause seconds. When MinimalUntilPDK is set,
 * targets stay at 8 to 12 until that player-data key exists, which is checked about once a second,
 * then rise to 88 to 99.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;


[Serializable]
public class ImageMeter : MonoBehaviour
{
    [Tooltip("How fast should the meter move?")]
    public float ModulationSpeed;
    [Tooltip("If true, then this meter will not move randomly. Use SetTargetHeight() to if the value should be a real world value.")]
    public bool IgnoreRandomization;
    public Color TargetColor;
    public bool OnlyBlink;
    public float BlinkPause;
    public bool BlinkOnStart;
    [Tooltip("Keep the meters average value mostly low until this PDK is set. To emulate powering on.")]
    public string MinimalUntilPDK;
    private Transform _transform;
    private Image image;
    /// <summary>
    /// Width is kept from the layout; only the height is animated.
    /// </summary>
    private float defaultX;
    private RectTransform rectTransform;
    private Color defaultColor;
    private bool _doBlink;
    private bool isMinimalUntilPDK;
    private GameDataManager gameDataManager;
    private float targetHeight;
    private float minimalCounter;
    private bool triggeredMinimalUntilPDK;
    private float triggeredMinimalUntilMax;
    private float minimalCounterMax;
    private float counter;
    private float maxCounter;

    public ImageMeter()
    {
        ModulationSpeed = 2.5f;
        TargetColor = Color.yellow;
        BlinkPause = 2.5f;
        BlinkOnStart = true;
        _doBlink = true;
        targetHeight = 80f;
        triggeredMinimalUntilMax = 0.87f;
        minimalCounterMax = 0.87f;
        // The first random target comes after 0.5 s; later intervals are rerolled between 0.6 and
        // 1 s.
        maxCounter = 0.5f;
    }

    public virtual void Awake()
    {
        _transform = transform;
        image = ((Image)(((Component)(_transform)).GetComponent(typeof(Image))));
        rectTransform = ((RectTransform)(((Component)(_transform)).GetComponent(typeof(RectTransform))));
        defaultX = rectTransform.sizeDelta.x;
        // Captured before blinking overwrites TargetColor, so Show and GetDefaultColor return the
        // configured colour.
        defaultColor = TargetColor;
        if (!string.IsNullOrEmpty(MinimalUntilPDK)) isMinimalUntilPDK = true;
        gameDataManager = GameDataManager.GetInstance();
    }

    public virtual void Show()
    {
        image.color = defaultColor;
    }

    public virtual void ResetSize()
    {
        // Height is snapped to zero as well as targeted, so the bar does not ease down from its
        // old size.
        SetTargetHeight((float)0);
        rectTransform.sizeDelta = new Vector2(defaultX, (float)0);
    }

    public virtual void Hide()
    {
        Color c = defaultColor;
        c.a = 0;
        image.color = c;
    }

    public virtual Color GetDefaultColor()
    {
        return defaultColor;
    }

    public virtual void SetTargetHeight(float height)
    {
        // Out-of-range input is pinned, so 120 becomes 100 and -5 becomes 0.
        targetHeight = Mathf.Clamp(height, (float)0, 100f);
    }

    public virtual void Start()
    {
        SetTargetHeight((float)0);
        rectTransform.sizeDelta = new Vector2(defaultX, (float)0);

        if (OnlyBlink)
        {
            // With BlinkOnStart off the meter starts invisible and stays so until StartBlinking.
            if (!BlinkOnStart)
            {
                Color c = Color.black;
                c.a = 0;
                TargetColor = c;
                image.color = TargetColor;
                _doBlink = false;
            }

            StartCoroutine(HandleBlink());
        }

        if (isMinimalUntilPDK)
        {
            // A key already present at load makes the meter start high instead of waiting for the
            // first poll.
            triggeredMinimalUntilPDK = gameDataManager.HasPlayerDataValue(MinimalUntilPDK);
            if (triggeredMinimalUntilPDK) SetTargetHeight(UnityEngine.Random.Range(88f, 99f)); else SetTargetHeight(UnityEngine.Random.Range(8f, 12f));
        }

        triggeredMinimalUntilMax = UnityEngine.Random.Range(0.85f, 1.02f);
    }

    public virtual void Update()
    {
        if (!OnlyBlink)
        {
            // The Lerp factor is frame time times speed: at 60 fps and 2.5 that is about 0.042, so
            // an empty bar aiming at 80 grows about 3.3 in the first frame.
            rectTransform.sizeDelta = Vector2.Lerp(rectTransform.sizeDelta, new Vector2(defaultX, targetHeight), Time.deltaTime * ModulationSpeed);
            image.color = Color.Lerp(image.color, TargetColor, Time.deltaTime * ModulationSpeed);
            if (!IgnoreRandomization) RandomizeTargetHeights(Time.deltaTime);
        }

        // The key is polled even in OnlyBlink mode, though the height is only applied when not
        // blinking.
        HandleMinimalUntilPDK(Time.deltaTime);
    }

    private void HandleMinimalUntilPDK(float deltaTime)
    {
        if (minimalCounter > minimalCounterMax)
        {
            minimalCounter = 0;
            minimalCounterMax = UnityEngine.Random.Range(0.8f, 1.1f);

            if (!triggeredMinimalUntilPDK && isMinimalUntilPDK && gameDataManager.HasPlayerDataValue(MinimalUntilPDK))
            {
                SetTargetHeight(UnityEngine.Random.Range(88f, 99f));
                triggeredMinimalUntilPDK = true;
            }
        }

        minimalCounter += deltaTime;
    }

    private void RandomizeTargetHeights(float deltaTime)
    {
        if (counter > maxCounter)
        {
            counter = 0;
            maxCounter = UnityEngine.Random.Range(0.6f, 1f);
            // The first else pairs with the inner if: triggered gives 88 to 99, not yet triggered
            // gives 8 to 12, and meters without MinimalUntilPDK get 60 to 90.
            if (isMinimalUntilPDK) if (triggeredMinimalUntilPDK) SetTargetHeight(UnityEngine.Random.Range(88f, 99f)); else SetTargetHeight(UnityEngine.Random.Range(8f, 12f)); else SetTargetHeight(UnityEngine.Random.Range(60f, 90f));
        }

        counter += deltaTime;
    }

    public virtual void StartBlinking()
    {
        // Takes effect at the next loop of HandleBlink, up to one BlinkPause later.
        _doBlink = true;
    }

    public virtual void StopBlinking()
    {
        _doBlink = false;
    }

    public virtual IEnumerator HandleBlink()
    {
        // The random initial delay keeps several meters from blinking in step. Each cycle shows
        // black for BlinkPause, then yellow for BlinkPause; while blinking is stopped it only
        // waits.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.95f, 1.55f));

        while (OnlyBlink)
        {
            if (_doBlink)
            {
                Color c = Color.black;
                c.a = 0;
                TargetColor = c;
                image.color = TargetColor;
                yield return new WaitForSeconds(BlinkPause);
                Color c2 = Color.yellow;
                TargetColor = c2;
                image.color = TargetColor;
            }

            yield return new WaitForSeconds(BlinkPause);
        }
    }
}
