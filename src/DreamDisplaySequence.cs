/*
 * Loops forever over a row of image meters. Each round sets all of them to transparent black at
 * full height, then turns them yellow one at a time every 1.25 seconds, holds for five seconds and
 * starts again.
 */
using System;
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DreamDisplaySequence : MonoBehaviour
{
	public ImageMeter[] ImageMeterSequence;

	private Transform _transform;

	public virtual void Awake()
	{
		_transform = transform;
	}

	public virtual void Start()
	{
		StartCoroutine(HandleDisplay());
	}

	public virtual IEnumerator HandleDisplay()
	{
		while (true)
		{
			int k = 0;
			checked
			{
				while (k < ImageMeterSequence.Length)
				{
					ImageMeterSequence[k].SetTargetHeight(100f);
					// Set on every round, so it stays set on later rounds.
					ImageMeterSequence[k].IgnoreRandomization = true;
					Color color = Color.black;
					color.a = 0f;
					ImageMeterSequence[k].TargetColor = color;
					k++;
				}
				int j = 0;
				while (j < ImageMeterSequence.Length)
				{
					ImageMeterSequence[j].SetTargetHeight(100f);
					Color targetColor = Color.yellow;
					ImageMeterSequence[j].TargetColor = targetColor;
					yield return new WaitForSeconds(1.25f);
					j++;
				}
				yield return new WaitForSeconds(5f);
			}
		}
	}

	public virtual void Main()
	{
	}
}
