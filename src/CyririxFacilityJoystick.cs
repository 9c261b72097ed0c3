/*
 * Animates a four-way joystick and passes each push to the matching CyririxFacilityController.
 * HandleJoystickMovement takes a UIAction, starts that controller's Activate without waiting for
 * it, and waits while RotateJoystick tilts the stick out, holds it and returns it. IsMoving
 * reports whether that sequence is running. Awake fixes the four 45-degree target tilts from the
 * starting rotation.
 */
using System;
using System.Collections;
using UnityEngine;
using Boo.Lang;



[Serializable]
public class CyririxFacilityJoystick : MonoBehaviour
{
    public CyririxFacilityController UpController;

    public CyririxFacilityController DownController;

    public CyririxFacilityController LeftController;

    public CyririxFacilityController RightController;

    private Transform _transform;

    private Quaternion startRotation;

    private Quaternion upRotation;

    private Quaternion downRotation;

    private Quaternion leftRotation;

    private Quaternion rightRotation;

    private bool isMoving;

    public CyririxFacilityJoystick()
    {
    }

    public virtual void Awake()
    {
        _transform = transform;
        startRotation = _transform.rotation;
        // Multiplying on the right applies each tilt about the stick's own axes: up and down about
        // local z, left and right about local x.
        upRotation = startRotation * Quaternion.Euler(0, 0, -45);
        downRotation = startRotation * Quaternion.Euler(0, 0, 45);
        leftRotation = startRotation * Quaternion.Euler(45, 0, 0);
        rightRotation = startRotation * Quaternion.Euler(-45, 0, 0);
    }

    public virtual UIAction[] GetCurrentUIActions()
    {
        return new UIAction[] { UIAction.PushUp, UIAction.PushDown, UIAction.PushLeft, UIAction.PushRight };
    }

    /// <summary>
    /// If the chosen controller is already rotating, nothing moves and isMoving is cleared in the
    /// same frame.
    /// </summary>
    public virtual IEnumerator HandleJoystickMovement(UIAction action)
    {
        isMoving = true;
        if (action == UIAction.PushUp)
        {
            if (!UpController.IsRotating())
            {
                StartCoroutine(UpController.Activate());
                yield return StartCoroutine(RotateJoystick(upRotation));
            }
        }
        else if (action == UIAction.PushDown)
        {
            if (!DownController.IsRotating())
            {
                StartCoroutine(DownController.Activate());
                yield return StartCoroutine(RotateJoystick(downRotation));
            }
        }
        else if (action == UIAction.PushLeft)
        {
            if (!LeftController.IsRotating())
            {
                StartCoroutine(LeftController.Activate());
                yield return StartCoroutine(RotateJoystick(leftRotation));
            }
        }
        else if (action == UIAction.PushRight)
            if (!RightController.IsRotating())
            {
                StartCoroutine(RightController.Activate());
                yield return StartCoroutine(RotateJoystick(rightRotation));
            }
        isMoving = false;
    }

    public virtual bool IsMoving()
    {
        return isMoving;
    }

    public virtual IEnumerator RotateJoystick(Quaternion rot)
    {
        float duration = 1.5f;
        float startTime = Time.time;
        float timeDiff = Time.time - startTime;
        float amount = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            // Smootherstep 6t^5 - 15t^4 + 10t^3 eases in and out; t = 0.25 gives about 0.10, and t
            // = 0.5 (0.75 s in) gives 0.5.
            amount = amount * amount * amount * (amount * (6.0f * amount - 15.0f) + 10.0f);
            // On the last frame timeDiff can pass 1.5 s; Quaternion.Lerp clamps its factor to 1.
            _transform.rotation = Quaternion.Lerp(startRotation, rot, amount);
            yield return null;
        }
        // Holds the tilt for 1 s, then returns linearly over another 1.5 s.
        yield return new WaitForSeconds(1f);
        startTime = Time.time;
        timeDiff = Time.time - startTime;
        amount = 0;
        while (timeDiff < duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / duration;
            _transform.rotation = Quaternion.Lerp(rot, startRotation, amount);
            yield return null;
        }
    }

    public virtual void Main()
    {
    }
}
