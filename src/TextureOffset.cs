using System;
using UnityEngine;

/// <summary>
/// Scrolls a texture of this object's material by Speed UV units a second while DoOffset is set,
/// so a surface looks like it flows (a lever turns it on with SetDoOffset). The offset wraps at 1.
/// </summary>
[Serializable]
public class TextureOffset : MonoBehaviour
{
	public Vector2 Speed = new Vector2(0f, 0.5f);

	public string TextureName = "_MainTex";

	public bool DoOffset;

	private Renderer _renderer;

	private Vector2 offset;

	public virtual void Awake()
	{
		_renderer = (Renderer)GetComponent(typeof(Renderer));
	}

	public virtual void SetDoOffset(bool doOffset)
	{
		DoOffset = doOffset;
	}

	public virtual void Update()
	{
		if (!DoOffset || !_renderer)
			return;
		offset.x = Wrap(offset.x + Speed.x * Time.deltaTime);
		offset.y = Wrap(offset.y + Speed.y * Time.deltaTime);
		_renderer.material.SetTextureOffset(TextureName, offset);
	}

	private static float Wrap(float value)
	{
		return value - (float)Math.Floor(value);
	}
}
