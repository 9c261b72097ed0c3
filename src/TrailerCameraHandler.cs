/*
 * Caches its own Transform in Awake and has no other behaviour.
 */
using UnityEngine;

using neo.Rendering;
using neo.Rendering.Culling;

[System.Serializable]
public class TrailerCameraHandler : MonoBehaviour {

    private Transform _transform = null;
    private bool hasUtility = false;

    public virtual void Awake() {
        _transform = transform;
    }
}
