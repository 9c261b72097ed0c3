using System.Collections;
using UnityEngine;

/// <summary>
/// One dial of a pair that pans the microscope image on one axis; the X-axis dial holds the saved
/// offsets and the discovery key.
/// </summary>
[System.Serializable]
[RequireComponent(typeof(Activatable))]
public class ElectronMicroscopeDial : MonoBehaviour
{
    private Transform _transform;
	
	private GameDataManager gameDataManager;

	public Renderer ElectronImage;
	private Material electronImage;
	public float OffsetRate = 0.05f;
	private float xOffset;
	private float yOffset;

	public bool IsXAxis;

	private string xGUID;
	private string yGUID;
	private string mysteryKey;

	private bool busy = false;

	public ElectronMicroscopeDial PairedDial;

	public virtual void Awake()
	{
		this._transform = transform;

		this.electronImage = this.ElectronImage.material;
		this.gameDataManager = GameDataManager.GetInstance();

		// Both dials load the saved offsets: an X turn is saved under the Y-axis dial's keys and a
		// Y turn under the X-axis dial's, so x comes from the one and y from the other.
		ElectronMicroscopeDial xDial = IsXAxis ? this : PairedDial;
		ElectronMicroscopeDial yDial = IsXAxis ? PairedDial : this;
		this.xOffset = this.gameDataManager.GetData(this.gameDataManager.GetGUID(yDial.gameObject) + "_x", 0.0f);
		this.yOffset = this.gameDataManager.GetData(this.gameDataManager.GetGUID(xDial.gameObject) + "_y", 0.0f);
		// If this is the x axis equipment, then show the saved offsets
		if(IsXAxis)
		{
			this.electronImage.SetTextureOffset("_MainTex", new Vector2(xOffset, yOffset));
		}
	}

	public virtual void Start()
	{
		// Each dial saves under its own GUID; since MoveImage sends offsets to the paired dial,
		// the values are saved under the other dial's keys.
		this.xGUID = this.gameDataManager.GetGUID(this._transform.gameObject) + "_x";
		this.yGUID = this.gameDataManager.GetGUID(this._transform.gameObject) + "_y";
		this.mysteryKey = this.gameDataManager.GetGUID(this._transform.gameObject) + "_electron_microscope_mystery";
	}

	public virtual IEnumerator Activate()
	{
		// Refuses to start while either dial is moving, so the two never edit the offsets at the
		// same time.
		if(!busy && !PairedDial.IsBusy())
			StartCoroutine(MoveImage());

		yield return null;
	}

	/// <summary>
	/// Passes in the offset from the opposite dial so we can save it and update our image
	/// </summary>
	public virtual void SetCurrentTextureOffset(float offsetX, float offsetY)
	{
		this.xOffset = offsetX;
		this.yOffset = offsetY;
		gameDataManager.SetData(xGUID, xOffset);
		gameDataManager.SetData(yGUID, yOffset);

		// Bam, we solved the mystery
		if(this.xOffset >= 2.3f && this.xOffset <= 2.7f && this.yOffset >= 0.45f && this.yOffset < 0.75f
			&& !this.gameDataManager.HasData(this.mysteryKey))
		{
			this.gameDataManager.SetData(this.mysteryKey, true);
		}
	}

	/// <summary>
	/// While the dial is spinning (on the x-bath, also being animated on the y-bath) we need to block the second dial from moving.
	/// Doing so would just break too much of the behaviour in the gamedemo
	/// </summary>
	public virtual bool IsBusy()
	{
		return this.busy;
	}

	public virtual IEnumerator MoveImage()
	{
		this.busy = true;
		// Turns for 1.5 seconds; at the default rate of 0.05 this shifts the offset by about 0.075
		// per turn, so x needs around 31 turns to reach 2.3.
		for(float moveCounter = 0.0f; moveCounter < 1.5f; moveCounter += Time.deltaTime)
		{
			if(IsXAxis)
				this.xOffset += OffsetRate * Time.deltaTime;
			else
				this.yOffset += OffsetRate * Time.deltaTime;
				
			this.electronImage.SetTextureOffset("_MainTex", new Vector2(xOffset, yOffset));
			this._transform.Rotate(Vector3.up, Time.deltaTime * -180.0f);
			yield return null;
		}

		// Hands the final offsets to the other dial, which saves them and checks the discovery.
		PairedDial.SetCurrentTextureOffset(this.xOffset, this.yOffset);
		this.busy = false;
	}
}
