/*
 * Builds the editor that creates a new auditory assessment stage from a name and an Add As Local
 * toggle. CurrentValuesValid rejects an empty name and, when the toggle is off, a name already
 * used by a shared assessment. Reading NewBatteryStageUIInfo either wraps the new assessment in a
 * local stage, or first saves it as a shared assessment and then references it by name, showing a
 * modal and returning null if the save does not produce a new entry. The mode only creates stages:
 * loading or updating an existing one throws, and it keeps the base EditorOfType of
 * BatteryStageType.MAX.
 */
using BGC.Parameters;
using BGC.Parameters.View;
using Stimuli;
using BGC.UI.Panels;
using BGC.UI.Dialogs;
using System;
using UnityEngine;

/// <summary>
/// This enables a New Assessment Stage editor.  
/// </summary>
public class AddNewAssessmentMode : AddSpecialModeBase
{
    private readonly AddSpecial.StringWidgetContainer newAssessmentName;
    private readonly AddSpecial.LTWidgetContainer addAsLocal;

    public override string Name { get { return "New Auditory Assessment"; } }

    public AddNewAssessmentMode()
    {
        newAssessmentName = new AddSpecial.StringWidgetContainer("Stage Name", "");
        // Defaults to local, which Reset restores.
        addAsLocal = new AddSpecial.LTWidgetContainer("Add As Local", true);
    }

    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, newAssessmentName.GetSettingWidget());
        AddWidgetToFrame(parent, addAsLocal.GetSettingWidget());
    }

    public override bool CurrentValuesValid()
    {
        // An empty name is rejected whether or not the toggle is on.
        if (newAssessmentName.Text == "")
        {
            return false;
        }

        // *Unless we are adding a local assessment, we do not say a name is valid if it's already taken.
        return addAsLocal.Toggled || Serialization.AssessmentSerialization.GetSharedAssessment(newAssessmentName.Text) == null;
    }

    public override void MarkInvalidFields()
    {
        Debug.LogError("Currently Unimplemented");
    }

    public override BatteryStageUIInfo NewBatteryStageUIInfo
    {
        get
        {
            // The name is set before the partial property group is built, and both happen before
            // the info is wrapped locally or saved as shared.
            AssessmentInfo newInfo = new AssessmentInfo();
            newInfo.Name = newAssessmentName.Text;

            ((BGC.Parameters.IPropertyGroup)newInfo).BuildPartialPropertyGroup();

            if (addAsLocal.Toggled)
            {
                return new BatteryStageUIInfo(new LocalAssessmentStageInfo(newInfo));
            }
            else
            {
                // Reading this property saves to shared storage as a side effect; only SavedNew
                // yields a stage, and every other result shows a modal and returns null, so
                // callers must handle a null stage.
                SaveDataResult addResult = Serialization.AssessmentSerialization.AddSharedAssessment(newInfo, false);
                switch (addResult)
                {
                    case SaveDataResult.SavedNew:
                        return new BatteryStageUIInfo(new SharedAssessmentStageInfo(newAssessmentName.Text));
                    case SaveDataResult.OverwriteLocked:
                        ModalDialog.ShowSimpleModal(ModalDialog.Mode.Modal, "Assessment Creation Failed", "Standard Shared Assessment already exists with name " + newAssessmentName.Text + ".");
                        return null;
                    case SaveDataResult.OverwriteQuery:
                        ModalDialog.ShowSimpleModal(ModalDialog.Mode.Modal, "Assessment Creation Failed", "Shared assessment already exists with name " + newAssessmentName.Text + ".");
                        return null;
                    default:
                        ModalDialog.ShowSimpleModal(ModalDialog.Mode.Modal, "Assessment Creation Failed", String.Format("Unable to save with name {0}.  Result: {1}.", newAssessmentName.Text, addResult));
                        // Unlisted results are also logged with the result value.
                        Debug.LogError(String.Format("Unable to save with name {0}.  Result: {1}", newAssessmentName.Text, addResult));
                        return null;
                }
            }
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
        newAssessmentName.Text = "";
        addAsLocal.Toggled = true;
    }
}
