/*
 * Describes a Likert survey stage: a label, a title, a question, the two scale end labels and an
 * optional output key. The JSON constructor and SerializeInto mirror each other.
 * UpdateStateVarRectifier registers the output key as an int variable so the answer can be used
 * elsewhere.
 */
using System.Linq;
using BGC.UI.Dialogs;
using BGC.Parameters;
using BGC.Parameters.Exceptions;
using System.Collections.Generic;
using BGC.Scripting;
using LightJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SurveyStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.Survey;
	public override string DisplayText => "Likert: " + label;
	public override string DisplayName => label;

	public string label = "";
	public string title = "";
	public string question = "";
	public string lowerBound = "";
	public string upperBound = "";
	public string outputKey = "";

	public SurveyStageInfo(string label, string title, string question, string lowerBound, string upperBound, string outputKey)
	{
		this.label = label;
		this.title = title;
		this.question = question;
		this.lowerBound = lowerBound;
		this.upperBound = upperBound;
		this.outputKey = outputKey;
	}

	public SurveyStageInfo(JsonObject data)
	{
		label = data["Label"];
		title = data["Title"];
		question = data["Question"];
		lowerBound = data["LowerBound"];
		upperBound = data["UpperBound"];
		// OutputKey is optional in stored data, and a missing key becomes the empty string, which
		// means the stage has no output variable.
		outputKey = data.ContainsKey("OutputKey") ? data["OutputKey"].AsString : "";
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Label", label);
		data.Add("Title", title);
		data.Add("Question", question);
		data.Add("LowerBound", lowerBound);
		data.Add("UpperBound", upperBound);

		// An empty key is left out rather than written, which matches the default on the read
		// side.
		if (outputKey != "")
			data.Add("OutputKey", outputKey);
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
		if (outputKey == "")
			return;

		// Once this stage supplies the key, the key leaves the unsatisfied set.
		if (rectifier.unsatisfiedVariables.Contains(outputKey))
			rectifier.unsatisfiedVariables.Remove(outputKey);

		if (rectifier.typeMapping.ContainsKey(outputKey))
		{
			// A key already mapped to a type other than int conflicts with this stage's int
			// answer, so it throws KeyMismatchException. An existing int mapping is kept as it is.
			if (rectifier.typeMapping[outputKey].valueType != typeof(int))
			{
				throw new KeyMismatchException(outputKey, DisplayText, typeof(int), rectifier.typeMapping[outputKey].valueType,
					$"Variable {outputKey} of type {typeof(int).Name} mismatched existing variable of type {rectifier.typeMapping[outputKey].valueType.Name}");
			}
		}
		else
		{
			rectifier.typeMapping.Add(outputKey, new KeyInfo(typeof(int), outputKey));
		}
	}
}
