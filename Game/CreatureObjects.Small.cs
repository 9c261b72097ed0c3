using System;
using UnityEngine;

// What the start registers for the small creatures of the bioreserve, 30 units off to the left of the spawn point:
// the bugs that wander, scan for foes, flee the stronger and, hungry, fight the weaker (each its Animate_ script
// with the NPC kind it adds: a spider that hunts (Normal), a smaller spider, a caterpillar and a snail (Weak));
// apart from them a big bug of the strongest kind (Strong); a beetle that buzzes along its route and home
// (LowPolyBeetle1); and a feeding spot (FoodSource) with its generator of horned beetles (CritterGenerator) that,
// hurt and so hungry, walk to it and feed (Critter) before they go home (a spot tagged CritterHome).
public static partial class CreatureObjects
{
	public const string SmallLevel = "Bioreserve1";

	static void RegisterSmall()
	{
		Resources.RegisterPrefab("HornedBeetle", BuildHornedBeetle);
		Scenes.AddTo(SmallLevel, BuildSmall);
	}

	static void BuildSmall()
	{
		Vector3 b = NearSpawnXZ(SmallLevel, -20f, 20f);
		GameObject caterpillar = Bug("Caterpillar1", b + new Vector3(2f, 0f, 0f), typeof(Animate_caterpillar1));
		caterpillar.GetComponent<Animate_caterpillar1>().RandomizeStartPosition = false;
		foreach (GameObject go in new[] { Bug("Spider1", b, typeof(Animate_spider1)), caterpillar,
			Bug("Snail1", b + new Vector3(-2f, 0f, 1f), typeof(Animate_snail1)), Bug("Spider2", b + new Vector3(0f, 0f, 4f), typeof(Animate_spider2)),
			Bug("Strong1", b + new Vector3(10f, 0f, 10f), typeof(Strong)) })
		{
			go.SetActive(true);
			GameObject bug = go;
			Watch.Add(go.name, () => DescribeBug(bug));
		}

		GameObject beetle = Scenes.Make("LowPolyBeetle1", null, typeof(LowPolyBeetle1));
		beetle.transform.position = b + new Vector3(-6f, 0f, 0f);
		Child(beetle.transform, "lowpolybeetle1", typeof(Animator));
		LowPolyBeetle1 route = beetle.GetComponent<LowPolyBeetle1>();
		route.LowPolyBeetlePositions = new[] { BeetleStep(LowPolyBeetleDirection.Up, 2f, false),
			BeetleStep(LowPolyBeetleDirection.Forward, 6f, false), BeetleStep(LowPolyBeetleDirection.Left, 4f, true) };
		Wire(beetle);
		beetle.SetActive(true);
		Animator wings = beetle.GetComponentInChildren<Animator>();
		Vector3 home = beetle.transform.position;
		Watch.Add("LowPolyBeetle1", () =>
		{
			Vector3 d = beetle.transform.position - home;
			return d.magnitude < 0.5f ? "at home" : string.Format("({0:0}, {1:0}, {2:0}) from home, {3}", d.x, d.y, d.z,
				wings.GetInteger("TransitionState") == 2 ? "flying" : "landed");
		});

		// The feeding spot, a home for the beetles beside it, and the generator filling its box with three of them.
		GameObject food = Scenes.Make("FoodSource1", null, typeof(FoodSource));
		food.tag = "FoodSource";
		food.transform.position = b + new Vector3(0f, -1f, -12f);
		food.SetActive(true);
		GameObject home2 = new GameObject("CritterHome1");
		home2.tag = "CritterHome";
		home2.transform.position = b + new Vector3(12f, -1f, -12f);
		GameObject gen = Scenes.Make("CritterGenerator1", null, typeof(BoxCollider), typeof(CritterGenerator));
		gen.transform.position = b + new Vector3(12f, -0.5f, -12f);
		gen.GetComponent<BoxCollider>().isTrigger = true;
		gen.GetComponent<BoxCollider>().size = new Vector3(4f, 0.1f, 4f);
		gen.GetComponent<CritterGenerator>().CritterPrefab = ((GameObject)Resources.Load("HornedBeetle", typeof(GameObject))).transform;
		gen.GetComponent<CritterGenerator>().NumberOfCritters = 3;
		gen.SetActive(true);
		Watch.Add("Horned beetles", () => DescribeFeeding(food.transform));
	}

	static LowPolyBeetlePosition BeetleStep(LowPolyBeetleDirection direction, float distance, bool grounded)
	{
		return new LowPolyBeetlePosition { direction = direction, distance = distance, grounded = grounded };
	}

	// A bug (inactive, to be woken): a small body on the ground the player may pick up, its health and its clips.
	static GameObject Bug(string name, Vector3 at, Type script)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(Animation), typeof(GameDataSerializable),
			typeof(Health), script);
		go.transform.position = at + Vector3.down * 0.8f;
		go.layer = LayerMask.NameToLayer("Clues");
		go.GetComponent<BoxCollider>().size = new Vector3(0.4f, 0.2f, 0.4f);
		go.GetComponent<Rigidbody>().mass = 0.1f;
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		Wire(go);
		return go;
	}

	// What a bug does (the clip it plays), its health and energy, and whether it is scared.
	static string DescribeBug(GameObject go)
	{
		NPC npc = go ? go.GetComponent<NPC>() : null;
		if (!npc)
			return go ? "" : "gone";
		string clip = "";
		foreach (AnimationState s in go.GetComponent<Animation>())
			if (s.enabled)
				clip += (clip == "" ? "" : "+") + s.name;
		return (clip == "" ? "still" : clip) + ", health " + npc.GetHealth().ToString("f0") + ", energy " + npc.GetEnergyLevel().ToString("f0") +
			(npc.IsDead() ? ", dead" : npc.IsAttacking() ? ", attacking" : npc.IsScared() ? ", scared" : "");
	}

	// A horned beetle: a small critter that walks to the nearest food when hungry (hurt below 88) and home when fed.
	static GameObject BuildHornedBeetle()
	{
		GameObject go = Scenes.Make("HornedBeetle", null, typeof(Rigidbody), typeof(BoxCollider), typeof(Animator), typeof(GameDataSerializable),
			typeof(Health), typeof(Critter));
		go.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.3f, 0.5f);
		go.GetComponent<GameDataSerializable>().GUID = "hornedbeetle";
		go.GetComponent<Health>().Amount = 80f;
		Child(go.transform, "LowestPoint").localPosition = Vector3.down * 0.15f;
		Wire(go);
		go.SetActive(true);
		return go;
	}

	// The horned beetles: how many feed at the food (idle beside it), are on their way to it, or go home.
	static string DescribeFeeding(Transform food)
	{
		int feeding = 0, going = 0, home = 0;
		foreach (Critter c in UnityEngine.Object.FindObjectsOfType<Critter>())
			if ((Transform)Own(c, "currentTarget") != food)
				home++;
			else if (Own(c, "currentTransitionState").ToString() == "Idle" && Vector3.Distance(c.transform.position, food.position) < 3f)
				feeding++;
			else
				going++;
		return feeding + " feeding, " + going + " on their way to the food, " + home + " going home";
	}
}
