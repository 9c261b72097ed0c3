/*
 * After an object is put into a mag lock socket's trigger, passes that object on to the socket's
 * HandleMagLockKey. It also picks from an inventory the first item whose transform name begins
 * with one of the trigger's accepted prefab names. The three other callbacks are left empty.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class MagSocketObjectInteractionTriggerListener : ObjectInteractionTriggerListener
{
    public MagLockSocket magLockSocket;

    public virtual void StartPutObject()
    {
    }

    public virtual void StartGrabObject()
    {
    }

    public virtual void EndPutObject()
    {
        // The put may leave the trigger empty, and then the socket is not called.
        if (magLockSocket.GetObjectInteractionTrigger().HasObject())
        {
            magLockSocket.HandleMagLockKey(magLockSocket.GetObjectInteractionTrigger().GetCurrentObject());
        }
    }

    public virtual void EndGrabObject()
    {
    }

    /// <summary>
    /// Items form the outer loop, so the first matching item in array order wins, whichever prefix
    /// it matches. For example, with items "KeyB_1" and "KeyA_1" and prefixes "KeyA", "KeyB", the
    /// result is "KeyB_1".
    /// </summary>
    public virtual InventoryItem FilterBestInventoryItem(InventoryItem[] inventoryItems)
    {
        InventoryItem[] array = inventoryItems;
        int i = 0;
        int length = array.Length;
        while (i < length)
        {
            int j = 0;
            string[] objectPrefabNames = magLockSocket.GetObjectInteractionTrigger().ObjectPrefabNames;
            int length2 = objectPrefabNames.Length;
            while (j < length2)
            {
                if (array[i].GetTransformName().StartsWith(objectPrefabNames[j]))
                {
                    return array[i];
                }
                j++;
            }
            i++;
        }
        // Reached for an empty array or when no name matches any prefix.
        return null;
    }
}
