/*
 * Holds one dialogue statement; the handler fills only key, actor and text.
 */
using System;
using UnityEngine;

[Serializable]
public class InteractiveCharacterData
{
	public string actor;
	public AudioClip speech;
	public string text;
	public string subtitle;
	public string key;

	public bool isEncrypted;
	public bool displayed;

}
