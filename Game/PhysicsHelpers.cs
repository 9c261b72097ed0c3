using System;
using UnityEngine;

// What the start registers for the movement and physics helpers.
public static class PhysicsHelpers
{
	public static void Register()
	{
		Scenes.AddTo(PlayerPrefab.Level, BuildStep);
	}

	static void BuildStep()
	{
		GameObject step = WorldObjects.Make("ClimbStep1", null, LevelScenes.NearSpawn(PlayerPrefab.Level, 75f, 6f) + new Vector3(0f, -0.8f, 0f), typeof(MeshFilter), typeof(MeshRenderer), typeof(ClimbStepHelper));
		WorldObjects.Box(step, new Vector3(2f, 0.4f, 2f));
		step.tag = "Climb";
		Scenes.Wake(Scenes.Wire(step));
		GameObject zone = WorldObjects.Make("ClimbTrigger1", null, step.transform.position + new Vector3(0f, 1f, 0f), typeof(ClimbTrigger), typeof(InventoryHeldExamineTrigger));
		WorldObjects.Box(zone, new Vector3(5f, 2.4f, 5f)).isTrigger = true;
		Scenes.Wake(Scenes.Wire(zone));
		Watch.Add("DBG", () => { PlayerManager pm = WorldObjects.PlayerPart<PlayerManager>(); return pm.GetPhysicsFPSWalker().GetPlayerDirection().IsSteppingOverObstacle() + " " + zone.GetComponent<Collider>().bounds.Contains(pm.transform.position) + " " + (pm.HasExamineObject() && pm.GetExamineObject().IsItemEquipped()) + " " + pm.miningDeviceCollider.enabled + pm.fireExtinguisherCollider.enabled + pm.defibrillatorCollider.enabled + " " + Time.frameCount + " " + CreatureObjects.Own(zone.GetComponent<InventoryHeldExamineTrigger>(), "hadExamineObject") + " " + CreatureObjects.Own(zone.GetComponent<InventoryHeldExamineTrigger>(), "counter")+ " " + CreatureObjects.Own(zone.GetComponent<InventoryHeldExamineTrigger>(), "maxCounter") + " " + Time.time; });
		Watch.Add("Climb step", () => step.GetComponent<Renderer>().enabled ? "shown" : "hidden");
		Watch.Add("Hammer collider", () => { PlayerManager pm = WorldObjects.PlayerPart<PlayerManager>(); return pm.hammerCollider.enabled ? "on" : "off"; });
	}
}
