using UnityEngine;

// What the start registers for the companion robot: in the main quarters (Hibernation), a wheeled robot that
// rolls to the player once it sees him, greets him (its speech is the main quarters robot's), stays by him
// while they talk and then rolls back home.
public static partial class CreatureObjects
{
	public const string CompanionLevel = "Hibernation";

	static void RegisterCompanion()
	{
		Scenes.AddTo(CompanionLevel, BuildCompanion);
	}

	// Its home is 8 units to the right of the player's spawn point and 6 behind, where the save console hides
	// him from it while he stands at the spawn point; a step to his right brings him into its sight.
	static void BuildCompanion()
	{
		CompanionRobot robot = Companion("CompanionRobot1", NearSpawnXZ(CompanionLevel, 8f, -6f));
		Watch.Add("CompanionRobot1", () => Describe(robot));
	}

	// What the robot is doing (its state, which it keeps to itself), for the output.
	static string Describe(CompanionRobot robot)
	{
		switch ((CompanionRobotState)Own(robot, "state"))
		{
			case CompanionRobotState.AtHome: return "at home";
			case CompanionRobotState.MovingTowardsPlayer: return "coming to the player";
			case CompanionRobotState.ConversingWithPlayer: return "greeting the player";
			case CompanionRobotState.MovingTowardsHome: return "going home";
			default: return "";
		}
	}

	// The robot on its wheels, with the head that turns to whom it follows and lights up as it speaks, and the
	// spots of the main and the work quarters where a level's start puts it (both at its home here).
	public static CompanionRobot Companion(string name, Vector3 home)
	{
		GameObject go = Scenes.Make(name, null, typeof(Rigidbody), typeof(InteractiveRobot), typeof(CompanionRobot));
		go.transform.position = home;
		go.GetComponent<InteractiveRobot>().JSONKeyName = "MainQuartersRobot";
		// Its wheels' drag holds it to about 2 units a second under its push (ForceSpeed 50).
		Rigidbody body = go.GetComponent<Rigidbody>();
		body.mass = 5f;
		body.drag = 5f;
		// It stands on the ground (its box down to its wheels, 1 unit under it) and rolls: no friction.
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(1f, 2f, 1f);
		box.sharedMaterial = new PhysicMaterial("Wheels") { dynamicFriction = 0f };
		Transform head = Child(go.transform, "Head", typeof(Light), typeof(RobotSpeechLight));
		head.localPosition = Vector3.up;
		Child(go.transform, "LeftWheel");
		Child(go.transform, "RightWheel");
		CompanionRobot robot = go.GetComponent<CompanionRobot>();
		Transform spot = new GameObject(name + "Home").transform;
		spot.position = home;
		robot.ConfigurableTraversableAreas = new ConfigurableTraversableArea[robot.TraversableAreaNames.Length];
		for (int i = 0; i < robot.TraversableAreaNames.Length; i++)
		{
			robot.ConfigurableTraversableAreas[i] = new ConfigurableTraversableArea();
			robot.ConfigurableTraversableAreas[i].areaName = robot.TraversableAreaNames[i];
			robot.ConfigurableTraversableAreas[i].spawnPoints = new Transform[] { spot };
		}
		Wire(go);
		go.SetActive(true);
		return robot;
	}
}
