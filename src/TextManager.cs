/*
 * Picks TextMeshPro fonts for the saved language and applies them to every loaded text object,
 * once at Start and again after each scene load. Awake first checks that every FontLocalization
 * language is supported, throwing if not, and subscribes to sceneLoaded. A refresh sets the HUD's
 * AcuityDescription label to AcuityFont. It then walks all TextMeshPro and TextMeshProUGUI
 * objects, choosing a font by tag for ascii languages or the localized font otherwise, and sets
 * their alpha and padding. The subscription ends when one of three exit scenes loads. The static
 * strings are inline sprite tags for building rich text elsewhere.
 */
using System;
using Boo.Lang;
using Boo.Lang.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityScript.Lang;

/// <summary>
/// Each entry pairs a language with a font. When fontAsset is left empty, referenceLanguage names
/// another entry whose font is used instead.
/// </summary>
[Serializable]
public class FontLocalization
{
    public string language;

    public TMP_FontAsset fontAsset;

    public string referenceLanguage;
}

[Serializable]
public class TextManager : MonoBehaviour
{
    /// <summary>
    /// Written into the alpha of every processed text's color while RGB is kept; 0.75 leaves the
    /// hue as it was but makes the text 75% opaque.
    /// </summary>
    public float MainFontAlpha;

    [Tooltip("The default EN/ascii font for anything that uses the AcuityTextMeshFont tag")]
    public TMP_FontAsset AcuityFont;

    [Tooltip("The default EN/ascii font for anything that uses the AcuityMainTextMeshFont tag")]
    public TMP_FontAsset AcuityMainFont;

    [Tooltip("The default EN/ascii font for anything that uses the AltTextMeshFont tag")]
    public TMP_FontAsset AltFont;

    public FontLocalization[] FontLocalizations;

    /// <summary>
    /// These are TextMeshPro rich-text sprite tags naming entries in the Icon_Atlas sprite asset;
    /// putting one into a text string draws that icon inline.
    /// </summary>
    [NonSerialized]
    public static string Char_Human = "<sprite=\"Icon_Atlas\" name=\"human\">";

    [NonSerialized]
    public static string Char_Health_Cross = "<sprite=\"Icon_Atlas\" name=\"cross\">";

    [NonSerialized]
    public static string Char_Energy = "<sprite=\"Icon_Atlas\" name=\"energy\">";

    [NonSerialized]
    public static string Char_Weight = "<sprite=\"Icon_Atlas\" name=\"weight\">";

    [NonSerialized]
    public static string Char_Oxygen = "<sprite=\"Icon_Atlas\" name=\"o2\">";

    [NonSerialized]
    public static string Char_Degrees = "<sprite=\"Icon_Atlas\" name=\"temperature\">";

    [NonSerialized]
    public static string Char_Food = "<sprite=\"Icon_Atlas\" name=\"food\">";

    [NonSerialized]
    public static string Char_Water = "<sprite=\"Icon_Atlas\" name=\"water\">";

    [NonSerialized]
    public static string Char_Diamond = "<sprite=\"Icon_Atlas\" name=\"diamond\">";

    [NonSerialized]
    public static string Char_Heart = "<sprite=\"Icon_Atlas\" name=\"heart\">";

    [NonSerialized]
    public static string Char_Sanity = "<sprite=\"Icon_Atlas\" name=\"sanity\">";

    [NonSerialized]
    public static string Char_Arrow = "<sprite=\"Icon_Atlas\" name=\"arrow\">";

    [NonSerialized]
    public static string Char_Radiation = "<sprite=\"Icon_Atlas\" name=\"radiation\">";

    [NonSerialized]
    public static string Char_GeoTag = "<sprite=\"Icon_Atlas\" name=\"geotag\">";

    public TextManager()
    {
        MainFontAlpha = 0.75f;
    }

    public virtual void Awake()
    {
        var _this = this;
        // Runs before any font work, so a misconfigured FontLocalizations list fails at startup.
        _this.VerifyFontLocalizationSettings();
        // The handler refreshes fonts in each newly loaded scene until one of the three exit
        // scenes removes it.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode>(((TextManager)this).OnSceneLoaded);
    }

    public virtual void Start()
    {
        var _this = this;
        // Awake has already validated the list. Fonts are applied here to whatever is loaded at
        // Start, and again from OnSceneLoaded.
        _this.UpdateAcuityFont();
        UpdateTextForLocalization();
    }

    private void UpdateAcuityFont()
    {

        // The HUD description label always gets AcuityFont, whatever the language. If no HUDCanvas
        // exists nothing happens; when it exists, it must have an AcuityDescription child carrying
        // TextMeshProUGUI.
        GameObject hudCanvas = GameObject.Find("HUDCanvas");
        if (hudCanvas)
        {
            Transform hudCanvasTransform = (Transform)hudCanvas.GetComponent(
                typeof(Transform)
            );
            TextMeshProUGUI descrtipion = (TextMeshProUGUI)hudCanvasTransform.Find("AcuityDescription")
                .GetComponent(typeof(TextMeshProUGUI));
            descrtipion.font = this.AcuityFont;
        }
    }

    

    /// <summary>
    /// Throws a UnityException reading "&lt;language&gt; is an invalid language" for the first
    /// entry whose language is not found in JSONManager.SupportedLanguages. An empty list passes.
    /// </summary>
    private void VerifyFontLocalizationSettings()
    {
        int j = 0;
        FontLocalization[] fontLocalizations = FontLocalizations;
        for (int length = ((FontLocalization[])fontLocalizations).Length; j < length; j++)
            if (
                CollectionUtility.IndexOf(
                    JSONManager.SupportedLanguages,
                    fontLocalizations[j].language
                ) < 0
            )
                throw new UnityException(
                    RuntimeServices.op_Addition(
                        fontLocalizations[j].language,
                        " is an invalid language"
                    )
                );
    }

    /// <summary>
    /// Returns the fontAsset of the first entry whose language matches exactly, or null if none
    /// does. It does not follow referenceLanguage, so the fallback in GetCurrentTextFont is only
    /// one level deep.
    /// </summary>
    private TMP_FontAsset GetTextFont(string lang)
    {
        int j = 0;
        FontLocalization[] fontLocalizations = FontLocalizations;
        int length = ((FontLocalization[])fontLocalizations).Length;
        for (; j < length; j++)
            if (fontLocalizations[j].language == lang)
                return fontLocalizations[j].fontAsset;
        return null;
    }

    /// <summary>
    /// Reads the saved language, defaulting to "en", and uses the first matching entry. Suppose the
    /// entries are {ja, fontA} and {zh, no font, reference ja}. For "zh", the empty asset plus the
    /// reference call GetTextFont("ja"), which returns fontA. If zh had no reference, its empty
    /// fontAsset would be returned, and a language with no entry returns null.
    /// </summary>
    public virtual TMP_FontAsset GetCurrentTextFont()
    {

        var _this = this;
        GameDataManager gameDataManager = GameDataManager.GetInstance();
        string lang = gameDataManager.GetGameSettings(
            (object)"settings_localization",
            (object)"en"
        );
        TMP_FontAsset font = null;
        int j = 0;
        FontLocalization[] fontLocalizations = FontLocalizations;
        for (int length = ((FontLocalization[])fontLocalizations).Length; j < length; j++)
            if (fontLocalizations[j].language == lang)
            {
                // Unity's bool conversion of fontAsset is false when it is unassigned or
                // destroyed.
                if (
                    !fontLocalizations[j].fontAsset
                    && !string.IsNullOrEmpty(fontLocalizations[j].referenceLanguage)
                )
                    font = _this.GetTextFont(fontLocalizations[j].referenceLanguage);
                else
                    font = fontLocalizations[j].fontAsset;
                break;
            }
        return font;
    }

    /// <summary>
    /// Only these six codes let the tag-specific fonts apply. Any other language gets the localized
    /// font on every text.
    /// </summary>
    private bool IsAsciiLanguage(string lang)
    {
        int j = 0;
        string[] nums = new string[6]
        {
            "en",
            "it",
            "de",
            "fr",
            "ca",
            "es"
        };
        for (int length = ((string[])nums).Length; j < length; j++)
            if (lang == nums[j])
                return true;
        return false;
    }

    /// <summary>
    /// Applies the same per-text rules first to world-space TextMeshPro objects and then to UI
    /// TextMeshProUGUI objects.
    /// </summary>
    public virtual void UpdateTextForLocalization()
    {
        var _this = this;
        GameDataManager gameDataManager = GameDataManager.GetInstance();
        string lang = gameDataManager.GetGameSettings(
            (object)"settings_localization",
            (object)"en"
        );
        TMP_FontAsset textFont = GetCurrentTextFont();
        // FindObjectsOfTypeAll also returns inactive objects and loaded assets such as prefabs, so
        // hidden texts and prefab texts change too.
        TextMeshPro[] textMeshes =
            UnityEngine.Object.FindObjectsOfTypeAll(typeof(TextMeshPro)) as TextMeshPro[];
        bool isAsciiLanguage = _this.IsAsciiLanguage(lang);
        int j = 0;
        TextMeshPro[] terrainGeyserAudioSources = textMeshes;
        int length;
        for (length = ((TextMeshPro[])terrainGeyserAudioSources).Length; j < length; j++)
            if (!terrainGeyserAudioSources[j].transform.CompareTag("IgnoreTextMeshFont"))
                if (isAsciiLanguage)
                    if (terrainGeyserAudioSources[j].transform.CompareTag("AcuityTextMeshFont"))
                    {
                        terrainGeyserAudioSources[j].font = AcuityFont;
                        var alpha = MainFontAlpha;
                        // Color is a struct, so it is copied, its alpha is changed and it is
                        // written back; changing the alpha alone does not reach the component.
                        var c = terrainGeyserAudioSources[j].color;
                        float _ = c.a = alpha;
                        terrainGeyserAudioSources[j].color = c;
                        // extraPadding is turned on for every processed text, whichever font it
                        // received.
                        terrainGeyserAudioSources[j].extraPadding = true;
                    }
                    else if (
                        terrainGeyserAudioSources[j].transform.CompareTag("AltTextMeshFont")
                    )
                    {
                        terrainGeyserAudioSources[j].font = AltFont;
                        var alpha = MainFontAlpha;
                        var c = terrainGeyserAudioSources[j].color;
                        float _ = c.a = alpha;
                        terrainGeyserAudioSources[j].color = c;
                        terrainGeyserAudioSources[j].extraPadding = true;
                    }
                    else if (
                        terrainGeyserAudioSources[j].transform.CompareTag(
                            "AcuityMainTextMeshFont"
                        )
                    )
                    {
                        terrainGeyserAudioSources[j].font = AcuityMainFont;
                        var alpha = MainFontAlpha;
                        var c = terrainGeyserAudioSources[j].color;
                        float _ = c.a = alpha;
                        terrainGeyserAudioSources[j].color = c;
                        terrainGeyserAudioSources[j].extraPadding = true;
                    }
                    else
                    {
                        terrainGeyserAudioSources[j].font = textFont;
                        var alpha = MainFontAlpha;
                        var c = terrainGeyserAudioSources[j].color;
                        float _ = c.a = alpha;
                        terrainGeyserAudioSources[j].color = c;
                        terrainGeyserAudioSources[j].extraPadding = true;
                    }
                else
                {
                    terrainGeyserAudioSources[j].font = textFont;
                    var alpha = MainFontAlpha;
                    var c = terrainGeyserAudioSources[j].color;
                    float _ = c.a = alpha;
                    terrainGeyserAudioSources[j].color = c;
                    terrainGeyserAudioSources[j].extraPadding = true;
                }
        TextMeshProUGUI[] textMeshes2 =
            UnityEngine.Object.FindObjectsOfTypeAll(typeof(TextMeshProUGUI))
            as TextMeshProUGUI[];
        int k = 0;
        TextMeshProUGUI[] geyserParticleSystems = textMeshes2;
        int length2;
        for (length2 = ((TextMeshProUGUI[])geyserParticleSystems).Length; k < length2; k++)
            if (!geyserParticleSystems[k].transform.CompareTag("IgnoreTextMeshFont"))
                if (isAsciiLanguage)
                    if (
                        geyserParticleSystems[k]
                            .transform.CompareTag("AcuityTextMeshFont")
                    )
                    {
                        geyserParticleSystems[k].font = AcuityFont;
                        var alpha = MainFontAlpha;
                        var c = geyserParticleSystems[k].color;
                        float _ = c.a = alpha;
                        geyserParticleSystems[k].color = c;
                        geyserParticleSystems[k].extraPadding = true;
                    }
                    else if (
                        geyserParticleSystems[k]
                            .transform.CompareTag("AltTextMeshFont")
                    )
                    {
                        geyserParticleSystems[k].font = AltFont;
                        var alpha = MainFontAlpha;
                        var c = geyserParticleSystems[k].color;
                        float _ = c.a = alpha;
                        geyserParticleSystems[k].color = c;
                        geyserParticleSystems[k].extraPadding = true;
                    }
                    else if (
                        geyserParticleSystems[k]
                            .transform.CompareTag("AcuityMainTextMeshFont")
                    )
                    {
                        geyserParticleSystems[k].font = AcuityMainFont;
                        var alpha = MainFontAlpha;
                        var c = geyserParticleSystems[k].color;
                        float _ = c.a = alpha;
                        geyserParticleSystems[k].color = c;
                        geyserParticleSystems[k].extraPadding = true;
                    }
                    else
                    {
                        geyserParticleSystems[k].font = textFont;
                        var alpha = MainFontAlpha;
                        var c = geyserParticleSystems[k].color;
                        float _ = c.a = alpha;
                        geyserParticleSystems[k].color = c;
                        geyserParticleSystems[k].extraPadding = true;
                    }
                else
                {
                    geyserParticleSystems[k].font = textFont;
                    var alpha = MainFontAlpha;
                    var c = geyserParticleSystems[k].color;
                    float _ = c.a = alpha;
                    geyserParticleSystems[k].color = c;
                    geyserParticleSystems[k].extraPadding = true;
                }
    }

    /// <summary>
    /// Death, ExitGame and EscapeLoadGame end the subscription and skip the refresh. Any other
    /// scene, single or additive, gets the HUD font and the localization pass again.
    /// </summary>
    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        var _this = this;
        if (
            loadedScene.name == "Death"
            || loadedScene.name == "ExitGame"
            || loadedScene.name == "EscapeLoadGame"
        )
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= new UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode>(((TextManager)this).OnSceneLoaded);
        if (
            loadedScene.name != "Death"
            && loadedScene.name != "ExitGame"
            && loadedScene.name != "EscapeLoadGame"
        )
        {
            _this.UpdateAcuityFont();
            UpdateTextForLocalization();
        }
    }

    public virtual void Main() { }
}
