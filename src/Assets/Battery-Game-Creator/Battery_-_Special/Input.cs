/*
 * An input stage holding a header, body text and labelled elements. Each element stores a variable
 * key and one of the types StageVariableElement can name. Unlike a report's elements, these
 * register their variables, so their keys take part in the type check made before a battery runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BGC.Scripting;
using LightJson;

public class InputStageElement : StageVariableElement
{
	public InputStageElement(string label, Type type, string key) : base(label, type, key) { }

	public InputStageElement(JsonObject data) : base(data) { }
}

public class InputStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.Input;
	public override string DisplayText => "Input: " + header;
	public override string DisplayName => header;

	public string header = "";
	public string body = "";
	public List<InputStageElement> inputElements;

	public InputStageInfo(string header, string body, List<InputStageElement> inputElements)
	{
		this.header = header;
		this.body = body;
		this.inputElements = inputElements;
	}

	public InputStageInfo(JsonObject data)
	{
		header = data["Header"];
		body = data["Body"];
		// Elements are rebuilt in saved order, and a Type name outside StageVariableElement's
		// table throws here.
		inputElements = data["Inputs"].AsJsonArray.Select(x => new InputStageElement(x.AsJsonObject)).ToList();
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Header", header);
		data.Add("Body", body);
		data.Add("Inputs", StageVariableElement.SerializeAll(inputElements));
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
		foreach (InputStageElement element in inputElements)
		{
			// DisplayText is passed so that a mismatch message names this stage, such as "Input:
			// Details".
			RegisterVariable(rectifier, element.key, element.type, DisplayText);
		}
	}
}
