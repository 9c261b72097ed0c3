/*
 * Terminal screen states, from Waiting through SubMenu.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum ScreenState {Waiting, PinEntry, Menu, SubMenu}
