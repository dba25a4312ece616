/*
 * Describes a stage that shows a visualization of an embedded assessment. The assessment is nested
 * in the JSON under the key Assessment, and the stage takes both its display name and its
 * variables from it.
 */
using BGC.UI.Dialogs;
using BGC.Parameters;
using BGC.Parameters.Exceptions;
using BGC.Scripting;
using LightJson;
using Stimuli;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class VisualizationStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.Visualization;
	public override string DisplayText => "Visualization: " + Assessment.Name;
	public override string DisplayName => Assessment.Name;

	public AssessmentInfo Assessment { get; set; }

	public VisualizationStageInfo(JsonObject data)
	{
		Assessment = new AssessmentInfo((JsonObject)data["Assessment"], false);
	}

	public VisualizationStageInfo(AssessmentInfo assessment)
	{
		Assessment = assessment;
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Assessment", Assessment.Serialize());
	}

	/// <summary>
	/// Hands variable registration entirely to the embedded assessment.
	/// </summary>
	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
		Assessment.ExtractVariables(rectifier);
	}
}
