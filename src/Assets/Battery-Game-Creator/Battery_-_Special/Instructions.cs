/*
 * An instructions stage: a header and a list of elements. Text is the only element kind with a
 * class, so loading and saving both deal in text elements alone. The stage is saved as Header plus
 * an Elements array of objects that carry Type and Text.
 */
using System.Collections.Generic;
using System.Linq;
using BGC.Scripting;
using LightJson;

public abstract class InstructionsUIElement
{
	public enum InstructionType
	{
		Text,
		Image
	}

	public abstract InstructionType ElementType { get; }
}

public class InstructionsUITextElement : InstructionsUIElement
{
	public override InstructionType ElementType => InstructionType.Text;

	public string text = "";

	public InstructionsUITextElement(string text)
	{
		this.text = text;
	}
}

public class InstructionsStageInfo : BatteryStageInfo
{
	public override BatteryStageType StageType => BatteryStageType.Instructions;
	public override string DisplayText => "Instructions: " + header;
	public override string DisplayName => header;

	public string header = "";
	public List<InstructionsUIElement> instructionsElements;

	public InstructionsStageInfo(string header, List<InstructionsUIElement> instructionsElements)
	{
		this.header = header;
		this.instructionsElements = instructionsElements;
	}

	public InstructionsStageInfo(JsonObject data)
	{
		header = data["Header"];
		// Text is the only element type that can be made
		instructionsElements = data["Elements"].AsJsonArray
			.Select(x => (InstructionsUIElement)new InstructionsUITextElement(x.AsJsonObject["Text"])).ToList();
	}

	protected override void SerializeInto(JsonObject data)
	{
		data.Add("Header", header);

		JsonArray elements = new JsonArray();
		// The loop's declared type casts each element to InstructionsUITextElement, so every
		// element in the list must be a text element when the stage is saved.
		foreach (InstructionsUITextElement element in instructionsElements)
		{
			// "Type" is written as the enum name "Text", but the JSON constructor ignores it and
			// reads only "Text".
			elements.Add(new JsonObject { { "Type", element.ElementType.ToString() }, { "Text", element.text } });
		}
		data.Add("Elements", elements);
	}

	public override void UpdateStateVarRectifier(InputRectificationContainer rectifier)
	{
	}
}
