/*
 * Describes a battery stage that runs another saved battery, chosen by name, under its own stage
 * label. It reads and writes those two strings as the JSON fields StageName and BatteryName, and
 * it adds no state variables to the rectifier.
 */
using BGC.UI.Dialogs;
using BGC.Parameters;
using BGC.Parameters.Exceptions;
using BGC.Scripting;
using LightJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SubBatteryStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.SubBattery;
	public override string DisplayText => "SubBattery: " + stageName + " (" + batteryName + ")";
	public override string DisplayName => stageName + " (" + batteryName + ")";

	/// <summary>
	/// The battery is looked up by name on every access, so it reflects whatever battery is saved
	/// under batteryName at that moment.
	/// </summary>
	public BatteryInfo Battery => Serialization.BatterySerialization.GetBattery(batteryName);

	public string stageName = "";
	public string batteryName = "";

	public SubBatteryStageInfo(string stageName, string batteryName)
	{
		this.stageName = stageName;
		this.batteryName = batteryName;
	}

	public SubBatteryStageInfo(JsonObject data)
	{
		stageName = data["StageName"];
		batteryName = data["BatteryName"];
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("StageName", stageName);
		data.Add("BatteryName", batteryName);
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
