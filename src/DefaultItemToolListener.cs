/*
 * Supplies a do-nothing ItemToolListener that ItemTool uses until another listener is set.
 */
using System;
using UnityEngine;

[Serializable]
public class DefaultItemToolListener : ItemToolListener
{
    public DefaultItemToolListener()
    {
    }

    public virtual void StartUsing()
    {
    }

    public virtual void StopUsing()
    {
    }
}
