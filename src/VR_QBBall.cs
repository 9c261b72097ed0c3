/*
 * Tracks a thrown ball from release until its first contact, then schedules the round reset.
 * Released arms the ball and stops it colliding with the player wall. The first collision after
 * that disarms it, and what was hit decides the outcome. The field gives a short 1.5 s wait. A
 * listed receiver or defender takes the ball as a child, freezes its physics and reports a catch
 * or interception, followed by a 3.5 s wait. Reset, run as a coroutine, returns the ball to the
 * spawn pose captured in Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;

[Serializable]
public class VR_QBBall : MonoBehaviour
{
  	public Transform Field;
  	public VR_OL[] OL;
    public VR_WR[] WR;
    public VR_DB[] DB;
  	public VR_QBGame QBGame;
  	public Transform BallSpawn;
  	public Collider PlayerWall;

  	Transform _transform;
  	Rigidbody _rigidbody;
    Collider _collider;

  	Vector3 startPosition; 

    Quaternion startRotation;

    bool resetting = false; 

    bool loggedAttempt = false;

  	bool isActive = false;

  	public void Start()
    { 
    _transform = transform;
    _rigidbody = (Rigidbody)_transform.GetComponent(typeof(Rigidbody));
    _collider = (Collider)_transform.GetComponent(typeof(Collider));
   
    // The spawn pose is read only once, so moving BallSpawn afterwards does not change where Reset
    // puts the ball.
    startPosition = BallSpawn.position; 

    startRotation = BallSpawn.rotation;
    }
   	public void OnCollisionEnter(Collision col)
	{  
		// Only the first contact after Released counts; clearing the flag here stops later bounces
		// from scoring again.
		if (isActive){
			isActive = false;
      Transform thisTransform = col.gameObject.transform;
      if (thisTransform == Field){
        StartCoroutine(QBGame.WaitToReset(1.5f));
      } else {
      		int w = 0;
        	int numWRs = WR.Length; 
        	for (; w < numWRs; w++){ 
        		if (WR[w].transform == thisTransform){ 
        			_transform.parent = WR[w].transform; 
          			_rigidbody.isKinematic = true; 
          			QBGame.ScoreCatch(); 
          		}
        	}
      		int d = 0; 
        	int numDBs = DB.Length; 
        	for (; d < numDBs; d++){ 
        		if (DB[d].transform == thisTransform){ 
        			_transform.parent = DB[d].transform; 
          			_rigidbody.isKinematic = true; 
          			DB[d].Intercept(Vector3.forward); 
          			QBGame.ScoreInterception(); 
          		}
        	}
        // This runs after both loops even when the hit object is in neither array, so any
        // non-field contact ends the play with the longer wait.
        StartCoroutine(QBGame.WaitToReset(3.5f));
      }
		}
	}
  public void Released()
  {
  	isActive = true; 
  	Physics.IgnoreCollision(_collider,PlayerWall);
  }  
  public IEnumerator Reset()
  { 
  	_transform.gameObject.SetActive(false); 
  	_transform.parent = null;
  	_transform.localScale = new Vector3(1,1,1);
    _transform.position = startPosition;
    _transform.rotation = startRotation;  
    // The ball stays inactive for one frame at the spawn pose before it reappears and its physics
    // is switched back on.
    yield return null; 
    _transform.gameObject.SetActive(true); 
    _rigidbody.isKinematic = false; 
    _rigidbody.velocity = Vector3.zero;
    _rigidbody.angularVelocity = Vector3.zero; 
    loggedAttempt = false;
  } 
}
