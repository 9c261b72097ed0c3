/*
 * Holds a public VR_QBGame reference and caches its own Transform once at Start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using UnityEngine.SceneManagement;
[Serializable]
public class VR_LineOfScrimmage : MonoBehaviour  
{ 
  	public VR_QBGame VRGame; 
    Transform _transform;
    public void Start()
    {
       _transform = transform;
    }
}
