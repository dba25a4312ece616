/*
 * Drives a battery run through one scene object. Its static members reach the instance set in
 * Awake, so Awake must run before any static call. StartBattery loads the battery, checks that its
 * stages agree on variable types, resets the run state and calls NextStage. NextStage opens the
 * open-interval panel for the next stage whose assessment has a task configuration and passes over
 * the others. AdvanceBatteryStage closes the panel and moves on, while AbortBattery closes it and
 * clears the battery, which doubles as the running flag: null means no run.
 */
using BGC.Parameters;
using BGC.Parameters.Exceptions;
using BGC.Scripting;
using BGC.UI.Dialogs;
using BGC.UI.Panels;
using Stimuli;
using UnityEngine;

public enum TaskType
{
	OpenInterval
}

public interface IBatteryStageConfiguration
{
	string BatteryStageName { get; }
}

/// <summary>
/// Runs a battery: each stage in turn is handed to its panel, with one script context for the whole run.
/// </summary>
public class BatteryManager : MonoBehaviour
{
	[SerializeField] private OpenIntervalTaskEngine openIntervalTaskEngine;

	/// <summary>
	/// Set in Awake; every static member goes through it.
	/// </summary>
	private static BatteryManager instance;

	private BatteryInfo battery;
	private int stageIndex;
	private ModePanel activePanel;
	private GlobalRuntimeContext scriptContext;

	public static bool Running => instance.battery != null;
	public static int StageNumber => instance.stageIndex + 1;
	public static int StageCount => instance.battery?.batteryStages.Count ?? 0;

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Starts the named battery once the variables of all its stages agree.
	/// </summary>
	public static void StartBattery(string batteryName)
	{
		BatteryInfo battery = Serialization.BatterySerialization.GetBattery(batteryName);
		if (battery == null)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.Alert, "Battery Not Found", $"There is no battery named {batteryName}.");
			return;
		}

		// Every stage registers in order into one container, so a type clash between any two
		// stages is caught before the run starts and leaves the current run state untouched.
		InputRectificationContainer rectifier = new InputRectificationContainer();
		try
		{
			foreach (BatteryStageInfo stage in battery.batteryStages)
			{
				stage.UpdateStateVarRectifier(rectifier);
			}
		}
		catch (KeyMismatchException ex)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.Alert, "Variable Mismatch", $"{ex.stage}: {ex.Message}");
			return;
		}

		instance.battery = battery;
		// NextStage increments before reading, so -1 makes the first stage index 0.
		instance.stageIndex = -1;
		// A fresh context per run is passed to each task, so values an assessment writes into it
		// stay there for later stages.
		instance.scriptContext = new GlobalRuntimeContext();
		instance.NextStage();
	}

	public static void AdvanceBatteryStage()
	{
		instance.EndPanel();
		instance.NextStage();
	}

	public static void AbortBattery()
	{
		instance.EndPanel();
		instance.battery = null;
		Debug.Log("Battery aborted.");
	}

	public static T GetConfiguration<T>() where T : IPropertyGroup, new()
	{
		T configuration = new T();
		configuration.BuildPartialPropertyGroup();
		return configuration;
	}

	private void NextStage()
	{
		// Loops until it finds a stage with a screen or runs out of stages, leaving stageIndex on
		// the stage now shown. For stages [Break, LocalAssessment, Report], the Break is logged
		// and passed over, and the run stops at index 1 (StageNumber 2).
		while (++stageIndex < battery.batteryStages.Count)
		{
			BatteryStageInfo stage = battery.batteryStages[stageIndex];
			// Only the two assessment stage kinds carry an assessment. For every other stage, and
			// for a shared assessment whose file is missing, this is null.
			AssessmentInfo assessment = (stage as LocalAssessmentStageInfo)?.Assessment ?? (stage as SharedAssessmentStageInfo)?.Assessment;
			// The is-test is false for a null assessment or a null task configuration.
			if (assessment?.TaskConfiguration is IOpenIntervalTask)
			{
				activePanel = openIntervalTaskEngine;
				activePanel.gameObject.SetActive(true);
				activePanel.FocusAcquired();
				openIntervalTaskEngine.BeginTask(assessment, scriptContext);
				return;
			}

			// StageNumber reads stageIndex, so the message names the stage being skipped.
			Debug.Log($"Stage {StageNumber} ({stage.DisplayText}) has no screen in this program and is passed over.");
		}

		// Clearing the battery marks the run finished, so Running turns false.
		battery = null;
		Debug.Log("Battery complete.");
	}

	private void EndPanel()
	{
		// The null check lets abort and advance be called when no panel is open. Clearing
		// activePanel makes a second call do nothing.
		if (activePanel != null)
		{
			activePanel.FocusLost();
			activePanel.gameObject.SetActive(false);
			activePanel = null;
		}
	}
}
