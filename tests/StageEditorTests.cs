/*
 * Drives the battery editor through "open B". "mode" picks a stage type, and the numbered widgets
 * are filled with "type", "toggle", "choose" and "click". "submit" adds the stage or, after "edit
 * n", replaces stage n, and "defaults" resets the form. Each test reads the saved battery back
 * from disk, so a refused submit shows as nothing saved or an unchanged stage. Script text is
 * typed with a literal backslash-n, and the saved script holds a newline in its place.
 */
using System.Collections.Generic;
using System.Linq;
using BGC.Audio.Visualization;
using BGC.UI.Dialogs;
using Serialization;
using Stimuli;
using Xunit;

public class StageEditorTests : HostTest
{
	[Fact]
	public void BreakIsAddedEditedResetAndRefusedWithoutDuration()
	{
		// Toggle 3 turns Automatically End Break off from its default of on; toggle 4, Allow Skip,
		// stays on.
		Start("open B", "mode Break", "type 1 Rest", "type 2 12", "toggle 3", "submit");
		BreakStageInfo stage = Stage<BreakStageInfo>(0);
		Assert.Equal((12, "Rest", false, true), (stage.breakDuration, stage.breakText, stage.automaticallyEndBreak, stage.allowSkipBreak));

		Do("defaults");
		Assert.Contains("Label [1]\"Battery will resume after a short break.\"\nDuration [2]\"30\"\nAutomatically End Break [3][x]", screen);

		Assert.Contains("Duration [2]\"12\"\nAutomatically End Break [3][ ]", Do("edit 1"));
		// The edit submit replaces stage 1 with 20 s and skipping off. The two later submits carry
		// a duration of 0 and are refused, so the battery still holds one stage.
		Do("type 2 20", "toggle 4", "submit", "type 2 0", "submit", "mode Break", "submit");
		stage = Stage<BreakStageInfo>(0);
		Assert.Equal((20, false), (stage.breakDuration, stage.allowSkipBreak));
		Assert.Single(Saved().batteryStages);
	}

	[Fact]
	public void LikertQuestionIsAddedEditedAndReset()
	{
		// The key is typed as " mood " and stored trimmed.
		Start("open B", "mode Likert Scale Question", "type 1 Lab", "type 2 Tit", "type 3 How are you?", "type 4 Bad", "type 5 Good", "type 6  mood ", "submit");
		SurveyStageInfo stage = Stage<SurveyStageInfo>(0);
		Assert.Equal(("Lab", "Tit", "How are you?", "Bad", "Good", "mood"), (stage.label, stage.title, stage.question, stage.lowerBound, stage.upperBound, stage.outputKey));

		Assert.Contains("Battery Stage Label [1]\"Survey\"\nTitle [2]\"Survey\"\nQuestion\n[3]\"\"", Do("defaults"));
		Assert.Contains("[3]\"How are you?\"", Do("edit 1"));
		// Submitting after "edit 1" replaces the stage rather than adding one.
		Do("type 6 energy", "submit");
		Assert.Equal("energy", Stage<SurveyStageInfo>(0).outputKey);
	}

	[Fact]
	public void UcmrtIsAddedEditedResetAndRefusesFormThree()
	{
		// Form number 3 is refused, so nothing is saved.
		Start("open B", "mode Cognitive: UCMRT", "type 1 Matrix", "toggle 2", "toggle 3", "type 4 3", "submit");
		Assert.Null(Saved());
		// "two" is not a number, so the field keeps 2.
		Assert.Contains("Form Number [4]\"2\"", Do("type 4 2", "type 4 two"));
		Do("submit");
		MatrixReasoningStageInfo stage = Stage<MatrixReasoningStageInfo>(0);
		// Tutorial defaults on and score off, so each toggle flips its default.
		Assert.Equal(("Matrix", false, true, 2), (stage.assessmentLabel, stage.showTutorial, stage.showScore, stage.formNumber));

		Assert.Contains("Assessment Label [1]\"UCMRT\"\nShow Tutorial [2][x]\nShow Ending Score [3][ ]\nForm Number [4]\"0\"", Do("defaults"));
		Do("edit 1", "type 4 1", "submit");
		Assert.Equal(1, Stage<MatrixReasoningStageInfo>(0).formNumber);
	}

	[Fact]
	public void DogsAndMonkeysIsAddedEditedAndReset()
	{
		// Show Ending Score defaults off, so one toggle saves it on.
		Start("open B", "mode Cognitive: Dogs And Monkeys", "type 1 DM", "toggle 2", "submit");
		Assert.Equal(("DM", true), (Stage<DogsAndMonkeysStageInfo>(0).assessmentLabel, Stage<DogsAndMonkeysStageInfo>(0).showScore));
		Assert.Contains("Assessment Label [1]\"Dogs & Monkeys\"\nShow Ending Score [2][ ]", Do("defaults"));
		Do("edit 1", "toggle 2", "submit");
		Assert.False(Stage<DogsAndMonkeysStageInfo>(0).showScore);
	}

	[Fact]
	public void SubBatteryOffersTheSavedBatteries()
	{
		SaveBattery("A");
		SaveBattery("C");
		// The dropdown lists the saved batteries; B is not among them until it has been saved.
		Assert.Contains("SubBattery [2]A v (1.A, 2.C)", Start("open B", "mode SubBattery"));
		Do("type 1 Sub", "choose 2 2", "submit");
		Assert.Equal(("Sub", "C"), (Stage<SubBatteryStageInfo>(0).stageName, Stage<SubBatteryStageInfo>(0).batteryName));

		// After the save, defaults rebuild the list and B itself appears.
		Assert.Contains("Stage Name [1]\"SubBattery\"\nSubBattery [2]A v (1.A, 2.B, 3.C)", Do("defaults"));
		Assert.Contains("[2]C v", Do("edit 1"));
		Do("choose 2 1", "submit");
		Assert.Equal("A", Stage<SubBatteryStageInfo>(0).batteryName);
		// Choosing an option that does not exist is an error and leaves the choice at A, as the
		// next submit shows.
		Assert.Contains("Cannot do that: dropdown 2 has no option 4", Do("choose 2 4"));
		Do("submit");
		Assert.Equal("A", Stage<SubBatteryStageInfo>(0).batteryName);
	}

	[Fact]
	public void ModesThatNeedSavedDataRefuseWithoutIt()
	{
		Start("open B");
		foreach (string mode in new[] { "SubBattery", "Conditional SubBattery", "Shared Assessment", "Clone Battery Stage" })
		{
			// With nothing saved, the dropdown holds only None and submitting saves no stage, so B
			// is never written.
			Assert.Contains("None v (1.None)", Do("mode " + mode, "submit"));
			Assert.Null(Saved());
		}
	}

	[Fact]
	public void ConditionalSubBatteryNeedsAParsingRunBatteryScript()
	{
		SaveBattery("A");
		Start("open B", "mode Conditional SubBattery", "type 1 Cond", "type 3 bool RunBattery()\\n{\\n    return (true;\\n}", "submit");
		Assert.Contains("[Dialog Accept: Parsing Error] A parsing error occurred on Line 4, Column 1", screen);
		// A script that parses but lacks bool RunBattery() is refused too; each error dialog is
		// closed with "answer ok".
		Assert.Contains("Missing required function: bool RunBattery()", Do("answer ok", "type 3 void Run()\\n{\\n}", "submit"));
		Assert.Null(Saved());

		Do("answer ok", "type 3 bool RunBattery()\\n{\\n    return false;\\n}", "submit");
		ConditionalSubBatteryStageInfo stage = Stage<ConditionalSubBatteryStageInfo>(0);
		// The battery defaults to A, the only one saved, and each backslash-n is stored as a
		// newline.
		Assert.Equal(("Cond", "A", "bool RunBattery()\n{\n    return false;\n}"), (stage.stageName, stage.batteryName, stage.scriptText));
		Assert.False(ModalDialog.IsOpen);

		Assert.Contains("[1]\"SubBattery\"", Do("defaults"));
		Assert.Contains("//Should the associated battery run?", screen);
		Do("edit 1", "type 1 Renamed", "submit");
		Assert.Equal("Renamed", Stage<ConditionalSubBatteryStageInfo>(0).stageName);
	}

	[Fact]
	public void ScriptStageNeedsAParsingVoidRunScript()
	{
		Start("open B", "mode Script Stage", "type 1 Calc", "type 2 void Run()\\n{\\n    x = \"a;\\n}", "submit");
		// Column 9 is the opening quote: four spaces, "x", a space, "=", a space, then the quote.
		Assert.Contains("[Dialog Modal: Parsing Error] A parsing error occurred on Line 3, Column 9:\nUnclosed string", screen);
		// A Run that returns int is reported at the function's start; this stage uses a Modal
		// dialog, where the conditional stage uses Accept.
		Assert.Contains("Line 1, Column 1:\nFunction Run must return void, not int", Do("answer ok", "type 2 int Run()\\n{\\n}", "submit"));
		Assert.Null(Saved());

		// A quote inside a block comment and a brace inside a string must not upset parsing.
		Do("answer ok", "type 2 void Run()\\n{\\n    /* (\" */ x = \"{\";\\n}", "submit");
		Assert.Equal(("Calc", "void Run()\n{\n    /* (\" */ x = \"{\";\n}"), (Stage<ScriptStageInfo>(0).header, Stage<ScriptStageInfo>(0).scriptText));
		// The screen shows the default script with its newlines escaped.
		Assert.Contains("Script Name [1]\"Script Stage\"\n[2]\"void Run()\\n{\\n    //Custom Script\\n}\"", Do("defaults"));
		Do("edit 1", "type 1 Renamed", "submit");
		Assert.Equal("Renamed", Stage<ScriptStageInfo>(0).header);
	}

	[Fact]
	public void InputScreenAddsAndRemovesRowsAndRefusesAnEmptyKey()
	{
		Start("open B", "mode Input Values Screen");
		Assert.DoesNotContain("Label Variable Name", screen);
		// Two rows are added, each with an <X> button, a label and a key; the second row's key is
		// blanked, which makes the submit fail.
		Do("click 3", "click 3", "type 1 Win", "type 5 Age", "type 6 age", "type 9 ", "submit");
		Assert.Contains("[3]<Add Input> Inputs\nLabel Variable Name\n[4]<X> [5]\"Age\" [6]\"age\"\n[7]<X> [8]\"Variable Label\" [9]\"\"", screen);
		Assert.Null(Saved());

		// With row two removed the one row left is valid; the body and value type keep their
		// defaults, "Enter Values" and double.
		Do("click 7", "submit");
		InputStageInfo stage = Stage<InputStageInfo>(0);
		Assert.Equal(("Win", "Enter Values"), (stage.header, stage.body));
		Assert.Equal(("Age", typeof(double), "age"), (stage.inputElements.Single().label, stage.inputElements.Single().type, stage.inputElements.Single().key));
		// Removing the last row hides the column headers.
		Assert.DoesNotContain("Label Variable Name", Do("click 4"));

		Assert.Contains("[1]\"Input Window\"", Do("click 3", "defaults"));
		Assert.DoesNotContain("[4]", screen);
		Assert.Contains("[4]<X> [5]\"Age\" [6]\"age\"", Do("edit 1"));
		// Rows keep the order they were added, so the edited key comes before the new one.
		Do("type 6 years", "click 3", "type 9 height", "submit");
		Assert.Equal(new[] { "years", "height" }, Stage<InputStageInfo>(0).inputElements.Select(x => x.key));
	}

	[Fact]
	public void ReportScreenAddsVariableAndPlotRows()
	{
		// Button 3 adds a variable row and 4 a plot row; rows start at 5 and take three numbers
		// each. The plot row's key, field 10, is blanked, so nothing is saved.
		Start("open B", "mode Report Screen", "type 1 Scores", "click 3", "click 4", "type 7 mood", "type 10 ", "submit");
		Assert.Null(Saved());
		// A third row, a variable with the default key "variableName", is added and row one
		// ("mood") removed, leaving the plot first.
		Do("type 10 curve", "click 3", "click 5", "submit");
		ReportStageInfo stage = Stage<ReportStageInfo>(0);
		Assert.Equal(("Scores", "Here are your results."), (stage.header, stage.body));
		Assert.Equal(new[] { typeof(List<PlotPoint>), typeof(double) }, stage.reportElements.Select(x => x.type));
		Assert.Equal(new[] { "curve", "variableName" }, stage.reportElements.Select(x => x.key));

		Assert.DoesNotContain("[5]", Do("defaults"));
		Assert.Contains("Report Header [1]\"Results\"", screen);
		Assert.Contains("[5]<X> [6]\"Variable Label\" [7]\"curve\"", Do("edit 1"));
		Do("click 5", "submit");
		Assert.Equal("variableName", Stage<ReportStageInfo>(0).reportElements.Single().key);
	}

	[Fact]
	public void InstructionsScreenAddsAndRemovesTextButNoImage()
	{
		// Add Image is disabled, so click 3 adds nothing; clicking 2 twice adds two text elements.
		Start("open B", "mode Instructions Screen", "click 3", "click 2", "click 2", "type 5 First", "type 7 Second");
		Assert.Contains("Instructions [2]<Add Text> [3]<Add Image>(disabled)\n[4]<X> Text Element\n[5]\"First\"\n[6]<X> Text Element\n[7]\"Second\"", screen);
		Do("click 4", "submit");
		InstructionsStageInfo stage = Stage<InstructionsStageInfo>(0);
		Assert.Equal("Instructions Window", stage.header);
		Assert.Equal("Second", ((InstructionsUITextElement)stage.instructionsElements.Single()).text);

		Assert.DoesNotContain("[4]", Do("defaults"));
		Assert.Contains("[5]\"Second\"", Do("edit 1"));
		// In edit mode the kept text is at 5, and the added one takes 6 and 7.
		Do("type 5 Changed", "click 2", "type 7 Added", "submit");
		Assert.Equal(new[] { "Changed", "Added" }, Stage<InstructionsStageInfo>(0).instructionsElements.Cast<InstructionsUITextElement>().Select(x => x.text));
	}

	[Fact]
	public void NewAuditoryAssessmentAddsALocalOrASharedStage()
	{
		// An empty stage name is refused.
		Start("open B", "mode New Auditory Assessment", "submit");
		Assert.Null(Saved());
		// The first submit adds a local stage. After toggle 2, the second saves the assessment as
		// shared and adds a stage naming it. The third, for a name now taken, adds nothing.
		Do("type 1 Tones", "submit", "toggle 2", "submit", "submit");
		AssessmentInfo local = Stage<LocalAssessmentStageInfo>(0).Assessment;
		// A new assessment starts at level 40 with one stimulus.
		Assert.Equal(("Tones", 40.0, 1), (local.Name, local.TaskConfiguration.StartLevel, local.StimulusCollection.Stimuli.Count));
		Assert.Equal("Tones", Stage<SharedAssessmentStageInfo>(1).assessmentName);
		Assert.Equal(2, Saved().batteryStages.Count);
		Assert.NotNull(AssessmentSerialization.GetSharedAssessment("Tones").TaskConfiguration);

		Assert.Contains("Stage Name [1]\"\"\nAdd As Local [2][x]", Do("defaults"));
	}

	[Fact]
	public void SharedAssessmentAddsAStageNamingItOrALocalCopy()
	{
		AssessmentSerialization.AddSharedAssessment(Assessment("Noise"), false);
		AssessmentSerialization.AddSharedAssessment(Assessment("Tones"), false);
		Assert.Contains("Assessment [1]Noise v (1.Noise, 2.Tones)", Start("open B", "mode Shared Assessment"));
		// With Copy As Local toggled on, the second submit adds a local copy instead of a
		// reference.
		Do("choose 1 2", "submit", "toggle 2", "submit");
		Assert.Equal("Tones", Stage<SharedAssessmentStageInfo>(0).assessmentName);
		Assert.Equal("Tones", Stage<LocalAssessmentStageInfo>(1).Assessment.Name);
		Assert.Contains("Copy As Local [2][ ]", Do("defaults"));
	}

	[Fact]
	public void CloneBatteryStageFollowsTheChosenBattery()
	{
		SaveBattery("A", new BreakStageInfo(5, "Rest", true, true), new DogsAndMonkeysStageInfo("DM", true));
		SaveBattery("C", new ScriptStageInfo("Calc", "void Run()\n{\n}"));
		Assert.Contains("Battery [1]A v (1.A, 2.C)\nStage [2]Break: 5 s v (1.Break: 5 s, 2.Dogs And Monkeys: DM)", Start("open B", "mode Clone Battery Stage"));
		// After one stage is added, choosing battery C refreshes the stage list to C's stages.
		Do("choose 2 2", "submit", "choose 1 2");
		Assert.Contains("Stage [2]Script: Calc v (1.Script: Calc)", screen);
		Do("submit");
		Assert.Equal(new[] { "Dogs And Monkeys: DM", "Script: Calc" }, Saved().batteryStages.Select(x => x.DisplayText));
		Assert.NotSame(Saved("A").batteryStages[1], Stage<DogsAndMonkeysStageInfo>(0));

		// Defaults return to battery A and its first stage, with B now listed.
		Assert.Contains("Battery [1]A v (1.A, 2.B, 3.C)\nStage [2]Break: 5 s v", Do("defaults"));
	}
}
