/*
 * Fades groups of TextMeshPro, TextMeshProUGUI and Image elements in and out by animating only
 * their alpha, and can also toggle them at once. Awake records each assigned element's color.
 * FadeIn and FadeOut then start one UIUtility.ChangeColor coroutine per active element, running
 * between that color and a copy with zero alpha. Show and Hide only flip enabled flags.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One slot per element set; any of the three references may be left empty, and every loop below
/// checks each one before use.
/// </summary>
[System.Serializable]
public class GUIFadeGroup
{
	public TextMeshPro fadeTextMeshPro;
	public TextMeshProUGUI fadeTextMeshProUGUI;
	public Image fadeImage;

	/// <summary>
	/// Filled only in Awake and not serialized, so it stays the fade target; color edits made to
	/// the element after Awake are not picked up.
	/// </summary>
	[System.NonSerialized]
	public Color defaultFadeTextMeshProColor;
	[System.NonSerialized]
	public Color defaultFadeTextMeshProUGUIColor;
	[System.NonSerialized]
	public Color deafultFadeImageColor;
}

[System.Serializable]
public class GUIFade : MonoBehaviour
{
	public GUIFadeGroup[] GUIFadeGroups;

	Transform _transform;
	bool isVisible = false;

	public virtual void Awake()
	{
		_transform = transform;

		foreach(var ui in GUIFadeGroups)
		{
			if(ui.fadeTextMeshPro)
				ui.defaultFadeTextMeshProColor = ui.fadeTextMeshPro.color;

			if(ui.fadeTextMeshProUGUI)
				ui.defaultFadeTextMeshProUGUIColor = ui.fadeTextMeshProUGUI.color;

			if(ui.fadeImage)
				ui.deafultFadeImageColor = ui.fadeImage.color;
		}
	}

	public virtual void FadeIn(float duration)
	{
		foreach(var ui in GUIFadeGroups)
		{
			// Elements inactive in the hierarchy get no coroutine and keep whatever color they
			// had.
			if(ui.fadeTextMeshPro && ui.fadeTextMeshPro.gameObject.activeInHierarchy)
				StartCoroutine(UIUtility.ChangeColor(ui.fadeTextMeshPro, GetTransparentColor(ui.defaultFadeTextMeshProColor), ui.defaultFadeTextMeshProColor, duration));

			if(ui.fadeTextMeshProUGUI && ui.fadeTextMeshProUGUI.gameObject.activeInHierarchy)
				StartCoroutine(UIUtility.ChangeColor(ui.fadeTextMeshProUGUI, GetTransparentColor(ui.defaultFadeTextMeshProUGUIColor), ui.defaultFadeTextMeshProUGUIColor, duration));

			if(ui.fadeImage && ui.fadeImage.gameObject.activeInHierarchy)
				StartCoroutine(UIUtility.ChangeColor(ui.fadeImage, GetTransparentColor(ui.deafultFadeImageColor), ui.deafultFadeImageColor, duration));
		}

		// The flag changes as soon as the coroutines start, not when they finish, so IsVisible is
		// already true during the fade.
		isVisible = true;
	}

	public virtual void FadeOut(float duration)
	{
		foreach(var ui in GUIFadeGroups)
		{
			if(ui.fadeTextMeshPro && ui.fadeTextMeshPro.gameObject.activeInHierarchy)
				StartCoroutine(UIUtility.ChangeColor(ui.fadeTextMeshPro, ui.defaultFadeTextMeshProColor, GetTransparentColor(ui.defaultFadeTextMeshProColor), duration));

			if(ui.fadeTextMeshProUGUI && ui.fadeTextMeshProUGUI.gameObject.activeInHierarchy)
				StartCoroutine(UIUtility.ChangeColor(ui.fadeTextMeshProUGUI, ui.defaultFadeTextMeshProUGUIColor, GetTransparentColor(ui.defaultFadeTextMeshProUGUIColor), duration));

			if(ui.fadeImage && ui.fadeImage.gameObject.activeInHierarchy)
				StartCoroutine(UIUtility.ChangeColor(ui.fadeImage, ui.deafultFadeImageColor, GetTransparentColor(ui.deafultFadeImageColor), duration));
		}

		isVisible = false;
	}

	/// <summary>
	/// Only alpha is zeroed, so a fade changes opacity and keeps the hue, e.g. (1, 0.5, 0, 0.8)
	/// becomes (1, 0.5, 0, 0).
	/// </summary>
	public virtual Color GetTransparentColor(Color defaultColor)
	{
		var color = defaultColor;
		color.a = 0;
		return color;
	}

	public virtual void Show()
	{
		// Color is not reset here, so each element keeps whatever alpha an earlier fade gave it.
		foreach(var ui in GUIFadeGroups)
		{
			if(ui.fadeTextMeshPro)
				ui.fadeTextMeshPro.enabled = true;

			if(ui.fadeTextMeshProUGUI)
				ui.fadeTextMeshProUGUI.enabled = true;

			if(ui.fadeImage)
				ui.fadeImage.enabled = true;

		}

		isVisible = true;
	}

	public virtual void Hide()
	{
		foreach(var ui in GUIFadeGroups)
		{
			if(ui.fadeTextMeshPro)
				ui.fadeTextMeshPro.enabled = false;

			if(ui.fadeTextMeshProUGUI)
				ui.fadeTextMeshProUGUI.enabled = false;

			if(ui.fadeImage)
				ui.fadeImage.enabled = false;

		}

		isVisible = false;
	}

	public virtual bool IsVisible()
	{
		return isVisible;
	}
}
