/*
 * Editor mode that copies an existing stage from a saved battery. One dropdown picks the battery,
 * and the second lists that battery's stages by display text. The chosen stage is then cloned. The
 * valid flag records whether a real stage can be picked and is recomputed whenever the battery
 * list or the selected battery changes.
 */
using System.Collections.Generic;
using BGC.UI.Dialogs;
using LightJson;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;
using Serialization;

public class AddClonedStageMode : AddSpecialModeBase
{
	private readonly AddSpecial.DropdownContainer batteryDropdown;
	private readonly AddSpecial.DropdownContainer stageDropdown;

	private BatteryInfo selectedBattery;

	public override string Name => "Clone Battery Stage";
			
	private bool valid = true;

	public AddClonedStageMode()
	{
		IEnumerable<string> batteryNames = BatterySerialization.GetBatteryNames();
		IEnumerable<string> stages;

		// With no saved batteries, both dropdowns show a single None entry and the mode reports
		// itself invalid.
		if (batteryNames.Count() == 0)
		{
			batteryNames = new string[] { "None" };
			stages = new string[] { "None" };
			valid = false;
		}
		else
		{
			valid = true;
			selectedBattery = BatterySerialization.GetBattery(batteryNames.First());
			stages = selectedBattery.batteryStages.Select(x => x.DisplayText);

			if (stages.Count() == 0)
			{
				stages = new string[] { "None" };
				valid = false;
			}
		}

		batteryDropdown = new AddSpecial.DropdownContainer("Battery", batteryNames, OnBatteryChange);
		stageDropdown = new AddSpecial.DropdownContainer("Stage", stages);
	}


	private void OnBatteryChange(int index)
	{
		selectedBattery = BatterySerialization.GetBattery(batteryDropdown.CurrentText);
		// A name that no longer resolves gives a null selectedBattery, which is treated like a
		// battery with no stages.
		var stages = selectedBattery?.batteryStages.Select(x => x.DisplayText) ?? new string[] { };

		if (stages.Count() == 0)
		{
			stages = new[] { "None" };
			valid = false;
		}
		else
		{
			valid = true;
		}

		stageDropdown.UpdateSelections(stages);
	}

	public override void FillFrameWithWidgets(GameObject parent)
	{
		AddWidgetToFrame(parent, batteryDropdown.GetSettingWidget());
		AddWidgetToFrame(parent, stageDropdown.GetSettingWidget());
	}

	public override bool CurrentValuesValid()
	{
		return valid;
	}

	public override void MarkInvalidFields()
	{
		Debug.LogError("Currently Unimplemented");
	}

	/// <summary>
	/// The stage dropdown index maps straight into batteryStages because its entries were built
	/// from that list in the same order.
	/// </summary>
	public override BatteryStageUIInfo NewBatteryStageUIInfo =>
		new BatteryStageUIInfo(selectedBattery.batteryStages[stageDropdown.CurrentIndex].Clone());

	public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		// This mode only creates new stages, so loading or updating an existing stage through it
		// throws.
		throw new System.Exception("Unexpected LoadFromBatteryStageUIInfo on Shared");
	}

	public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		throw new System.Exception("Unexpected UpdateBatteryStageUIInfo on Shared");
	}

	public override void Reset()
	{
		IEnumerable<string> batteryNames = BatterySerialization.GetBatteryNames();

		
		if (batteryNames.Count() == 0)
		{
			batteryNames = new string[] { "None" };
			valid = false;
		}
		else
		{
			valid = true;
		}
				
		batteryDropdown.UpdateSelections(batteryNames);
		if (valid)
		{
			// Rebuilds the stage list and the valid flag from the battery dropdown's current text;
			// the index argument is not read.
			OnBatteryChange(0);
		}
	}
}
