/*
 * Holds the attached RawImage black for WaitDurationUntilPlay seconds, then turns it white and,
 * when VideoTexture is set, shows that movie on the image and plays it with its own audio track
 * through the sibling AudioSource.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PlayMovie : MonoBehaviour
{
	public string StreamingAssetsFilename;

	public MovieTexture VideoTexture;

	public float WaitDurationUntilPlay = 1.5f;

	private AudioSource audioSource;

	private RawImage rawImage;

	public virtual IEnumerator Start()
	{
		rawImage = (RawImage)transform.GetComponent(typeof(RawImage));
		rawImage.color = Color.black;
		yield return new WaitForSeconds(WaitDurationUntilPlay);
		rawImage.color = Color.white;
		audioSource = (AudioSource)transform.GetComponent(typeof(AudioSource));
		if (!string.IsNullOrEmpty(StreamingAssetsFilename))
		{
		}
		else if ((bool)VideoTexture)
		{
			rawImage.texture = VideoTexture;
			// The sound comes from the movie's own clip, so picture and sound start on the same
			// frame.
			audioSource.clip = VideoTexture.audioClip;
			audioSource.Play();
			VideoTexture.Play();
		}
	}

	public virtual void Main()
	{
	}
}
