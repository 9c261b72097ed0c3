/*
 * Serializable pair of an audio clip and a reply string, set in the inspector.
 */
using UnityEngine;
using System;
[System.Serializable]
public class InteractiveRobotConversation {

    public AudioClip SebastianDialogue;

    public string Reply;

}
