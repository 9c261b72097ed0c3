/*
 * Steps a three-panel surveillance display one image at a time, playing a sound with each step.
 * Activate plays the sound and calls SwitchImage only when the sound isn't already playing, so the
 * clip's length acts as a cooldown. SwitchImage updates the left, middle and right panels in turn,
 * and each panel cycles through its own array.
 */
using System;

[System.Serializable]
public class SurveillanceMonitor : UnityEngine.MonoBehaviour
{
	public UnityEngine.Texture[] LeftImages;

	public UnityEngine.Texture[] MiddleImages;

	public UnityEngine.Texture[] RightImages;

	public UnityEngine.UI.RawImage LeftRawImage;

	public UnityEngine.UI.RawImage MiddleRawImage;

	public UnityEngine.UI.RawImage RightRawImage;

	public UnityEngine.Texture[] AlternateEdnaLeftImages;

	public UnityEngine.AudioClip SurveillanceSound;

	private UnityEngine.AudioSource surveillanceAudio;

	private UnityEngine.Transform _transform;

	private bool busy = false;

	private int panelIndex = 0;

	private int leftImageIndex = 0;

	private int centerImageIndex = 0;

	private int rightImageIndex = 0;

	public SurveillanceMonitor() {
	}

	public virtual void Awake ()
	{
		_transform = transform;
		AudioManager audioManager = AudioManager.GetInstance();
		surveillanceAudio = audioManager.AddAudioSource(((UnityEngine.GameObject)_transform.gameObject), LowPassFilterLayer.Default, "_surveillance");
	}

	public virtual System.Collections.IEnumerator Activate ()
	{
		if (!surveillanceAudio.isPlaying)
		{
			if (!busy)
			{
				surveillanceAudio.clip = SurveillanceSound;
				surveillanceAudio.Play();
				SwitchImage();
			}
		}
		yield return null;
	}

	public virtual void SwitchImage ()
	{
		busy = true;
		// For example, three switches show LeftImages[0], MiddleImages[0] and RightImages[0], and
		// the fourth returns to the left panel with index 1.
		if (panelIndex == 0)
		{
			if (AlternateEdnaLeftImages != null)
			{
				if (AlternateEdnaLeftImages.Length > 0)
				{
					// The second left slot shows a random alternate texture whenever alternates
					// exist, and the index still advances past it as usual.
					if (leftImageIndex == 1)
					{
						LeftRawImage.texture = AlternateEdnaLeftImages[UnityEngine.Random.Range(0, AlternateEdnaLeftImages.Length)];
					}
					else
					{
						LeftRawImage.texture = LeftImages[leftImageIndex];
					}
				}
				else
				{
					LeftRawImage.texture = LeftImages[leftImageIndex];
				}
			}
			else
			{
				LeftRawImage.texture = LeftImages[leftImageIndex];
			}
			leftImageIndex++;
			// Each image array needs at least one entry, since its current index is read before
			// the wrap check.
			if (leftImageIndex > LeftImages.Length - 1)
			{
				leftImageIndex = 0;
			}
		}
		else if (panelIndex == 1)
		{
			MiddleRawImage.texture = MiddleImages[centerImageIndex];
			centerImageIndex++;
			if (centerImageIndex > MiddleImages.Length - 1)
			{
				centerImageIndex = 0;
			}
		}
		else
		{
			RightRawImage.texture = RightImages[rightImageIndex];
			rightImageIndex++;
			if (rightImageIndex > RightImages.Length - 1)
			{
				rightImageIndex = 0;
			}
		}
		panelIndex++;
		if (panelIndex > 2)
		{
			panelIndex = 0;
		}
		busy = false;
	}

	public void Main()
	{
	}
}
