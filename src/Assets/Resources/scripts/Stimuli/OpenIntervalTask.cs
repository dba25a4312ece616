/*
 * Holds the settings and results of an open-interval task. The settings are loaded from and saved
 * to JSON under fixed keys and serve the task engine through IOpenIntervalTask. GetAlgorithm
 * creates the staircase that Level then reports. NotifyStats stores the run's trial count, mean
 * response time and false alarms, which AssessmentInfo.PopulateOutputs reads into its summary.
 * Only the settings are saved; the staircase and the results are not.
 */
using System;
using BGC.Parameters.Algorithms;
using LightJson;

namespace Stimuli
{
	/// <summary>
	/// The settings of an open-interval task: times in seconds, levels in dB.  The level follows an
	/// up-down staircase: quieter after a hit, louder after a miss.
	/// </summary>
	public class OpenIntervalTask : IOpenIntervalTask
	{
		/// <summary>
		/// One generator shared by all tasks, used only for the pre-stimulus wait.
		/// </summary>
		private static readonly Random random = new Random();

		public double PreStimulusMin { get; set; } = 1.0;
		public double PreStimulusMax { get; set; } = 3.0;
		public double ResponseTimeInterval { get; set; } = 2.0;
		public double FeedbackDuration { get; set; } = 0.5;
		public double ErrorTextDuration { get; set; } = 3.0;
		public string ErrorText { get; set; } = "Oops!  You responded when no sound was being played. Try to be very careful and make sure you can hear the sound before you respond.";
		public string InstructionsText { get; set; } = "Push the button when you hear the tones, even if they are very quiet.";
		public int FalseAlarmsForgiven { get; set; } = 2;
		public double StartLevel { get; set; } = 40.0;
		public double StepSize { get; set; } = 5.0;
		public int Reversals { get; set; } = 6;
		public int MaxTrials { get; set; } = 30;

		public int Trials { get; private set; }
		/// <summary>
		/// -1 stands for no mean recorded yet, and Trials and FalseAlarms stay 0 until NotifyStats
		/// is called.
		/// </summary>
		public double MeanResponseTime { get; private set; } = -1;
		public int FalseAlarms { get; private set; }

		private UpDownStaircase staircase;

		/// <summary>The level of the current staircase, or the start level before there is one.</summary>
		public double Level => staircase?.Level ?? StartLevel;

		public OpenIntervalTask()
		{
		}

		public OpenIntervalTask(JsonObject data)
		{
			PreStimulusMin = data["PreStimulusMin"].AsNumber;
			PreStimulusMax = data["PreStimulusMax"].AsNumber;
			// Stored under "ResponseTime" although the property is ResponseTimeInterval; Serialize
			// uses the same key.
			ResponseTimeInterval = data["ResponseTime"].AsNumber;
			FeedbackDuration = data["FeedbackDuration"].AsNumber;
			ErrorTextDuration = data["ErrorTextDuration"].AsNumber;
			ErrorText = data["ErrorText"];
			InstructionsText = data["InstructionsText"];
			FalseAlarmsForgiven = data["FalseAlarmsForgiven"].AsInteger;
			StartLevel = data["StartLevel"].AsNumber;
			StepSize = data["StepSize"].AsNumber;
			Reversals = data["Reversals"].AsInteger;
			MaxTrials = data["MaxTrials"].AsInteger;
		}

		public JsonObject Serialize() => new JsonObject
		{
			{ "PreStimulusMin", PreStimulusMin },
			{ "PreStimulusMax", PreStimulusMax },
			{ "ResponseTime", ResponseTimeInterval },
			{ "FeedbackDuration", FeedbackDuration },
			{ "ErrorTextDuration", ErrorTextDuration },
			{ "ErrorText", ErrorText },
			{ "InstructionsText", InstructionsText },
			{ "FalseAlarmsForgiven", FalseAlarmsForgiven },
			{ "StartLevel", StartLevel },
			{ "StepSize", StepSize },
			{ "Reversals", Reversals },
			{ "MaxTrials", MaxTrials },
		};

		/// <summary>
		/// Drawn uniformly from [min, max). With the defaults 1 and 3 and a draw of 0.25, the wait
		/// is 1 + 0.25 × 2 = 1.5 s.
		/// </summary>
		public double GetPreStimulusInterval() => PreStimulusMin + random.NextDouble() * (PreStimulusMax - PreStimulusMin);

		public int GetFalseAlarmsForgiven() => FalseAlarmsForgiven;

		public IBinaryOutcomeAlgorithm GetAlgorithm()
		{
			// Each call starts a new staircase from StartLevel and replaces the previous one, so
			// Level follows only the latest run.
			staircase = new UpDownStaircase(StartLevel, StepSize, Reversals, MaxTrials);
			return staircase;
		}

		public void NotifyStats(int trials, double meanResponseTime, int falseAlarms)
		{
			// Overwrites rather than adds, so the values describe the latest report only.
			Trials = trials;
			MeanResponseTime = meanResponseTime;
			FalseAlarms = falseAlarms;
		}
	}
}
