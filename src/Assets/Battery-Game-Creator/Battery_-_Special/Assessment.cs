/*
 * Defines two stage kinds that run an assessment. A local stage keeps the full AssessmentInfo
 * inside the battery's JSON. A shared stage stores only a name and loads the assessment from the
 * shared assessments folder each time Assessment is read. Both register the assessment's output
 * variable when the battery is checked.
 */
using BGC.Scripting;
using LightJson;
using Stimuli;

public class LocalAssessmentStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.LocalAssessment;
	public override string DisplayText => "Local Assessment: " + Assessment.Name;
	public override string DisplayName => Assessment.Name;

	public AssessmentInfo Assessment { get; set; }

	public LocalAssessmentStageInfo(AssessmentInfo assessment)
	{
		Assessment = assessment;
	}

	public LocalAssessmentStageInfo(JsonObject data)
	{
		// fillDefaults is false, so parts absent from the saved data stay null instead of getting
		// defaults.
		Assessment = new AssessmentInfo((JsonObject)data["Assessment"], false);
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Assessment", Assessment.Serialize());
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
		Assessment.ExtractVariables(rectifier);
	}
}

public class SharedAssessmentStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.SharedAssessment;
	public override string DisplayText => "Shared Assessment: " + assessmentName;
	public override string DisplayName => assessmentName;

	/// <summary>
	/// Each read goes back to the saved file, so edits to the shared assessment reach every battery
	/// that names it. A missing file yields null.
	/// </summary>
	public AssessmentInfo Assessment => Serialization.AssessmentSerialization.GetSharedAssessment(assessmentName);

	public string assessmentName = "";

	public SharedAssessmentStageInfo(string assessmentName)
	{
		this.assessmentName = assessmentName;
	}

	public SharedAssessmentStageInfo(JsonObject data)
	{
		assessmentName = data["AssessmentName"];
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("AssessmentName", assessmentName);
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
		// When no saved assessment has this name, nothing is registered and no error is raised
		// here.
		Assessment?.ExtractVariables(rectifier);
	}
}
