/*
 * Declares a MonoBehaviour whose Awake and Main methods have empty bodies.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
public class PlayerWorldCollider : MonoBehaviour
{
    public virtual void Awake()
    {
        
    }

    public virtual void Main()
    {
        
    }
}
