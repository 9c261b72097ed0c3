using System;
using UnityEngine;
using UnityEngine.AI;

// What the start registers for the laboratory's small machines and Edna: the old floor cleaner hovering about
// to the player's left, spinning its brush and raising dirt under its spotlight (on, as it is saved; Interact
// turns it off and on); a small bot rolling about the navigation mesh ahead on the left, humming as it goes
// (SimpleBotOnNavMesh); and Edna's body lying 4 units to the player's right, behind him: she breathes, and
// touched (Interact) she speaks her last lines and dies, her limbs going limp (HumanController, a
// HumanControllerLimb on each limb).
public static partial class CreatureObjects
{
	public const string LabLevel = "Lab1";

	static void RegisterLab()
	{
		Scenes.AddTo(LabLevel, BuildCleaner);
		Scenes.AddTo(LabLevel, BuildSmallBot);
		Scenes.AddTo(LabLevel, BuildEdnaBody);
	}

	static void BuildCleaner()
	{
		GameObject go = Scenes.Make("OldLabFloorCleaner1", null, typeof(Rigidbody), typeof(BoxCollider), typeof(GameDataSerializable),
			typeof(Activatable), typeof(Animate_oldlabfloorcleaner1));
		go.transform.position = NearSpawnXZ(LabLevel, -12f, 4f);
		go.transform.rotation = Quaternion.LookRotation(Vector3.left);
		go.GetComponent<BoxCollider>().size = new Vector3(1f, 0.4f, 1f);
		go.GetComponent<Rigidbody>().drag = 2f;
		go.GetComponent<GameDataSerializable>().GUID = "lab1-old-floor-cleaner-1";
		Animate_oldlabfloorcleaner1 cleaner = go.GetComponent<Animate_oldlabfloorcleaner1>();
		cleaner.RaycastLayer = LayerMask.GetMask("Default", "TerrainLayer");
		Child(go.transform, "CleanerSpinner");
		Child(go.transform, "Spotlight", typeof(Light));
		Child(go.transform, "ParticleDirt", typeof(ParticleSystem));
		Scenes.Wake(Wire(go));
		Light spot = go.GetComponentInChildren<Light>();
		ParticleSystem dirt = go.GetComponentInChildren<ParticleSystem>();
		Watch.Add("OldLabFloorCleaner1", () => (spot.enabled ? "on" : "off") + (dirt.enableEmission ? ", raising dirt" : "") + ", " +
			Mathf.RoundToInt(Vector3.Distance(go.transform.position, NearSpawnXZ(LabLevel, -12f, 4f)) / 5f) * 5 + " units from where it started");
	}

	// A small bot on the mesh, going from place to place: one of its three destinations or its home, the next
	// once it has come to rest at one.
	static void BuildSmallBot()
	{
		GameObject go = Scenes.Make("SmallBot1", null, typeof(Rigidbody), typeof(NavMeshAgent), typeof(SimpleBotOnNavMesh));
		go.transform.position = NearSpawnXZ(LabLevel, -20f, 30f);
		go.GetComponent<Rigidbody>().isKinematic = true;
		SimpleBotOnNavMesh bot = go.GetComponent<SimpleBotOnNavMesh>();
		bot.DestinationResetInSecs = 0f;
		bot.NavDestinations = new Transform[3];
		for (int i = 0; i < 3; i++)
		{
			bot.NavDestinations[i] = new GameObject("SmallBot1Destination" + (i + 1)).transform;
			bot.NavDestinations[i].position = NearSpawnXZ(LabLevel, -20f + 8f * (i - 1), 30f + 6f * i);
		}
		Scenes.Wake(Wire(go));
		NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
		Watch.Add("SmallBot1", () =>
		{
			string to = "its home";
			for (int i = 0; i < 3; i++)
				if (Vector3.Distance(agent.destination, bot.NavDestinations[i].position) < 1.5f)
					to = "destination " + (i + 1);
			return (agent.hasPath ? "heading for " + to : "still") + (((AudioSource)Own(bot, "botAudio")).isPlaying ? ", humming" : "");
		});
	}

	// Edna's body under her rig (the Animator two levels up), sitting against the wall: her chest, an arm down to
	// the hand, and her mouth; each limb a kinematic body with its collider, below the player's eyes, until she dies.
	static void BuildEdnaBody()
	{
		GameObject rig = Scenes.Make("Edna", null, typeof(Animator));
		rig.transform.position = LevelScenes.NearSpawn(LabLevel, 110f, 4f);
		GameObject body = Scenes.Make("EdnaBody", Child(rig.transform, "Armature"), typeof(BoxCollider), typeof(Activatable), typeof(HumanController));
		body.GetComponent<BoxCollider>().size = new Vector3(1f, 3f, 1f);
		Transform t = body.transform;
		foreach (string bone in new[] { "spine", "chest", "clavicle_R", "upper_arm_R", "forearm_R", "hand_R", "f_ring_01_R" })
		{
			t = Child(t, bone, typeof(Rigidbody), typeof(BoxCollider));
			t.localPosition = Vector3.down * (t.parent == body.transform ? 0.5f : 0.1f);
			t.GetComponent<BoxCollider>().size = Vector3.one * 0.05f;
		}
		HumanController edna = body.GetComponent<HumanController>();
		edna.MouthTransform = Child(body.transform, "Mouth");
		edna.OnInteractPDK = "touched_edna";
		edna.OnDeathPDK = "edna_died";
		Wire(rig);
		// Her last words run as long as their three subtitles.
		edna.CharacterMessage.length = 19f;
		Scenes.Wake(rig);
		Rigidbody hand = body.GetComponentsInChildren<Rigidbody>()[6];
		Watch.Add("Edna's body", () => ((bool)Own(edna, "isDead") ? "dead" : (bool)Own(edna, "isWaitingForDeath") ? "speaking" : "breathing") +
			(hand.isKinematic ? "" : ", limp") + (rig.GetComponent<Animator>().enabled ? "" : ", her rig stilled"));
	}
}
