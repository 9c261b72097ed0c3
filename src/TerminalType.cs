/*
 * Terminal kinds: wall panel, wall terminal, or desk terminal.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum TerminalType {WallPanel, WallTerminal, DeskTerminal}
