/*
 * Passes damage zone enter and exit events to the Health component, ignoring any transform other
 * than the one Health reports.
 */
using UnityEngine;


[System.Serializable]
public class HealthDamageZoneListener : DamageZoneListener {
 public Health health;


 public virtual void EnterDamageZone ( Transform t, HealthDamageType dt  )  {
 if( t == health.GetTransform() )
 health.SetInTriggerDamageZone(true, dt);
 }


 public virtual void ExitDamageZone ( Transform t  )  {
 if(t == health.GetTransform())
 health.SetInTriggerDamageZone(false, HealthDamageType.None);
 }
}
