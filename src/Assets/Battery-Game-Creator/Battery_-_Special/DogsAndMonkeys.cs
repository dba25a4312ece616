/*
 * A stage holding an assessment label and whether the score is shown, saved as Label and
 * ShowScore.
 */
using BGC.Scripting;
using LightJson;

public class DogsAndMonkeysStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.DogsAndMonkeys;
	public override string DisplayText => "Dogs And Monkeys: " + assessmentLabel;
	public override string DisplayName => assessmentLabel;

	public string assessmentLabel = "";
	public bool showScore;

	public DogsAndMonkeysStageInfo(string assessmentLabel, bool showScore)
	{
		this.assessmentLabel = assessmentLabel;
		this.showScore = showScore;
	}

	public DogsAndMonkeysStageInfo(JsonObject data)
	{
		assessmentLabel = data["Label"];
		showScore = data["ShowScore"].AsBoolean;
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Label", assessmentLabel);
		data.Add("ShowScore", showScore);
	}

	/// <summary>
	/// Registers nothing, so this stage adds no variables to the check made before a run.
	/// </summary>
	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
