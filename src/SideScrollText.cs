using UnityEngine;


//The way this works is:
//Set the text that you would like to readout over and over. Put spaces
//at the beginning and end of the text so that the text appears to scroll in from the right
//to the left and then disappear off the left side of the screen.
//example: "                 This text readout should              move from left to right                                              " 
[System.Serializable]
public class SideScrollText : MonoBehaviour {
	[Tooltip("The approx number of characters that can be displayed on screen at once")]
	public int NumCharsOnScreen = 18;
	[Tooltip("The amount of time between a character scroll")]
	public float CharDuration = 0.2f;
	[Tooltip("Immediately start scrolling instead of relying on a call to Begin()")]
	public bool ScrollImmediately = false;
	
	private Transform _transform;

	//properties:
	private TMPro.TextMeshProUGUI tmp; 
	private string text;
	private bool isEnabled;
	private float counter = 0;
	private int startIndex = 0;
	
	//Unity Methods:
	public void Awake	() {
		_transform = transform;
		tmp = (TMPro.TextMeshProUGUI)_transform.GetComponent(typeof(TMPro.TextMeshProUGUI));
		text = tmp.text;
		if (ScrollImmediately) isEnabled = true;
	}

	/// <summary>
	/// Restarts from the first character so a new string never resumes at an offset beyond its
	/// length.
	/// </summary>
	public void SetText(string txt) {
		text = txt;
		startIndex = 0;
	}

	//called to start
	public void Begin() { isEnabled = true; }

	public void Update() {
		if (isEnabled)
		{
			// One character advances per CharDuration; with 0.2 it takes 20 seconds to cycle a
			// 100-character string.
			if (counter >= CharDuration) {
				counter = 0;
				ScrollText();
			}

			counter += Time.deltaTime;
		}
	}

	void ScrollText() {	
		// The window is clamped to the characters left after startIndex, so near the end it
		// shrinks instead of overrunning; with 18 on screen and 20 characters, startIndex 5 shows
		// 15.
		string str = text.Substring(startIndex, Mathf.Clamp(text.Length - startIndex, 0, NumCharsOnScreen));
		tmp.text = str;
		startIndex++;
		// Wraps to the start once every offset has been shown, so the readout repeats forever.
		if (startIndex >= text.Length)
			startIndex = 0;
	}
}
