/*
 * Editor mode for an input screen stage: a window name, instructions and a growable list of rows,
 * each with a label, a variable name and a key type. The inputs list is the only record of rows.
 * AddInput and DeleteInputPressed keep that list and the widgets on screen in step, and the column
 * header row is shown only while at least one row exists. Loading, updating and building a stage
 * all pair rows with InputStageElement entries by position.
 */
using LightJson;
using System;
using System.Collections.Generic;
using BGC.Scripting;
using UnityEngine;
using System.Linq;

public class AddExpInputMode : AddSpecialModeBase
{
	private readonly AddSpecial.StringWidgetContainer windowName;
	private readonly AddSpecial.StringWidgetContainer windowInstructions;
	private readonly AddSpecial.SpacerWidgetContainer inputSpacer;
	private readonly AddSpecial.InputWidgetHeaderContainer inputLabel;
	private readonly AddSpecial.LLLWidgetContainer inputColumnHeaders;
	
	public override string Name => "Input Values Screen";
	public override BatteryStageType EditorOfType => BatteryStageType.Input;

	/// <summary>
	/// Order matters: index i of this list pairs with index i of the stage's inputElements.
	/// </summary>
	private readonly List<AddSpecial.LKBWidgetContainer> inputs = new List<AddSpecial.LKBWidgetContainer>();

	public AddExpInputMode()
	{
		windowName = new AddSpecial.StringWidgetContainer("Window Name", "Input Window");
		windowInstructions = new AddSpecial.StringWidgetContainer("Window Instructions", "Enter Values");
		inputSpacer = new AddSpecial.SpacerWidgetContainer();
		inputLabel = new AddSpecial.InputWidgetHeaderContainer("Inputs", "Add Input");
		inputColumnHeaders = new AddSpecial.LLLWidgetContainer("", "Label", "Variable Name");

		inputLabel.GetButton().onClick.AddListener(AddInput);
	}

	public override void FillFrameWithWidgets(GameObject parent)
	{
		AddWidgetToFrame(parent, windowName.GetSettingWidget());
		AddWidgetToFrame(parent, windowInstructions.GetSettingWidget());
		AddWidgetToFrame(parent, inputSpacer.GetSettingWidget());
		AddWidgetToFrame(parent, inputLabel.GetSettingWidget());
		AddWidgetToFrame(parent, inputColumnHeaders.GetSettingWidget());
		// The headers go into the frame even with no rows, so AddInput can later find their parent
		// and position.
		if (inputs.Count == 0)
		{
			inputColumnHeaders.GetSettingWidget().SetActive(false);
		}

		for (int i = 0; i < inputs.Count; i++)
		{
			AddWidgetToFrame(parent, inputs[i].GetSettingWidget());
		}
	}

	public void AddInput()
	{
		// The delete handler captures this exact container, so deletion finds it by reference
		// rather than by an index that would shift after earlier rows are removed.
		var newEntry = new AddSpecial.LKBWidgetContainer("Variable Label", "variableName", "X", null);
		newEntry.GetButton().onClick.AddListener(() => { DeleteInputPressed(newEntry); });

		int lastSiblingIndex;
		GameObject parent;

		// The new row goes right after the last row, or right after the header when there are no
		// rows. For example, with the header at sibling index 4 and rows at 5 and 6, the new row
		// goes to 7.
		if (inputs.Count == 0)
		{
			inputColumnHeaders.GetSettingWidget().SetActive(true);
			lastSiblingIndex = inputColumnHeaders.GetSettingWidget().transform.GetSiblingIndex();
			parent = inputColumnHeaders.GetSettingWidget().transform.parent.gameObject;
		}
		else
		{
			lastSiblingIndex = inputs[inputs.Count - 1].GetSettingWidget().transform.GetSiblingIndex();
			parent = inputs[inputs.Count - 1].GetSettingWidget().transform.parent.gameObject;
		}

		inputs.Add(newEntry);
		AddWidgetToFrame(parent, newEntry.GetSettingWidget());
		newEntry.GetSettingWidget().transform.SetSiblingIndex(lastSiblingIndex + 1);
	}

	public void DeleteInputPressed(AddSpecial.LKBWidgetContainer container)
	{
		// Find input with matching stuff
		int toDeleteIndex = -1;
		bool found = false;
		// Compares by reference; a container not in the list throws ArgumentException.
		for (int i = 0; i < inputs.Count; i++)
		{
			if (inputs[i] == container)
			{
				toDeleteIndex = i;
				found = true;
				break;
			}
		}

		if (!found)
		{
			throw new ArgumentException("Unable to find expected input widget container");
		}

		inputs[toDeleteIndex].Obliterate();
		inputs.RemoveAt(toDeleteIndex);

		if (inputs.Count == 0)
		{
			inputColumnHeaders.GetSettingWidget().SetActive(false);
		}
	}

	public override bool CurrentValuesValid()
	{
		foreach (var input in inputs)
		{
			// Only an empty variable name makes the screen invalid; labels and duplicate names are
			// not checked.
			if (input.Key == "")
			{
				return false;
			}
		}

		return true;
	}

	public override void MarkInvalidFields()
	{
		Debug.LogError("Currently Unimplemented");
	}

	public override BatteryStageUIInfo NewBatteryStageUIInfo
	{
		get {
			var inputElements = new List<InputStageElement>();
			
			foreach (var input in inputs)
			{
				inputElements.Add(new InputStageElement(input.Label, input.KeyType, input.Key));
			}

			return new BatteryStageUIInfo(
				new InputStageInfo(windowName.Text, windowInstructions.Text, inputElements));
		}
	}

	public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		var asInput = info.StageInfo as InputStageInfo;
		if (asInput == null)
		{
			throw new ArgumentException("Unable to cast InputStageInfo.  Probably wrong type.");
		}
		windowName.Text = asInput.header;
		windowInstructions.Text = asInput.body;

		// Existing rows are reused for the first elements, new containers are made for any extra
		// elements, and rows beyond the element count are obliterated and removed. For example, 3
		// rows and 2 stored elements overwrite rows 0 and 1 and remove row 2.
		for (int i = 0; i < asInput.inputElements.Count; i++)
		{
			var element = asInput.inputElements[i];
			if (i < inputs.Count)
			{
				inputs[i].Label = element.label;
				inputs[i].KeyType = element.type;
				inputs[i].Key = element.key;
			}
			else
			{
				var newEntry = new AddSpecial.LKBWidgetContainer(element.label, element.key, "X", element.type);
				// Clears any listeners before attaching the delete handler that captures this
				// container.
				newEntry.GetButton().onClick.RemoveAllListeners();
				newEntry.GetButton().onClick.AddListener(() => { DeleteInputPressed(newEntry); });

				inputs.Add(newEntry);
			}
		}

		if (inputs.Count > asInput.inputElements.Count)
		{
			for (int i = asInput.inputElements.Count; i < inputs.Count; i++)
			{
				inputs[i].Obliterate();
			}

			inputs.RemoveRange(asInput.inputElements.Count, inputs.Count - asInput.inputElements.Count);
		}
	}

	public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		var asInput = info.StageInfo as InputStageInfo;
		if (asInput == null)
		{
			throw new ArgumentException("Unable to cast InputUIInfo.  Probably wrong type.");
		}

		asInput.header = windowName.Text;
		asInput.body = windowInstructions.Text;

		// Mirrors the load: elements are overwritten by position, extra rows are appended, and
		// surplus elements are trimmed, all in the stage's own list.
		for (int i = 0; i < inputs.Count; i++)
		{
			var input = inputs[i];

			if (i < asInput.inputElements.Count)
			{
				asInput.inputElements[i] = new InputStageElement(input.Label, input.KeyType, input.Key);
			}
			else
			{
				asInput.inputElements.Add(new InputStageElement(input.Label, input.KeyType, input.Key));
			}
		}

		if (asInput.inputElements.Count > inputs.Count)
		{
			asInput.inputElements.RemoveRange(inputs.Count, asInput.inputElements.Count - inputs.Count);
		}
	}

	public override void Reset()
	{
		windowName.Text = "Input Window";
		windowInstructions.Text = "Enter Values";

		// Every row is obliterated and the list is emptied; the window fields go back to the
		// constructor defaults.
		for (int i = 0; i < inputs.Count; i++)
		{
			inputs[i].Obliterate();
		}

		inputs.Clear();
	}
}
