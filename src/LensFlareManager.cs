/*
 * Once a second it checks RemoveFlares. The first time it is set, it clears the flare on every
 * active Light in the scene and then never repeats the pass.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class LensFlareManager : MonoBehaviour
{
    public bool RemoveFlares;
    private Transform _transform;
    private bool removed;

    public virtual void Awake()
    {
        _transform = transform;
    }

    public virtual IEnumerator Start()
    {
        while (true)
        {
            if (!removed && RemoveFlares)
            {
                RemoveLensFlares();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    public virtual void RemoveLensFlares()
    {
        var lights = (Light[])(UnityEngine.Object.FindObjectsOfType(typeof(Light)) as Light[]);
        foreach (var light in lights)
        {
            light.flare = null;
        }
        // Later polls skip the pass even if RemoveFlares stays true, so lights that appear
        // afterwards keep their flares.
        removed = true;
    }

    public virtual void Main()
    {
        
    }
}
