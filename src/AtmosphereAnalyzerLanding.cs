/*
 * Runs a repeating launch-and-land cycle for the analyzer device and saves its state in
 * GameDataManager under this object. Start restores the device's saved transform and in-flight
 * flag, then calls Activate once a second while the component is enabled. A bool entry marks the
 * device in flight and a float entry holds a time stamp.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class AtmosphereAnalyzerLanding : MonoBehaviour {
	public AtmosphereAnalyzer AtmosDevice;
	Transform atmosTransform;
	Transform _transform;
	GameDataManager gameDataManager;
	public float MinSecondsPerActivate=2.0f;
	public float MaxSecondsPerActivate=5.0f;

	public virtual void Awake () {
		_transform=transform;
		atmosTransform=AtmosDevice.transform;
	}

	public virtual IEnumerator Start () {
		gameDataManager=GameDataManager.GetInstance();
		gameDataManager.Monitor(atmosTransform);
		atmosTransform.position=gameDataManager.GetPosition(atmosTransform);
		atmosTransform.eulerAngles=gameDataManager.GetEulerAngles(atmosTransform);		
		// A saved in-flight flag resumes the flight and shortens the first wait to one second
		// instead of five.
		if(gameDataManager.GetData(_transform.gameObject,false)==true){
			AtmosDevice.SetInFlight();
			yield return new WaitForSeconds(1.0f);
		}
		else{
			yield return new WaitForSeconds(5.0f);
		}
		gameDataManager.SetData(_transform.gameObject,Time.time);
		while(true){
			if(enabled==true)StartCoroutine(Activate());
			yield return new WaitForSeconds(1.0f);
		}
	}

	public virtual IEnumerator Activate(){
		if(AtmosDevice.IsBusy()==false){						
			// This is refreshed on every idle tick, so the float holds the last moment the device
			// was idle.
			gameDataManager.SetData(_transform.gameObject,Time.time);
			if(gameDataManager.GetData(_transform.gameObject,false)==false){
				StartCoroutine(AtmosDevice.Launch());
				gameDataManager.SetData(_transform.gameObject,true);
			}
		}
		else{
			float launchTime=gameDataManager.GetData(_transform.gameObject,(float)0);
			// For example, idle stamp 100.0 and current time 111.0 give 11 > 10, so landing
			// starts.
			if(Time.time-launchTime>10.0f){
				AtmosDevice.DoLand();
				yield return new WaitForEndOfFrame();
				StartCoroutine(WaitForLandingData());
			}
		}
		yield return null;
	}

	/// <summary>
	/// Polls every 0.1 s until the device is idle, then clears the in-flight flag so a later tick
	/// can launch again.
	/// </summary>
	public virtual IEnumerator WaitForLandingData(){
		while(AtmosDevice.IsBusy()==true){
			yield return new WaitForSeconds(0.1f);
		}
		gameDataManager.SetData(_transform.gameObject,false);
		yield break;
	}
}
