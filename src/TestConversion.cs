/*
 * Picks random target points inside the axis-aligned bounds of this object's collider. The
 * collider is captured by DoTest, so DoTest has to run before GetNextTargetPosition is first
 * called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class TestConversion : MonoBehaviour
{
    public Text SomeText;

    public Text[] MoreText;

    private Collider _collider;

    public TestConversion() { }

    /// <summary>
    /// Adds a random offset within ±extents on each axis to the bounds center. For example, center
    /// (0,1,0) and extents (2,1,3) give x in [-2,2], y in [0,2] and z in [-3,3]. Bounds are a
    /// world-space box, so on a rotated or non-box collider the point can fall outside the
    /// collider's actual shape.
    /// </summary>
    public virtual Vector3 GetNextTargetPosition()
    {
        var point = _collider.bounds.center;
        var extents = _collider.bounds.extents;
        point += new Vector3(
            UnityEngine.Random.Range(-extents.x, extents.x),
            UnityEngine.Random.Range(-extents.y, extents.y),
            UnityEngine.Random.Range(-extents.z, extents.z)
        );
        return point;
    }

    public virtual void Start() { }

    public virtual void DoTest()
    {
        // GetComponentsInChildren includes components on this GameObject itself, and by default
        // only those on active objects.
        var audioSources = (AudioSource[])transform.GetComponentsInChildren<AudioSource>();
        if (audioSources != null && ((AudioSource[])audioSources).Length > 0)
        {
            int num = 0;
            AudioSource[] terrainGeyserAudioSources = (AudioSource[])audioSources;
            for (int length = ((AudioSource[])terrainGeyserAudioSources).Length; num < length; num++)
            {
                if (terrainGeyserAudioSources[num].playOnAwake)
                {
                }
            }
        }

        // This is the only assignment of _collider that GetNextTargetPosition reads.
        _collider = (Collider)transform.GetComponent(typeof(Collider));
        var terrainGeyserDamageZones = new TestConversionCheck[]
        {
            new TestConversionCheck(0),
            new TestConversionCheck(1)
        };
        if (terrainGeyserDamageZones != null)
        {
            int j = 0;
            for (; j < 2; j++)
            {
                int num = 0;
                TestConversionCheck[] geyserParticleSystems = (TestConversionCheck[])terrainGeyserDamageZones;
                for (int length = ((TestConversionCheck[])geyserParticleSystems).Length; num < length; num++)
                {

                }
            }
        }

        string prefix = "(";
        for (var colors = 0; colors < 1; colors++)
        {

            IEnumerator j = UnityRuntimeServices.GetEnumerator(Enum.GetValues(typeof(TestConversionType)));
            while (j.MoveNext())
            {
                TestConversionType col = (TestConversionType)j.Current;
                if (col.ToString() != string.Empty && col.ToString().Contains(prefix))
                {
                    
                }
            }
        }

        string foo = "Hi,By,Why";
        // Split runs again on each loop check; "Hi,By,Why" gives three pieces, so the loop runs
        // three times.
        for (int i = 0; i < foo.Split(new string[] { "," }, StringSplitOptions.None).Length;i++)
        {

        }


        var h = "(hello)";
        var open = "(";
        var close = ")";

        if (h.Contains(open))
        {
            
        }
        
        if (h.Contains(close))
        {
            
        }
    }

    public virtual void Main() { }
}
