/// <summary>
/// Prices the robot's purchase questions and runs their purchases. GetCostByKeyName maps a
/// question's audio name to a price, or -1. DoPlayQuestionAudio looks up the question by index and
/// lets unpriced questions through. For three keys it checks a player-data flag and the player's
/// currency, then either sets the flag and charges the player or plays a refusal clip. The Boolean
/// result reports which of those outcomes happened.
/// </summary>
[System.Serializable]
public class RequisitionRobotSelectQuestionHandler : SelectQuestionHandler {

	private InteractiveRobot interactiveRobot;
	private PlayerInventory playerInventory;
	private Person person;
	private GameDataManager gameDataManager;

	public RequisitionRobotSelectQuestionHandler(InteractiveRobot ir, PlayerInventory pi, Person p) {
		interactiveRobot = ir;
		playerInventory = pi;
		person = p;

		gameDataManager = GameDataManager.GetInstance();
	}

	/// <summary>
	/// Keys are matched exactly. An unknown key gives -1, which the caller treats as a question
	/// that is not a purchase.
	/// </summary>
	public virtual float GetCostByKeyName(string name) {
		float cost;
		switch(name) {
			case "buy_upgrade_helmet_battery":
				cost = 620000f;
				break;

			case "buy_upgrade_helmet_filter":
				cost = 240000f;
				break;

			case "buy_upgrade_suit_altitude":
				cost = 380000f;
				break;

			case "buy_upgrade_suit_subsurface":
				cost = 270000f;
				break;
			
			case "buy_upgrade_suit_radiation":
				cost = 190000f;
				break;

			case "buy_upgrade_shoe_speed":
				cost = 360000f;
				break;

			case "buy_upgrade_shoe_traction":
				cost = 390000f;
				break;

			case "buy_tru_token":
				cost = 1250000f;
				break;

			case "buy_cargo_insurance":
				cost = 350000f;
				break;
			
			case "buy_confusion_grenade":
				cost = 210000f;
				break;

			default:
				cost = -1f;
				break;
		}

		return cost;
	}

	/// <summary>
	/// Always returns false and ignores both arguments.
	/// </summary>
	public virtual bool HandleBuyUpgrades(InteractiveRobotQuestion irq, float cost) {
		return false;
	}

	public virtual bool DoPlayQuestionAudio(int questionIndex) {
		InteractiveRobotQuestion interactiveRobotQuestion = interactiveRobot.GetPlayerInteractiveRobot().GetInteractiveRobotQuestion(questionIndex);
		if (interactiveRobotQuestion != null) {
			var cost = GetCostByKeyName(interactiveRobotQuestion.audioName);
			// Unpriced questions return true with no charge.
			if (cost < 0) {
				return true;
			}
			// StartsWith also matches keys that carry a suffix. A priced key outside these three
			// prefixes, such as buy_upgrade_shoe_speed, reaches the final return false.
			if (interactiveRobotQuestion.audioName.StartsWith("buy_tru_token")) {
				if (gameDataManager.GetPlayerData("purchased_tru_token", false)) {
					interactiveRobot.StartPlayingAudioClip("UpgradeAlreadyEquipped");
					return false;
				} else {
					// For example, the token costs 1250000. With enough currency the flag is set,
					// the player is charged, and the result is true.
					if (person.HasLocalCurrency(cost)) {
						gameDataManager.SetPlayerData("purchased_tru_token", true);
						person.SubtractLocalCurrency(cost);
						return true;
					} else {
						interactiveRobot.StartPlayingAudioClip("InsufficientFunds");
						return false;
					}
				}
			} else if (interactiveRobotQuestion.audioName.StartsWith("buy_cargo_insurance")) {
				if (gameDataManager.GetPlayerData("purchased_cargo_insurance", false)) {
					interactiveRobot.StartPlayingAudioClip("UpgradeAlreadyEquipped");
					return false;
				} else {
					if (person.HasLocalCurrency(cost)) {
						gameDataManager.SetPlayerData("purchased_cargo_insurance", true);
						person.SubtractLocalCurrency(cost);
						return true;
					} else {
						interactiveRobot.StartPlayingAudioClip("InsufficientFunds");
						return false;
					}
				}
			} else if (interactiveRobotQuestion.audioName.StartsWith("buy_confusion_grenade")) {
				// This flag key is the same as the question key, unlike the "purchased_" keys
				// above.
				if (gameDataManager.GetPlayerData("buy_confusion_grenade", false)) {
					interactiveRobot.StartPlayingAudioClip("UpgradeAlreadyEquipped");
					return false;
				} else {
					if (person.HasLocalCurrency(cost)) {
						gameDataManager.SetPlayerData("buy_confusion_grenade", true);
						person.SubtractLocalCurrency(cost);
						return true;
					} else {
						interactiveRobot.StartPlayingAudioClip("InsufficientFunds");
						return false;
					}
				}
			}
		} else {
			// A missing question plays the InsufficientFunds clip.
			interactiveRobot.StartPlayingAudioClip("InsufficientFunds");
			return false;
		}

		return false;
	}
}
