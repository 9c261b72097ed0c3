/*
 * Wraps one TextMeshPro label and its child vertical line as a reusable left-HUD slot. Show,
 * FadeOut and Slide are coroutines that set the busy flag while they run and clear it at their
 * end, so callers can check IsBusy before starting another animation. A slot counts as in use
 * while its label has text. Reset empties both the label and the bound LeftHUDText. CompareTo
 * orders slots top to bottom by anchored y.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class LeftHUDTextContainer : IComparable<LeftHUDTextContainer>
{
    private LeftHUDText leftHUDText;
    private TextMeshProUGUI textMeshPro;
    private RectTransform textMeshRectTransform;
    private Color defaultColor;
    private PlayerHelmet _playerHelmet;
    private Image _verticalLine;
    private Color _verticalLineDefaultColor;
    private bool busy;

    /// <summary>
    /// Keeps the label's starting color as the default that Show restores. Hides both label and
    /// line. Expects a child named LeftVerticalLine with an Image under the label's transform.
    /// </summary>
    public LeftHUDTextContainer(TextMeshProUGUI tmp, RectTransform tmpRT, PlayerHelmet playerHelmet)
    {
        textMeshPro = tmp;
        textMeshRectTransform = tmpRT;
        defaultColor = textMeshPro.color;
        textMeshPro.enabled = false;
        textMeshPro.text = null;
        _verticalLine = (Image)textMeshRectTransform.Find("LeftVerticalLine").GetComponent(typeof(Image));
        _verticalLineDefaultColor = _verticalLine.color;
        _verticalLine.enabled = false;
        _playerHelmet = playerHelmet;
    }

    public virtual int CompareTo(LeftHUDTextContainer lhtc2)
    {
        // Higher anchored y sorts first: y 50 against y 20 gives -1, and equal y gives 0.
        return GetRectTransform().anchoredPosition.y > lhtc2.GetRectTransform().anchoredPosition.y ? -1 : GetRectTransform().anchoredPosition.y < lhtc2.GetRectTransform().anchoredPosition.y ? 1 : 0;
    }

    public virtual void SetBusy()
    {
        busy = true;
    }

    public virtual TextMeshProUGUI GetTextMeshPro()
    {
        return textMeshPro;
    }

    public virtual RectTransform GetRectTransform()
    {
        return textMeshRectTransform;
    }

    public virtual bool InUse()
    {
        return !string.IsNullOrEmpty(textMeshPro.text);
    }

    public virtual Image GetVerticalLine()
    {
        return _verticalLine;
    }

    public virtual Color GetVerticalLineDefaultColor()
    {
        return _verticalLineDefaultColor;
    }

    public virtual IEnumerator Show(LeftHUDText lht)
    {
        busy = true;
        leftHUDText = lht;
        _verticalLine.enabled = true;

        textMeshPro.color = defaultColor;
        textMeshPro.maxVisibleCharacters = 0;
        textMeshPro.text = leftHUDText.text;
        // The text is assigned even while the helmet hides left texts, so the slot still counts as
        // in use when invisible.
        textMeshPro.enabled = !_playerHelmet.IsHidingLeftHUDTexts();

        // Characters are revealed one per step only up to a quarter of the count. For example, 40
        // characters give steps 0 to 9, then 1000 shows the rest at once.
        int charCount = textMeshPro.textInfo.characterCount;
        int fifth = charCount / 4;

        for (var i = 0; i < fifth; i++)
        {
            textMeshPro.maxVisibleCharacters = i;
            yield return new WaitForSeconds(0.0005f);
        }

        textMeshPro.maxVisibleCharacters = 1000;
        busy = false;
    }

    public virtual bool IsBusy()
    {
        return busy;
    }

    public virtual IEnumerator FadeOut()
    {
        busy = true;
        _verticalLine.enabled = false;
        float duration = 0.7f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        Color start = defaultColor;
        Color end = defaultColor;
        end.a = 0f;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep curve 6t^5 - 15t^4 + 10t^3: t 0.25 gives about 0.10 and t 0.5 gives
            // 0.5. The last pass can have t above 1, which Color.Lerp clamps.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            textMeshPro.color = Color.Lerp(start, end, amount);
            yield return null;
        }

        // The label ends fully transparent; Show resets the color to the default before reuse.
        textMeshPro.enabled = false;
        busy = false;
    }

    public virtual IEnumerator Slide(Vector3 targetPosition)
    {
        busy = true;
        float duration = 0.7f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0f;
        // Uses the same easing curve as FadeOut over 0.7 seconds.
        Vector3 start = textMeshRectTransform.anchoredPosition;
        Vector3 end = targetPosition;

        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            textMeshRectTransform.anchoredPosition = Vector3.Slerp(start, end, amount);
            yield return null;
        }

        busy = false;
    }

    public virtual void Reset()
    {
        textMeshPro.text = null;
        if (leftHUDText != null)
        {
            // Clearing the shared message's text also makes its IsExpired return false.
            leftHUDText.text = null;
            leftHUDText = null;
        }
        _verticalLine.enabled = false;
    }

    public virtual bool HasLeftHUDText(LeftHUDText lht)
    {
        // Reference comparison, so only the exact instance passed to Show matches.
        return leftHUDText != null && lht != null && leftHUDText == lht;
    }
}
