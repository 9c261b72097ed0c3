/*
 * Unity component that holds an assignable array of SecurityBot references and caches its own
 * Transform when Awake runs.
 */
using System;
using UnityEngine;

[Serializable]
public class SecurityBotManager : MonoBehaviour
{
    public virtual void Awake() {
        _transform = transform;
    }

    public virtual void Main( )
    {
    }

    public SecurityBot[] Bots;
    private Transform _transform;
    private Transform player;
    private Boolean isActive;
}
