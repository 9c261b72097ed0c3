/*
 * Menu choices: general commands first, then location-named entries from Hibernation onward,
 * ending with Credits and Dream.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum MenuOption {Continue, Begin, Options, ControlMapper, Exit, Previous, Hibernation, LandingSite, Bioreserve1, Storage2, CaveSmall, Canyon, Storage1, CaveMain, Lab1, Cyririx_Facility, Credits, Dream}
