/*
 * Exercises the stage model and its storage directly, without the editor. A battery holding one
 * stage of every type is saved, read back and cloned with nothing lost, and absent names read as
 * null. A shared assessment is overwritten only when asked. Each stage's UpdateStateVarRectifier
 * registers its output variable types and throws KeyMismatchException when a name comes back with
 * another type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BGC.Audio.Visualization;
using BGC.Parameters.Exceptions;
using BGC.Scripting;
using Serialization;
using Stimuli;
using Xunit;

public class StageModelTests : HostTest
{
	[Fact]
	public void BatteryOfEveryStageTypeIsSavedListedReadBackAndCloned()
	{
		AssessmentInfo assessment = Assessment("Tones", "threshold");
		assessment.TaskConfiguration.StartLevel = 55;
		assessment.TestingFeatures.DisplayParameters = true;
		// The list follows BatteryStageType order, which the StageType check below requires.
		List<BatteryStageInfo> stages = new List<BatteryStageInfo>
		{
			new SubBatteryStageInfo("Sub", "Other"),
			new SurveyStageInfo("Label", "Title", "How?", "Low", "High", "mood"),
			new VisualizationStageInfo(assessment),
			new BreakStageInfo(12, "Rest", false, true),
			new ConditionalSubBatteryStageInfo("Cond", "Other", "bool RunBattery()\n{\n    return false;\n}"),
			new DogsAndMonkeysStageInfo("D&M", true),
			new InputStageInfo("Inputs", "Enter", new List<InputStageElement> { new InputStageElement("Age", typeof(int), "age"), new InputStageElement("Name", typeof(string), "name") }),
			new MatrixReasoningStageInfo("UCMRT", false, true, 2),
			new InstructionsStageInfo("Read", new List<InstructionsUIElement> { new InstructionsUITextElement("First"), new InstructionsUITextElement("Second") }),
			new ReportStageInfo("Results", "Yours", new List<ReportStageElement> { new ReportStageElement("Plot", typeof(List<PlotPoint>), "curve"), new ReportStageElement("Ok", typeof(bool), "ok") }),
			new ScriptStageInfo("Script", "void Run()\n{\n}"),
			new LocalAssessmentStageInfo(assessment),
			new SharedAssessmentStageInfo("Shared"),
		};
		SaveBattery("B", stages.ToArray());

		Assert.Equal(new[] { "B" }, BatterySerialization.GetBatteryNames());
		List<BatteryStageInfo> read = Saved().batteryStages;
		// Each stage type except MAX appears once, in enum order.
		Assert.Equal(Enum.GetValues<BatteryStageType>().Where(x => x != BatteryStageType.MAX), read.Select(x => x.StageType));
		for (int i = 0; i < stages.Count; i++)
		{
			Assert.Equal(stages[i].GetType(), read[i].GetType());
			AssertFieldsEqual(stages[i], read[i]);
			// The clone must be a separate object with equal fields and an equal serialized form.
			BatteryStageInfo clone = read[i].Clone();
			Assert.NotSame(read[i], clone);
			AssertFieldsEqual(stages[i], clone);
		}

		// Lists, element types and the nested assessment fall outside the primitive-field check,
		// so they are checked here one by one.
		Assert.Equal(typeof(List<PlotPoint>), ((ReportStageInfo)read[9]).reportElements[0].type);
		Assert.Equal(typeof(int), ((InputStageInfo)read[6]).inputElements[0].type);
		Assert.Equal("Second", ((InstructionsUITextElement)((InstructionsStageInfo)read[8]).instructionsElements[1]).text);
		AssessmentInfo readAssessment = ((LocalAssessmentStageInfo)read[11]).Assessment;
		Assert.Equal(("Tones", "threshold", 55.0, true), (readAssessment.Name, readAssessment.OutputKey, readAssessment.TaskConfiguration.StartLevel, readAssessment.TestingFeatures.DisplayParameters));
		// The assessment's single stimulus is the default 1000 Hz tone.
		Assert.Equal(1000, readAssessment.StimulusCollection.Stimuli.Single().Frequency);
	}

	/// <summary>Every public field, and the whole stage as written, are equal.</summary>
	private static void AssertFieldsEqual(BatteryStageInfo expected, BatteryStageInfo actual)
	{
		// GetFields returns public fields only; primitives and strings are compared one by one,
		// and the serialized JSON covers the rest, such as lists and Type fields.
		foreach (var field in expected.GetType().GetFields().Where(x => x.FieldType.IsPrimitive || x.FieldType == typeof(string)))
		{
			Assert.Equal(field.GetValue(expected), field.GetValue(actual));
		}
		Assert.Equal(expected.Serialize().ToString(), actual.Serialize().ToString());
	}

	[Fact]
	public void MissingBatteryAndSharedAssessmentReadAsNull()
	{
		// The data folder is fresh for each test, so nothing is stored yet.
		Assert.Null(BatterySerialization.GetBattery("Nothing"));
		Assert.Null(AssessmentSerialization.GetSharedAssessment("Nothing"));
		Assert.Empty(AssessmentSerialization.GetSharedAssessmentNames());
	}

	[Fact]
	public void SharedAssessmentIsAddedOnceAndOnlyOverwrittenWhenAsked()
	{
		Assert.Equal(SaveDataResult.SavedNew, AssessmentSerialization.AddSharedAssessment(Assessment("Tones"), false));
		AssessmentInfo changed = Assessment("Tones");
		changed.TaskConfiguration.StartLevel = 20;
		// Adding over an existing name without overwrite returns OverwriteQuery and keeps the
		// stored start level of 40.
		Assert.Equal(SaveDataResult.OverwriteQuery, AssessmentSerialization.AddSharedAssessment(changed, false));
		Assert.Equal(40, AssessmentSerialization.GetSharedAssessment("Tones").TaskConfiguration.StartLevel);
		Assert.Equal(SaveDataResult.SavedOverwrite, AssessmentSerialization.AddSharedAssessment(changed, true));
		Assert.Equal(20, AssessmentSerialization.GetSharedAssessment("Tones").TaskConfiguration.StartLevel);
		// The overwrite replaced the entry rather than adding a second one.
		Assert.Equal(new[] { "Tones" }, AssessmentSerialization.GetSharedAssessmentNames());
	}

	[Fact]
	public void StagesRegisterTheirVariablesAndRefuseAMismatch()
	{
		InputRectificationContainer rectifier = new InputRectificationContainer();
		rectifier.unsatisfiedVariables.Add("mood");
		// An empty output key registers nothing and leaves "mood" unsatisfied.
		new SurveyStageInfo("L", "T", "Q", "", "", "").UpdateStateVarRectifier(rectifier);
		Assert.Empty(rectifier.typeMapping);
		new SurveyStageInfo("L", "T", "Q", "", "", "mood").UpdateStateVarRectifier(rectifier);
		// A survey answer registers as int and satisfies the pending name.
		Assert.Equal(typeof(int), rectifier.typeMapping["mood"].valueType);
		Assert.Empty(rectifier.unsatisfiedVariables);

		rectifier.unsatisfiedVariables.Add("weight");
		// "mood" again as int matches and is accepted; "weight" as double is new and satisfies its
		// pending entry.
		new InputStageInfo("I", "", new List<InputStageElement> { new InputStageElement("Age", typeof(int), "mood"), new InputStageElement("Weight", typeof(double), "weight") })
			.UpdateStateVarRectifier(rectifier);
		new LocalAssessmentStageInfo(Assessment("Tones", "threshold")).UpdateStateVarRectifier(rectifier);
		Assert.Equal(typeof(double), rectifier.typeMapping["weight"].valueType);
		Assert.Equal(typeof(double), rectifier.typeMapping["threshold"].valueType);
		Assert.Empty(rectifier.unsatisfiedVariables);

		// "weight" is registered as double, and the survey's int does not match it.
		Assert.Throws<KeyMismatchException>(() => new SurveyStageInfo("L", "T", "Q", "", "", "weight").UpdateStateVarRectifier(rectifier));
		// An assessment outputs a double, but "mood" is int.
		Assert.Throws<KeyMismatchException>(() => new LocalAssessmentStageInfo(Assessment("Tones", "mood")).UpdateStateVarRectifier(rectifier));
		AssessmentSerialization.AddSharedAssessment(Assessment("Shared", "mood"), false);
		// The shared stage is checked through the assessment saved under its name, whose key
		// "mood" clashes in the same way.
		Assert.Throws<KeyMismatchException>(() => new SharedAssessmentStageInfo("Shared").UpdateStateVarRectifier(rectifier));
	}
}
