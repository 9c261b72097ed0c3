/*
 * Shows a state on an object by setting the emission color of its material. The Set methods store
 * the state and apply the matching color, and UpdateLightState sends a state to the right Set
 * method. When Blink is on, a coroutine switches between the inactive color and the stored state
 * without changing that state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DoorStatusLight : MonoBehaviour
{
	private Transform _transform;
	
	public Color InactiveColor;
	public Color WaitingColor;
	public Color ActiveColor;
	public Color ClosingColor;
	public Color InvalidColor;
	public StatusLightState InitialLightState;
	public bool Blink;
	public bool DoDebug;
	
	private Material mat;
	private StatusLightState lightState;
	
	/// <summary>
	/// Light starts as inactive unless the Inspector sets another state.
	/// </summary>
	public DoorStatusLight()
	{
		InitialLightState = StatusLightState.Inactive;
	}
	
	public virtual void  Awake ()
	{
		_transform = transform;
		// The Renderer's material property gives this object its own material instance, so color
		// changes don't touch other lights.
		mat = ((Renderer)_transform.GetComponent(typeof(Renderer))).material;
	}
	
	public virtual void  Start ()
	{
		UpdateLightState(InitialLightState);
	
		if (Blink)
			StartCoroutine(HandleBlinking());
	}
		
		public virtual StatusLightState  GetStatusLightState ()
		{
			return lightState;
		}
		
		/// <summary>
		/// The Active state is applied through SetOpening, and a state outside the five cases
		/// changes nothing.
		/// </summary>
		public virtual void  UpdateLightState (StatusLightState state)
		{
			switch (state)
			{
				case StatusLightState.Inactive:
					SetInactive();
					break;
				case StatusLightState.Waiting:
					SetWaiting();
					break;
				case StatusLightState.Active:
					SetOpening();
					break;
				case StatusLightState.Closing:
					SetClosing();
					break;
				case StatusLightState.Invalid:
					SetInvalid();
					break;
			}
		}
		
	/// <summary>
	/// Shows the inactive color for one second without touching lightState, then applies the stored
	/// state for half a second, so a state set meanwhile survives the blink. Turning Blink off sets
	/// the Active state and ends the loop.
	/// </summary>
	public virtual IEnumerator  HandleBlinking ()
	{
		while (true)
		{
			if (Blink)
			{
				UpdateMaterial(StatusLightState.Inactive);	
				yield return new WaitForSeconds(1.0f);
				UpdateLightState(lightState);
				yield return new WaitForSeconds(0.5f);
			}
			else
			{
				SetOpening();
				break;
			}
		}
	}
	
	/// <summary>
	/// Writes only "_EmissionColor", and does nothing if the material is missing.
	/// </summary>
	private void  UpdateMaterial ( StatusLightState state   ){
		switch (state)
		{
			case StatusLightState.Inactive:
				if (mat)
					mat.SetColor("_EmissionColor", InactiveColor);
				break;
			case StatusLightState.Waiting:
				if (mat)
					mat.SetColor("_EmissionColor", WaitingColor);
				break;
			case StatusLightState.Active:
				if (mat)
					mat.SetColor("_EmissionColor", ActiveColor);
				break;
			case StatusLightState.Closing:
				if (mat)
					mat.SetColor("_EmissionColor", ClosingColor);
				break;
			case StatusLightState.Invalid:
				if (mat)
					mat.SetColor("_EmissionColor", InvalidColor);
				break;
		}
}
	
	public virtual void  SetInactive ()
	{
		if (DoDebug) {}
		
		lightState = StatusLightState.Inactive;
		UpdateMaterial(lightState);
	}
	
	public virtual void  SetWaiting ()
	{
		if (DoDebug) {}
		
		lightState = StatusLightState.Waiting;
		UpdateMaterial(lightState);
	}
	
	/// <summary>
	/// Same as SetOpening, which is what stores the Active state.
	/// </summary>
	public virtual void  SetActive ()
	{
		SetOpening();
	}
	
	public virtual void  SetOpening ()
	{
		if (DoDebug) {}
		
		lightState = StatusLightState.Active;
		UpdateMaterial(lightState);
	}
	
	public virtual void  SetClosing ()
	{
		if (DoDebug) {}
		
		lightState = StatusLightState.Closing;
		UpdateMaterial(lightState);
	}
	
	public virtual void  SetInvalid ()
	{
		if (DoDebug) {}
		
		lightState = StatusLightState.Invalid;
		UpdateMaterial(lightState);
	}
}
