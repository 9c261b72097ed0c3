using UnityEngine;
using Xunit;

// Job 16, mining and trade, as the start builds them (Game/MiningObjects*.cs): the mine in CaveMain, the trade and
// the cargo transport's call in Hibernation, the supplies in Storage2, the soviten gauge and hover platform in Lab1, the ships at LandingSite.
public class MiningTests
{
	static PlayerManager Player { get { return PlayerTests.Player; } }

	static GameDataManager Data { get { return GameDataManager.GetInstance(); } }

	static float Cota { get { return Player.GetPerson().GetLocalCurrency(); } }

	static T Find<T>(string name) where T : Component
	{
		return GameObject.Find(name).GetComponent<T>();
	}

	static void Press(string name, int frames)
	{
		GameRun.Press(name);
		GameRun.Frames(frames);
	}

	// The mine, the player standing at POINT (a point of the mine) facing DEGREES.
	static void InMine(Vector3 point, float degrees)
	{
		GameRun.Begin(MiningObjects.Mine);
		GameRun.Frames(60);
		Player.GetTransform().position = point;
		PlayerTests.Face(degrees);
	}

	// He takes the mining device up, equips it and stands facing the first soviten rock.
	static MiningRock AimMiningDeviceAtFirstRock()
	{
		GameRun.Begin(MiningObjects.Mine);
		GameRun.Frames(60);
		PlayerTests.Face(180f);
		Press("Interact", 40);
		Press("SlotLeft", 120);
		MiningRock rock = Find<MiningRock>("SovitenRock1");
		Player.GetTransform().position = MiningObjects.At(0f, 1f, 1f);
		PlayerTests.Face(0f);
		return rock;
	}

	// Held and aimed at a soviten rock, the mining device mines it loose (firing or not: its sight alone counts);
	// it falls on the lift bed, and the lift sent up by its panel takes it away and pays 192,000 to 199,000 Cota.
	[Fact]
	public void MinedRockIsPaidForByTheLift()
	{
		MiningRock rock = AimMiningDeviceAtFirstRock();
		Assert.True(GameRun.Until(rock.IsReleased, 400) < 400);
		float before = Cota;
		GameRun.Frames(90);
		WorldTests.Activate("MiningLiftControlPanel");
		Assert.True(GameRun.Until(() => !rock, 500) < 500);
		GameRun.Frames(310);
		Assert.InRange(Cota - before, 192000f, 199001f);
		Assert.Equal(1, Data.GetPlayerData("mining_rocks_processed", 0));
	}

	// Aimed at the rock only briefly, the mining device mines no more once he looks away: the rock stays fixed.
	[Fact]
	public void RockAimedAtBrieflyIsNotMinedLoose()
	{
		MiningRock rock = AimMiningDeviceAtFirstRock();
		GameRun.Until(() => rock.GetHealthTotal() < 100f, 120);
		PlayerTests.Face(90f);
		GameRun.Frames(400);
		Assert.False(rock.IsReleased());
	}

	// The ion drill's screen camera and light are on only while it is held.
	[Fact]
	public void IonDrillCameraIsOnWhileHeld()
	{
		GameRun.Begin(MiningObjects.Mine);
		GameRun.Frames(60);
		Camera camera = GameObject.Find("IonDrill/Camera").GetComponent<Camera>();
		PlayerTests.Face(45f);
		Press("Interact", 40);
		GameRun.Frames(30);
		Assert.False(camera.enabled);
		GameRun.Press("SlotLeft");
		Assert.True(GameRun.Until(() => camera.enabled, 300) < 300);
	}

	// A rider on the lift bed stops it: it goes back down and nothing is processed.
	[Fact]
	public void LiftRefusesARider()
	{
		InMine(MiningObjects.At(0f, 1f, 3.5f), 0f);
		MiningFeederLift lift = Find<MiningFeederLift>("MiningLift1");
		float bottom = lift.transform.position.y;
		WorldTests.Activate("MiningLiftControlPanel");
		GameRun.Frames(30);
		Assert.True(GameRun.Until(() => !lift.IsBusy(), 400) < 400);
		Assert.Equal(bottom, lift.transform.position.y, 2);
		Assert.Equal(0, Data.GetPlayerData("mining_rocks_processed", 0));
	}

	// The feeder starts closed; a rock in its bin is processed as its door closes again and paid at its value (by the
	// height it was mined at) 5 s later; the run and the rock are counted.
	[Fact]
	public void FeederPaysForTheRockInItsBinAsItCloses()
	{
		InMine(MiningObjects.At(2.5f, 1f, 1f), 0f);
		MiningFeeder feeder = Find<MiningFeeder>("MiningFeeder1");
		Assert.False((bool)CreatureObjects.Own(feeder, "isOpen"));
		MiningRock rock = Find<MiningRock>("SovitenRock2");
		float value = rock.GetCotaValue();
		rock.ReleaseMiningRock();
		GameRun.Frames(90);
		WorldTests.Activate("MiningFeeder1");
		GameRun.Frames(90);
		Assert.True((bool)CreatureObjects.Own(feeder, "isOpen"));
		Assert.True(rock);
		float before = Cota;
		WorldTests.Activate("MiningFeeder1");
		GameRun.Frames(120);
		Assert.False(rock);
		Assert.Equal(before, Cota);
		GameRun.Frames(300);
		Assert.Equal(before + value, Cota);
		Assert.True(GameRun.Until(() => Data.GetPlayerData("mined_rocks_count", 0) == 1, 400) < 400);
	}

	// The requisition robot's zone opens its menu; what it sells it sells once paid: the insurance with the Cota
	// the player has, not without.
	[Theory]
	[InlineData(400000f, true)]
	[InlineData(0f, false)]
	public void RequisitionRobotSellsCargoInsuranceForCota(float extra, bool bought)
	{
		InMine(MiningObjects.At(3f, 1f, 0f), 0f);
		Player.GetPerson().AddLocalCurrency(extra);
		float before = Cota;
		Player.GetTransform().position = MiningObjects.At(6f, 1f, 1f);
		TMPro.TMP_Text menu = WorldObjects.HudText("TalkText");
		Assert.True(GameRun.Until(() => menu.text.Contains("requisition"), 300) < 300);
		Press("Cancel", 300);
		Assert.Contains("Cargo insurance", menu.text);
		Press("Cancel", 200);
		Assert.Equal(bought, Data.GetPlayerData("purchased_cargo_insurance", false));
		Assert.Equal(bought ? before - 350000f : before, Cota);
	}

	// A body thrown hard at the requisition robot (faster than 25 units a second) has it remark on the hit.
	[Fact]
	public void RequisitionRobotStruckHardRemarksOnIt()
	{
		InMine(MiningObjects.At(3f, 1f, 0f), 0f);
		// It remarks on hits at least 4 s apart, counted from the level's start too.
		GameRun.Frames(200);
		Transform robot = GameObject.Find("RequisitionRobot1").transform;
		GameObject thrown = new GameObject("Rock", typeof(Rigidbody), typeof(BoxCollider));
		thrown.transform.position = robot.position + new Vector3(-3f, 1f, 0f);
		thrown.GetComponent<Rigidbody>().velocity = Vector3.right * 30f;
		TMPro.TMP_Text answer = WorldObjects.HudText("Answer Text");
		Assert.True(GameRun.Until(() => answer.text.Contains("Do not damage requisition equipment."), 120) < 120);
	}

	// Its three items asked, the one entry left asks for anything else, the robot says it has nothing more, and with
	// nothing left to ask the talk ends and gives the player his keys back.
	[Fact]
	public void RequisitionRobotAskedOutSaysItHasNothingMore()
	{
		InMine(MiningObjects.At(6f, 1f, 1f), 0f);
		TMPro.TMP_Text menu = WorldObjects.HudText("TalkText");
		Assert.True(GameRun.Until(() => menu.text.Contains("requisition"), 300) < 300);
		for (int i = 0; i < 4; i++)
			Press("Cancel", 300);
		Assert.Contains("Can I ask you anything else?", menu.text);
		Press("Cancel", 1);
		TMPro.TMP_Text answer = WorldObjects.HudText("Answer Text");
		Assert.True(GameRun.Until(() => answer.text.Contains("Requisitions only. I have nothing more for you."), 300) < 300);
		PlayerManager player = Object.FindObjectOfType<PlayerManager>();
		Assert.True(player.DisabledPlayerUIKeyInput());
		Assert.True(GameRun.Until(() => !player.DisabledPlayerUIKeyInput(), 600) < 600);
	}

	// The call button runs the transport only with cargo insurance (else MQ says to buy it); with the insurance bought
	// in the run, called, it halts at its stop as it reaches it. Each as its README row's run has it: cargo-call.txt,
	// and cargo-call-insured.txt (the mining, the requisition robot, the mine's door up, the call button).
	[Fact]
	public void CalledTransportHaltsAtItsStop()
	{
		GameRun.Begin(MiningObjects.Quarters, GameRun.Input("cargo-call.txt"));
		Assert.True(GameRun.Until(() => WorldObjects.HudText("Answer Text").text.Contains("cargo insurance"), 400) < 400);
		Assert.False(Find<CargoTransport>("CargoTransport").IsActivated());
		GameRun.Begin(MiningObjects.Mine, GameRun.Input("cargo-call-insured.txt"));
		GameRun.Frames(3975);
		Assert.Equal(MiningObjects.Quarters, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.True(Data.GetPlayerData("purchased_cargo_insurance", false));
		CargoTransport transport = Find<CargoTransport>("CargoTransport");
		CargoTransportTarget stop = Find<CargoTransportTarget>("CargoTransportStop");
		Assert.False(transport.IsActivated());
		GameRun.Frames(10);
		Assert.True(transport.IsActivated());
		Assert.True(stop.NextStop);
		Assert.True(GameRun.Until(() => !transport.IsActivated(), 200) < 200);
		Assert.False(stop.NextStop);
		Assert.True(stop.GetComponent<Collider>().bounds.Intersects(transport.GetComponent<Collider>().bounds));
	}

	// Each dispenser sells on a second press (the first asks), one of its three; without the Cota it says so.
	[Theory]
	[InlineData("NutritionDispenser1", 110f)]
	[InlineData("MedicineDispenser1", 210f)]
	public void DispenserSellsOnTheSecondPress(string name, float price)
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(60);
		TMPro.TMP_Text led = GameObject.Find(name + "/LEDText").GetComponent<TMPro.TMP_Text>();
		float before = Cota;
		WorldTests.Activate(name);
		GameRun.Frames(5);
		Assert.Contains("Purchase?", led.text);
		Assert.Equal(before, Cota);
		WorldTests.Activate(name);
		GameRun.Frames(5);
		Assert.Contains("Purchased", led.text);
		Assert.Contains("Qty Remaining: 2", led.text);
		Assert.Equal(before - price, Cota);
		Player.GetPerson().SubtractLocalCurrency(Cota);
		WorldTests.Activate(name);
		GameRun.Frames(5);
		Assert.Contains("No funds", led.text);
	}

	// The vending machine's slot asks to confirm, then sells; the item comes out at the machine.
	[Fact]
	public void VendingMachineSellsOnConfirmation()
	{
		GameRun.Begin("Storage2");
		GameRun.Frames(60);
		TMPro.TMP_Text info = GameObject.Find("InstructionText").GetComponent<TMPro.TMP_Text>();
		float before = Cota;
		WorldTests.Activate("RequisitionItem1");
		GameRun.Frames(5);
		Assert.Contains("confirm", info.text);
		WorldTests.Activate("RequisitionItem1");
		GameRun.Frames(5);
		Assert.Contains("Purchased", info.text);
		Assert.Equal(before - 1f, Cota);
		Assert.Equal(1, Data.GetPlayerData("storage2-requisition-item-1_purchase_count", 0));
	}

	// The lever switches the drill rigs and the pump it is wired to: off as the scene starts, on when pulled.
	[Fact]
	public void LeverSwitchesTheDrillsAndThePump()
	{
		GameRun.Begin(MiningObjects.Mine);
		GameRun.Frames(120);
		Drill drill = Find<Drill>("DrillRig1");
		CraterDevicePump pump = Find<CraterDevicePump>("CraterDevicePump1");
		Assert.False((bool)CreatureObjects.Own(drill, "isOn"));
		Assert.False((bool)CreatureObjects.Own(pump, "isOn"));
		WorldTests.Activate("LeverBox1/Lever");
		GameRun.Frames(120);
		Assert.True(Find<LeverHandler>("LeverBox1/Lever").IsOn());
		Assert.True((bool)CreatureObjects.Own(drill, "isOn"));
		Assert.True((bool)CreatureObjects.Own(pump, "isOn"));
	}

	// Broken, processed soviten blooms into its zone, where the player floats up and takes radiation.
	[Fact]
	public void BrokenSovitenBloomsIntoARadiatingZone()
	{
		GameRun.Begin(MiningObjects.Mine);
		GameRun.Frames(60);
		Health health = Find<Health>("ProcessedSovitenStatic1");
		while (!health.IsDead())
			health.Decrease(HealthDamageType.Collision);
		Assert.True(GameRun.Until(() => Object.FindObjectOfType<SovitenZone>(), 60) < 60);
		float radiation = Player.GetPlayerAttributes().GetRadiation();
		float y = Player.GetTransform().position.y;
		GameRun.Frames(400);
		Assert.True(Player.GetTransform().position.y > y + 1f);
		Assert.True(Player.GetPlayerAttributes().GetRadiation() > radiation);
	}

	// The soviten gauge's needle turns to the old lab motherboard's heading from where the gauge is.
	[Fact]
	public void GaugeNeedlePointsAtTheMotherboard()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(30);
		Transform gauge = GameObject.Find("SovitenCounter1").transform;
		Vector3 dir = GameObject.Find("OldLabMotherboard1").transform.position - gauge.position;
		Assert.Equal(Mathf.Atan2(dir.x, dir.z) * Mathf.Rad2Deg, Mathf.DeltaAngle(0f, gauge.Find("Needle").eulerAngles.z), 1);
	}

	// Switched on, the hover cargo platform rises off the floor and floats.
	[Fact]
	public void HoverPlatformRisesWhenSwitchedOn()
	{
		GameRun.Begin("Lab1");
		GameRun.Frames(60);
		Collider platform = GameObject.Find("LabCargoTransport1").GetComponent<Collider>();
		float floor = platform.bounds.min.y;
		WorldTests.Activate("LabCargoTransport1");
		Assert.True(GameRun.Until(() => platform.bounds.min.y > floor + 1f, 600) < 600);
	}

	// The cargo ship flies its hull to its stop and opens the hull's door there; the crashing ship's hull door breaks
	// away; the clamps drop the hull they hold.
	[Fact]
	public void CargoShipsFlyCrashAndDrop()
	{
		GameRun.Begin("LandingSite");
		StandardDoor door = GameObject.Find("CargoShip1HullDoor").GetComponent<StandardDoor>();
		Rigidbody broken = GameObject.Find("CargoShip1CrashingHullDoor").GetComponent<Rigidbody>();
		Rigidbody hull = GameObject.Find("DroppedHull1").GetComponent<Rigidbody>();
		GameRun.Frames(400);
		Assert.False(broken.isKinematic);
		Assert.False(hull.isKinematic);
		CargoShip1 ship = GameObject.Find("CargoShip1").GetComponent<CargoShip1>();
		Assert.True(GameRun.Until(() => door.IsOpening() || door.IsOpen(), 1500) < 1500);
		Assert.Equal(ship.HullLocationTravelPoints[0].LocationTransform.position, ship.transform.position);
	}
}
