/*
 * Drives a UI bar or radial fill from Value, a 0 to 100 percentage, easing the drawn amount toward
 * it each frame. Initialize finds the child "Image" and an optional "BackgroundImage", records
 * their default colours and size, and empties the display. It runs from Awake, and the other
 * methods rely on it having run. Colours set by FlashColor or FlashBackgroundColor fade back to
 * the defaults in Update.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class PowerMeter : MonoBehaviour
{
	[Tooltip("The value to use as the source for the image meter")]
	public float Value = 100f;

	[Tooltip("The rate at which the meter should update over time")]
	public float MeterModifier = 0.1f;

	[Tooltip("If true, the Value will be calculated to work with the Image radial fillAmount between 0.0 and 1.0")]
	public bool UseRadial;

	private Transform _transform;

	private Image _image;

	private Image _backgroundImage;

	private float _val;

	private Vector2 defaultSizeDelta;

	private RectTransform rect;

	private Color defaultColor;

	private Color defaultBackgroundColor;

	private bool hasBackgroundImage;

	private PowerConsumer powerConsumerRef;

	private bool initialized;

	private float _valModifier;

	public virtual void Awake()
	{
		if (!initialized)
		{
			Initialize();
		}
	}

	public virtual void SetPowerConsumer(PowerConsumer pc)
	{
		powerConsumerRef = pc;
	}

	public virtual Color GetDefaultColor()
	{
		return defaultColor;
	}

	public virtual void Initialize()
	{
		_transform = transform;
		// A child named Image is required; without it Initialize throws.
		_image = (Image)_transform.Find("Image").GetComponent(typeof(Image));
		Transform val = _transform.Find("BackgroundImage");
		if ((bool)val)
		{
			_backgroundImage = (Image)val.GetComponent(typeof(Image));
			defaultBackgroundColor = _backgroundImage.color;
			hasBackgroundImage = true;
		}
		defaultColor = _image.color;
		rect = (RectTransform)_image.GetComponent(typeof(RectTransform));
		defaultSizeDelta = rect.sizeDelta;
		_val = 0;
		if (UseRadial)
		{
			_image.fillAmount = 0f;
		}
		else
		{
			rect.sizeDelta = new Vector2(0f, defaultSizeDelta.y);
		}
		initialized = true;
	}

	public virtual void FlashColor(Color32 c)
	{
		_image.color = c;
	}

	public virtual void FlashColor(Color c)
	{
		_image.color = c;
	}

	public virtual void FlashBackgroundColor(Color c)
	{
		// Keeps the background's original alpha, so only the hue flashes.
		c.a = defaultBackgroundColor.a;
		_backgroundImage.color = c;
	}

	public virtual void ResetColor()
	{
		_image.color = defaultColor;
	}

	public virtual void Update()
	{
		// A negative Value freezes the meter: no easing, resizing or colour fading happens.
		if (!(Value < 0f))
		{
			// SmoothDamp reaches Value in roughly MeterModifier seconds and keeps its velocity in
			// _valModifier between frames.
			_val = Mathf.SmoothDamp(_val, Value, ref _valModifier, MeterModifier);
			if (UseRadial)
			{
				// Radial fill maps 0..100 to 0..1, so 75 gives 0.75, while the rect keeps its
				// default size.
				_image.fillAmount = _val * 0.01f;
				rect.sizeDelta = new Vector2(defaultSizeDelta.x, defaultSizeDelta.y);
			}
			else
			{
				// Bar mode uses the value directly as the width in UI units, so 100 means 100
				// units wide whatever the original width was.
				rect.sizeDelta = new Vector2(_val, defaultSizeDelta.y);
			}
			// Each frame moves a fraction deltaTime * 0.5 toward the default colour, so a flash
			// fades out over a few seconds.
			_image.color = Color.Lerp(_image.color, defaultColor, Time.deltaTime * 0.5f);
			if (hasBackgroundImage)
			{
				_backgroundImage.color = Color.Lerp(_backgroundImage.color, defaultBackgroundColor, Time.deltaTime * 0.5f);
			}
		}
	}

	public virtual void Show()
	{
		_transform.gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		// Zeroing both the target and the displayed value means the meter does not animate down
		// from an old level when shown again.
		_val = 0;
		Value = 0;
		if (UseRadial)
		{
			_image.fillAmount = 0f;
		}
		else
		{
			rect.sizeDelta = new Vector2(0f, defaultSizeDelta.y);
		}
		_transform.gameObject.SetActive(false);
	}

	public virtual void ResetMeter()
	{
		Value = 0;
		_val = 0;
		rect.sizeDelta = new Vector2(_val, defaultSizeDelta.y);
		if (UseRadial)
		{
			_image.fillAmount = 0f;
		}
	}

	public virtual bool IsVisible()
	{
		return _transform.gameObject.activeInHierarchy;
	}

	public virtual void HideImages()
	{
		_image.transform.gameObject.SetActive(false);
		if (hasBackgroundImage)
		{
			_backgroundImage.transform.gameObject.SetActive(false);
		}
	}

	public virtual void ShowImages()
	{
		_image.transform.gameObject.SetActive(true);
		if (hasBackgroundImage)
		{
			_backgroundImage.transform.gameObject.SetActive(true);
		}
	}

	public virtual void Main()
	{
	}
}
