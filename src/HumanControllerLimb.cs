/*
 * Added at runtime by HumanController.Awake to each limb collider; forwards Activate to that
 * controller, so SetHumanController must run before Activate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;


[Serializable]
public class HumanControllerLimb : MonoBehaviour
{
    private HumanController humanController;
    private Transform _transform;

    public virtual void Awake()
    {
        _transform = transform;
    }

    public virtual void SetHumanController(HumanController hc)
    {
        humanController = hc;
    }

    public virtual IEnumerator Activate()
    {
        StartCoroutine(humanController.Activate());
        yield return null;
    }

    public virtual void OnCollisionEnter(Collision col)
    {
    }
}
