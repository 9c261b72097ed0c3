using System;
using UnityEngine;

// What the start registers for the other creatures of the caves and the canyon: in the small cave a bat circling
// under the roof ahead on the left and landing on its two perches in turn (FlyingCritter; its animator's events flap its
// wings), and an alien slug off behind him on his left, pushed off as it wakes, that hurts him on contact and rears up when
// hurt, by a blow or a blast (AlienSlug); in the canyon, 25 units to the right, the giant boss fly that stomps forward spewing
// its toxin (CombatParticleSystem: it infects and hurts him) once the player comes within 20 units of it, then backs off
// and rests (AlienBossFly; its stomps and footsteps, AlienBossFlyInner, and the steps of its attack come from its
// animators' events, as the scene's controllers give them).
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
		Wire(go);
		// Its controller: flying, it flaps its wings twice a second; on FlyingState 1 it lands, two flaps more, and perches
		// still; on 2 it takes off with its take-off flap and flies on.
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		AnimatorState fly = controller.AddState("Fly", Clip("Fly", 0.5f, true, 0f, "HandleAnimationEventWingFlap"));
		AnimatorState land = controller.AddState("Land", Clip("Land", 1f, false, 0f, "HandleAnimationEventWingFlap", 0.5f, "HandleAnimationEventWingFlap"));
		AnimatorState perched = controller.AddState("Perched", Clip("Perched", 2f, true));
		AnimatorState takeOff = controller.AddState("TakeOff", Clip("TakeOff", 1f, false, 0f, "HandleAnimationEventTakeOff",
			0.1f, "HandleAnimationEventWingFlapTakeOff"));
		When(fly, land, AnimatorConditionMode.Equals, 1f, "FlyingState");
		AtEnd(land, perched);
		When(perched, takeOff, AnimatorConditionMode.Equals, 2f, "FlyingState");
		// (A load that finds it mid take-off plays FlyingState 2 while it flies.)
		When(fly, takeOff, AnimatorConditionMode.Equals, 2f, "FlyingState");
		AtEnd(takeOff, fly);
		go.GetComponent<Animator>().runtimeAnimatorController = controller;
		Scenes.Wake(go);
		Watch.Add("Bat1 wings", () =>
		{
			AudioSource wings = (AudioSource)Own(bat, "wingFlapAudio");
			return wings.isPlaying ? (wings.clip.name == "WingFlapTakeOffSound" ? "its take-off flap" : "flapping") : "still";
		});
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
		// A culled object, as the game's creatures are: a blast reaches its health through it.
		go.AddComponent<Cullee>();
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
		Wire(go);
		Animator body = go.GetComponent<Animator>(), character = inner.GetComponent<Animator>();
		// The body's controller: at rest (its idle sound at each round), on TransitionState 1 it moves forward (2 s), and at
		// its end, stomping, DoReverse turns it back: it holds there 2 s, its toxin spewing, then backs off (2 s) and rests.
		RuntimeAnimatorController controller = new RuntimeAnimatorController();
		AnimatorState idle = controller.AddState("Idle", Clip("Idle", 4f, true, 0f, "SetIdle", 4f, "AtIdleEnd"));
		AnimatorState forward = controller.AddState("MoveForward", Clip("MoveForward", 2f, false, 0f, "StartedMoveForward", 2f, "StoppedMovingForward"));
		AnimatorState backwards = controller.AddState("MoveBackwards", Clip("MoveBackwards", 4f, false, 2f, "StartedMoveBackwards",
			4f, "StoppedMovingBackward"));
		When(idle, forward, AnimatorConditionMode.Equals, 1f, "TransitionState");
		When(forward, backwards, AnimatorConditionMode.If, 0f, "DoReverse");
		AtEnd(backwards, idle);
		body.runtimeAnimatorController = controller;
		// The character's: at rest; walking (a step of each foot a second) on its TransitionState 1; on 3, with DoStomp,
		// the stomp (its attack cry, then the blow half a second in) and on 2 walking back; on 0 at rest again.
		controller = new RuntimeAnimatorController();
		AnimatorState rest = controller.AddState("Idle", Clip("Idle", 2f, true));
		AnimatorState walk = controller.AddState("Walk", Clip("Walk", 1f, true, 0.25f, "PlayLeftFootstep", 0.75f, "PlayRightFootstep"));
		AnimatorState stomp = controller.AddState("Stomp", Clip("Stomp", 2f, false, 0.25f, "PlayAttackSound", 0.5f, "Stomped"));
		AnimatorState walkBack = controller.AddState("WalkBack", Clip("WalkBack", 1f, true, 0.25f, "PlayLeftFootstep", 0.75f, "PlayRightFootstep"));
		When(rest, walk, AnimatorConditionMode.Equals, 1f, "TransitionState");
		When(walk, stomp, AnimatorConditionMode.Equals, 3f, "TransitionState").AddCondition(AnimatorConditionMode.If, 0f, "DoStomp");
		When(stomp, walkBack, AnimatorConditionMode.Equals, 2f, "TransitionState");
		When(walkBack, rest, AnimatorConditionMode.Equals, 0f, "TransitionState");
		character.runtimeAnimatorController = controller;
		Scenes.Wake(go);
		ParticleSystem toxin = head.GetComponentInChildren<ParticleSystem>();
		AlienBossFlyInner fighter = inner.GetComponent<AlienBossFlyInner>();
		Watch.Add("AlienBossFly", () => "TransitionState " + body.GetInteger("TransitionState") + " (" + Playing(body, "Idle", "MoveForward", "MoveBackwards") +
			"), its character's " + character.GetInteger("TransitionState") + " (" + Playing(character, "Idle", "Walk", "Stomp", "WalkBack") + ")" +
			(character.GetBool("DoStomp") ? ", stomping" : "") + (toxin.isPlaying ? ", spewing toxin" : "") + ((bool)Own(fly, "attacking") ? ", attacking" : "") +
			(((AudioSource)Own(fighter, "stompAudioSource")).isPlaying ? ", its stomp heard" +
			(((Headbob)Own(fighter, "headbob")).IsShaking() ? ", the player's view shaking" : "") : "") +
			(GameDataManager.GetInstance().GetPlayerData("alien_boss_fly_attacked", false) ? "; it has attacked" : ""));
		Watch.Add("Toxic spray", DescribeSpray);
		Watch.Add("Player's head and torso", HeadAndTorso);
	}

	// Which of the STATES the animator plays.
	static string Playing(Animator animator, params string[] states)
	{
		return Array.Find(states, animator.GetCurrentAnimatorStateInfo(0).IsName);
	}

	// A clip of a scene's animator controller, LENGTH seconds long (looping or not), with its events: each a time in it and
	// the message then sent to the animator's object.
	static AnimationClip Clip(string name, float length, bool loop, params object[] events)
	{
		AnimationClip clip = new AnimationClip { name = name, length = length, wrapMode = loop ? WrapMode.Loop : WrapMode.Once };
		for (int i = 0; i < events.Length; i += 2)
			clip.AddEvent(new AnimationEvent { time = (float)events[i], functionName = (string)events[i + 1] });
		return clip;
	}

	// The transition from FROM to TO when the animator's PARAMETER meets the condition.
	static AnimatorStateTransition When(AnimatorState from, AnimatorState to, AnimatorConditionMode mode, float threshold, string parameter)
	{
		AnimatorStateTransition t = from.AddTransition(to);
		t.AddCondition(mode, threshold, parameter);
		return t;
	}

	// The transition from FROM to TO once FROM's clip has played to its end.
	static void AtEnd(AnimatorState from, AnimatorState to)
	{
		AnimatorStateTransition t = from.AddTransition(to);
		t.hasExitTime = true;
		t.exitTime = 1f;
	}
}
