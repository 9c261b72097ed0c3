/*
 * Keeps track of the player and the loose items inside a cargo ship hull, and drives the hull's
 * door and renderers. BoundsCollider supplies the transforms currently inside the hull. LockItems
 * and UnlockItems reparent those transforms, and IsPlayerIndoors checks the player against the
 * same set. The door is handled through StandardDoor coroutines, and Cull and UnCull switch every
 * listed renderer together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CargoShip1Hull : MonoBehaviour
{
	public CargoBoundsCollider BoundsCollider;
	public StandardDoor Door;
	public ShadowRenderCheck HullLight;
	public ShadowRenderCheck[] SRCLights;
	public Renderer[] Renderers;
	private Transform player;
	private Transform _transform;
	
	public virtual void  Awake ()
	{
		_transform = transform;
		// Needs an object tagged "Player" to exist at Awake; the cached transform is what
		// IsPlayerIndoors later looks up.
		player = GameObject.FindGameObjectWithTag("Player").transform;
	}
	
	/// <summary>
	/// Hides all hull renderers, then yields once so the method can be started with StartCoroutine
	/// like the other hull routines.
	/// </summary>
	public virtual IEnumerator  Cull ()
	{
		foreach (var r in Renderers)
		{
			r.enabled = false;
		}
		yield return null;
	}

	public virtual IEnumerator UnCull()
    {
        foreach (var r in Renderers)
        {
            r.enabled = true;
        }
        yield return null;
	}

    /// <summary>
    /// Parents every item inside the bounds to the hull's own parent, so they move with the ship.
    /// </summary>
    public virtual void LockItems()
    {
        var items = BoundsCollider.GetItems();
        foreach(var i in items)
        {
            i.parent = _transform.parent;
        }
	}

    /// <summary>
    /// Moves every item inside the bounds to the scene root, so ship movement stops carrying them.
    /// </summary>
    public virtual void UnlockItems()
    {
        var items = BoundsCollider.GetItems();
        foreach(var i in items)
        {
            i.parent = null;
        }
    }

	/// <summary>
	/// The delay is a fixed one second; after it the door is broken, wind emission starts and each
	/// engine source goes to full volume.
	/// </summary>
	public virtual IEnumerator  CrashDetachDoor (float waitInSeconds, ParticleSystem windParticles, AudioSource[] engineAudio)
	{
		yield return new WaitForSeconds(1f);
		StartCoroutine(Door.BreakDoor());
        windParticles.enableEmission = true;
        foreach (var a in engineAudio)
            a.volume = 1.0f;
	}
	
	/// <summary>
	/// Waits while the door is busy, then calls Activate only if the door is open and idle.
	/// </summary>
	public virtual IEnumerator  PrepForTakeOff ()
	{
		while (Door.IsBusy())
			yield return null;
		
		if ((Door.IsOpen()) && (!Door.IsBusy()))
			StartCoroutine(Door.Activate());
	}
	
	/// <summary>
	/// Also counts a door that is still opening as open.
	/// </summary>
	public virtual bool  IsDoorOpen ()
	{
		bool open = Door.IsOpen();
		if (!open)
			open = Door.IsOpening();
		return open;
	}
	
	public virtual bool  IsPlayerIndoors ()
	{
		return (BoundsCollider.HasItem(player));
	}
}
