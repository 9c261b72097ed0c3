/*
 * Holds a salvageable flag for its object, loaded at Awake from GameDataManager under a key formed
 * by Boo runtime addition of the game object and "_salvageable"; SetIsSalvageable overrides it and
 * Activate clears it.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Salvageable : MonoBehaviour
{
    public Transform SalvageTransform;
    private Transform _transform;
    private bool isSalvageable;
    private GameDataManager gameDataManager;

    public virtual void Awake()
    {
        _transform = transform;
        gameDataManager = GameDataManager.GetInstance();
        isSalvageable = gameDataManager.GetData(RuntimeServices.op_Addition(_transform.gameObject, "_salvageable"), true);
    }

    public virtual void SetIsSalvageable(bool salvageable)
    {
        isSalvageable = salvageable;
    }

    public virtual IEnumerator Activate()
    {
        if (isSalvageable) isSalvageable = false;

        yield return null;
    }
    
    public virtual void Main()
    {

    }
}
