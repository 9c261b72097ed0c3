/*
 * Turns a dial through the level resources that can be reached from the current scene and shows
 * the chosen one's menu name. Start builds the list once from the resource manager, filtered by
 * active scene name. Each Activate spins the dial while its sound plays, then steps to the next
 * entry and marks a destination as selected. Other components read the selection and can lock the
 * dial with SetBusy or clear it with ResetDialText.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class EnergyTransferDial : MonoBehaviour
{
    public TMPro.TextMeshPro DialText;
    public TMPro.TextMeshPro TransferText;
    public AudioClip DialSound;

    private Transform _transform;
    private ResourceManager resourceManager;
    private LevelResource[] levelResources;
    private AudioSource dialAudio;

    private bool busy;
    private int levelIndex;
    private bool selected;

    public void Awake()
    {
        _transform = this.transform;
        resourceManager = (ResourceManager)GameObject.FindWithTag("PlayerDataManager").GetComponent(typeof(ResourceManager));
        AudioManager audioManager = AudioManager.GetInstance();
        dialAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_dial");
        dialAudio.priority = 50;
        dialAudio.minDistance = 0.4f;
        dialAudio.clip = DialSound;
    }

    public void Start()
    {
        levelResources = FilterLevelResources();
        DialText.text = string.Empty;
    }

    /// <summary>
    /// Only the Canyon and LandingSite scenes have resource names listed here, so any other scene
    /// gets an empty array. Entries keep the order of the resource manager's values.
    /// </summary>
    public LevelResource[] FilterLevelResources()
    {
        List<LevelResource> filteredResources = new List<LevelResource>();
        List<LevelResource> localResources = new List<LevelResource>(resourceManager.GetLevelResources().Values);
        string localName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

        foreach (LevelResource resource in localResources)
        {
            if (localName == "Canyon" && Boo.Lang.Runtime.RuntimeServices.op_Member(resource.GetName(), new string[] { "CaveMain", "Storage1" }))
            {
                filteredResources.Add(resource);
                continue;
            }

            if (localName == "LandingSite" && Boo.Lang.Runtime.RuntimeServices.op_Member(resource.GetName(), new string[] { "CaveSmall", "Storage2", "Bioreserve1", "Hibernation" }))
            {
                filteredResources.Add(resource);
                continue;
            }
        }

        return filteredResources.ToArray();
    }

    public LevelResource[] GetLevelResources()
    {
        return levelResources;
    }

    public LevelResource GetSelectedLevelResource()
    {
        // This returns the entry at the current index even when nothing is selected, for example
        // before the first Activate.
        return levelResources[levelIndex];
    }

    public ResourceManager GetResourceManager()
    {
        return resourceManager;
    }

    public void SetBusy(bool b)
    {
        busy = b;
    }

    public void ResetDialText()
    {
        DialText.text = string.Empty;
        // The index is kept, so the next Activate continues from where the dial was rather than
        // from the start.
        selected = false;
    }

    public bool HasDestination()
    {
        return selected;
    }

    public System.Collections.IEnumerator Activate()
    {
        // A call made while busy is ignored and does not queue another turn.
        if (!busy)
        {
            busy = true;

            dialAudio.Play();

            float counter = 0;
            while (counter < dialAudio.clip.length)
            {
                // The dial turns at 180 degrees per second for as long as the clip lasts. A 2
                // second clip gives one full turn.
                _transform.Rotate(Vector3.up * Time.deltaTime * -180);
                counter += Time.deltaTime;
                yield return null;
            }

            // The index moves before anything is shown, so the first Activate shows entry 1. With
            // two entries, successive turns show 1, 0, 1.
            ++levelIndex;

            if (levelIndex > levelResources.Length - 1)
                levelIndex = 0;

            TransferText.text = "Pull To Transfer";
            DialText.text = levelResources[levelIndex].GetMenuName();
            selected = true;
            busy = false;
        }
    }
}
