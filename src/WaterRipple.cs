/*
 * Shows expanding, fading ripples where objects touch this water while the player is nearby. Awake
 * builds a pool of RippleCount inactive ripples, plus one dedicated ripple for each transform in
 * MinimizedRipples. OnCollisionStay picks an inactive ripple and starts DrawRipple on it.
 * DrawRipple grows and fades the ripple, then deactivates it, which returns it to the pool.
 * CheckDoShowRipples updates showRipples once a second from the player's distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class WaterRipple : MonoBehaviour
{
	public int RippleCount = 8;
	public Transform RipplePrefab;
	private Transform _transform;	
	private List<Transform> ripples = new List<Transform> ();
	/// <summary>
	/// Gives each listed transform its own ripple, so those objects never draw from the shared pool
	/// and show at most one ripple at a time.
	/// </summary>
	private Dictionary<Transform, Transform> minimizedRipples = new Dictionary<Transform, Transform> ();
	public Transform[] MinimizedRipples;
	private Vector3 originalScale;
	private Transform _player;
	private bool showRipples;
	/// <summary>
	/// Serves as the starting scale factor, the base of the growth step, the alpha step and the
	/// alpha cutoff.
	/// </summary>
	float mod = 0.025f;

	public virtual void Awake(){
		_transform = transform;
		originalScale = _transform.localScale;
		_player = GameObject.FindGameObjectWithTag ("Player").transform;
		for (int i = 0; i < RippleCount; i++) {
			ripples.Add(GetRipplePrefab());
		}
		// MinimizedRipples must not be null here, and Dictionary.Add throws if it contains the
		// same transform twice.
		for (int i = 0; i < MinimizedRipples.Length; i++) {
			minimizedRipples.Add(MinimizedRipples[i], GetRipplePrefab());
		}
	}

	public virtual Transform GetRipplePrefab ()
	{
		Transform rippleTransform = (Transform)Instantiate(RipplePrefab, _transform.position, _transform.rotation);
		rippleTransform.parent = _transform;
		rippleTransform.gameObject.SetActive(false);
		return rippleTransform;
	}

	public virtual void Start(){
		StartCoroutine (CheckDoShowRipples ());
	}

	public virtual void OnDrawGizmosSelected ()
	{
		if (_player != null && showRipples) {
			Gizmos.color = Color.green;
			Gizmos.DrawLine (_transform.position, _player.position);
		}
	}

	public virtual IEnumerator CheckDoShowRipples(){
		float _distance;
		while (true){
			if (enabled){
				// Compares the squared distance with 50, so ripples show within about 7.07 units
				// of the player.
				_distance = (_transform.position - _player.position).sqrMagnitude;
				if (_distance > 50)
					showRipples = false; else showRipples = true;
			}
			yield return new WaitForSeconds (1);
		}
	}

	public virtual void OnCollisionStay(Collision collision){
		if (showRipples) {
			Transform rippleTransform = null;
			Transform collided = collision.transform;
			// Only the first contact point places the ripple.
			ContactPoint contactPoint = collision.contacts[0];
			if (MinimizedRipples != null && System.Array.IndexOf(MinimizedRipples, collided) != -1) {
				Debug.DrawRay(contactPoint.point, contactPoint.normal, Color.grey);
				rippleTransform = (Transform)minimizedRipples[collided];
				if (!rippleTransform.gameObject.activeInHierarchy){
					rippleTransform.position = contactPoint.point;
					StartCoroutine(DrawRipple(rippleTransform));
				}
			} else {
				Debug.DrawRay(contactPoint.point, contactPoint.normal, Color.white);
				// If every pooled ripple is active, this contact produces no ripple.
				foreach (Transform rip in ripples) {
					if (!rip.gameObject.activeInHierarchy){
						rip.position = contactPoint.point;
						StartCoroutine(DrawRipple(rip));
						break;
					}
				}
			}
		}
	}
	
	public virtual IEnumerator DrawRipple (Transform rip)
	{
		Renderer _renderer = (Renderer)rip.GetComponent(typeof(Renderer));	
		Color c = _renderer.material.color;
		c.a = 1f;
		_renderer.material.color = c;
		// Starts at 2.5% of this water object's own local scale.
		rip.localScale = originalScale * mod;
		rip.gameObject.SetActive(true);
		// Alpha drops by 0.025 per fixed step starting from 1, so the loop ends after about 39 to
		// 40 steps, roughly 0.8 s at a 0.02 s fixed step. Scale grows 0.00375 per axis per step
		// and is capped at 1. While this component is disabled the ripple stays frozen and
		// visible.
		while (_renderer.material.color.a > mod) {
			if (enabled){
				rip.localScale = new Vector3(Mathf.Clamp(rip.localScale.x + (mod * 0.15f), 0, 1), 
					Mathf.Clamp(rip.localScale.y + (mod * 0.15f), 0, 1),
					Mathf.Clamp(rip.localScale.z + (mod * 0.15f), 0, 1));
				_renderer.material.color = new Color(_renderer.material.color.r, _renderer.material.color.g,
					_renderer.material.color.b, Mathf.Clamp(_renderer.material.color.a - mod, 0, 1));
			}
			yield return new WaitForFixedUpdate();
		}
		rip.gameObject.SetActive (false);
	}
}
