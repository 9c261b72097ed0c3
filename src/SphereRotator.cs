/*
 * Spins this object by GlobalAngle every frame while it is switched on and powered, and plays a
 * looping rotation sound under the same condition. Its on state is saved and loaded through the
 * game data manager, under a key built from the object's GUID. A coroutine started in Awake draws
 * power once per second while the object is on. Activate toggles the state through a start-up or
 * shut-down ramp, and further toggles are ignored until that ramp ends.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
public class SphereRotator : MonoBehaviour
{
    /// <summary>
    /// Rotation applied each frame at full speed. StartUp and ShutDown scale it by a factor between
    /// 0 and 1.
    /// </summary>
    public Vector3 GlobalAngle;
    Transform _transform;
    AudioSource sphereRotator;
    public AudioClip RotationSound;
    public float RotationSoundPitch = 1;
    public float RotationSoundMinDistance = 3;

    PowerConsumer powerConsumer;
    GameDataManager gameDataManager;
    Person[] persons;

    float waitSec;

    bool isBusy;
    bool isOn = true;

    public virtual void Awake()
    {
        _transform = transform;

        AudioManager audioManager = AudioManager.GetInstance();
        sphereRotator = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_sphere");
        sphereRotator.clip = RotationSound;
        sphereRotator.loop = true;
        sphereRotator.pitch = RotationSoundPitch;
        sphereRotator.minDistance = RotationSoundMinDistance;
        sphereRotator.priority = 100;

        powerConsumer = (PowerConsumer)_transform.GetComponent(typeof(PowerConsumer));
        persons = FindObjectsOfType(typeof(Person)) as Person[];

        gameDataManager = GameDataManager.GetInstance();

        StartConsumingPower();
    }

    public virtual string GetGUID()
    {
        // The suffix keeps this key apart from other data stored for the same object.
        return RuntimeServices.op_Addition(gameDataManager.GetGUID(_transform.gameObject), "_sphererotator");
    }

    public virtual void Start()
    {
        // The saved value, if any, replaces the default of true.
        isOn = gameDataManager.GetData(GetGUID(), isOn);
        waitSec = Random.Range(0.932f, 1.034f);
        sphereRotator.Play();
    }

    public virtual void StartConsumingPower()
    {
        StartCoroutine(ConsumePower());
    }

    public virtual IEnumerator ConsumePower()
    {
        while(true)
        {
            if(isOn && powerConsumer.HasPower())
                powerConsumer.UsePowerPerSecond();
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// Does nothing while a ramp runs. The ramp starts as its own coroutine, so this one ends after
    /// one frame.
    /// </summary>
    public virtual IEnumerator Activate()
    {
        if(!isBusy)
            if (isOn)
                StartCoroutine(ShutDown());
            else
                StartCoroutine(StartUp());

        yield return null;
    }

    public virtual IEnumerator StartUp()
    {
        isBusy = true;
        float decrease = 0;
        // isOn stays false during the ramp, so Update neither rotates nor plays sound. At 0.15 per
        // second, the factor reaches 1 after about 6.7 seconds.
        while (decrease < 1)
        {
            _transform.Rotate(GlobalAngle * decrease);
            decrease += Time.deltaTime * 0.15f;
            yield return null;
        }

        isOn = true;
        gameDataManager.SetData(GetGUID(), isOn);
        isBusy = false;
    }

    public virtual IEnumerator ShutDown()
    {
        isBusy = true;
        // Clearing isOn first stops Update's full-speed rotation and sound, so only the slowing
        // ramp moves the object.
        isOn = false;
        float decrease = 1;
        while (decrease > 0)
        {
            _transform.Rotate(GlobalAngle * decrease);
            decrease -= Time.deltaTime * 0.15f;
            yield return null;
        }

        gameDataManager.SetData(GetGUID(), isOn);
        isBusy = false;
    }

    public virtual void Update()
    {
        if (isOn && powerConsumer.HasPower())
        {
            if (!sphereRotator.isPlaying && sphereRotator.enabled)
                sphereRotator.Play();
            _transform.Rotate(GlobalAngle);
        }
        else if (sphereRotator.isPlaying)
            sphereRotator.Stop();
    }
}
