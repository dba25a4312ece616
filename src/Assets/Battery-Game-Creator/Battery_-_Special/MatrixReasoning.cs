/*
 * A stage holding an assessment label, a form number, and whether to show a tutorial and the
 * score. It is saved under Label, ShowTutorial, ShowScore and FormNumber and registers no
 * variables.
 */
using BGC.Scripting;
using LightJson;

public class MatrixReasoningStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.MatrixReasoning;
	/// <summary>
	/// With label "Pre" and form 2 this reads "UCMRT: Pre (Form 2)", while DisplayName shows only
	/// the label.
	/// </summary>
	public override string DisplayText => "UCMRT: " + assessmentLabel + " (Form " + formNumber + ")";
	public override string DisplayName => assessmentLabel;

	public string assessmentLabel = "";
	public bool showTutorial;
	public bool showScore;
	public int formNumber;

	public MatrixReasoningStageInfo(string assessmentLabel, bool showTutorial, bool showScore, int formNumber)
	{
		this.assessmentLabel = assessmentLabel;
		this.showTutorial = showTutorial;
		this.showScore = showScore;
		this.formNumber = formNumber;
	}

	public MatrixReasoningStageInfo(JsonObject data)
	{
		assessmentLabel = data["Label"];
		showTutorial = data["ShowTutorial"].AsBoolean;
		showScore = data["ShowScore"].AsBoolean;
		formNumber = data["FormNumber"].AsInteger;
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Label", assessmentLabel);
		data.Add("ShowTutorial", showTutorial);
		data.Add("ShowScore", showScore);
		data.Add("FormNumber", formNumber);
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
