/*
 * Switches groups of culling areas on or off when the player leaves a trigger volume, depending on
 * which way they crossed it. OnTriggerEnter records the player's entry position in a
 * TriggerDirectionMapper. OnTriggerExit records the exit position and asks the mapper whether the
 * movement matches ExitDirection. A match shows every area in CullingAreas and any other result
 * hides them all. Initialize can reorder CullingAreas by distance from the trigger, and the gizmo
 * code draws the links, the collider box and the exit direction in the editor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]

/// CullingTrigger: is a custom class for trigger event used in the culling system.
///                 this class works by pushing an array of Culling Areas into the
///                 component where when the trigger exits it will sort the array
///                 by distance and enable/disable components.
public class CullingTrigger : MonoBehaviour {

    /// <summary>
    /// Areas switched together on exit; after Initialize they are ordered nearest first.
    /// </summary>
    public	CullingArea[] CullingAreas;
    public	GlobalTriggerDirection ExitDirection;
    private	Transform _transform;
    /// <summary>
    /// Holds the player's entry and exit positions between the enter and exit callbacks.
    /// </summary>
    private	TriggerDirectionMapper triggerDirection;

    /// CullingTrigger: constructor.
	public CullingTrigger() {
		triggerDirection = new TriggerDirectionMapper();
	}

    /// CullingTrigger...Awake: overrided monobehaviour Awake method.
	public virtual void Awake() {

		_transform = base.transform;
		// Unity skips the Ignore Raycast layer in default raycasts, so the trigger volume does not
		// block them.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

    public virtual bool IsManagingCullingArea(CullingArea ca) {
    	// True when ca is one of the assigned areas, that is when its index is not -1.
    	return CollectionUtility.IndexOf(CullingAreas, ca) != -1;
    }
    
    /// CullingTrigger...Initialize: method that will sort the list of Culling Areas using
    ///                              distance to order each index to the corresponding trigger.
    public virtual void Initialize() {

		// Initialize may run before Awake has cached the transform.
		if(!_transform) {	
			_transform = base.transform;
		}

		var sortCullingAreaDistanceMap = new Dictionary<float, CullingArea>();
		for(int i = 0; i < CullingAreas.Length; ++i) {

			// Squared distances keep the same order as real distances without a square root.
			float distance = (_transform.position - CullingAreas[i].Position()).sqrMagnitude;
			// The dictionary is keyed by distance, so two areas at the same squared distance
			// cannot both be stored, and sorting stops with an exception.
			if (sortCullingAreaDistanceMap.ContainsKey (distance)) {
				throw new UnityException("CullingArea distance is duplicated!  Cannot sort by distance.");
			}

			sortCullingAreaDistanceMap.Add(distance, CullingAreas[i]);
		}

		// create a new list of floats and sort them
		var sortedDistanceList = new List<float>();
		foreach (KeyValuePair<float, CullingArea> pair in sortCullingAreaDistanceMap)	{
			sortedDistanceList.Add(pair.Key);
		}

		var sortedCullingArea = new List<CullingArea>();
		// An ascending sort puts the nearest area first; for squared distances 9, 4 and 16 the
		// result is the areas at 4, 9, then 16.
		sortedDistanceList.Sort();
		foreach(float d in sortedDistanceList) {
			CullingArea closestCullingArea = sortCullingAreaDistanceMap[d] as CullingArea;
			sortedCullingArea.Add(closestCullingArea);
		}

		CullingAreas = sortedCullingArea.ToArray();
    }

    /// CullginTrigger...OnDrawGizmosSelected: overridded monobehaviour OnDrawGizmosSelected method.
    public virtual void OnDrawGizmosSelected() {

    	if(CullingAreas != null && CullingAreas.Length > 0) {
	    	Gizmos.color = Color.cyan;
	 		for (int i = 0; i < CullingAreas.Length; ++i) {
	 			Gizmos.DrawLine(transform.position, CullingAreas[i].transform.position);
	 		}   		
    	}

    	// grab collider and get bounds
    	Collider collider = transform.GetComponent(typeof(Collider)) as Collider;
		// Extents are half sizes, so doubling them gives the full bounds box.
		Gizmos.DrawWireCube(collider.bounds.center, 
			new Vector3(collider.bounds.extents.x * 2,
				collider.bounds.extents.y * 2,
				collider.bounds.extents.z * 2));

		Gizmos.color = Color.blue;
		if(ExitDirection == GlobalTriggerDirection.RightToLeft) {
			Gizmos.DrawLine(transform.position, transform.position + Vector3.left * 3.0f);
		}
		else if(ExitDirection == GlobalTriggerDirection.LeftToRight) {
			Gizmos.DrawLine(transform.position, transform.position + Vector3.right * 3.0f);
		}
		else if(ExitDirection == GlobalTriggerDirection.BottomToTop) {
			// Bottom and top map to the world Z axis, so the arrow points forward for BottomToTop
			// and back for TopToBottom.
			Gizmos.DrawLine(transform.position, transform.position + Vector3.forward * 3.0f);
		}
		else if(ExitDirection == GlobalTriggerDirection.TopToBottom) {
			Gizmos.DrawLine(transform.position, transform.position + Vector3.back * 3.0f);
		}		
    }

    /// CullingTrigger...GetExitDirectionVector3: return vector3 direction depending on the direction property.
    public virtual Vector3 GetExitDirectionVector3() {

    	if(ExitDirection == GlobalTriggerDirection.RightToLeft) {
    		return new Vector3(-1, 0, 0);
    	}
    	else if(ExitDirection == GlobalTriggerDirection.LeftToRight) {
    		return new Vector3(1, 0 ,0);
    	}
    	else if(ExitDirection == GlobalTriggerDirection.BottomToTop) {
    		return new Vector3(0, 0,  1);
    	}
    	else if(ExitDirection == GlobalTriggerDirection.TopToBottom) {
    		return new Vector3(0 ,0 , -1);
    	}
    	// Any ExitDirection value without a branch has no direction.
    	return Vector3.zero;
    }

    /// CullginTrigger...OnTriggerExit: overrided monobehaviour OnTriggerExit method.
    public virtual void OnTriggerExit(Collider col) {

    	// Only Player-tagged colliders count, and the exit position is compared with the one
    	// stored by OnTriggerEnter.
    	if(col.CompareTag("Player")) {

	    	triggerDirection.SetExitPosition (col.transform.position);

	    	// Stays false for an ExitDirection without a branch, which hides every area.
	    	bool allowDetection = false;
	    	if(ExitDirection == GlobalTriggerDirection.RightToLeft) {
	    		allowDetection = triggerDirection.FromRightToLeft();
	    	}
	    	else if(ExitDirection == GlobalTriggerDirection.LeftToRight) {
	    		allowDetection = triggerDirection.FromLeftToRight();
	    	}
	    	else if(ExitDirection == GlobalTriggerDirection.BottomToTop) {
	    		allowDetection = triggerDirection.FromBottomToTop();
	    	}
	    	else if(ExitDirection == GlobalTriggerDirection.TopToBottom) {
	    		allowDetection = triggerDirection.FromTopToBottom();
	    	}

	 		// Example: with LeftToRight, entering at x 2 and leaving at x 5 shows all areas;
	 		// leaving at x 1, or at exactly x 2, hides them.
	 		for (int i = 0; i < CullingAreas.Length; ++i) {
	 			if(allowDetection) {
	 				CullingAreas[i].SetCullingAreaState (CullingAreaState.Show);
	 			}
	 			else {
	 				CullingAreas[i].SetCullingAreaState (CullingAreaState.Hide);
	 			}
	 		}
	 	}
    }

    /// CullingTrigger...OnTriggerEnter: overrided monobehaviour OnTriggerEnter method.
    public virtual void OnTriggerEnter(Collider col) {

    	if(col.CompareTag ("Player")) {
	    	// This also clears the stored exit position, so each crossing starts fresh.
	    	triggerDirection.SetEnterPosition(col.transform.position);
	 	}
    }
}

/// TriggerDirectionMapper: class used to return a boolean value for four different positions.
[Serializable]
public class TriggerDirectionMapper {
	
    /// <summary>
    /// Both positions start at the origin until set.
    /// </summary>
    private	Vector3 enterPosition;
    private	Vector3 exitPosition;

    public TriggerDirectionMapper() {
    	enterPosition = Vector3.zero;
    	exitPosition = Vector3.zero;
    }
    
    public virtual void SetEnterPosition(Vector3 enp) {
    	enterPosition = enp;
    	exitPosition = Vector3.zero;
    }

	public virtual bool FromRightToLeft() {
        // Comparisons are strict, so no movement along the axis counts as false for both
        // directions of that axis.
        return (exitPosition.x < enterPosition.x);
    }

    public virtual bool FromLeftToRight() {
        return (exitPosition.x > enterPosition.x);
    }

    /// <summary>
    /// The vertical pair compares world Z, not Y.
    /// </summary>
    public virtual bool FromBottomToTop() {
        return (exitPosition.z > enterPosition.z);
    }

    public virtual bool FromTopToBottom() {
        return (exitPosition.z < enterPosition.z);
    }

    public virtual void SetExitPosition(Vector3 exp) {
        exitPosition = exp;
    }

    /// <summary>
    /// Puts both positions back to their initial zero state.
    /// </summary>
    public virtual void Reset () {
        enterPosition = Vector3.zero;
        exitPosition = Vector3.zero;
    }
}
