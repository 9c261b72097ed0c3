/*
 * Holds one integer given at construction and returns it unchanged from GetInt.
 */
using System;
using Boo.Lang;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityScript.Lang;

[Serializable]
public class TestConversionCheck
{
    private int s;

    public TestConversionCheck(int a)
    {
        s = a;
    }

    public virtual int GetInt()
    {
        return s;
    }
}
