/*
 * Flies a bird at a fixed height above the terrain between random points. Start reads the terrain
 * size, lifts the bird to the terrain's height plus AltitudeTerrainAdjustment and picks the first
 * target and speed. Update steers and moves the bird each frame and, on arrival near a target,
 * starts a roll with Tilt and picks a new target and speed.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LowPolyBird1 : MonoBehaviour
{
	public float MinSpeed;

	private float MaxSpeed;

	public float AltitudeTerrainAdjustment;

	private Transform _transform;

	private Animator _animator;

	private Transform player;

	private PlayerHelmet playerHelmet;

	private Terrain terrain;

	private Vector3 terrainSize;

	private bool isTilting;

	private float counter;

	private Vector3 target;

	private float currentSpeed;

	public LowPolyBird1()
	{
		MinSpeed = 8f;
		MaxSpeed = 26f;
		AltitudeTerrainAdjustment = 4f;
		currentSpeed = 8f;
	}

	public virtual void Awake()
	{
		_transform = transform;
		_animator = (Animator)_transform.GetComponent(typeof(Animator));
	}

	public virtual IEnumerator Start()
	{
		terrain = (Terrain)GameObject.Find("Terrain").GetComponent(typeof(Terrain));
		terrainSize = terrain.terrainData.size;
		// Terrain height plus the adjustment; GetNextTargetPoint uses the same height, so flight
		// stays level.
		float num = (terrainSize.y + AltitudeTerrainAdjustment);
		Vector3 localPosition = _transform.position;
		localPosition.y = num;
		_transform.position = localPosition;
		player = (Transform)GameObject.FindWithTag("Player").GetComponent(typeof(Transform));
		playerHelmet = (PlayerHelmet)player.Find("Neck/PlayerCamera").Find("PlayerHelmet").GetComponent(typeof(PlayerHelmet));
		target = GetNextTargetPoint();
		currentSpeed = UnityEngine.Random.Range(MinSpeed, MaxSpeed);
		// The animator is held off for half a second after Start.
		_animator.enabled = false;
		yield return new WaitForSeconds(0.5f);
		_animator.enabled = true;
	}

	/// <summary>
	/// Rolls one degree per frame for 2.3 seconds, holds for one second, rolls back the same way,
	/// then restores the saved z angle, since the two phases can run different frame counts.
	/// </summary>
	public virtual IEnumerator Tilt()
	{
		isTilting = true;
		float zRot = _transform.localEulerAngles.z;
		_animator.speed = 0.1f;
		float counter = default(float);
		while (counter < 2.3f)
		{
			_transform.Rotate(new Vector3(0, 0, -1f));
			counter += Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(1f);
		counter = 0f;
		while (counter < 2.3f)
		{
			_transform.Rotate(new Vector3(0, 0, 1f));
			counter += Time.deltaTime;
			yield return null;
		}
		_animator.speed = 1f;
		Vector3 localEulerAngles = _transform.localEulerAngles;
		localEulerAngles.z = zRot;
		_transform.localEulerAngles = localEulerAngles;
		isTilting = false;
	}

	public virtual void Update()
	{
		if (enabled)
		{
			Vector3 vector = target - _transform.position;
			vector.y = 0f;
			Quaternion quaternion = Quaternion.LookRotation(vector);
			// The low factor of 0.65 makes the bird turn in wide arcs.
			_transform.rotation = Quaternion.Slerp(_transform.rotation, quaternion, Time.deltaTime * 0.65f);
			_transform.Translate(Vector3.forward * Time.deltaTime * currentSpeed);
			// The target check runs only once per 3.5 seconds.
			if (!(counter < 3.5f))
			{
				counter = 0f;
				// 500 squared units is about 22.4 units of distance.
				if ((target - _transform.position).sqrMagnitude <= 500f)
				{
					StartCoroutine(Tilt());
					target = GetNextTargetPoint();
					currentSpeed = UnityEngine.Random.Range(MinSpeed, MaxSpeed);
				}
			}
			counter += Time.deltaTime;
		}
	}

	public virtual Vector3 GetNextTargetPoint()
	{
		// x and z are random within 0 to the terrain's width and length.
		return new Vector3(UnityEngine.Random.Range(0, terrainSize.x), (terrainSize.y + AltitudeTerrainAdjustment), UnityEngine.Random.Range(0, terrainSize.z));
	}

	public virtual void Main()
	{
	}
}
