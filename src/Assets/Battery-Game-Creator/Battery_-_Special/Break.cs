/*
 * A stage that holds a break's length in seconds, its text, and whether the break ends by itself
 * or can be skipped; it registers no variables.
 */
using BGC.Scripting;
using LightJson;

public class BreakStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.Break;
	/// <summary>
	/// With the defaults this reads "Break: 30 s", while DisplayName shows the break text instead.
	/// </summary>
	public override string DisplayText => "Break: " + breakDuration + " s";
	public override string DisplayName => breakText;

	public int breakDuration = 30;
	public string breakText = "";
	public bool automaticallyEndBreak = true;
	public bool allowSkipBreak = true;

	public BreakStageInfo(int breakDuration, string breakText, bool automaticallyEndBreak, bool allowSkipBreak)
	{
		this.breakDuration = breakDuration;
		this.breakText = breakText;
		this.automaticallyEndBreak = automaticallyEndBreak;
		this.allowSkipBreak = allowSkipBreak;
	}

	public BreakStageInfo(JsonObject data)
	{
		// The JSON keys differ from the field names and must match the ones SerializeInto writes.
		breakDuration = data["Duration"].AsInteger;
		breakText = data["Text"];
		automaticallyEndBreak = data["AutomaticallyEnd"].AsBoolean;
		allowSkipBreak = data["AllowSkip"].AsBoolean;
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Duration", breakDuration);
		data.Add("Text", breakText);
		data.Add("AutomaticallyEnd", automaticallyEndBreak);
		data.Add("AllowSkip", allowSkipBreak);
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
