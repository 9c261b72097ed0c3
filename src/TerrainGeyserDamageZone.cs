/*
 * Runs a geyser's damage trigger: colliders entering or leaving it are tracked, and while the
 * WatchPlayer coroutine runs, each erupting second throws and hurts the player if inside, stuns
 * tracked Health objects and pushes tracked rigidbodies. OnTriggerEnter and OnTriggerExit only set
 * flags and fill two dictionaries keyed by the collider's transform. WatchPlayer reads those flags
 * and dictionaries once per second. Awake must run before the coroutine starts, because it
 * resolves the player, its feedback and walker components, and the parent TerrainGeyser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityScript.Lang;

[Serializable]
public class TerrainGeyserDamageZone : MonoBehaviour
{
    /// <summary>
    /// The constructor only sets RigidbodyThrowForce, so this stays zero unless set in the
    /// Inspector. It is passed to the player's walker on every erupting tick while the player is
    /// inside.
    /// </summary>
    public Vector3 PlayerThrowForce;

    public Vector3 RigidbodyThrowForce;

    private Transform _transform;

    private Transform player;

    private PlayerAttributesFeedback playerAttributesFeedback;

    private bool isPlayerHurting;

    private PhysicsFPSWalker physicsFPSWalker;

    private TerrainGeyser terrainGeyser;

    /// <summary>
    /// Caches the Health found on each non-player transform that has entered. Entries are never
    /// removed, only flagged in or out of the zone, so a later re-entry reuses them.
    /// </summary>
    private Dictionary<Transform, Health> healths;

    /// <summary>
    /// Holds one GeyserRigidbody wrapper for each non-player transform that has entered, whether or
    /// not that transform has a Rigidbody.
    /// </summary>
    private Dictionary<Transform, GeyserRigidbody> rigidbodies;

    public TerrainGeyserDamageZone()
    {
        RigidbodyThrowForce = new Vector3(250f, 700f, 100f);
        healths = new Dictionary<Transform, Health>();
        rigidbodies = new Dictionary<Transform, GeyserRigidbody>();
    }

    public virtual void Awake()
    {
        _transform = transform;
        // Requires a Player-tagged object with a PhysicsFPSWalker and a child named
        // PlayerAttributesFeedback. This zone must also be parented under an object carrying
        // TerrainGeyser.
        player = GameObject.FindWithTag("Player").transform;
        physicsFPSWalker = (PhysicsFPSWalker)player.GetComponent(
            typeof(PhysicsFPSWalker)
        );
        playerAttributesFeedback = (PlayerAttributesFeedback)player.Find(
            "PlayerAttributesFeedback"
        ).GetComponent(typeof(PlayerAttributesFeedback));
        terrainGeyser = (TerrainGeyser)_transform.parent.GetComponent(typeof(TerrainGeyser));
        // The Ignore Raycast layer keeps this trigger volume from catching raycasts.
        _transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
    }

    /// <summary>
    /// Ticks once per second, and counter rises by 1 per tick. With duration 3.5 there are four
    /// ticks, at counter 0, 1, 2 and 3; with duration 0 or less there are none. A tick while the
    /// geyser is not erupting does nothing but still counts.
    /// </summary>
    public virtual IEnumerator WatchPlayer(float duration)
    {
        float counter = default(float);
        while (counter < duration)
        {
            if (terrainGeyser.IsErupting())
            {
                if (isPlayerHurting)
                {
                    physicsFPSWalker.ThrowPlayer(PlayerThrowForce);
                    playerAttributesFeedback.TakeDamageMin(
                        HealthBodyPart.Torso,
                        _transform.position
                    );
                    playerAttributesFeedback.TakeDamageMin(HealthBodyPart.Head, _transform.position);
                    // Random.Range with int bounds excludes the upper bound, so this yields 0 or
                    // 1: half the time both arms are hit, otherwise both legs.
                    if (UnityEngine.Random.Range(0, 2) == 1)
                    {
                        playerAttributesFeedback.TakeDamageMin(
                            HealthBodyPart.LeftArm,
                            _transform.position
                        );
                        playerAttributesFeedback.TakeDamageMin(
                            HealthBodyPart.RightArm,
                            _transform.position
                        );
                    }
                    else
                    {
                        playerAttributesFeedback.TakeDamageMin(
                            HealthBodyPart.LeftLeg,
                            _transform.position
                        );
                        playerAttributesFeedback.TakeDamageMin(
                            HealthBodyPart.RightLeg,
                            _transform.position
                        );
                    }
                }
                IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(healths.Values);
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    if (!(current is Health))
                        current = RuntimeServices.Coerce(current, typeof(Health));
                    Health health = (Health)current;
                    // Only healths still flagged inside are stunned; objects that have left keep
                    // their entry but are skipped here.
                    if (health.GetInDamageZone())
                    {
                        health.Decrease(HealthDamageType.Stun);
                        UnityRuntimeServices.Update(enumerator, health);
                    }
                }
                IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(rigidbodies.Values);
                while (enumerator2.MoveNext())
                {
                    object current2 = enumerator2.Current;
                    if (!(current2 is GeyserRigidbody))
                        current2 = RuntimeServices.Coerce(current2, typeof(GeyserRigidbody));
                    GeyserRigidbody gr = (GeyserRigidbody)current2;
                    // The wrapper holds a null Rigidbody when the entering transform had none, and
                    // Unity's bool conversion also fails for a destroyed rigidbody; either way no
                    // force is applied.
                    if (gr.IsInZone() && gr.GetRigidbody())
                    {
                        gr.GetRigidbody().AddForce(RigidbodyThrowForce);
                        UnityRuntimeServices.Update(enumerator2, gr);
                    }
                }
            }
            counter++;
            yield return new WaitForSeconds(1f);
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        Transform _transform = col.transform;
        GeyserRigidbody gr = null;
        if (_transform.CompareTag("Player"))
            isPlayerHurting = true;
        else
        {
            // Health is looked up once per transform. If the transform has no Health, nothing is
            // cached, so GetComponent runs again on every later entry.
            if (!healths.ContainsKey(_transform))
            {
                Health health = (Health)_transform.GetComponent(
                    typeof(Health)
                );
                if ((bool)health)
                {
                    health.SetInDamageZone(true);
                    healths.Add(_transform, health);
                }
            }
            else
                healths[_transform].SetInDamageZone(true);
            if (!rigidbodies.ContainsKey(_transform))
            {
                // The wrapper is created already marked in zone.
                gr = new GeyserRigidbody((Rigidbody)_transform.GetComponent(typeof(Rigidbody)), true);
                rigidbodies.Add(_transform, gr);
            }
            else
                rigidbodies[_transform].SetInZone(true);
        }
    }

    public virtual void OnTriggerExit(Collider col)
    {
        Transform _transform = col.transform;
        // Exit only clears flags, so the transform's next entry takes the else branches in
        // OnTriggerEnter.
        if (_transform.CompareTag("Player"))
            isPlayerHurting = false;
        else
        {
            if (healths.ContainsKey(_transform))
            {
                Health health = healths[_transform];
                health.SetInDamageZone(false);
            }
            if (rigidbodies.ContainsKey(_transform))
            {
                GeyserRigidbody gr = rigidbodies[_transform];
                gr.SetInZone(false);
            }
        }
    }

    public virtual void Main() { }
}
