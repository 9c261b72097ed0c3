/*
 * Watches a sibling Health component and, once it is dead while the Rigidbody is still kinematic,
 * lets physics take the body and gives it a one-off impulse and torque. The check runs on a
 * randomized timer in Update, and once in Start. Death spreads through ConnectedRigidbodyHealths.
 * Each connected component is drained to zero health and released the same way, and then the
 * entries in its own list are too, which is two levels in all. Every coroutine is started on the
 * component where the death began. The isHandlingDeath flag stops a second release from starting
 * while one is still in progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class RigidbodyHealth : MonoBehaviour
{
    [Tooltip("One or more RigidbodyHealth components that will be affected, such as a pipe holding up a shelf and when the pipe breaks the shelf does too")]
    public RigidbodyHealth[] ConnectedRigidbodyHealths;
    [Tooltip("When it dies, add a little force to it")]
    public Vector3 DeathForce = Vector3.up;
    [Tooltip("When it dies, add a little torque to it")]
    public Vector3 DeathTorque = Vector3.right;
    private Transform _transform;
    private Rigidbody _rigidbody;
    private Health _health;
    /// <summary>
    /// The first check waits for counterMax, about one second. After that, each check is 0.2 to 0.4
    /// seconds apart.
    /// </summary>
    private float counter = 0F;
    private float counterMax = 1.01F;
    private bool isHandlingDeath = false;
    public virtual void Awake()
    {
        _transform = transform;
        // Awake caches both components here. Start and Update dereference them without null
        // checks, so both components must sit on the same GameObject.
        _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
        _health = (Health)_transform.GetComponent(typeof(Health));
    }

    public virtual void Start()
    {
        if (_health.IsDead() && _rigidbody.isKinematic && !isHandlingDeath)
        {
            StartCoroutine(HandleDeath());
        }
    }

    public virtual void Update()
    {
        if (counter > counterMax)
        {
            counter = 0;
            counterMax = UnityEngine.Random.Range(0.2F, 0.4F);
            if (_health.IsDead() && _rigidbody.isKinematic && !isHandlingDeath)
            {
                StartCoroutine(HandleDeath());
            }
        }
        counter += Time.deltaTime;
    }

    public virtual Health GetHealth()
    {
        return _health;
    }

    public virtual Rigidbody GetRigidbody()
    {
        return _rigidbody;
    }

    public virtual bool IsHandlingDeath()
    {
        return isHandlingDeath;
    }

    public virtual IEnumerator ConnectedKill(RigidbodyHealth rh)
    {
        // Applies collision damage one step at a time until the total is zero or below. The loop
        // ends only once Decrease has lowered the total.
        while (rh.GetHealth().GetHealthTotal() > 0)
        {
            rh.GetHealth().Decrease(HealthDamageType.Collision);
        }
        // Waits one physics step before reading the dead and kinematic state of the target.
        yield return new WaitForFixedUpdate();
        if (rh.GetHealth().IsDead() && rh.GetRigidbody().isKinematic && !rh.IsHandlingDeath())
        {
            // Yielding on the started coroutine waits until this body has been pushed before the
            // next level of connections is drained.
            yield return StartCoroutine(rh.ConnectedHandleDeath());
        }
        if (rh.ConnectedRigidbodyHealths != null && rh.ConnectedRigidbodyHealths.Length > 0)
        {
            int i = 0;
            RigidbodyHealth[] rhs = rh.ConnectedRigidbodyHealths;
            for (int count = rhs.Length; i < count; i++)
            {
                // ConnectedKill2 drains and releases without going further, so the spread stops
                // here.
                StartCoroutine(rh.ConnectedKill2(rhs[i]));
            }
        }
    }

    public virtual IEnumerator ConnectedKill2(RigidbodyHealth rh)
    {
        while (rh.GetHealth().GetHealthTotal() > 0)
        {
            rh.GetHealth().Decrease(HealthDamageType.Collision);
        }
        yield return new WaitForFixedUpdate();
        if (rh.GetHealth().IsDead() && rh.GetRigidbody().isKinematic && !rh.IsHandlingDeath())
        {
            yield return StartCoroutine(rh.ConnectedHandleDeath());
        }
    }

    /// <summary>
    /// Releases and pushes the body the same way as HandleDeath, but does not spread to connected
    /// components.
    /// </summary>
    public virtual IEnumerator ConnectedHandleDeath()
    {
        isHandlingDeath = true;
        _rigidbody.isKinematic = false;
        // Waits a frame and then for the next fixed step before pushing, so the force is applied
        // after the body has stopped being kinematic.
        yield return null;
        yield return new WaitForFixedUpdate();
        _rigidbody.AddForce(DeathForce, ForceMode.Impulse);
        _rigidbody.AddTorque(DeathTorque);
        // Once the flag is cleared, Update can trigger a new release, but only if the body is made
        // kinematic again.
        isHandlingDeath = false;
    }

    private IEnumerator HandleDeath()
    {
        isHandlingDeath = true;
        if (ConnectedRigidbodyHealths != null && ConnectedRigidbodyHealths.Length > 0)
        {
            int i = 0;
            RigidbodyHealth[] rhs = ConnectedRigidbodyHealths;
            for (int count = rhs.Length; i < count; i++)
            {
                // Starts the connected drains alongside this body's own release, so they run at
                // the same time.
                StartCoroutine(ConnectedKill(rhs[i]));
            }
        }
        _rigidbody.isKinematic = false;
        yield return null;
        yield return new WaitForFixedUpdate();
        _rigidbody.AddForce(DeathForce, ForceMode.Impulse);
        _rigidbody.AddTorque(DeathTorque);
        isHandlingDeath = false;
    }

    public virtual void Main() { }
}
