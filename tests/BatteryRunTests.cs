/*
 * Runs saved batteries through the example host's "run" command and checks the screens, the
 * dialogs and the single log file each run writes. Each assessment comes from the Assessment
 * helper, so a trial's tone starts 1 s into the trial, a response counts for 1 s, and the
 * staircase stops after two reversals. The "wait" commands are timed against those numbers.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BGC.UI.Dialogs;
using LightJson;
using Serialization;
using Stimuli;
using Xunit;

public class BatteryRunTests : HostTest
{
	[Fact]
	public void OpenIntervalStageRunsItsStaircaseLogsItsResultAndTheBatteryGoesOn()
	{
		AssessmentInfo assessment = Assessment("Tones", "threshold");
		assessment.TaskConfiguration.InstructionsText = "Press for tones";
		SaveBattery("B", new BreakStageInfo(5, "Rest", true, true), new LocalAssessmentStageInfo(assessment), new ReportStageInfo("R", "", new List<ReportStageElement>()));

		// The break stage comes first, yet the first screen expected is already stage 2, the
		// assessment with its instruction text.
		Assert.Contains("Stage 2 of 3\nPress for tones\n( )\n[1]<Respond>\n[2]<Quit>", Start("run B"));
		WaitForTone();
		// Clicking 0.3 s into the tone records a response: the indicator fills and Respond is
		// disabled for the rest of the trial.
		Assert.Contains("(*)\n[1]<Respond>(disabled)", Do("wait 0.3", "click 1"));
		WaitForTone();
		// No click this time: after 1.1 s the 1 s response interval is over, so the trial ends as
		// a miss.
		Do("wait 1.1");
		WaitForTone();
		Do("click 1", "wait 2");
		Assert.False(host.Engine.gameObject.activeSelf);
		Assert.False(BatteryManager.Running);

		string[] log = LogLines();
		Assert.Equal(5, log.Length);
		Assert.Contains("\"Correct\":true,\"Responded\":true,\"StimulusPresented\":true", log[1]);
		Assert.Contains("\"Correct\":false,\"Responded\":false,\"StimulusPresented\":true", log[2]);
		Assert.Contains("\"Correct\":true,\"Responded\":true,\"StimulusPresented\":true", log[3]);
		// Staircase trace: 40 is answered and steps down to 35, the miss steps up to 40 (first
		// reversal), and the answer at 40 steps down again (second reversal), leaving 35 as the
		// final level.
		Assert.Equal(new[] { "{\"Level\":40}", "{\"Level\":35}", "{\"Level\":40}" },
			new[] { log[1], log[2], log[3] }.Select(x => JsonValue.Parse(x).AsJsonObject["Parameters"].ToString()));
		JsonObject summary = JsonValue.Parse(log[4]).AsJsonObject;
		Assert.StartsWith("{\"FinalLevel\":35,\"Trials\":3,\"MeanResponseTime\":", summary["Summary"].ToString());
		Assert.EndsWith(",\"FalseAlarms\":0}", summary["Summary"].ToString());
		// The responses came about 0.3 s and under 0.05 s after their tones, so the mean sits near
		// 0.15 to 0.2 s.
		Assert.InRange(summary["Summary"].AsJsonObject["MeanResponseTime"].AsNumber, 0.15, 1.0);
		// The output key "threshold" carries the final level into the context.
		Assert.Equal("{\"threshold\":35}", summary["Context"].ToString());
	}

	[Fact]
	public void FalseAlarmsPastTheForgivenCountShowTheErrorTextUntilConfirmed()
	{
		AssessmentInfo assessment = Assessment("Shared");
		assessment.TaskConfiguration.FalseAlarmsForgiven = 1;
		assessment.TaskConfiguration.ErrorTextDuration = 2;
		assessment.TaskConfiguration.ErrorText = "Too soon";
		AssessmentSerialization.AddSharedAssessment(assessment, false);
		SaveBattery("B", new SharedAssessmentStageInfo("Shared"));

		Assert.DoesNotContain("Too soon", Start("run B", "wait 0.3", "click 1"));
		// The first false alarm is forgiven. The second exceeds FalseAlarmsForgiven = 1 and shows
		// the error, whose Acknowledged button is still disabled at 1.5 s, short of the 2 s
		// ErrorTextDuration.
		Assert.Contains("[2]<Quit>\nToo soon [3]<Acknowledged>(disabled)", Do("wait 0.3", "click 1", "wait 1.5"));
		// At 2.1 s Acknowledged is enabled; the Respond click made meanwhile adds no trial to the
		// log.
		Assert.Contains("[3]<Acknowledged>\n", Do("wait 0.6", "click 1"));
		Assert.DoesNotContain("Too soon", Do("click 3"));
		WaitForTone();

		string[] log = LogLines();
		Assert.Equal(3, log.Length);
		Assert.All(log.Skip(1), x => Assert.Contains("\"Correct\":false,\"Responded\":true,\"StimulusPresented\":false", x));
	}

	[Fact]
	public void QuitAsksForConfirmationAndAbortsTheBattery()
	{
		SaveBattery("B", new LocalAssessmentStageInfo(Assessment("One")), new LocalAssessmentStageInfo(Assessment("Two")));
		Assert.Contains("[Dialog Confirm: Confirm Quit]", Start("run B", "click 2"));
		Do("answer cancel", "wait 0.5");
		Assert.True(BatteryManager.Running);

		// Only 0.6 s has passed in all, short of the 1 s tone, so the log holds just its first
		// line and no trial.
		Do("click 2", "answer ok", "wait 0.1");
		Assert.False(BatteryManager.Running);
		Assert.False(host.Engine.gameObject.activeSelf);
		Assert.Single(LogLines());
	}

	[Fact]
	public void ToneThatCannotBeRenderedShowsStimulusErrorAndEndsTheTask()
	{
		AssessmentInfo assessment = Assessment("Loud");
		assessment.TaskConfiguration.StartLevel = 95;
		SaveBattery("B", new LocalAssessmentStageInfo(assessment), new LocalAssessmentStageInfo(Assessment("Next")));

		// The 95 dB start level cannot be rendered; the error comes when the tone is due at 1 s,
		// and the second stage never runs.
		Start("run B", "wait 1.2");
		Assert.Contains("[Dialog Alert: Stimulus Error] Unable to render 1 kHz Tone (1000 Hz) at 95 dB", screen);
		Assert.False(BatteryManager.Running);
		Assert.False(host.Engine.gameObject.activeSelf);
	}

	[Fact]
	public void StagesWithoutAScreenOrAMissingSharedAssessmentArePassedOver()
	{
		// Neither the shared stage naming a missing assessment nor the script stage shows a
		// screen, so the run opens on stage 3.
		SaveBattery("B", new SharedAssessmentStageInfo("Gone"), new ScriptStageInfo("S", "void Run()\n{\n}"), new LocalAssessmentStageInfo(Assessment("Tones")));
		Assert.Contains("Stage 3 of 3\nPush the button", Start("run B"));
		Assert.Contains("[Dialog Alert: Battery Not Found] There is no battery named Nothing.", Do("click 2", "answer ok", "wait 0.1", "run Nothing"));
		Assert.False(BatteryManager.Running);
	}

	[Fact]
	public void BatteryWhoseVariablesMismatchDoesNotStart()
	{
		// The survey registers "mood" as Int32 while the assessment outputs a Double, so the check
		// before the run fails.
		SaveBattery("B", new SurveyStageInfo("L", "T", "Q", "", "", "mood"), new LocalAssessmentStageInfo(Assessment("Tones", "mood")));
		Assert.Contains("[Dialog Alert: Variable Mismatch] Assessment: Tones: Variable mood of type Double mismatched existing variable of type Int32", Start("run B"));
		Assert.False(BatteryManager.Running);
		Assert.False(host.Engine.gameObject.activeSelf);
		// The mismatch is found before any log is opened.
		Assert.False(Directory.Exists(Path.Combine(folder, "Logs")));
	}
}
