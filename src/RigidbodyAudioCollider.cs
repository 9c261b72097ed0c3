/*
 * OnCollisionEnter and Main both have empty bodies, so a collision on this component produces no
 * effect.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class RigidbodyAudioCollider : MonoBehaviour
{
    public virtual void OnCollisionEnter(Collision col) { }
    public virtual void Main() { }
}
