/*
 * Keeps one current log file. CreateNewAssessmentLogFile starts a new file for each assessment run
 * and writes its settings, and later trial and assessment records are appended to that file. Each
 * record is a JSON object written as one line. CreateNewAssessmentLogFile must be called before
 * the other log calls, since they write to the path it sets.
 */
using System;
using System.IO;
using LightJson;
using Stimuli;
using UnityEngine;

/// <summary>
/// Writes one log file per assessment run in the Logs folder of the data folder: a JSON line for each call.
/// </summary>
public static class LogManager
{
	/// <summary>
	/// Shared by all callers; it changes only when a new assessment log is started.
	/// </summary>
	private static string logPath;

	public static void CreateNewAssessmentLogFile(string assessmentName, TaskType taskType, AssessmentInfo assessment, JsonObject scriptContext)
	{
		string folder = Path.Combine(Application.persistentDataPath, "Logs");
		Directory.CreateDirectory(folder);
		// The timestamp goes down to milliseconds, so repeated runs of one assessment get separate
		// files named after it.
		logPath = Path.Combine(folder, $"{assessmentName}_{DateTime.Now:yyyyMMdd_HHmmss_fff}.log");
		WriteLine(new JsonObject
		{
			{ "Assessment", assessmentName },
			{ "Task", taskType.ToString() },
			{ "Settings", assessment.Serialize() },
			{ "Context", scriptContext },
		});
	}

	public static void LogOpenIntervalTrial(int trial, bool correct, bool responded, bool stimulusPresented,
		double trialStartTime, double presentationTime, double responseTime, JsonObject parameters)
	{
		WriteLine(new JsonObject
		{
			{ "Trial", trial },
			{ "Correct", correct },
			{ "Responded", responded },
			{ "StimulusPresented", stimulusPresented },
			{ "TrialStartTime", trialStartTime },
			{ "PresentationTime", presentationTime },
			{ "ResponseTime", responseTime },
			{ "Parameters", parameters },
		});
	}

	public static void LogAssessment(string assessmentName, double startTime, JsonObject summary, JsonObject scriptContext, JsonObject additionalData)
	{
		WriteLine(new JsonObject
		{
			{ "Assessment", assessmentName },
			{ "StartTime", startTime },
			{ "Summary", summary },
			{ "Context", scriptContext },
			{ "AdditionalData", additionalData },
		});
	}

	/// <summary>
	/// Each call opens, appends and closes the file, creating the file if it is absent, so each
	/// record is written by the time the call returns.
	/// </summary>
	private static void WriteLine(JsonObject line) => File.AppendAllText(logPath, line + Environment.NewLine);
}
