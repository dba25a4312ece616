/*
 * A stage holding a header and a script text, saved as Header and Script.
 */
using BGC.Scripting;
using LightJson;

public class ScriptStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.Script;
	public override string DisplayText => "Script: " + header;
	public override string DisplayName => header;

	public string header = "";
	public string scriptText = "";

	public ScriptStageInfo(string header, string scriptText)
	{
		this.header = header;
		this.scriptText = scriptText;
	}

	public ScriptStageInfo(JsonObject data)
	{
		header = data["Header"];
		scriptText = data["Script"];
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Header", header);
		data.Add("Script", scriptText);
	}

	/// <summary>
	/// Registers nothing, and the script text is not inspected for variables.
	/// </summary>
	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
