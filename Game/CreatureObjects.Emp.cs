using System;
using UnityEngine;

// What the start registers for the EMP bomb.
public static partial class CreatureObjects
{
	static void RegisterEmp()
	{
		Scenes.AddTo("Lab1", BuildEmp);
	}

	// The lab: an EMP bomb lies behind the player, and a second security bot stands farther back, facing
	// away. Picked up, armed (it ticks, its shield pulses) and let go, the bomb goes off once its pulse finds
	// a robot or critter within its reach: each is stunned for 10 s, and the player is shaken (and, close
	// by, hurt). The bomb finds a robot's Health through the robot's Cullee.
	static void BuildEmp()
	{
		GameObject bot = SecurityBot("SecurityBot2", NearSpawnXZ("Lab1", 0f, -8f)).gameObject;
		bot.AddComponent<Cullee>();
		Health health = bot.GetComponent<Health>();
		EMPBombTrigger bomb = EmpBomb("EMPBomb1", NearSpawnXZ("Lab1", 0f, -1.5f));
		string guid = bomb.GetComponent<GameDataSerializable>().GUID;
		Watch.Add("EMPBomb1", () =>
		{
			bool spent = GameDataManager.GetInstance().GetData(guid + "_did_explode", false);
			bool shaken = spent && GameObject.FindWithTag("Player").GetComponent<PlayerManager>().GetHeadbob().IsShaking();
			return (spent ? "gone off" : bomb.IsActivated() ? "armed" : "safe") + "; SecurityBot2 " + (health.IsStunned() ? "stunned" : "working")
				+ (shaken ? "; the player shaken" : "");
		});
	}

	// An EMP bomb: the trigger the player arms on the body he picks up, the bomb itself on its EMPTrigger
	// child, and the force shield (its light, its pulsing Shield) that swells when it goes off. It weighs
	// 10: the player's drop tosses it off at 5.6 units a second; it lies on a stand.
	public static EMPBombTrigger EmpBomb(string name, Vector3 position)
	{
		GameObject go = Throwable(name, position, typeof(ParticleSystem), typeof(EMPBombTrigger));
		Child(go.transform, "EMPTrigger", typeof(EMPBomb));
		Transform shield = Child(go.transform, "ForceShield", typeof(Light));
		shield.GetComponent<Light>().enabled = false;
		Child(shield, "Shield");
		Wire(go);
		go.SetActive(true);
		LevelScenes.Stand(go);
		return go.GetComponent<EMPBombTrigger>();
	}
}
