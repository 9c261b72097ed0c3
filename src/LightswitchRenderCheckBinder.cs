/*
 * Empty serializable MonoBehaviour that has no fields or behaviour of its own.
 */
using System;
using UnityEngine;
[System.Serializable]
public class LightswitchRenderCheckBinder : MonoBehaviour
{
}
