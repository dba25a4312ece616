/*
 * A stage that names a sub-battery by stage name and battery name, together with a script text,
 * saved under StageName, BatteryName and Script.
 */
using BGC.Scripting;
using LightJson;

public class ConditionalSubBatteryStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.ConditionalSubBattery;
	public override string DisplayText => "Conditional SubBattery: " + stageName + " (" + batteryName + ")";
	/// <summary>
	/// A stage "Retest" in battery "Main" shows as "Retest (Main)".
	/// </summary>
	public override string DisplayName => stageName + " (" + batteryName + ")";

	public string stageName = "";
	public string batteryName = "";
	public string scriptText = "";

	public ConditionalSubBatteryStageInfo(string stageName, string batteryName, string scriptText)
	{
		this.stageName = stageName;
		this.batteryName = batteryName;
		this.scriptText = scriptText;
	}

	public ConditionalSubBatteryStageInfo(JsonObject data)
	{
		stageName = data["StageName"];
		batteryName = data["BatteryName"];
		scriptText = data["Script"];
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("StageName", stageName);
		data.Add("BatteryName", batteryName);
		data.Add("Script", scriptText);
	}

	/// <summary>
	/// Registers nothing, so this stage takes no part in the variable type check run before a
	/// battery starts.
	/// </summary>
	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
