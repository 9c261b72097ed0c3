/*
 * Serializable holder for a menu door, its open target and its default pose.
 */
using UnityEngine;
using Boo.Lang;
[System.Serializable]
public class MainMenuDoor
{
    public Transform door;
    public Transform doorOpenPosition;
    public Vector3 doorDefaultPosition;
    public Quaternion doorDefaultRotation;
}
