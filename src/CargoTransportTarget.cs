/*
 * Marks a stop for a cargo transport. When NextStop has been armed, for example by
 * CargoTransportActivator, and a collider named "CargoTransport" enters its trigger, it stops the
 * vehicle. GetTransportVehicleTarget returns its position.
 */
using System;
using UnityScript.Lang;
using UnityEngine;

[Serializable]
public class CargoTransportTarget : MonoBehaviour
{
    private UnityEngine.Transform _transform;

    public CargoTransport TransportVehicle;

    public bool NextStop;

    public virtual void Awake()
    {
        _transform = gameObject.transform;
    }

    public virtual void Start()
    {
        RaycastHit hit = default(RaycastHit);
        Physics.Raycast(_transform.position + Vector3.down * 0.8f, Vector3.down, out hit, 15f);
    }

    public virtual Vector3 GetTransportVehicleTarget()
    {
        return _transform.position;
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (NextStop && col.name == "CargoTransport")
        {
            TransportVehicle.StopTransport();
            // Disarming lets the vehicle pass through this trigger again until something sets
            // NextStop.
            NextStop = false;
        }
    }

    public virtual void Main()
    {
    }
}
