/*
 * Shows a cycling set of page textures through three RawImage slots: 0 is the previous position, 1
 * is the visible page, 2 is the next. Awake records the slot positions and tints all three grey,
 * leaving only slot 1 opaque. Start loads the first page. Activate turns a page if no turn is
 * running and no swipe is still playing, then sometimes grants stamina. TurnPage slides the
 * current and next slots one position over, then copies the new page into slot 1 and puts every
 * slot back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class MagazineTablet : MonoBehaviour
{
    public Texture[] Pages;

    public RawImage[] RawPages;

    public AudioClip[] SwipeAudio;

    private Transform _transform;

    private int index;

    private bool busy;

    private Vector3 currentPosition;

    private Vector3 previousPosition;

    private Vector3 nextPosition;

    private GameDataManager gameDataManager;

    private PlayerAttributes playerAttributes;

    private AudioSource magazineAudio;

    private Mask mask;

    public MagazineTablet()
    {
    }

    public virtual void Awake()
    {
        _transform = transform;
        // The layout of slots 0–2 as set up in the scene becomes the fixed set of positions each
        // page turn moves between and resets to.
        previousPosition = RawPages[0].transform.localPosition;
        currentPosition = RawPages[1].transform.localPosition;
        nextPosition = RawPages[2].transform.localPosition;
        Color color = new Color(0.6f, 0.6f, 0.6f);
        RawPages[0].color = color;
        RawPages[1].color = color;
        RawPages[2].color = color;
        Color color0 = RawPages[0].color;
        color0.a = 0f;
        RawPages[0].color = color0;
        Color color1 = RawPages[1].color;
        color1.a = 1f;
        RawPages[1].color = color1;
        Color color2 = RawPages[2].color;
        color2.a = 0f;
        RawPages[2].color = color2;
        RawPages[0].transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        RawPages[1].transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        RawPages[2].transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
        Cullee cullee = (Cullee)_transform.GetComponent(typeof(Cullee));
        AudioManager instance = AudioManager.GetInstance();
        magazineAudio = instance.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_magazine", cullee);
        magazineAudio.clip = SwipeAudio[0];
        magazineAudio.priority = 50;
        Transform playerTransform = GameObject.FindWithTag("Player").transform;
        playerAttributes = (PlayerAttributes)playerTransform.GetComponent(typeof(PlayerAttributes));
        mask = (Mask)_transform.GetComponentInChildren(typeof(Mask));
    }

    public virtual void Start()
    {
        // index is still 0 here, so the tablet opens on Pages[0].
        RawPages[1].texture = Pages[index];
        gameDataManager = GameDataManager.GetInstance();
        ((Behaviour)mask).enabled = false;
    }

    public virtual IEnumerator Activate()
    {
        if (!busy && !magazineAudio.isPlaying)
        {
            // Waits for the whole turn, so the stamina roll comes only after the new page is in
            // place.
            yield return StartCoroutine(TurnPage());
            // Stamina is granted only when Random.value is above 0.5, about half the turns.
            if (!(UnityEngine.Random.value <= 0.5f))
            {
                HealthModification hm = default(HealthModification);
                hm.stamina = 2f;
                playerAttributes.ApplyHealthModification(hm, true);
            }
        }
    }

    public virtual IEnumerator TurnPage()
    {
        bool hc = true;
        busy = true;
        // Advances and wraps. With 3 pages, index 2 becomes 3 and then 0, so the tablet cycles
        // back to the first page.
        index = index + 1;
        ((Behaviour)mask).enabled = true;
        if (index >= Pages.Length)
        {
            index = 0;
        }
        magazineAudio.clip = SwipeAudio[UnityEngine.Random.Range(0, SwipeAudio.Length)];
        magazineAudio.Play();
        RawPages[2].texture = Pages[index];
        Color color = RawPages[2].color;
        color.a = 1f;
        RawPages[2].color = color;
        float counter = default(float);
        float startTime = Time.time;
        float amount = 0f;
        float timeDiff = Time.time - startTime;
        // The slide lasts exactly as long as the randomly chosen swipe clip.
        float duration = magazineAudio.clip.length;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f);
            // Each frame lerps from the slot's current position rather than a fixed start, so it
            // covers a growing share of the gap that is left. Once amount reaches 1 (Lerp clamps
            // anything above), the slot lands on its target.
            RawPages[1].transform.localPosition = Vector3.Lerp(RawPages[1].transform.localPosition, previousPosition, amount);
            RawPages[2].transform.localPosition = Vector3.Lerp(RawPages[2].transform.localPosition, currentPosition, amount);
            counter += Time.deltaTime;
            yield return null;
        }
        // Sets this flag only on the object with this exact name, when the turn lands on index 14
        // and the player data flag "edna_gives_seb_code_work" is true.
        if (_transform.name == "SpacetimeMagazineTablet" && index == 14 && gameDataManager.GetPlayerData("edna_gives_seb_code_work", false) == hc)
        {
            gameDataManager.SetPlayerData("saw_edna_secret_highlight", true);
        }
        // After the slide, slot 1 takes the new texture and slots 1 and 2 snap back, so the next
        // turn starts from the same layout.
        RawPages[1].texture = Pages[index];
        RawPages[1].transform.localPosition = currentPosition;
        RawPages[2].transform.localPosition = nextPosition;
        // Slot 2 is emptied and made transparent below until the next turn fills it.
        RawPages[2].texture = null;
        Color color2 = RawPages[0].color;
        color2.a = 0f;
        RawPages[0].color = color2;
        Color color4 = RawPages[1].color;
        color4.a = 1f;
        RawPages[1].color = color4;
        Color color6 = RawPages[2].color;
        color6.a = 0f;
        RawPages[2].color = color6;
        ((Behaviour)mask).enabled = false;
        // Cleared last, so Activate refuses a new turn until the reset is done.
        busy = false;
    }
}
