// Workaround for Unity many version LUT file shennanigans
// - https://github.com/Unity-Technologies/PostProcessing/wiki/Color-Grading-&-LUTs
// - https://github.com/Unity-Technologies/PostProcessing/blob/09b53c80041a781bdde436057edc6bbf00c6d34d/PostProcessing/Editor/Effects/ColorGradingColorWheelDrawer.cs#L28

using UnityEngine;
using UnityStandardAssets.ImageEffects;

[System.Serializable]
public class ColorCorrectionLutFix : MonoBehaviour 
{
	/// <summary>
	/// Source texture handed to the lookup component in Awake.
	/// </summary>
	public Texture2D LUT;
	private string _path;

	public virtual void Awake()
	{
		// Expects a ColorCorrectionLookup on this same GameObject.
		ColorCorrectionLookup lut = (ColorCorrectionLookup)transform.GetComponent(typeof(ColorCorrectionLookup));
		// Runs once in Awake and passes the inspector-assigned LUT texture and a fixed asset path
		// to the lookup's Convert.
		lut.Convert(LUT, "Assets/Resources/lut_rgbtable16x1.png");
	}
}
