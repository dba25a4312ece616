using System;
using System.IO;
using System.Linq;
using BGC.Parameters;
using BGC.UI.Dialogs;
using Serialization;
using Stimuli;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh data folder and drives the program through the example host, as a user would.
/// </summary>
public abstract class HostTest : IDisposable
{
	/// <summary>
	/// Each test gets its own temporary folder, and Dispose deletes it with everything in it.
	/// </summary>
	protected readonly string folder = Directory.CreateTempSubdirectory().FullName;
	protected Host host;
	protected string screen;

	protected HostTest()
	{
		// ModalDialog is static, so a dialog left open by an earlier test would block this one;
		// cancel until none remain.
		while (ModalDialog.IsOpen)
		{
			ModalDialog.Answer(ModalDialog.Response.Cancel);
		}
		// Serialization reads and writes under this path, so this test sees only what it saves
		// itself.
		Application.persistentDataPath = folder;
	}

	/// <summary>Builds the scene; modes read the saved batteries and assessments when they are made.</summary>
	protected string Start(params string[] commands)
	{
		host = new Host(folder);
		return Do(commands);
	}

	protected string Do(params string[] commands)
	{
		foreach (string command in commands)
		{
			screen = host.Execute(command);
		}
		return screen;
	}

	protected static BatteryInfo Saved(string name = "B") => BatterySerialization.GetBattery(name);

	protected static T Stage<T>(int index) where T : BatteryStageInfo => (T)Saved().batteryStages[index];

	protected static void SaveBattery(string name, params BatteryStageInfo[] stages)
	{
		BatteryInfo battery = new BatteryInfo(name);
		battery.batteryStages.AddRange(stages);
		BatterySerialization.SaveBattery(battery);
	}

	/// <summary>A new assessment with its defaults, made quick and fixed in time: the tone comes 1 s after each trial starts.</summary>
	protected static AssessmentInfo Assessment(string name, string outputKey = "")
	{
		AssessmentInfo assessment = new AssessmentInfo { Name = name };
		((IPropertyGroup)assessment).BuildPartialPropertyGroup();
		assessment.OutputKey = outputKey;
		// Equal min and max fix the pre-stimulus wait at exactly 1 s.
		assessment.TaskConfiguration.PreStimulusMin = 1;
		assessment.TaskConfiguration.PreStimulusMax = 1;
		assessment.TaskConfiguration.ResponseTimeInterval = 1;
		// Two reversals keep a run short.
		assessment.TaskConfiguration.Reversals = 2;
		return assessment;
	}

	/// <summary>Waits for the next trial's tone: it is playing and Respond is enabled.</summary>
	protected void WaitForTone()
	{
		// Advances 0.05 s per step for at most 100 steps, so about 5 s of host time before
		// failing.
		for (int frame = 0; !Do("wait 0.05").Contains("[1]<Respond>\n[2]<Quit>\n(a tone is playing)"); frame++)
		{
			Assert.True(frame < 100, "no tone came:\n" + screen);
		}
	}

	/// <summary>
	/// Single throws unless exactly one log file exists.
	/// </summary>
	protected string[] LogLines() => File.ReadAllLines(Directory.GetFiles(Path.Combine(folder, "Logs")).Single());

	public void Dispose()
	{
		Directory.Delete(folder, true);
	}
}
