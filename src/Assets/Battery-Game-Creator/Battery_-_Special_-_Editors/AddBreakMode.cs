/*
 * Editor mode for break stages. Four widgets hold a label, a duration and two toggles. The mode
 * builds a new BreakStageInfo from them, loads them from an existing one, or writes them back into
 * it. The constructor defaults are repeated in Reset, so the two must change together.
 */
using System;
using LightJson;
using UnityEngine;

public class AddBreakMode : AddSpecialModeBase
{
    private readonly AddSpecial.StringWidgetContainer breakLabel;
    private readonly AddSpecial.IntWidgetContainer breakDuration;
    private readonly AddSpecial.LTWidgetContainer allowSkipBreak;
    private readonly AddSpecial.LTWidgetContainer automaticallyEndBreak;

    public override string Name => "Break";
    public override BatteryStageType EditorOfType => BatteryStageType.Break;


    public AddBreakMode()
    {
        breakLabel = new AddSpecial.StringWidgetContainer("Label", "Battery will resume after a short break.");
        breakDuration = new AddSpecial.IntWidgetContainer("Duration", 30);
        automaticallyEndBreak = new AddSpecial.LTWidgetContainer("Automatically End Break", true);
        allowSkipBreak = new AddSpecial.LTWidgetContainer("Allow \"Skip Break\"", true);
    }

    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, breakLabel.GetSettingWidget());
        AddWidgetToFrame(parent, breakDuration.GetSettingWidget());
        AddWidgetToFrame(parent, automaticallyEndBreak.GetSettingWidget());
        AddWidgetToFrame(parent, allowSkipBreak.GetSettingWidget());
    }

    public override bool CurrentValuesValid()
    {
        // Only the duration is checked: zero or negative values fail, while an empty label passes.
        return breakDuration.Value > 0;
    }

    public override void MarkInvalidFields()
    {
        Debug.LogError("Currently Unimplemented");
    }

    /// <summary>
    /// Each access builds a new stage from the current widget values.
    /// </summary>
    public override BatteryStageUIInfo NewBatteryStageUIInfo => 
		new BatteryStageUIInfo(new BreakStageInfo(breakDuration.Value, breakLabel.Text, automaticallyEndBreak.Toggled, allowSkipBreak.Toggled));


	public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
		// The stage must already be a BreakStageInfo; any other stage type throws
		// ArgumentException before any field is copied.
		var asBreak = info.StageInfo as BreakStageInfo;
		if (asBreak == null)
		{
            throw new ArgumentException("Unable to cast BreakUIInfo.  Probably wrong type.");
		}
        breakLabel.Text = asBreak.breakText;
        breakDuration.Value = asBreak.breakDuration;
		automaticallyEndBreak.Toggled = asBreak.automaticallyEndBreak;
		allowSkipBreak.Toggled = asBreak.allowSkipBreak;
	}

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
		// Edits the existing stage object in place instead of replacing it, so every holder of
		// that object sees the new values.
		var asBreak = info.StageInfo as BreakStageInfo;
		if (asBreak == null)
		{
            throw new ArgumentException("Unable to cast BreakUIInfo.  Probably wrong type.");
		}
        asBreak.breakDuration = breakDuration.Value;
        asBreak.breakText = breakLabel.Text;
		asBreak.automaticallyEndBreak = automaticallyEndBreak.Toggled;
		asBreak.allowSkipBreak = allowSkipBreak.Toggled;
    }

	public override void Reset()
    {
        // Restores the same defaults the constructor sets.
        breakLabel.Text = "Battery will resume after a short break.";
        breakDuration.Value = 30;
		automaticallyEndBreak.Toggled = true;
		allowSkipBreak.Toggled = true;
    }
}
