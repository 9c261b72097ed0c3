/*
 * Drives one rotating dial on a reboot panel. Activate turns the dial by a fixed step, but only
 * when the panel's requirements are met and no turn is running. After each turn the dial compares
 * its angle with its code position, writes a label and reports pass or fail to the panel. The
 * success letter pair is read from player data at Start and polled about once a second in Update.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CommTowerRebootDial : MonoBehaviour
{
	public TMPro.TextMeshProUGUI TextLabel;
	
	public CommTowerRebootPanel ControlPanel;
	
	public string DialCodeName;
	/// <summary>
	/// Read from player data under DialCodeName. After a correct turn, its length (one, two or
	/// other) picks the label colour and the state reported to the panel.
	/// </summary>
	private string dialCodeSuccessLetterPair;
	
	public Vector3 RotateAxis = new Vector3(0, 1, 0);
	public float RotateDegrees = 45f;
	public float Duration;
	
	private Transform _transform;
	
	private GameDataManager gameDataManager;

	public virtual void Awake() {
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
	}

	private bool busy = false;
	private RebootDialCode code;

	// Use this for initialization
	public virtual void Start () {
		if(gameDataManager.HasPlayerDataValue(DialCodeName))
			dialCodeSuccessLetterPair = gameDataManager.GetPlayerData(DialCodeName, "--");
		
		code = KeyCodeManager.GetRebootDialCode(DialCodeName);
		// With 12 entries the divider is 4, so one error pair is drawn from each of indices 0–3,
		// 4–7 and 8–11. The integer Random.Range excludes its upper bound.
		int devider = Mathf.RoundToInt(totalErrChars.Length / 3);
		errChars[0] = totalErrChars[Random.Range(0, devider)];
		errChars[1] = totalErrChars[Random.Range(devider, devider * 2)];
		errChars[2] = totalErrChars[Random.Range(devider * 2, totalErrChars.Length)];
	}

	string[] totalErrChars = 
	{
		"AA", 
		"JA", 
		"PE", 
		"RI", 
		"GU", 
		"FY", 
		"MU", 
		"NI", 
		"LO", 
		"SI", 
		"ZU", 
		"CE"
	};
	
	private string[] errChars = new string[3];
	
	private float counter;
	
	public virtual void Update()
	{
		// Polls roughly once per second instead of every frame, so a letter pair saved elsewhere
		// shows on the next correct turn.
		if(counter > 1f)
		{
			counter = 0;
			if (gameDataManager.HasPlayerDataValue(DialCodeName))
				dialCodeSuccessLetterPair = gameDataManager.GetPlayerData(DialCodeName, "--");
		}
		
		counter += Time.deltaTime;
	}
	
	public virtual IEnumerator Activate(){
		// Turns need the prerequisites and at least one of three motherboards. The busy check
		// ignores presses while a rotation is still running.
		if(ControlPanel.HasPrerequisitePDKs()
			&& (ControlPanel.DONMotherboardInserted() || ControlPanel.OGERMotherboardInserted() || ControlPanel.MainMotherboardInserted()) 
			&& busy == false) {
				yield return StartCoroutine(Rotate(1f, _transform));
		}
	}
	
	public virtual bool isDialedIn() 
	{
		// Compares rounded whole degrees, so code.position must be an integer 0–359. The y angle
		// is used when RotateAxis.y is ±1, otherwise z.
		int curPosition = Mathf.RoundToInt(_transform.localEulerAngles.z) % 360;
		
		if(RotateAxis.y == -1 || RotateAxis.y == 1) {
			curPosition =  Mathf.RoundToInt(_transform.localEulerAngles.y) % 360;
		}
		
		return curPosition == code.position ? true : false;
	}
	
	public virtual IEnumerator Rotate(float dir, Transform obj){
		busy = true;
		var startTime = Time.time;
		var timeDiff = Time.time - startTime;
        var amount = 0f;
        var start = obj.localRotation;
        // The target is relative to the current rotation, so each call adds RotateDegrees times
        // dir. Eight 45-degree turns bring the dial back to its start.
        var end = obj.localRotation * Quaternion.Euler(RotateAxis * RotateDegrees * dir);
        while (timeDiff < Duration)
        {
            timeDiff = Time.time - startTime;
            amount = timeDiff / Duration;
            // SmootherStep 6t⁵−15t⁴+10t³ eases both ends, so t=0.5 gives 0.5.
            amount = amount * amount * amount * (amount * (6f * amount - 15f) + 10f); //SmootherStep
            obj.localRotation = Quaternion.Lerp(start, end, amount);
            yield return null;
        }
        // Snaps exactly to the target so the last frame's partial step cannot leave the angle off
        // by a degree and fail the check.
        obj.localRotation = end;
		busy = false;
		
		if (isDialedIn())
		{
			if(TextLabel)
			{
				string tmpCode = null;
				if(!string.IsNullOrEmpty(dialCodeSuccessLetterPair))
				{
					// One letter shows white with a dash and reports not done. Two letters show
					// green and report done. Anything else shows a white "--".
					if(dialCodeSuccessLetterPair.Length == 1)
					{
						// single letter
						
						if(Random.value <= 0.5f) 
                            tmpCode = dialCodeSuccessLetterPair + "-";
                        else 
                            tmpCode = dialCodeSuccessLetterPair + "-";
						
						TextLabel.text = "<color=white>" + tmpCode + "</color>";
						ControlPanel.updateDialState(DialCodeName, false);
					}
					else if(dialCodeSuccessLetterPair.Length == 2)
					{
						// both two letter
						
						tmpCode = dialCodeSuccessLetterPair;
						
						TextLabel.text = "<color=green>" + tmpCode + "</color>";
						ControlPanel.updateDialState(DialCodeName, true);
					}
					else
					{
						tmpCode = "--";
						TextLabel.text = "<color=white>" + tmpCode + "</color>";
						ControlPanel.updateDialState(DialCodeName, false);
					}
				}
				else
				{
					tmpCode = "--";
					TextLabel.text = "<color=white>" + tmpCode + "</color>";
					ControlPanel.updateDialState(DialCodeName, false);
				}
			}
			
		} 
		else 
		{
			// Wrong turns show the three error pairs in order, wrapping back to the first after
			// the third.
			string errchr = errChars[dialIndex];
			
			dialIndex++;
			if(dialIndex > errChars.Length - 1) 
				dialIndex = 0;
			
			if(TextLabel)
				TextLabel.text = errchr;
			
			ControlPanel.updateDialState(DialCodeName, false);
		}
	}
	private int dialIndex = 0;
}
