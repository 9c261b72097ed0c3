/*
 * Serializable settings for one PDK check: names, optional audio and error handling.
 */
using UnityEngine;

[System.Serializable]
public class CullingDoorHandlerPDKCheck
{
	public string PDKName;
	public string OptionalAudioFileName;
	public string OptionalErrorPDK;
	public bool UseAccessDeniedMessageOnError = false;
}
