/*
 * Shrinks or restores the distances of the AudioReverbZone on the same object, depending on a
 * counter that the public handlers change. Awake stores the zone's starting distances as defaults,
 * and Start hands an event holding this component to every MonitorPlayerTrigger tagged
 * ReverbZoneModifier. Update picks a new target range about every 0.1 seconds and eases both
 * distances toward it every frame.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

[System.Serializable]
public class ReverbZoneModifier : MonoBehaviour
{
    Transform _transform;
    AudioReverbZone zone;
    int reverbZoneCount = 0;
    float targetMinDistance;
    float targetMaxDistance;

    float defaultMinDistance;
    float defaultMaxDistance;

    float reverbCounter = 0;

    ReverbPlayerTriggerEvent reverbEvent = new ReverbPlayerTriggerEvent();

    public virtual void HandleInDeadZone()
    {
        // Assigns rather than decrements, so a single later HandleInReverbZone call returns the
        // count to 0 and restores the default range.
        reverbZoneCount = -1;
    }

    public virtual void HandleInReverbZone()
    {
        reverbZoneCount++;
    }

    public virtual void Awake()
    {
        _transform = transform;
        // An AudioReverbZone must be on this object, because the next lines read its distances.
        zone = (AudioReverbZone)_transform.GetComponent(typeof(AudioReverbZone));
        defaultMinDistance = zone.minDistance;
        defaultMaxDistance = zone.maxDistance;

        SceneManager.sceneLoaded += OnSceneLoaded;
    }
    
    public virtual void Update()
    {
        // Targets are only re-read after more than 0.1 seconds have built up, so count changes
        // take effect with that delay.
        if (reverbCounter > 0.1f)
        {
            reverbCounter = 0;

            // Inside a dead zone the count is below zero and the range shrinks to nothing.
            if (reverbZoneCount < 0)
            {
                targetMinDistance = 0;
                targetMaxDistance = 0;
            }
            else
            {
                targetMinDistance = defaultMinDistance;
                targetMaxDistance = defaultMaxDistance;
            }
        }

        reverbCounter += Time.deltaTime;
        // Each distance moves at most 42 units per second, so a max distance of 21 takes half a
        // second to reach 0.
        zone.minDistance = Mathf.MoveTowards(zone.minDistance, targetMinDistance, Time.deltaTime * 42f);
        zone.maxDistance = Mathf.MoveTowards(zone.maxDistance, targetMaxDistance, Time.deltaTime * 42f);
    }

    public virtual void OnSceneLoaded(Scene loadedScene, LoadSceneMode mode)
    {
        // Resetting on every scene load clears any dead-zone state left over from the previous
        // scene.
        reverbZoneCount = 0;
    }

    public virtual void Start()
    {
        reverbEvent.reverbZoneModifier = this;
        MonitorPlayerTrigger[] playerMonitorTriggers = FindObjectsOfType(typeof(MonitorPlayerTrigger)) as MonitorPlayerTrigger[];
        
        for(int i=0, s = playerMonitorTriggers.Length; i<s; i++)
        {
            if (playerMonitorTriggers[i].CompareTag("ReverbZoneModifier"))
                playerMonitorTriggers[i].AddPlayerTriggerEvent(reverbEvent);            
        }

        reverbZoneCount = 0;
    }

    public virtual void Main() { }
}
