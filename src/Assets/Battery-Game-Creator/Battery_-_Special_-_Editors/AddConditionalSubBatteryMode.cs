/*
 * Editor mode for a sub-battery stage that runs only when a user script allows it. It collects a
 * stage name, a target battery from the saved batteries and the script text. The script is checked
 * by parsing it with a required bool RunBattery() function and is stored trimmed, with carriage
 * returns removed. A placeholder at dropdown index 0 stands for an absent or missing battery, and
 * firstInvalid records that the placeholder is there.
 */
using System.Collections.Generic;
using BGC.UI.Dialogs;
using BGC.Scripting;
using LightJson;
using System.Linq;
using UnityEngine;
using System;
using UnityEngine.UI;

public class AddConditionalSubBatteryMode : AddSpecialModeBase
{
	private readonly AddSpecial.StringWidgetContainer stageName;
	private readonly AddSpecial.DropdownContainer batteryDropdown;
	private readonly AddSpecial.ScriptInputWidgetContainer scriptText;

	public override string Name => "Conditional SubBattery";
	public override BatteryStageType EditorOfType => BatteryStageType.ConditionalSubBattery;

	/// <summary>
	/// Whether or not the first battery is invalid
	/// </summary>
	bool firstInvalid = false;

	private List<string> batteryNames;

	public AddConditionalSubBatteryMode()
	{
		stageName = new AddSpecial.StringWidgetContainer("Stage Name", "SubBattery");
		firstInvalid = false;
		batteryNames = Serialization.BatterySerialization.GetBatteryNames().ToList();
		// With no saved batteries, a None placeholder fills the dropdown and marks the first entry
		// invalid.
		if (batteryNames.Count == 0)
		{
			batteryNames.Add("None");
			firstInvalid = true;
		}

		batteryDropdown = new AddSpecial.DropdownContainer("SubBattery", batteryNames);

		scriptText = new AddSpecial.ScriptInputWidgetContainer(DEFAULT_SCRIPT, 800f);
	}

	public override void FillFrameWithWidgets(GameObject parent)
	{
		AddWidgetToFrame(parent, stageName.GetSettingWidget());
		AddWidgetToFrame(parent, batteryDropdown.GetSettingWidget());
		AddWidgetToFrame(parent, scriptText.GetSettingWidget());
	}

	public override bool CurrentValuesValid()
	{
		// An empty name, or the placeholder entry being selected, fails before the script is
		// parsed.
		if (string.IsNullOrEmpty(stageName.Text) || (firstInvalid && batteryDropdown.CurrentIndex == 0))
			return false;

		try
		{
			// The script must parse and declare RunBattery returning bool. A parse error is shown
			// in a modal dialog with its line and column, and the values count as invalid.
			ScriptParser.LexAndParseScript(scriptText.Text, new[]
			{
				new FunctionSignature("RunBattery", typeof(bool))
			});
		}
		catch (ScriptParsingException ex)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.Accept, "Parsing Error",
				string.Format("A parsing error occurred on Line {0}, Column {1}:\n{2}", ex.line, ex.column, ex.Message));

			return false;
		}

		return true;
	}

	public override void MarkInvalidFields()
	{
		Debug.LogError("Currently Unimplemented");
	}

	public override BatteryStageUIInfo NewBatteryStageUIInfo =>
		new BatteryStageUIInfo(new ConditionalSubBatteryStageInfo(stageName.Text, batteryDropdown.CurrentText.Trim(), scriptText.Text.Trim().Replace("\r", "")));

	public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		var asSubBat = info.StageInfo as ConditionalSubBatteryStageInfo;
		if (asSubBat == null)
		{
			throw new ArgumentException("Unable to cast ConditionalSubBatteryStageInfo.  Probably wrong type.");
		}
		stageName.Text = asSubBat.stageName.Trim();
		firstInvalid = false;
		batteryNames = Serialization.BatterySerialization.GetBatteryNames().ToList();
		// If the stored battery is not among the saved ones, a "<Missing> name" entry goes first
		// so the stored name stays visible. For example, stored Foo with batteries A and B gives
		// "<Missing> Foo", A, B, and sets firstInvalid.
		if (batteryNames.Count == 0)
		{
			batteryNames.Add("<Missing> " + asSubBat.batteryName);
			firstInvalid = true;
		}
		else if (batteryNames.IndexOf(asSubBat.batteryName) == -1)
		{
			batteryNames.Insert(0, "<Missing> " + asSubBat.batteryName);
			firstInvalid = true;
		}
		batteryDropdown.UpdateSelections(batteryNames);
		batteryDropdown.SetSelection(asSubBat.batteryName, false);

		scriptText.Text = asSubBat.scriptText.Trim().Replace("\r","");
	}

	public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		var asSubBat = info.StageInfo as ConditionalSubBatteryStageInfo;
		if (asSubBat == null)
		{
			throw new ArgumentException("Unable to cast SubBatteryStageInfo.  Probably wrong type.");
		}
		// Writes in place; the battery name is trimmed and the script normalised the same way as
		// for a new stage.
		asSubBat.stageName = stageName.Text;
		asSubBat.batteryName = batteryDropdown.CurrentText.Trim();
		asSubBat.scriptText = scriptText.Text.Trim().Replace("\r", "");
	}

	const string DEFAULT_SCRIPT =
		"//Should the associated battery run?\nbool RunBattery()\n{\n    return true;\n}";

	public override void Reset()
	{
		firstInvalid = false;
		batteryNames = Serialization.BatterySerialization.GetBatteryNames().ToList();
		if (batteryNames.Count == 0)
		{
			batteryNames.Add("None");
			firstInvalid = true;
		}
		batteryDropdown.UpdateSelections(batteryNames);
		stageName.Text = "SubBattery";
		scriptText.Text = DEFAULT_SCRIPT.Replace("\r", "");
	}
}
