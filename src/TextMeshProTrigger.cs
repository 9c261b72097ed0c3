/*
 * Shows DefaultText until the player data key TriggerOnPDK exists, then types DisplayText one
 * character at a time and can blink it. It uses the GameObject's TextMeshPro, or its
 * TextMeshProUGUI when there is none. The triggered flag is saved per GameObject in
 * GameDataManager, so on a later load Start replays the typing instead of showing the default
 * text. Update polls on a random interval, and busy keeps a second typing coroutine from starting
 * while one runs.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityScript.Lang;
using System.Collections;
using System.Text;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class TextMeshProTrigger : MonoBehaviour
{
    [Tooltip("The default text to display before the PDK")]
    [TextArea(3, 7)]
    public string DefaultText;

    [Tooltip("The text to display after the PDK")]
    [TextArea(3, 7)]
    public string DisplayText;

    [Tooltip("PDK to start triggering this text to display")]
    public string TriggerOnPDK;

    [Tooltip("If true, the final text will appear to blink")]
    public bool BlinkText;

    private GameDataManager gameDataManager;

    private Transform _transform;

    private TextMeshPro tmp;

    private TextMeshProUGUI tmpU;

    private bool doBlinkText;

    private bool triggered;

    private float counter;

    private float counterMax;

    private bool showBlinkedText;

    private bool busy;

    public TextMeshProTrigger()
    {
        // Used only until Start replaces it with a random interval between 0.601 and 0.92 seconds.
        counterMax = 1.02f;
    }

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        this.tmp = (TextMeshPro)_transform.GetComponent(
            typeof(TextMeshPro)
        );
        if (!this.tmp)
            tmpU = (TextMeshProUGUI)_transform.GetComponent(
                typeof(TextMeshProUGUI)
            );
    }

    public virtual void Start()
    {
        triggered = gameDataManager.GetData(_transform.gameObject, false);
        if (triggered)
        {
            if (!busy)
                StartCoroutine(DoDisplayText());
        }
        else if ((bool)tmp)
            tmp.text = DefaultText;
        else if (tmpU)
            tmpU.text = DefaultText;
        counterMax = UnityEngine.Random.Range(0.601f, 0.92f);
    }

    public virtual void Update()
    {
        // Fires once counter passes counterMax. With counterMax 0.7 at about 60 fps, that is
        // roughly every 43 frames, which sets both the polling rate and the blink rate.
        if (!(counter <= counterMax))
        {
            counter = 0;
            if (!triggered && !busy && gameDataManager.HasPlayerDataValue(TriggerOnPDK))
                StartCoroutine(DoDisplayText());
            if (triggered && doBlinkText)
            {
                // Each firing switches between the full DisplayText and empty text, so one on-off
                // blink spans two intervals.
                showBlinkedText = !showBlinkedText;
                if (showBlinkedText)
                {
                    if ((bool)tmp)
                        tmp.text = DisplayText;
                    else if (tmpU)
                        tmpU.text = DisplayText;
                }
                else if ((bool)tmp)
                    tmp.text = string.Empty;
                else if (tmpU)
                    tmpU.text = string.Empty;
            }
        }
        counter += Time.deltaTime;
    }

    public virtual IEnumerator DoDisplayText()
    {
        busy = true;
        // Set before typing begins so Update stops polling. It is saved right away, so the
        // triggered state holds even if typing is cut short.
        triggered = true;
        gameDataManager.SetData(_transform.gameObject, triggered);
        StringBuilder sb = new StringBuilder();
        IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(DisplayText);
        while (enumerator.MoveNext())
        {
            char c = RuntimeServices.UnboxChar(enumerator.Current);
            sb.Append(c);
            UnityRuntimeServices.Update(enumerator, c);
            if ((bool)tmp)
                tmp.text = sb.ToString();
            else if (tmpU)
                tmpU.text = sb.ToString();
            // Each character waits 0.12 s, so a 12-character text takes about 1.44 s to finish.
            yield return new WaitForSeconds(0.12f);
        }
        // Blinking starts only after the full text is typed, because Update checks doBlinkText
        // before blinking.
        if (BlinkText)
            doBlinkText = true;
        busy = false;
    }

    public virtual void Main()
    {
        return;
    }
}
