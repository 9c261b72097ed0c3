using System;
using UnityEngine;

// What the start registers for the other creatures of the caves and the canyon: in the small cave a bat circling
// under the roof ahead on the left and landing on its two perches in turn (FlyingCritter), and an
// alien slug off behind him on his left, pushed off as it wakes, that hurts him on contact and rears up when hurt
// (AlienSlug); in the canyon, 25 units to the right, the giant boss fly that stomps forward spewing its toxin
// (CombatParticleSystem: it infects and hurts him) once the player comes within 20 units of it (AlienBossFly; its stomps and footsteps, AlienBossFlyInner, and the rest
// of its attack come from its animation's events).
public static partial class CreatureObjects
{
	public const string SlugLevel = "CaveSmall";

	public const string BossFlyLevel = "Canyon";

	static void RegisterAliens()
	{
		Scenes.AddTo(NestLevel, BuildBat);
		Scenes.AddTo(SlugLevel, BuildSlug);
		Scenes.AddTo(BossFlyLevel, BuildBossFly);
	}

	static void BuildBat()
	{
		GameObject go = Scenes.Make("Bat1", null, typeof(Rigidbody), typeof(Animator), typeof(GameDataSerializable), typeof(FlyingCritter));
		go.transform.position = NearSpawnXZ(NestLevel, -30f, 40f) + Vector3.up * 10f;
		go.GetComponent<Rigidbody>().isKinematic = true;
		go.GetComponent<GameDataSerializable>().GUID = "cavesmall-bat-1";
		FlyingCritter bat = go.GetComponent<FlyingCritter>();
		bat.RotationPoint = SkyPoint("BatRotationPoint", NestLevel, -30f, 10f, 30f);
		bat.LandingSpots = new LandingSpot[2];
		for (int i = 0; i < 2; i++)
			bat.LandingSpots[i] = new LandingSpot { landing = SkyPoint("BatPerch" + (i + 1), NestLevel, -40f + 20f * i, 6f, 20f),
				takeOff = SkyPoint("BatTakeOff" + (i + 1), NestLevel, -40f + 20f * i, 9f, 26f) };
		Scenes.Wake(Wire(go));
		GameDataManager data = null;
		Watch.Add("Bat1", () =>
		{
			data = data ?? GameDataManager.GetInstance();
			int state = data.GetData("cavesmall-bat-1_state", 0), spot = data.GetData("cavesmall-bat-1_landing_spot_state", -1);
			int at = data.GetData("cavesmall-bat-1_landing", -1);
			return state == 0 ? "circling" : spot == 0 ? (state == 1 ? "flying in to perch " : "landing on perch ") + (at + 1) :
				spot == 1 ? "taking off from perch " + (at + 1) : "circling";
		});
	}

	// The slug: its body rears on its bones (UpTransform) to 2.5 to 3 units up; its moving sound lasts as long as
	// each rise or fall.
	static void BuildSlug()
	{
		GameObject go = Scenes.Make("AlienSlug1", null, typeof(Rigidbody), typeof(BoxCollider), typeof(Animator), typeof(GameDataSerializable),
			typeof(Health), typeof(AlienSlug));
		go.transform.position = NearSpawnXZ(SlugLevel, -10f, -10f) + Vector3.down * 0.5f;
		go.GetComponent<BoxCollider>().size = new Vector3(1.5f, 1f, 2f);
		go.GetComponent<GameDataSerializable>().GUID = "cavesmall-alien-slug-1";
		AlienSlug slug = go.GetComponent<AlienSlug>();
		slug.UpTransform = Child(go.transform, "Bones");
		Wire(go);
		slug.MovingSound.length = 1.5f;
		Scenes.Wake(go);
		Health health = go.GetComponent<Health>();
		Watch.Add("AlienSlug1", () => "health " + health.Amount.ToString("f0") + ", reared " +
			(slug.UpTransform.position.y - go.transform.position.y).ToString("f1") + ((bool)Own(slug, "isUp") ? ", up" : "") +
			((float)Own(slug, "lastCollisionTime") > 0f ? ", struck the player at " + ((float)Own(slug, "lastCollisionTime")).ToString("f1") + " s" : ""));
	}

	// The boss fly: the body that moves (its Animator drives the stomp forward and back), the character inside
	// (its own Animator, its stomp and footstep sounds), the dust its feet raise and the toxin its head spews.
	static void BuildBossFly()
	{
		GameObject go = Scenes.Make("AlienBossFlyRig", null, typeof(Animator), typeof(AlienBossFly));
		go.transform.position = NearSpawnXZ(BossFlyLevel, 25f, 0f);
		AlienBossFly fly = go.GetComponent<AlienBossFly>();
		fly.DidAttackPDK = "alien_boss_fly_attacked";
		GameObject inner = Scenes.Make("AlienBossFly", go.transform, typeof(Animator), typeof(AlienBossFlyInner));
		Transform armature = Child(inner.transform, "Armature");
		Child(armature, "Rock Impact Particle System", typeof(ParticleSystem));
		Transform head = Child(Child(Child(armature, "FrontSpine"), "Neck"), "Head");
		// Facing the player's way, its toxin reaching 20 units before it, telling what it reaches.
		go.transform.rotation = Quaternion.LookRotation(Vector3.left);
		ParticleSystem spew = Child(head, "ToxinEmitter", typeof(ParticleSystem), typeof(CombatParticleSystem)).GetComponent<ParticleSystem>();
		spew.startSpeed = 10f;
		spew.startLifetime = 2f;
		ParticleSystem.CollisionModule collision = spew.collision;
		collision.enabled = true;
		collision.sendCollisionMessages = true;
		Scenes.Wake(Wire(go));
		Animator body = go.GetComponent<Animator>(), character = inner.GetComponent<Animator>();
		ParticleSystem toxin = head.GetComponentInChildren<ParticleSystem>();
		Watch.Add("AlienBossFly", () => "TransitionState " + body.GetInteger("TransitionState") + ", its character's " +
			character.GetInteger("TransitionState") + (character.GetBool("DoStomp") ? ", stomping" : "") + (toxin.isPlaying ? ", spewing toxin" : "") +
			(GameDataManager.GetInstance().GetPlayerData("alien_boss_fly_attacked", false) ? "; it has attacked" : ""));
		Watch.Add("Toxic spray", DescribeSpray);
		Watch.Add("Player's head and torso", HeadAndTorso);
	}
}
