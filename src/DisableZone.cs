/*
 * Permanently turns off a monitor object once it ends up inside this zone's collider. After
 * anything enters the trigger, Update checks about every half second whether the monitor's
 * position lies within the bounds. When it does, a "<GUID>_disabled" key is saved and the monitor
 * is culled and deactivated. On load, Awake reads that key so that Start disables the monitor
 * immediately.
 */
using System;
using UnityEngine;

[Serializable]
public class DisableZone : MonoBehaviour
{
	public Transform MonitorTransform;
	Collider _collider;
	Transform _transform;
	GameDataSerializable monitorGDS;
	GameDataManager gameDataManager;
	Cullee monitorCullee;
	bool triggered;
	bool doMonitor = true;
	float counter;

	public virtual void Awake()
	{
		_transform = transform;
		gameDataManager = GameDataManager.GetInstance();
		_collider = (Collider) _transform.GetComponent(typeof(Collider));
		monitorGDS = (GameDataSerializable) MonitorTransform.GetComponent(typeof(GameDataSerializable));
		monitorCullee = (Cullee) MonitorTransform.GetComponent(typeof(Cullee));
		doMonitor = !gameDataManager.HasData(monitorGDS.GUID + "_disabled");
	}

	public virtual void Start()
	{
		if (!doMonitor)
		{
			monitorCullee.Disable();
			MonitorTransform.gameObject.SetActive(false);
		}
		// The Ignore Raycast layer keeps the zone out of default raycasts.
		_transform.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
	}

	public virtual void HandleMonitorTransform()
	{
		if (_collider.bounds.Contains(MonitorTransform.position))
		{
			gameDataManager.SetData(monitorGDS.GUID + "_disabled", true);
			monitorCullee.Disable();
			MonitorTransform.gameObject.SetActive(false);
			doMonitor = false;
		}
	}

	/// <summary>
	/// Any collider entering starts the checks, and this flag is never cleared.
	/// </summary>
	public virtual void OnTriggerEnter()
	{
		triggered = true;
	}

    public virtual void Update()
    {
        if (triggered && doMonitor)
        {
            if (counter > 0.5f)
            {
                counter = 0;
                if (_collider.bounds.Contains(MonitorTransform.position))
                    HandleMonitorTransform();
            }
            counter += Time.deltaTime;
        }
    }

	public virtual void Main()
	{ }
}
