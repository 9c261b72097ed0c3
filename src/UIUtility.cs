/*
 * Static coroutine helpers that tween colors, scales, sizes and positions of uGUI and TextMeshPro
 * elements, plus flicker effects and enable toggles that only write on change. Each tween records
 * Time.time at the start, recomputes the elapsed fraction every frame, optionally eases it with a
 * smootherstep polynomial, and assigns a Lerp of the endpoints, yielding null between frames. The
 * methods return IEnumerator, so a caller must pass them to some MonoBehaviour's StartCoroutine,
 * and the tween lasts only as long as that host runs it. No state is shared between calls, so two
 * tweens on one target both write to it every frame. Timing uses Time.time and WaitForSeconds, so
 * every effect follows Time.timeScale and stalls while it is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[System.Serializable]
public class UIUtility : MonoBehaviour
{
	/// <summary>
	/// Splits totalDuration into three parts: a linear fade to colorTo over 0.33 of it, a hold at
	/// colorTo for 0.34, and an eased fade back over 0.33. With totalDuration 3 these are 0.99 s,
	/// 1.02 s and 0.99 s. A zero totalDuration skips both loops and leaves the color untouched.
	/// </summary>
	public static IEnumerator PulsateImageColor (Image image, Color colorFrom, Color colorTo, float totalDuration) {
		float duration = totalDuration * 0.33f;
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		// The final pass usually sees timeDiff past duration, which gives an amount above 1;
		// Color.Lerp clamps it, so the last frame lands exactly on colorTo before the loop exits.
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			image.color = Color.Lerp (colorFrom, colorTo, amount);

			yield return null;
		}

		yield return new WaitForSeconds (totalDuration * 0.34f);

		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			// Smootherstep, 6t^5 - 15t^4 + 10t^3, keeps 0 and 1 fixed but eases both ends: t =
			// 0.25 becomes about 0.104 and t = 0.5 stays 0.5.
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			image.color = Color.Lerp (colorTo, colorFrom, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Eases from the current color to flashColor over duration, then returns linearly over a fixed
	/// 0.2 s, whatever duration is. The color it returns to is read when the coroutine starts, so a
	/// second flash started mid-flash treats the mid-flash color as its default.
	/// </summary>
	public static IEnumerator FlashColor (Image tmp, Color flashColor, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		Color defaultColor = tmp.color;
		Color start = defaultColor;
		Color end = flashColor;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}

		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;
		duration = 0.2f;
		// The return starts from the color actually shown; after a positive duration this is
		// flashColor, because Lerp clamped the last frame.
		start = tmp.color;
		end = defaultColor;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Same two-phase flash as the Image overload, applied to a TextMeshProUGUI.
	/// </summary>
	public static IEnumerator FlashColor (TextMeshProUGUI tmp, Color flashColor, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		Color defaultColor = tmp.color;
		Color start = defaultColor;
		Color end = flashColor;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}

		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;
		duration = 0.2f;
		start = tmp.color;
		end = defaultColor;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Same two-phase flash, applied to a world-space TextMeshPro.
	/// </summary>
	public static IEnumerator FlashColor (TextMeshPro tmp, Color flashColor, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		Color defaultColor = tmp.color;
		Color start = defaultColor;
		Color end = flashColor;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}

		startTime = Time.time;
		timeDiff = Time.time - startTime;
		amount = 0;
		duration = 0.2f;
		start = tmp.color;
		end = defaultColor;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}
	}

	public static void ColorMoveTowards (Color srcColor, Color colFrom, Color colTo, float delta) {
		srcColor.r = Mathf.MoveTowards (colFrom.r, colTo.r, delta);
		srcColor.g = Mathf.MoveTowards (colFrom.g, colTo.g, delta);
		srcColor.b = Mathf.MoveTowards (colFrom.b, colTo.b, delta);
		srcColor.a = Mathf.MoveTowards (colFrom.a, colTo.a, delta);
	}

	/// <summary>
	/// Sets start immediately so the first frame never shows the old color, then blends linearly to
	/// end. With a zero duration the loop is skipped and the target stays at start.
	/// </summary>
	public static IEnumerator ChangeColor (TextMeshPro tmp, Color start, Color end, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		tmp.color = start;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Eases the RectTransform's localScale from its current value to toScale. The start is sampled
	/// once, so any scale another script writes during the tween is overwritten on the next frame.
	/// </summary>
	public static IEnumerator Scale (TextMeshProUGUI tmp, Vector3 toScale, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		RectTransform rect = (RectTransform) tmp.gameObject.GetComponent (typeof (RectTransform));
		Vector3 start = rect.localScale;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			rect.localScale = Vector3.Lerp (start, toScale, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Same eased scale tween as the TextMeshProUGUI overload, applied to an Image.
	/// </summary>
	public static IEnumerator Scale (Image tmp, Vector3 toScale, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		RectTransform rect = (RectTransform) tmp.gameObject.GetComponent (typeof (RectTransform));
		Vector3 start = rect.localScale;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			rect.localScale = Vector3.Lerp (start, toScale, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Linear color tween identical to the TextMeshPro overload.
	/// </summary>
	public static IEnumerator ChangeColor (TextMeshProUGUI tmp, Color start, Color end, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		tmp.color = start;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Linear color tween identical to the TextMeshPro overload, for an Image.
	/// </summary>
	public static IEnumerator ChangeColor (Image tmp, Color start, Color end, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		tmp.color = start;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Linear color tween identical to the TextMeshPro overload, for a RawImage.
	/// </summary>
	public static IEnumerator ChangeColor (RawImage tmp, Color start, Color end, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;

		tmp.color = start;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;

			tmp.color = Color.Lerp (start, end, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Alternates between color and a fully transparent copy of it at random intervals of 5 to 50
	/// ms, until the summed intervals reach duration. The first toggle hides the text, and the
	/// target ends in whichever state was set last.
	/// </summary>
	public static IEnumerator FlickerColor (TextMeshProUGUI tmp, Color color, float duration, bool disableWhenFinished) {
		float counter = 0;
		Color transparent = color;
		transparent.a = 0;
		bool hidden = false;

		while (counter < duration) {
			hidden = !hidden;

			if (hidden)
				tmp.color = transparent;
			else
				tmp.color = color;

			float wait = Random.Range (0.005f, 0.05f);

			// counter adds the requested waits, not measured time. WaitForSeconds resumes no
			// earlier than the frame after the wait ends, so at low frame rates the flicker lasts
			// longer than duration.
			counter += wait;

			yield return new WaitForSeconds (wait);
		}

		// Disabling the component hides it regardless of the alpha left by the last toggle.
		if (disableWhenFinished)
			tmp.enabled = false;
	}

	/// <summary>
	/// Same random flicker as the TextMeshProUGUI overload, for a world-space TextMeshPro.
	/// </summary>
	public static IEnumerator FlickerColor (TextMeshPro tmp, Color color, float duration, bool disableWhenFinished) {
		float counter = 0;
		Color transparent = color;
		transparent.a = 0;
		bool hidden = false;

		while (counter < duration) {
			hidden = !hidden;

			if (hidden)
				tmp.color = transparent;
			else
				tmp.color = color;

			float wait = Random.Range (0.005f, 0.05f);

			counter += wait;

			yield return new WaitForSeconds (wait);
		}

		if (disableWhenFinished)
			tmp.enabled = false;
	}

	/// <summary>
	/// Same random flicker, applied to an Image.
	/// </summary>
	public static IEnumerator FlickerColor (Image tmp, Color color, float duration, bool disableWhenFinished) {
		float counter = 0;
		Color transparent = color;
		transparent.a = 0;
		bool hidden = false;

		while (counter < duration) {
			hidden = !hidden;

			if (hidden)
				tmp.color = transparent;
			else
				tmp.color = color;

			float wait = Random.Range (0.005f, 0.05f);

			counter += wait;

			yield return new WaitForSeconds (wait);
		}

		if (disableWhenFinished)
			tmp.enabled = false;
	}

	/// <summary>
	/// Tweens sizeDelta, the rect's size relative to its anchors, not its scale, with the same
	/// smootherstep easing.
	/// </summary>
	public static IEnumerator ApplyScale (RectTransform rt, Vector2 scaleTo, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
		Vector2 start = rt.sizeDelta;

		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			rt.sizeDelta = Vector2.Lerp (start, scaleTo, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Writes the world-space position and starts at from rather than at the current position, so
	/// the rect jumps to from on the first frame.
	/// </summary>
	public static IEnumerator Move (RectTransform rt, Vector3 from, Vector3 to, float duration) {
		float startTime = Time.time;
		float timeDiff = Time.time - startTime;
		float amount = 0;
			
		while (timeDiff < duration) {
			timeDiff = Time.time - startTime;
			amount = timeDiff / duration;
			amount = Mathf.Pow (amount, 3) * (amount * (6f * amount - 15f) + 10f);

			rt.position = Vector3.Lerp (from, to, amount);

			yield return null;
		}
	}

	/// <summary>
	/// Assigns only when the state differs, so repeated calls with the same value do nothing.
	/// </summary>
	public static void SetEnabled (TextMeshPro tmp, bool val) {
		if (tmp.enabled != val)
			tmp.enabled = val;
	}

	public static void SetEnabled (TextMeshProUGUI tmp, bool val) {
		if (tmp.enabled != val)
			tmp.enabled = val;
	}

	public static void SetEnabled (Image tmp, bool val) {
		if (tmp.enabled != val)
			tmp.enabled = val;
	}

	public static void SetEnabled (RawImage tmp, bool val) {
		if (tmp.enabled != val)
			tmp.enabled = val;
	}

	public static void SetEnabled (Text tmp, bool val) {
		if (tmp.enabled != val)
			tmp.enabled = val;
	}
}
