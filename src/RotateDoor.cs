/*
 * Swings a door by animating its parent transform between the parent's starting local Euler angles
 * and that pose plus Rotation, playing DoorSound as it moves. Activate toggles between OpenDoor
 * and CloseDoor, but only while this door, OtherRotateDoor and Chamber all report idle, and isBusy
 * is the flag those checks read. Trigger enter and exit events keep triggerCounter as a count of
 * bodies in the doorway, and CloseDoor and AutoCloseDoor both hold off while it is above zero.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Activatable))]
public class RotateDoor : MonoBehaviour
{
    private Transform _transform;
    private Transform _parentTransform;
    public Vector3 Rotation;
    public AudioClip DoorSound;
    public RotateDoor OtherRotateDoor;
    public DecontaminationChamber Chamber;
    private Vector3 startRotation;
    private AudioSource doorAudio;
    private Vector3 doorStartRot;
    private bool wasActivated;
    private int triggerCounter;
    private bool isBusy;
    private bool isOpen;

    public virtual void Awake()
    {
        _transform = transform;
        // The parent, not this object, is rotated, so the door needs a parent transform; its local
        // angles read below define the closed pose.
        _parentTransform = _transform.parent;
        AudioManager audioManager = AudioManager.GetInstance();
        doorAudio = audioManager.AddAudioSource(_transform.gameObject, LowPassFilterLayer.Default, "_door");
        doorAudio.priority = 50;
        doorStartRot = _parentTransform.localEulerAngles;
    }

    public virtual bool IsBusy()
    {
        return isBusy;
    }

    public virtual bool WasActivated()
    {
        return wasActivated;
    }

    public virtual void ResetActivated()
    {
        wasActivated = false;
    }

    public virtual IEnumerator Activate()
    {
        // Refusing while the partner door or chamber is busy keeps this door from starting while
        // they move; wasActivated is set only when a movement is actually started.
        if (!Chamber.IsBusy() && !isBusy && !OtherRotateDoor.IsBusy())
        {
            if (isOpen)
                StartCoroutine(CloseDoor());
            else
                StartCoroutine(OpenDoor());
            wasActivated = true;
        }
        yield return null;
    }

    public virtual bool IsValidTrigger(Collider col)
    {
        // Counts colliders whose rigidbody uses gravity, or that are tagged Player; bodies without
        // gravity and untagged ones are ignored.
        Rigidbody rigidbody = (Rigidbody) col.GetComponent(typeof(Rigidbody));
        bool flag = rigidbody != null;
        if (flag)
        {
            flag = rigidbody.useGravity;
        }
        if (!flag)
        {
            flag = col.CompareTag("Player");
        }
        return flag;
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (IsValidTrigger(col)) triggerCounter++;
    }

    public virtual void OnTriggerExit(Collider col)
    {
        if (IsValidTrigger(col)) triggerCounter--;
    }

    public virtual IEnumerator CloseDoor()
    {
        // isBusy is raised before the wait, so Activate cannot start an opposite movement while
        // something in the doorway holds the door open.
        isBusy = true;
        isOpen = false;
        while (triggerCounter > 0) yield return new WaitForSeconds(1);
        // Movement lasts 70% of the clip, e.g. 1.4 s for a 2 s clip.
        var duration = DoorSound.length*0.7f;
        var startTime = Time.time;
        var timeDiff = Time.time - startTime;
        float amount = 0;
        var played = false;
        var startRot = doorStartRot + Rotation;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff/duration;
            // The quintic 6t^5-15t^4+10t^3 is passed through SmoothStep, which clamps, so a last
            // frame with timeDiff past duration still lands exactly on the target angles.
            amount = amount*amount*amount*(amount*(6*amount - 15) + 10);
            _parentTransform.localEulerAngles = Vector3.Lerp(startRot, doorStartRot, Mathf.SmoothStep(0, 1, amount));
            yield return null;
            if (!played)
            {
                doorAudio.clip = DoorSound;
                doorAudio.loop = false;
                doorAudio.Play();
                played = true;
            }
        }
        isOpen = false;
        isBusy = false;
    }
    
    public virtual IEnumerator OpenDoor()
    {
        isBusy = true;
        isOpen = false;
        var duration = DoorSound.length*0.7f;
        var startTime = Time.time;
        var timeDiff = Time.time - startTime;
        float amount = 0;
        var endRot = doorStartRot + Rotation;
        var played = false;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff/duration;
            amount = amount*amount*amount*(amount*(6*amount - 15) + 10);
            _parentTransform.localEulerAngles = Vector3.Lerp(doorStartRot, endRot, Mathf.SmoothStep(0, 1, amount));
            yield return null;
            if (!played)
            {
                doorAudio.clip = DoorSound;
                doorAudio.loop = false;
                doorAudio.Play();
                played = true;
            }
        }
        isOpen = true;
        isBusy = false;
    }
    
    public virtual IEnumerator AutoCloseDoor()
    {
        if (isOpen && !isBusy)
        {
            while (triggerCounter > 0) yield return new WaitForSeconds(1);
            // The busy check repeats after the wait because Activate may have started a movement
            // meanwhile; setting isBusy covers the two-second delay until CloseDoor takes over the
            // flag.
            if (!isBusy)
            {
                isBusy = true;
                yield return new WaitForSeconds(2);
                StartCoroutine(CloseDoor());
            }
        }
    }

    public virtual void Main()
    {

    }
}
