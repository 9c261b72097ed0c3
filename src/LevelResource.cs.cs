/*
 * Tracks one level's energy and water stock, with a maximum for each. All the change methods clamp
 * the new total into 0..max. The Transfer methods move a fraction of one instance's stock into
 * another instance through the same clamped Use and Add calls. The low checks compare each stock's
 * fill ratio with one shared threshold. Low-resource sounds are kept as clip names, not as clips.
 */
using System.Text;
using UnityEngine;

[System.Serializable]
public class LevelResource {

	private string name;
	private string menuName;
	private float totalWater;
	private float totalEnergy;
	private float maxEnergy;
	private float maxWater;
	private float waterUsagePerSecond;
	private float energyUsagePerSecond;
	private float energyAdditionPerSecond;
	private string lowEnergySound;
	private string lowWaterSound;
	private float lowPercentage;

	/// <summary>
	/// Arguments map in this order: energy usage, water usage, energy addition, then total energy,
	/// total water, max energy, max water. The starting totals are stored without clamping. Only
	/// the clips' names are read and kept.
	/// </summary>
	public LevelResource(string n, string mn, float eups, float wups, float eaps, float te, float tw, float me, float mw, AudioClip les, AudioClip lws, float lp) {
		name = n;
		menuName = mn;
		energyUsagePerSecond = eups;
		waterUsagePerSecond = wups;
		energyAdditionPerSecond = eaps;
		totalEnergy = te;
		totalWater = tw;
		maxEnergy = me;
		maxWater = mw;
		lowEnergySound = les.name;
		lowWaterSound = lws.name;
		lowPercentage = lp;
	}

	public override string ToString() {
		StringBuilder sb = new StringBuilder();
		sb.Append("LevelResource name: ");
		sb.Append(name);
		sb.Append(", ");
		sb.Append("total energy: ");
		sb.Append(totalEnergy.ToString());
		sb.Append(", ");
		sb.Append("total water: ");
		sb.Append(totalWater.ToString());
		sb.Append(", ");
		sb.Append("max energy: ");
		sb.Append(maxEnergy.ToString());
		sb.Append(", ");
		sb.Append("max water: ");
		sb.Append(maxWater.ToString());
		return sb.ToString();
	}

	public virtual string GetLowEnergySound() {
		return lowEnergySound;
	}

	/// <summary>
	/// Returns a constant 0.01, whatever the instance's fields hold.
	/// </summary>
	public virtual float GetConsumptionRate() {
		return 0.01f;
	}

	public virtual string GetLowWaterSound() {
		return lowWaterSound;
	}

	public virtual string GetName() {
		return name;
	}

	public virtual float GetMaxEnergy() {
		return maxEnergy;
	}

	public virtual float GetMaxWater() {
		return maxWater;
	}

	public virtual float GetTotalEnergy() {
		return totalEnergy;
	}

	public virtual void AddEnergy(float amount) {
		// A negative amount lowers the total. For example, total 90, max 100 and amount 25 gives
		// 115, which clamps to 100.
		totalEnergy = Mathf.Clamp(totalEnergy + amount, 0, maxEnergy);
	}

	public virtual void UseEnergy(float amount) {
		totalEnergy = Mathf.Clamp(totalEnergy - amount, 0, maxEnergy);
	}

	public virtual void SetTotalEnergy(float e) {
		totalEnergy = Mathf.Clamp(e, 0, maxEnergy);
	}

	public virtual float GetTotalWater() {
		return totalWater;
	}

	public virtual bool HasWater() {
		return totalWater > 0;
	}

	public virtual void SetTotalWater(float w) {
		totalWater = Mathf.Clamp(w, 0, maxWater);
	}

	public virtual void AddWater(float amount) {
		totalWater = Mathf.Clamp(totalWater + amount, 0, maxWater);
	}

	public virtual void UseWater(float amount) {
		totalWater = Mathf.Clamp(totalWater - amount, 0, maxWater);
	}

	public virtual string GetMenuName() {
		return menuName;
	}

	public virtual bool IsLowOnEnergy() {
		// The fill ratio is compared with lowPercentage. For example, energy 20, max 100 and
		// threshold 0.25 gives 0.2, which is below 0.25, so the result is true.
		return totalEnergy / maxEnergy < lowPercentage;
	}

	public virtual bool IsLowOnWater() {
		return totalWater / maxWater < lowPercentage;
	}

	/// <summary>
	/// Moves GetTotalEnergy() * percentage, but only while this instance has water. For example, 80
	/// energy at 0.25 moves 20. The receiver clamps at its own max, so anything above its max is
	/// dropped while the sender still loses the full amount.
	/// </summary>
	public virtual float TransferEnergy(LevelResource toLr, float percentage) {
		var transferredEnergy = 0f;
		if (GetTotalWater() > 0) {
			transferredEnergy = GetTotalEnergy() * percentage;
			UseEnergy(transferredEnergy);
			toLr.AddEnergy(transferredEnergy);
		}
		return transferredEnergy;
	}

	public virtual float TransferWater(LevelResource toLr, float percentage) {
		var transferredWater = 0f;
		if (GetTotalWater() > 0) {
			transferredWater = GetTotalWater() * percentage;
			UseWater(transferredWater);
			toLr.AddWater(transferredWater);
		}
		return transferredWater;
	}
}
