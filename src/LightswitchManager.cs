/*
 * Collects every Lightswitch in the scene once, then once per second, while Enabled, copies this
 * manager's range and intensity modifiers onto each switch. It also sets each of that switch's
 * lights to CurrentRange and CurrentIntensity. The coroutine started in Start reads the array that
 * Awake fills.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[System.Serializable]
public class LightswitchManager : MonoBehaviour
{
    /// <summary>
    /// Filled only once in Awake, so switches created afterwards are never updated.
    /// </summary>
    Lightswitch[] lightswitches;

    public float RangeModifier = 0.5f;

    public float IntensityModifier = 0.18f;

    public float CurrentRange = 8f;

    public float CurrentIntensity = 1f;

    public bool Enabled = false;


    public virtual void Awake () 
    {
        List<Lightswitch> lightswitches_list = new List<Lightswitch>();
        Lightswitch[] lightswitches_array = (Lightswitch[])FindObjectsOfType(typeof(Lightswitch));
		
        for(int index = 0, length = lightswitches_array.Length; index < length; index += 1)
        {
            lightswitches_list.Add(lightswitches_array[index]);
        }
        lightswitches = lightswitches_list.ToArray();
    }
    public virtual void Start()
    {
        StartCoroutine(HandleLightswitches());
    }
    public virtual IEnumerator HandleLightswitches()
    {
        // Runs for the object's lifetime and yields once each pass, so it does not block the
        // frame.
        while(true)
        {
            // When Enabled is false the lights are left untouched, but polling continues.
            if(Enabled)
            {
                for(int index = 0, length = this.lightswitches.Length; index < length; index += 1)
                {
                    (lightswitches[index]).RangeModifier = RangeModifier; 
                    (lightswitches[index]).IntensityModifier = IntensityModifier; 

                    foreach(Light li in lightswitches[index].GetLights())
                    {
                        li.range = CurrentRange;
                        li.intensity = CurrentIntensity;
                    }
                }
            }
            // Changes to the public fields take effect within about one second.
            yield return new WaitForSeconds(1.0f);
        }
    }
}
