/*
 * Eleven JSON data sources; JSONListener.HandleLoadJSON receives one of these together with its
 * parsed node, and GetJSONFilenames returns an array of them.
 */
using UnityEngine;
using Opsive.ThirdPersonController;

[System.Serializable]
public enum JSONFilename { ComputerInterfaceOptions, ComputerInterfaceDialogue, HealthMenuDescriptions, ObjectDescriptions, RoboticVoiceSubtitles, NewsDescriptions, Acuity, PlaybackAudioSubtitles, InteractiveCharacterDialogue, UIElements, SebastianCharacterDialogue }
