/*
 * Edits a Likert-scale survey stage whose settings are all text: a stage label, window title,
 * question, low and high descriptions, and an output key. Each setting lives in its own AddSpecial
 * container, so values set here persist whether or not the widgets have been built.
 * LoadFromBatteryStageUIInfo copies a SurveyStageInfo into the containers,
 * UpdateBatteryStageUIInfo copies them back into an existing one, NewBatteryStageUIInfo builds a
 * fresh one, and Reset restores the constructor defaults.
 */
using UnityEngine;

using System;

public class AddSurveyMode : AddSpecialModeBase
{

    private readonly AddSpecial.StringWidgetContainer stageLabel;
    private readonly AddSpecial.StringWidgetContainer windowTitle;
    private readonly AddSpecial.HeaderWidgetContainer questionHeader;
    private readonly AddSpecial.InputWidgetContainer question;
    private readonly AddSpecial.StringWidgetContainer lowerBound;
    private readonly AddSpecial.StringWidgetContainer upperBound;
    private readonly AddSpecial.KeyWidgetContainer keyInput;

    public override string Name
    {
        get
        {
            return "Likert Scale Question";
        }
    }

    public override BatteryStageType EditorOfType
    {
        get
        {
            return BatteryStageType.Survey;
        }
    }

    public AddSurveyMode()
    {
        stageLabel = new AddSpecial.StringWidgetContainer("Battery Stage Label", "Survey");
        windowTitle = new AddSpecial.StringWidgetContainer("Title", "Survey");
        questionHeader = new AddSpecial.HeaderWidgetContainer("Question");
        // The question box has no label of its own; the "Question" header added just before it in
        // FillFrameWithWidgets titles it.
        question = new AddSpecial.InputWidgetContainer("");
        lowerBound = new AddSpecial.StringWidgetContainer("Low Description", "");
        upperBound = new AddSpecial.StringWidgetContainer("High Description", "");
        keyInput = new AddSpecial.KeyWidgetContainer("Output Key", "");
    }

    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, stageLabel.GetSettingWidget());
        AddWidgetToFrame(parent, windowTitle.GetSettingWidget());
        AddWidgetToFrame(parent, questionHeader.GetSettingWidget());
        AddWidgetToFrame(parent, question.GetSettingWidget());
        AddWidgetToFrame(parent, lowerBound.GetSettingWidget());
        AddWidgetToFrame(parent, upperBound.GetSettingWidget());
        AddWidgetToFrame(parent, keyInput.GetSettingWidget());
    }

    public override bool CurrentValuesValid()
    {
        // No field is checked, so an empty question, description or key is accepted.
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
            // Only this path trims the key: " score " is stored as "score".
            // UpdateBatteryStageUIInfo stores the key as entered.
            return new BatteryStageUIInfo(new SurveyStageInfo(stageLabel.Text, windowTitle.Text, question.Text, lowerBound.Text, upperBound.Text, keyInput.Key.Trim()));
        }
    }

    public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        // The as-cast yields null for any other stage info type, and that case is turned into an
        // ArgumentException before any field is touched.
        SurveyStageInfo surveyInfo = info.StageInfo as SurveyStageInfo;
        if (surveyInfo == null)
        {
            throw new System.ArgumentException("Unable to cast SurveyStageInfo.  Probably wrong type.");
        }
        stageLabel.Text = surveyInfo.label;
        windowTitle.Text = surveyInfo.title;
        question.Text = surveyInfo.question;
        lowerBound.Text = surveyInfo.lowerBound;
        upperBound.Text = surveyInfo.upperBound;
        // Each container setter also refreshes its widget if it has been built, so loaded values
        // show at once.
        keyInput.Key = surveyInfo.outputKey;
    }

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        SurveyStageInfo surveyInfo = info.StageInfo as SurveyStageInfo;
        if (surveyInfo == null)
        {
            throw new System.ArgumentException("Unable to cast SurveyStageInfo.  Probably wrong type.");
        }
        surveyInfo.label = stageLabel.Text;
        surveyInfo.title = windowTitle.Text;
        surveyInfo.question = question.Text;
        surveyInfo.lowerBound = lowerBound.Text;
        surveyInfo.upperBound = upperBound.Text;
        surveyInfo.outputKey = keyInput.Key;
    }

    public override void Reset()
    {
        // These values match the ones the constructor gives the containers.
        stageLabel.Text = "Survey";
        windowTitle.Text = "Survey";
        question.Text = "";
        lowerBound.Text = "";
        upperBound.Text = "";
        keyInput.Key = "";
    }
}
