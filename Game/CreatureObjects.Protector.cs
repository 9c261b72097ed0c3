using System;
using UnityEngine;

// What the start registers for the protector bot: in the Cyririx facility, to the right of the spawn point,
// the area it guards (a MonitorPlayerTrigger that tells it where the player is while he is inside, and the
// floor its hover ray keeps it above), a pair of caution lasers across the way in, and the bot patrolling the
// area. The facility has no gravity, so the bot's hover force (which holds it up against gravity) keeps it
// level; its warnings are clips of its own speech.
public static partial class CreatureObjects
{
	public const string ProtectorLevel = "Cyririx Facility";

	static void RegisterProtector()
	{
		foreach (string key in new[] { "UnauthorizedAccess", "PleaseEvacuateTheArea", "YouAreTrespassing", "CollisionMessage1" })
			StoryObjects.Clip("Audio/Dialogue/ProtectorBot/" + key, 2f);
		Scenes.AddTo(ProtectorLevel, BuildProtectorArea);
	}

	static void BuildProtectorArea()
	{
		GameObject area = Scenes.Make("ProtectorBotArea1", null, typeof(BoxCollider), typeof(MonitorPlayerTrigger));
		area.transform.position = NearSpawnXZ(ProtectorLevel, 14f, 0f);
		area.GetComponent<BoxCollider>().isTrigger = true;
		area.GetComponent<BoxCollider>().size = new Vector3(16f, 8f, 16f);
		area.SetActive(true);
		GameObject floor = Scenes.Make("ProtectorBotAreaFloor", null, typeof(BoxCollider));
		floor.transform.position = NearSpawnXZ(ProtectorLevel, 14f, 0f) + Vector3.down * 4.5f;
		floor.GetComponent<BoxCollider>().size = new Vector3(16f, 1f, 16f);
		floor.SetActive(true);

		// The beam runs across the way in, 9 units to the right of the spawn point.
		CautionLaser one = CautionLaser("CautionLaser1", NearSpawnXZ(ProtectorLevel, 9f, -4f));
		CautionLaser two = CautionLaser("CautionLaser2", NearSpawnXZ(ProtectorLevel, 9f, 4f));
		one.TargetCautionLaser = two.transform;
		two.TargetCautionLaser = one.transform;
		one.gameObject.SetActive(true);
		two.gameObject.SetActive(true);

		ProtectorBot bot = ProtectorBot("ProtectorBot1", NearSpawnXZ(ProtectorLevel, 18f, 5f), area.GetComponent<BoxCollider>(), new[] { one, two });
		LightningBolt bolt = bot.GetComponentInChildren<LightningBolt>();
		Watch.Add("ProtectorBot1", () =>
		{
			string s = !bot.IsTargetingPlayer() ? "patrolling its area" : (bool)Own(bot, "isCloseToPlayer") ? "close to the player" : "targeting the player";
			return s + (bolt.enabled ? ", firing its shock" : bot.ScanLight.enabled ? ", scanning" : "");
		});
		Watch.Add("Caution lasers", () => bot.IsAttacking() ? "tripped" : "clear");
		Watch.Add("Player's head and torso", HeadAndTorso);
	}

	// What a shock or a round leaves of the player's head and torso.
	static string HeadAndTorso()
	{
		PlayerAttributes body = GameObject.FindWithTag("Player").GetComponent<PlayerManager>().GetPlayerAttributes();
		return body.GetHeadHealth().ToString("f0") + ", " + body.GetTorsoHealth().ToString("f0");
	}

	// A hovering caution laser beacon; its beam runs to the beacon it targets.
	static CautionLaser CautionLaser(string name, Vector3 position)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(Activatable), typeof(CautionLaser));
		go.transform.position = position;
		CautionLaser laser = go.GetComponent<CautionLaser>();
		laser.InnerLaser = Child(go.transform, "InnerLaser", typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
		laser.OuterLaser = Child(go.transform, "OuterLaser", typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
		Wire(go);
		return laser;
	}

	// A protector bot: its torso with the scan plane, sparks and electrocoupler, its engine's thrust, the
	// lightning it shocks with (off until it fires); it hovers over the floor (Default layer) with the drag
	// it gets back on reactivating, and speaks as an interactive robot.
	public static ProtectorBot ProtectorBot(string name, Vector3 position, Collider area, CautionLaser[] lasers)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(BoxCollider), typeof(Health), typeof(PowerConsumer),
			typeof(GameDataSerializable), typeof(InteractiveRobot), typeof(ProtectorBot));
		go.transform.position = position;
		go.GetComponent<GameDataSerializable>().GUID = name.ToLowerInvariant();
		go.GetComponent<InteractiveRobot>().JSONKeyName = "ProtectorBot";
		Rigidbody rb = go.GetComponent<Rigidbody>();
		rb.drag = 1f;
		rb.angularDrag = 0.5f;
		Transform torso = Child(go.transform, "Torso");
		Child(torso, "Sparks", typeof(ParticleSystem));
		Child(torso, "electrocoupler1");
		Child(torso, "scanplane1", typeof(MeshRenderer));
		Child(go.transform, "Head", typeof(Light), typeof(RobotSpeechLight));
		Child(Child(go.transform, "Engine"), "Thrust", typeof(ParticleSystem));
		Child(go.transform, "LightningEmitter", typeof(LightningBolt)).GetComponent<LightningBolt>().enabled = false;
		ProtectorBot bot = go.GetComponent<ProtectorBot>();
		bot.ProtectorBotArea = area;
		bot.CautionLasers = lasers;
		bot.ScanPlane = torso.Find("scanplane1").GetComponent<MeshRenderer>();
		bot.RaycastLayer = 1 << LayerMask.NameToLayer("Default");
		Wire(go);
		go.SetActive(true);
		return bot;
	}
}
