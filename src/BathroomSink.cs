/*
 * Records, once, that the player looked at this object. Every two seconds Update checks whether
 * the player camera is close and facing it. The result is stored under the player data key
 * noticed_bathroom_sink, which Start reads back so later loads skip the checks.
 */
using System;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class BathroomSink : MonoBehaviour
{
	private Transform _transform;
	private Rigidbody _rigidbody;
	private PlayerManager playerManager;
	private Transform playerCamera;
	private GameDataManager gameDataManager;
	private bool noticed;
	private float counter;
	
	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
	}
	
	public virtual void Start()
	{
		Transform playerTransform = GameObject.FindWithTag("Player").transform;
		playerManager = (PlayerManager) playerTransform.GetComponent(typeof(PlayerManager));
		playerCamera = (Transform) playerTransform.Find("Neck/PlayerCamera").GetComponent(typeof(Transform));
		noticed = gameDataManager.GetPlayerData("noticed_bathroom_sink", false) == true;
	}	
	
	public virtual float Dot(Vector3 forward, Vector3 direction)
	{
		// Plain dot product; with two unit vectors it is the cosine of the angle between them.
		return (forward.x*direction.x+forward.y*direction.y+forward.z*direction.z);
	}
	
	public virtual void Update()
	{
		if (enabled)
		{
			if (!noticed)
			{
				if (counter > 2)
				{
					counter = 0;
					
					WatchPlayerDirection();
				}
				counter += Time.deltaTime;
			}
		}
	}
	
	public virtual void WatchPlayerDirection()
	{
		Vector3 direction = _transform.position - playerCamera.position;
		float sqrDist = direction.sqrMagnitude;
		float dot;

		// A squared distance below 10 means the object is within about 3.16 units of the camera.
		if (sqrDist < 10)
		{
			Vector3 normalizedDirection = direction.normalized;
			dot = Dot(normalizedDirection, playerCamera.forward);
			
			// A cosine of 0.925 is roughly 22 degrees between the view direction and the direction
			// to the object.
			if (dot > 0.925f)
			{
				// only set once
				if (!gameDataManager.HasPlayerDataKey("noticed_bathroom_sink"))
				{
					noticed = true;
					gameDataManager.SetPlayerData("noticed_bathroom_sink", noticed);
				}
			}
		}
	}
}
