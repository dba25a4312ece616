/*
 * Edits a UCMRT matrix-reasoning stage: an assessment label, tutorial and ending-score toggles,
 * and an integer form number. Values live in AddSpecial containers. LoadFromBatteryStageUIInfo
 * copies a MatrixReasoningStageInfo into them, UpdateBatteryStageUIInfo and NewBatteryStageUIInfo
 * copy them out, and Reset restores the constructor defaults.
 */
using UnityEngine;

public class AddUCMRTMode : AddSpecialModeBase
{

    private readonly AddSpecial.StringWidgetContainer assessmentLabel;
    private readonly AddSpecial.LTWidgetContainer showTutorial;
    private readonly AddSpecial.LTWidgetContainer showEndingScore;
    private readonly AddSpecial.IntWidgetContainer formNumber;

    public override string Name
    {
        get
        {
            return "Cognitive: UCMRT";
        }
    }

    public override BatteryStageType EditorOfType
    {
        get
        {
            return BatteryStageType.MatrixReasoning;
        }
    }

    public AddUCMRTMode()
    {
        assessmentLabel = new AddSpecial.StringWidgetContainer("Assessment Label", "UCMRT");
        showTutorial = new AddSpecial.LTWidgetContainer("Show Tutorial", true);
        showEndingScore = new AddSpecial.LTWidgetContainer("Show Ending Score", false);
        // The form number starts at 0, the low end of the range CurrentValuesValid accepts.
        formNumber = new AddSpecial.IntWidgetContainer("Form Number", 0);
    }

    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, assessmentLabel.GetSettingWidget());
        AddWidgetToFrame(parent, showTutorial.GetSettingWidget());
        AddWidgetToFrame(parent, showEndingScore.GetSettingWidget());
        AddWidgetToFrame(parent, formNumber.GetSettingWidget());
    }

    public override bool CurrentValuesValid()
    {
        // Only the form number is checked: 0, 1 and 2 pass, while -1 or 3 make the stage invalid.
        // The label is not checked, so an empty label passes.
        if (formNumber.Value < 0 || formNumber.Value > 2)
        {
            return false;
        }
        return true;
    }

    public override void MarkInvalidFields()
    {
        Debug.LogError("Currently Unimplemented");
    }

    public override BatteryStageUIInfo NewBatteryStageUIInfo
    {
        get
        {
            // The ending-score toggle maps to the stage info's showScore field; the other values
            // map to fields of matching names.
            return new BatteryStageUIInfo(
                new MatrixReasoningStageInfo(assessmentLabel.Text, showTutorial.Toggled, showEndingScore.Toggled, formNumber.Value)
            );
        }
    }

    public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        // Any stage info that is not a MatrixReasoningStageInfo makes the as-cast null and is
        // rejected with an ArgumentException.
        MatrixReasoningStageInfo matrixReasoningStageInfo = info.StageInfo as MatrixReasoningStageInfo;
        if (matrixReasoningStageInfo == null)
        {
            throw new System.ArgumentException("Unable to cast MatrixReasoningStageInfo.  Probably wrong type.");
        }

        assessmentLabel.Text = matrixReasoningStageInfo.assessmentLabel;
        showTutorial.Toggled = matrixReasoningStageInfo.showTutorial;
        showEndingScore.Toggled = matrixReasoningStageInfo.showScore;
        // Loading does no range check, so a stored form number outside 0 to 2 is shown as is and
        // only fails later in CurrentValuesValid.
        formNumber.Value = matrixReasoningStageInfo.formNumber;
    }

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        MatrixReasoningStageInfo matrixReasoningStageInfo = info.StageInfo as MatrixReasoningStageInfo;
        if (matrixReasoningStageInfo == null)
        {
            throw new System.ArgumentException("Unable to cast MatrixReasoningStageInfo.  Probably wrong type.");
        }

        matrixReasoningStageInfo.assessmentLabel = assessmentLabel.Text;
        matrixReasoningStageInfo.showTutorial = showTutorial.Toggled;
        matrixReasoningStageInfo.showScore = showEndingScore.Toggled;
        matrixReasoningStageInfo.formNumber = formNumber.Value;

    }
    public override void Reset()
    {
        assessmentLabel.Text = "UCMRT";
        showTutorial.Toggled = true;
        showEndingScore.Toggled = false;
        formNumber.Value = 0;
    }
}
