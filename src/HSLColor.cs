using System;
using UnityEngine;

/// <summary>
/// A colour as hue, saturation and lightness, each 0 to 1, plus alpha. It is a value: a copy can
/// be dimmed (l scaled) and turned back into a Color without changing the one it was copied from,
/// which is how Lightswitch keeps a material's original colour.
/// </summary>
[Serializable]
public struct HSLColor
{
	public float h;

	public float s;

	public float l;

	public float a;

	public HSLColor(Color c)
	{
		float max = Mathf.Max(c.r, Mathf.Max(c.g, c.b));
		float min = Mathf.Min(c.r, Mathf.Min(c.g, c.b));
		float d = max - min;
		h = 0;
		s = 0;
		l = (max + min) / 2f;
		a = c.a;
		if (d > 0)
		{
			s = l > 0.5f ? d / (2f - max - min) : d / (max + min);
			if (max == c.r)
				h = (c.g - c.b) / d + (c.g < c.b ? 6f : 0f);
			else if (max == c.g)
				h = (c.b - c.r) / d + 2f;
			else
				h = (c.r - c.g) / d + 4f;
			h /= 6f;
		}
	}

	public Color ToRGBA()
	{
		float lightness = Mathf.Clamp01(l);
		if (s <= 0)
			return new Color(lightness, lightness, lightness, a);
		float q = lightness < 0.5f ? lightness * (1f + s) : lightness + s - lightness * s;
		float p = 2f * lightness - q;
		return new Color(HueToChannel(p, q, h + 1f / 3f), HueToChannel(p, q, h), HueToChannel(p, q, h - 1f / 3f), a);
	}

	private static float HueToChannel(float p, float q, float t)
	{
		if (t < 0) t += 1f;
		if (t > 1) t -= 1f;
		if (t < 1f / 6f) return p + (q - p) * 6f * t;
		if (t < 0.5f) return q;
		if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
		return p;
	}
}
