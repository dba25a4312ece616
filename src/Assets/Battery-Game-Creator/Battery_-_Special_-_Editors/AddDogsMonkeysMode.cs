/*
 * Editor mode for the Dogs and Monkeys cognitive stage, offering only an assessment label and a
 * toggle for showing the ending score. It builds a new DogsAndMonkeysStageInfo from these two
 * widgets and copies values to and from an existing one. Reset restores the constructor defaults.
 */
using LightJson;
using System;
using UnityEngine;

public class AddDogsMonkeysMode : AddSpecialModeBase
{
	private readonly AddSpecial.StringWidgetContainer assessmentLabel;
	private readonly AddSpecial.LTWidgetContainer showEndingScore;
	
	public override string Name => "Cognitive: Dogs And Monkeys";
	public override BatteryStageType EditorOfType => BatteryStageType.DogsAndMonkeys;

	public AddDogsMonkeysMode()
	{
		assessmentLabel = new AddSpecial.StringWidgetContainer("Assessment Label", "Dogs & Monkeys");
		showEndingScore = new AddSpecial.LTWidgetContainer("Show Ending Score", false);
	}
	
	public override void FillFrameWithWidgets(GameObject parent)
	{
		AddWidgetToFrame(parent, assessmentLabel.GetSettingWidget());
		AddWidgetToFrame(parent, showEndingScore.GetSettingWidget());
	}

	public override bool CurrentValuesValid()
	{
		// Any label, including an empty one, and either toggle state are accepted.
		return true;
	}

	public override void MarkInvalidFields()
	{
		Debug.LogError("Currently Unimplemented");
	}

	public override BatteryStageUIInfo NewBatteryStageUIInfo =>
		new BatteryStageUIInfo(new DogsAndMonkeysStageInfo(assessmentLabel.Text, showEndingScore.Toggled));

	public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		// A stage of any other type throws ArgumentException instead of being loaded.
		var asDogsAndMonkeys = info.StageInfo as DogsAndMonkeysStageInfo;
		if (asDogsAndMonkeys == null)
		{
			throw new ArgumentException("Unable to cast DogsAndMonkeysStageInfo.  Probably wrong type.");
		}
		assessmentLabel.Text = asDogsAndMonkeys.assessmentLabel;
		showEndingScore.Toggled = asDogsAndMonkeys.showScore;
	}

	public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
	{
		var asDogsAndMonkeys = info.StageInfo as DogsAndMonkeysStageInfo;
		if (asDogsAndMonkeys == null)
		{
			throw new ArgumentException("Unable to cast DogsAndMonkeysStageInfo.  Probably wrong type.");
		}
		// Updates the existing stage object in place.
		asDogsAndMonkeys.assessmentLabel = assessmentLabel.Text;
		asDogsAndMonkeys.showScore = showEndingScore.Toggled;
	}

	public override void Reset()
	{
		assessmentLabel.Text = "Dogs & Monkeys";
		showEndingScore.Toggled = false;
	}
}
