/*
 * Tracks a battery's charge state and mirrors it into GameDataManager and a child status light.
 * Start applies InitialBatteryState and writes it out one frame later. UpdateBatteryStateData is
 * called from Start and Charge, so SetBatteryState alone changes just the in-memory state. Update
 * also shuts off the smoke particles once the rigidbody is no longer kinematic.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;

[Serializable]
public class Battery : MonoBehaviour
{
	public BatteryState InitialBatteryState;
	private Transform _transform;
	private GameDataManager gameDataManager;
	private BatteryState batteryState = BatteryState.Empty;
	private DoorStatusLight statusLight;
	private Rigidbody _rigidbody;
	private ParticleSystem smoke;
	private float counter;
	
	public virtual void Awake()
	{
		_transform = transform;
		_rigidbody = (Rigidbody) _transform.GetComponent(typeof(Rigidbody));
		gameDataManager = GameDataManager.GetInstance();
		statusLight = (DoorStatusLight)_transform.GetComponentInChildren(typeof(DoorStatusLight));
		smoke = (ParticleSystem) _transform.GetComponentInChildren(typeof(ParticleSystem));
	}
	
	public virtual void Update()
	{
		// Checked about once a second rather than every frame.
		if (counter > 1.01f)
		{
			// Stop battery smoke if has impacted something and is no longer kinematic...
			if (!_rigidbody.isKinematic)
			{
				if (smoke)
				{
					if (smoke.enableEmission)
					{
						smoke.Stop();
						smoke.enableEmission = false;
					}
				}
			}
			
			counter = 0;
		}
		counter += Time.deltaTime;
	}
	
	public virtual Rigidbody GetRigidbody()
	{
		return _rigidbody;
	}	
	
	public virtual IEnumerator Start()
	{
		batteryState = InitialBatteryState;
		
		yield return null;
		
		UpdateBatteryStateData();
	}
	
	/// <summary>
	/// Stored codes are 0 for empty, 1 for charged and -1 for dead.
	/// </summary>
	private void UpdateBatteryStateData()
	{
		// Update GameDataManager
		switch (batteryState)
		{
			case BatteryState.Empty:
				gameDataManager.SetData(_transform.gameObject, 0);
				statusLight.SetInvalid();	
				break;
			case BatteryState.Charged:
				gameDataManager.SetData(_transform.gameObject, 1);
				statusLight.SetActive();
				break;
			case BatteryState.Dead:
				gameDataManager.SetData(_transform.gameObject, -1);
				statusLight.SetInactive();
				break;
		}
	}
	
	public virtual IEnumerator Charge()
	{
		// A dead battery is final: there is no wait and no state change, but the current state is
		// still written out.
		if (batteryState != BatteryState.Dead)
		{
			yield return new WaitForSeconds(7);
			
			batteryState = BatteryState.Charged;
		}
		UpdateBatteryStateData();
	}
		
	public virtual void SetBatteryState(BatteryState state)
	{
		// Once dead, the battery ignores any new state.
		if (batteryState != BatteryState.Dead)
		{
			batteryState = state;
		}
	}
	
	public virtual BatteryState GetBatteryState()
	{
		return batteryState;
	}
}
