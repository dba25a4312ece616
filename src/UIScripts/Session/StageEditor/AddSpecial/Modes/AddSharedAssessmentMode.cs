/*
 * Builds the editor that adds an existing shared assessment to a battery, chosen from a dropdown
 * of shared assessment names, with a toggle to embed a copy as a local assessment instead of
 * referencing it by name. The names are read in the constructor and again in Reset; when there are
 * none, the dropdown shows a single "None" entry and the valid flag is cleared, which makes
 * CurrentValuesValid return false. Like the new-assessment mode, it only creates stages, and
 * loading or updating throws.
 */
using BGC.Parameters.View;
using BGC.UI.Panels;
using BGC.UI.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This enables a Existing Shared Assessment Stage editor.  
/// </summary>
public class AddSharedAssessmentMode : AddSpecialModeBase
{
    private readonly AddSpecial.DropdownContainer sharedAssessmentDropdown;
    private readonly AddSpecial.LTWidgetContainer copyAsLocal;

    public override string Name { get { return "Shared Assessment"; } }

    /// <summary>
    /// False only while no shared assessment names exist; set in the constructor and Reset
    /// alongside the dropdown choices.
    /// </summary>
    private bool valid = true;

    public AddSharedAssessmentMode()
    {
        IEnumerable<string> assessmentNames = Serialization.AssessmentSerialization.GetSharedAssessmentNames();
        // Count() runs over the names once here, and the sequence is read again when the dropdown
        // is built.
        if (assessmentNames.Count() == 0) { assessmentNames = new string[] { "None" }; valid = false; }else { valid = true; }
        sharedAssessmentDropdown = new AddSpecial.DropdownContainer("Assessment", assessmentNames);
        copyAsLocal = new AddSpecial.LTWidgetContainer("Copy As Local", false);
    }

    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, sharedAssessmentDropdown.GetSettingWidget());
        AddWidgetToFrame(parent, copyAsLocal.GetSettingWidget());
    }

    public override bool CurrentValuesValid()
    {
        return valid;
    }

    public override void MarkInvalidFields()
    {
        Debug.LogError("Currently Unimplemented");
    }

    public override BatteryStageUIInfo NewBatteryStageUIInfo
    {
        get
        {
            BatteryStageInfo info;
            if (copyAsLocal.Toggled)
            {
                // Copy As Local wraps the Clone() result of the chosen shared assessment in a
                // local stage; otherwise the stage stores only the chosen name.
                info = new LocalAssessmentStageInfo(Serialization.AssessmentSerialization.GetSharedAssessment(sharedAssessmentDropdown.CurrentText).Clone());
            }
            else
            {
                info = new SharedAssessmentStageInfo(sharedAssessmentDropdown.CurrentText);
            }
            
            return new BatteryStageUIInfo(info);
        }
    }

    public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        throw new Exception("Unexpected LoadFromBatteryStageUIInfo on Shared");
    }

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        throw new Exception("Unexpected UpdateBatteryStageUIInfo on Shared");
    }

    public override void Reset()
    {
        // Returns the toggle to the constructor's default of off.
        copyAsLocal.Toggled = false;

        IEnumerable<string> assessmentNames = Serialization.AssessmentSerialization.GetSharedAssessmentNames();
        if(assessmentNames.Count() == 0) { assessmentNames = new string[] { "None" }; valid = false; } else { valid = true; }
        // The names are re-read so the dropdown reflects shared assessments added since the
        // constructor ran.
        sharedAssessmentDropdown.UpdateSelections(assessmentNames);
    }
}
