/*
 * Drives a rotating dial that picks which level resource water is moved to or from. Start builds
 * the candidate list once from the active scene, and each Activate call spins the dial for the
 * length of its sound, then steps to the next candidate and shows its menu name. The handle reads
 * the choice through GetSelectedLevelResource and HasDestination, blocks the dial with SetBusy
 * while it works, and clears the choice with ResetDialText afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

[RequireComponent(typeof(Activatable))]
[System.Serializable]
public class WaterTransferDial : MonoBehaviour
{
    public TextMeshPro DialText;
    public TextMeshPro TransferText;

    public AudioClip DialSound;

    private Transform _transform;

    private ResourceManager resourceManager;
    private LevelResource[] levelResources;
    private AudioSource dialAudio;

    /// <summary>
    /// Set by Activate itself and by the handle through SetBusy; while it is true, Activate returns
    /// without spinning.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Starts at 0, but Activate increments it before showing anything, so with three candidates
    /// the first spin selects index 1, then 2, then wraps to 0.
    /// </summary>
    private int levelIndex;
    private bool selected;

    public virtual void Awake()
    {
        this._transform = this.transform;
        this.resourceManager =
            (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));

        var am = AudioManager.GetInstance();
        this.dialAudio = am.AddAudioSource(this._transform.gameObject, LowPassFilterLayer.Default, "_dial");
        this.dialAudio.minDistance = 0.4f;
        this.dialAudio.clip = this.DialSound;
        this.dialAudio.priority = 15;
    }

    public virtual void Start()
    {
        this.levelResources = this.FilterLevelResources();
        this.DialText.text = string.Empty;
    }

    /// <summary>
    /// Keeps only resources whose name is on the allow list for the active scene, in the order the
    /// manager's collection yields them; any scene other than the two named gives an empty array.
    /// </summary>
    public virtual LevelResource[] FilterLevelResources()
    {
        List<LevelResource> filteredResources = new List<LevelResource>();

        List<LevelResource> resourceList =
            new List<LevelResource>(resourceManager.GetLevelResources().Values);

        var sceneName = SceneManager.GetActiveScene().name;

        foreach (LevelResource resource in resourceList)
        {
            if (sceneName == "Canyon")
            {
                if (new[] { "CaveMain", "Storage1" }.Contains(resource.GetName()))
                {
                    filteredResources.Add(resource);
                }
            }
            else if (sceneName == "LandingSite")
            {
                if (new[] { "CaveSmall", "Storage2", "Bioreserve1", "Hibernation" }.Contains(resource.GetName()))
                {
                    filteredResources.Add(resource);
                }
            }
        }

        return filteredResources.ToArray();
    }

    public virtual LevelResource[] GetLevelResources()
    {
        return this.levelResources;
    }

    public virtual LevelResource GetSelectedLevelResource()
    {
        return this.levelResources[this.levelIndex];
    }

    public virtual ResourceManager GetResourceManager()
    {
        return this.resourceManager;
    }

    public virtual void SetBusy(bool b)
    {
        this.busy = b;
    }

    public virtual void ResetDialText()
    {
        this.DialText.text = string.Empty;
        this.selected = false;
    }

    public virtual bool HasDestination()
    {
        return this.selected;
    }

    public virtual IEnumerator Activate()
    {
        if (!this.busy)
        {
            this.busy = true;
            this.dialAudio.Play();
            float counter = 0;

            // Turns at -180 degrees per second for as long as the dial clip lasts, so a 1-second
            // clip gives a half turn before the selection changes.
            while (counter < this.dialAudio.clip.length)
            {
                this._transform.Rotate(Vector3.up * Time.deltaTime * -180.0f);
                counter += Time.deltaTime;
                yield return null;
            }

            this.levelIndex += 1;

            if (this.levelIndex > this.levelResources.Length - 1)
            {
                this.levelIndex = 0;
            }

            this.TransferText.text = "Pull To Transfer";

            this.DialText.text = this.levelResources[this.levelIndex].GetMenuName();

            // Stays true until ResetDialText clears it, and the handle only accepts pulls while it
            // is set.
            this.selected = true;
            this.busy = false;
        }
    }
}
