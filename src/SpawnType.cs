/*
 * Spawn contexts: continue or new game from the menu, a game level, the editor, or a dream level.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum SpawnType { MainMenuContinue, MainMenuNew, GameLevel, InEditor, DreamLevel }
