/*
 * Serializable settings for one prompt option: the player and robot statements before and after
 * it, plus the prerequisite, target and completed player-data key names.
 */
using System;
using UnityEngine;
[System.Serializable]
public class PlayerDataKeyOption
{
    public AudioClip playerPromptStatement;

    public string interactiveRobotPromptStatement;

    public string playerDataKeyPrerequisite;

    public string playerDataKey;

    public string playerDataKeyCompleted;

    public AudioClip playerPostStatement;

    public string interactiveRobotPostStatement;
}
