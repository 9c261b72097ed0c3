/*
 * Switches which groups of culling areas are shown as the player passes through a trigger, judging
 * the direction by height. Awake caches the player, its collider and the audio filter manager.
 * Start hides the inclusive areas unless the player already stands inside one of them. Entering
 * the trigger records the player's position; on exit, a lower height shows the inclusive areas and
 * hides the exclusive ones, and any other exit does the reverse. Each switch also passes both
 * groups to the audio filter manager and starts a delayed coroutine that turns the inclusive
 * areas' lights on or off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

[Serializable]
public class CullingElevatorTrigger : MonoBehaviour
{
	public virtual void Awake()
	{
		_transform = transform;
		// Objects tagged Player and GameDataManager must exist at Awake, or these lookups throw a
		// null reference exception.
		player = (Transform)(GameObject.FindWithTag("Player").GetComponent(typeof(Transform)));
		playerCollider = (Collider)(player.GetComponent(typeof(Collider)));
		audioFilterManager = (AudioFilterManager)(GameObject.FindWithTag("GameDataManager").GetComponent(typeof(AudioFilterManager)));
	}

	public virtual void Start()
	{
		if(!IsPlayerInInculsiveCullingAreas())
		{
			CullingArea[] cullingAreaArray = default(CullingArea[]);
			cullingAreaArray = InclusiveCullingAreas;
			int i = 0;
			for(int length = cullingAreaArray.Length; i < length;i++)
			{
				CullingArea ui = cullingAreaArray[i];
				ui.SetCullingAreaState(CullingAreaState.Hide);
			}
		}
		// Putting the trigger on the Ignore Raycast layer keeps it out of raycasts.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void OnTriggerEnter(Collider col)
	{
		// Both checks are needed, so that only the player's own cached collider counts and not any
		// other collider tagged Player.
		if(col.CompareTag("Player") && (col == playerCollider))
		{
			triggerEnterPosition = col.transform.position;
			triggerExitPosition = Vector3.zero;
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if(col.CompareTag("Player") && (col == playerCollider))
		{
			triggerExitPosition = col.transform.position;
			// Example: entering at y 10 and leaving at y 4 counts as travel down and shows the
			// inclusive areas, while leaving at y 10 or higher counts as up.
			if(triggerExitPosition.y < triggerEnterPosition.y)
			{
				EnableInclusiveCullingAreas();
			}
			else
			{
				EnableExclusiveCullingAreas();
			}
		}
	}

	public virtual void EnableInclusiveCullingAreas()
	{
		List<ShadowRenderCheck> shadowRenderChecks = new List<ShadowRenderCheck> ();
		CullingArea[] cullingAreaArray = default(CullingArea[]);
		cullingAreaArray = InclusiveCullingAreas;
		int i = 0;
		for(int length = cullingAreaArray.Length; i < length;i++)
		{
			CullingArea ui = cullingAreaArray[i];
			ui.SetCullingAreaState(CullingAreaState.Show);
			// Gathers the shadow render checks that each inclusive area returns for this name,
			// skipping destroyed and duplicate entries so that a light shared by two areas is
			// handled only once.
			List<ShadowRenderCheck> tempList = ui.GetShadowRenderChecks("OldLabLight3");
			foreach(object o in tempList)
			{
				ShadowRenderCheck shadowRenderCheck = (ShadowRenderCheck)o;
				if(shadowRenderCheck && shadowRenderChecks.Contains(shadowRenderCheck) == false)
				{
					shadowRenderChecks.Add(shadowRenderCheck);
				}
			}
		}
		CullingArea[] cullingAreaArray2 = default(CullingArea[]);
		cullingAreaArray2 = ExclusiveCullingAreas;
		int j = 0;
		for(int length2 = cullingAreaArray2.Length; j < length2;j++)
		{
			CullingArea up = cullingAreaArray2[j];
			up.SetCullingAreaState(CullingAreaState.Hide);
		}
		// The argument order marks which group was just shown; the exclusive switch passes the
		// same two groups swapped.
		audioFilterManager.HandleAudioFiltering(InclusiveCullingAreas, ExclusiveCullingAreas);
		StartCoroutine(TurnOnLights(shadowRenderChecks));
	}

	public virtual IEnumerator TurnOnLights(List<ShadowRenderCheck> shadowRenderChecks)
	{
			// Lights change one second after the switch, and any entry destroyed during that wait
			// is skipped by the check below.
			yield return new WaitForSeconds(1.0f);
		IEnumerator enumerator = default(IEnumerator);
		enumerator = shadowRenderChecks.GetEnumerator();
		while(enumerator.MoveNext())
		{
			ShadowRenderCheck src = (ShadowRenderCheck)enumerator.Current;
			if(src)
			{
				// About 60 percent of lights start a flicker with a random value from 0.6 to 0.9,
				// and the rest are turned on directly.
				if(UnityEngine.Random.value <= 0.6f)
				{
					StartCoroutine(src.StartFlicker(UnityEngine.Random.Range(0.6f,0.9f)));
				}
				else
				{
					src.TurnOn();
				}
			}
		}
	}

	public virtual IEnumerator TurnOffLights(List<ShadowRenderCheck> shadowRenderChecks)
	{
			yield return new WaitForSeconds(1.0f);
		IEnumerator enumerator = default(IEnumerator);
		enumerator = shadowRenderChecks.GetEnumerator();
		while(enumerator.MoveNext())
		{
			ShadowRenderCheck src = (ShadowRenderCheck)enumerator.Current;
			if(src)
			{
				src.TurnOff();
			}
		}
	}

	public virtual void EnableExclusiveCullingAreas()
	{
		List<ShadowRenderCheck> shadowRenderChecks = new List<ShadowRenderCheck> ();
		CullingArea[] cullingAreaArray = default(CullingArea[]);
		// Lights are gathered from the inclusive areas here as well, because these are the areas
		// being hidden and their lights are the ones turned off.
		cullingAreaArray = InclusiveCullingAreas;
		int i = 0;
		for(int length = cullingAreaArray.Length; i < length;i++)
		{
			CullingArea ui = cullingAreaArray[i];
			ui.SetCullingAreaState(CullingAreaState.Hide);
			List<ShadowRenderCheck> tempList = ui.GetShadowRenderChecks("OldLabLight3");
			foreach(object o in tempList)
			{
				ShadowRenderCheck shadowRenderCheck = (ShadowRenderCheck)o;
				if(shadowRenderCheck && shadowRenderChecks.Contains(shadowRenderCheck) == false)
				{
					shadowRenderChecks.Add(shadowRenderCheck);
				}
			}
		}
		CullingArea[] cullingAreaArray2 = default(CullingArea[]);
		cullingAreaArray2 = ExclusiveCullingAreas;
		int j = 0;
		for(int length2 = cullingAreaArray2.Length; j < length2;j++)
		{
			CullingArea up = cullingAreaArray2[j];
			up.SetCullingAreaState(CullingAreaState.Show);
		}
		audioFilterManager.HandleAudioFiltering(ExclusiveCullingAreas, InclusiveCullingAreas);
		StartCoroutine(TurnOffLights(shadowRenderChecks));
	}

	public virtual bool IsPlayerInInculsiveCullingAreas()
	{
		CullingArea[] cullingAreaArray = default(CullingArea[]);
		cullingAreaArray = InclusiveCullingAreas;
		int i = 0;
		// Returns true at the first inclusive area whose bounds contain the player's position.
		for(int length = cullingAreaArray.Length; i < length;i++)
		{
			CullingArea ui = cullingAreaArray[i];
			if(ui.IsInBounds(player.position))
			{
				return true;
			}
		}
		return false;
	}

	public virtual void Main()
	{
	}

	/// <summary>
	/// Every switch reads both arrays; an empty array means that group is neither shown nor hidden.
	/// </summary>
	[TooltipAttribute("Culling areas that should be enabled when the player travels down. Note this script should be on an object in an InclusiveCullingArea.")] public CullingArea[] InclusiveCullingAreas;
	[TooltipAttribute("Culling areas that should be enabled when the player travels up")] public CullingArea[] ExclusiveCullingAreas;
	private Transform _transform;
	private Transform player;
	private AudioFilterManager audioFilterManager;
	private Collider playerCollider;
	private Vector3 triggerEnterPosition;
	private Vector3 triggerExitPosition;
	private bool isTravelingDown;
}
