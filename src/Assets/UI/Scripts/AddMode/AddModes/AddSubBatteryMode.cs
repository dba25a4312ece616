/*
 * Edits a sub-battery stage: a stage name plus a dropdown of saved battery names from
 * Serialization.BatterySerialization.GetBatteryNames. The constructor, Reset and
 * LoadFromBatteryStageUIInfo each rebuild the name list. When the list is empty or the stored name
 * is missing, they put a placeholder at index 0 and set firstInvalid so that CurrentValuesValid
 * rejects that placeholder.
 */
using System.Linq;
using UnityEngine;

public class AddSubBatteryMode : AddSpecialModeBase
{

    private readonly AddSpecial.StringWidgetContainer stageName;
    private readonly AddSpecial.DropdownContainer batteryDropdown;

    /// <summary>
    /// True when entry 0 of batteryNames is a placeholder rather than a real saved battery.
    /// </summary>
    private bool firstInvalid;

    private System.Collections.Generic.List<string> batteryNames;

    public override string Name
    {
        get
        {
            return "SubBattery";
        }
    }

    public override BatteryStageType EditorOfType
    {
        get
        {
            return BatteryStageType.SubBattery;
        }
    }

    public AddSubBatteryMode()
    {
        stageName = new AddSpecial.StringWidgetContainer("Stage Name", "SubBattery");

        firstInvalid = false;
        batteryNames = Serialization.BatterySerialization.GetBatteryNames().ToList();
        // With no saved batteries the only entry is "None", and no other choice can replace it, so
        // the stage stays invalid.
        if (batteryNames.Count == 0)
        {
            batteryNames.Add("None");
            firstInvalid = true;
        }

        batteryDropdown = new AddSpecial.DropdownContainer("SubBattery", batteryNames);
    }

    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, stageName.GetSettingWidget());
        AddWidgetToFrame(parent, batteryDropdown.GetSettingWidget());
    }

    public override bool CurrentValuesValid()
    {
        return !string.IsNullOrEmpty(stageName.Text) && (!firstInvalid || batteryDropdown.CurrentIndex != 0);
    }

    public override void MarkInvalidFields()
    {
        Debug.LogError("Currently Unimplemented");
    }

    public override BatteryStageUIInfo NewBatteryStageUIInfo
    {
        get
        {
            return new BatteryStageUIInfo(new SubBatteryStageInfo(stageName.Text, batteryDropdown.CurrentText));
        }
    }

    public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        SubBatteryStageInfo subBatteryStageInfo = info.StageInfo as SubBatteryStageInfo;
        if (subBatteryStageInfo == null)
        {
            throw new System.ArgumentException("Unable to cast SubBatteryStageInfo.  Probably wrong type.");
        }

        stageName.Text = subBatteryStageInfo.stageName;

        firstInvalid = false;
        batteryNames = Serialization.BatterySerialization.GetBatteryNames().ToList();
        // Example: saved names [A, B] with stored name C give [<Missing> C, A, B]; an empty saved
        // list gives just [<Missing> C].
        if (batteryNames.Count == 0)
        {
            batteryNames.Add("<Missing> " + subBatteryStageInfo.batteryName);
            firstInvalid = true;
        } 
        else if (batteryNames.IndexOf(subBatteryStageInfo.batteryName) == -1)
        {
            batteryNames.Insert(0, "<Missing> " + subBatteryStageInfo.batteryName);
            firstInvalid = true;
        }
        // UpdateSelections resets the index to 0. SetSelection then moves it to the stored name
        // when that name is present, and otherwise leaves it on the <Missing> entry, since
        // addInvalidOnFail is false.
        batteryDropdown.UpdateSelections(batteryNames);
        batteryDropdown.SetSelection(subBatteryStageInfo.batteryName);
    }

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        SubBatteryStageInfo subBatteryStageInfo = info.StageInfo as SubBatteryStageInfo;
        if (subBatteryStageInfo == null)
        {
            throw new System.ArgumentException("Unable to cast SubBatteryStageInfo.  Probably wrong type.");
        }
        subBatteryStageInfo.stageName = stageName.Text;
        subBatteryStageInfo.batteryName = batteryDropdown.CurrentText;
    }

    public override void Reset()
    {
        firstInvalid = false;
        batteryNames = Serialization.BatterySerialization.GetBatteryNames().ToList();
        if (batteryNames.Count == 0)
        {
            batteryNames.Add("None");
            firstInvalid = true;
        }
        // The index returns to 0, selecting the first saved battery or the "None" placeholder.
        batteryDropdown.UpdateSelections(batteryNames);

        stageName.Text = "SubBattery";
    }
}
