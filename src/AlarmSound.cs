using UnityEngine;
using System.Collections.Generic;

public class AlarmSound : MonoBehaviour {


    public AudioClip clip;


    /// <summary>
    /// Compared against a squared distance, so the reach in world units is the square root, about
    /// 70.7 for 5000.
    /// </summary>
    public float RadiusForSpeakers = 5000.0f;

    private SpeakerUnit[] speakerUnits;
    //list of speaker
    private Transform _transform;
    float counter;
    //for the timer of the speaker not to update all the time
    void Awake() 
    {
        _transform = transform;
    }


    // Use this for initialization
    void Start()
    {
        List<SpeakerUnit> dummyList = new List<SpeakerUnit>();


        // Speakers are gathered once here; speakers spawned later are never alarmed.
        SpeakerUnit[] s = FindObjectsOfType(typeof(SpeakerUnit)) as SpeakerUnit[];
        //find the speaker on the scene

        foreach (SpeakerUnit ui in s)
        {
            float dist = (transform.position - ui.GetTransform().position).sqrMagnitude;
            //find the distance between generator and speaker
            if (dist > RadiusForSpeakers)
            {
                continue;
            }

            dummyList.Add(ui);

        }
        speakerUnits = dummyList.ToArray();
        //convert list to array of speakers

    }

    // Update is called once per frame
    void Update()
    {
        // Checks speakers roughly every five seconds instead of every frame; a clip already
        // playing is left alone.
        if (counter > 5)
        //time of the speaker set
        {
            counter = 0;

            foreach (SpeakerUnit ui in speakerUnits)
            {
                if (ui.IsActive())
                //if sounds of alarm are active
                {
                    AudioSource ass = ui.GetSpeakerAudio();
                    if (!ass.isPlaying)
                    {
                        ass.clip = clip;
                        ass.volume = 1.0f;
                        ass.Play();
                        //play the alarm sound
                    }
                }
            }
        }
        counter += Time.deltaTime;
    }

}
