/*
 * Show and hide commands for three menus, with None at zero.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum MenuAction {None, ShowInventoryMenu, ShowHealthMenu, ShowMediaGalleryMenu, HideInventoryMenu, HideHealthMenu, HideMediaGalleryMenu}
