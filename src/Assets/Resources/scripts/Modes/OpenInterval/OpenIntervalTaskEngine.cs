/*
 * Runs an open-interval detection task as a Unity panel: after a pre-stimulus wait one stimulus
 * plays, and the listener presses a single button if they hear it. BeginTask loads the assessment,
 * builds the stimulus collection and the adaptive algorithm, opens a log file and queues the first
 * PreStimulusInterval. Each frame, Update checks timers and writes the next state into
 * newTaskState, and HandleTaskTransition applies it; the button handlers and ConfirmQuit only set
 * newTaskState or the quitting flag, so every change takes effect on the next Update. Each trial
 * outcome is logged and passed to the algorithm, and once it reports done the summary stats and
 * outputs are logged and the battery advances.
 */
using BGC.Audio;
using BGC.Parameters;
using BGC.Parameters.Algorithms;
using BGC.Scripting;
using BGC.UI.Dialogs;
using BGC.UI.Panels;
using BGC.Utility;
using JetBrains.Annotations;
using LightJson;
using System.Collections.Generic;
using System.Linq;
using Stimuli;
using UnityEngine;
using UnityEngine.UI;

public class OpenIntervalTaskEngine : ModePanel
{
	/// <summary>
	/// One-element set passed to stim.BuildSet on every trial, matching the single-sound collection
	/// built by ConstructSound(1) in BeginTask.
	/// </summary>
	private static readonly bool[] targetSet = new[] { true };
	/// <summary>
	/// Battery-level text settings with their defaults; ApplyConfiguration reads them through
	/// BatteryManager and pushes them into the localized UI components.
	/// </summary>
	[PropertyChoiceTitle("Open Interval Options", "OpenIntervalOptions", ChoiceRenderingModifier.None), UsedImplicitly]
	[StringFieldDisplay("InstructionsText", "Instructions Text", "Push the button when you hear the tones, even if they are very quiet.")]
	[MultiLineStringFieldDisplay("ErrorText", "Error Text", "Oops!  You responded when no sound was being played. Try to be very careful and make sure you can hear the sound before you respond.")]
	[StringFieldDisplay("ErrorConfirmedText", "Error Confirmed Text", "Acknowledged")]
	[StringFieldDisplay("QuitButtonText", "Quit Button Text", "Quit")]
	public class ConfigurationOptions : CommonPropertyGroup, IBatteryStageConfiguration
	{
		public string BatteryStageName => "Open Interval";
		[DisplayInputField("InstructionsText")]
		public string InstructionsText { get; set; }
		[DisplayInputField("ErrorText")]
		public string ErrorText { get; set; }
		[DisplayInputField("ErrorConfirmedText")]
		public string ErrorConfirmedText { get; set; }
		[DisplayInputField("QuitButtonText")]
		public string QuitButtonText { get; set; }
	}

	#region UI ELEMENTS
	[Header("Engine References")]
	[SerializeField] private BGCClipPlayer clipPlayer;
	
	[Header("Task Displays")]
	[SerializeField] private Text ParameterDisplay;
	[SerializeField] private Text instructionsText;
	[SerializeField] private Image responseLightNeutral;
	[SerializeField] private Image responseLightIlluminated;
	[SerializeField] private Text errorText;
	[SerializeField] private GameObject errorTextPanel;
	[SerializeField] private ProgressBarUI progressBarUI;

	[Header("Control Elements")]
	[SerializeField] private Button taskButton;
	[SerializeField] private Button quitButton;
	[SerializeField] private Button errorConfirmButton;
	#endregion
	
	//The current state of the engine
	public enum TaskState
	{
		Menu,
		PreStimulusInterval,
		ResponseWindow,
		PostTaskDelay,
		PostTrialCleanup,
		ErrorForcedDelay,
		ErrorButtonWait,
		/// <summary>
		/// Sentinel rather than a real state: newTaskState holds MAX whenever no transition is
		/// pending.
		/// </summary>
		MAX,
	}
	
	
	//configuration elements
	private ConfigurationOptions configurationOptions;
	
	private bool quitting;
	private bool showParams;
	private AssessmentInfo assessment;
	private IOpenIntervalTask openIntervalTask;
	private IBinaryOutcomeAlgorithm algorithm;
	private StimulusCollectionRenderer stim;
	private GlobalRuntimeContext scriptContext;
	private IBGCStream stimulus;
	private int falseAlarmCount;
	private int trialNum;
	private TaskState taskState;
	private TaskState newTaskState;
	/// <summary>
	/// Time.time deadline for whichever timed state is current.
	/// </summary>
	private float stateTimer;
	/// <summary>
	/// Zero means no feedback light is currently timed.
	/// </summary>
	private float feedbackEndTime;
	private double taskStartTime = -1;
	private double trialStartTime = -1;
	/// <summary>
	/// Stays -1 until the stimulus starts, which is how ResponseClicked tells a hit from a false
	/// alarm.
	/// </summary>
	private double presentationTime = -1;
	private string assessmentName = "";
	private readonly List<double> responseTimes = new List<double>();
	/// <summary>
	/// Set by HandleTimeout so the next trial skips its pre-stimulus wait.
	/// </summary>
	private bool priorTrialTimeout;
	
	//Initialize Engine
	private void Awake()
	{
		taskState = TaskState.Menu;
		newTaskState = TaskState.MAX;
		trialNum = 0;
		feedbackEndTime = 0;
		quitButton.onClick.AddListener(QuitButtonPressed);
		taskButton.onClick.AddListener(ResponseClicked);
		errorConfirmButton.onClick.AddListener(ErrorConfirmClicked);

		if (BGC.Users.PlayerData.GlobalData.IsLocked)
		{
			quitButton.gameObject.SetActive(false);
		}
	}

	//State machine advancing, timed feedback, and abortion flow
	private void Update()
	{
		// While quitting, every frame goes straight to the transition, which forces Menu; a
		// transition queued by a button handler is also applied before any timer is checked.
		if (quitting || newTaskState != TaskState.MAX)
		{
			HandleTaskTransition();
			return;
		}
		
		if (feedbackEndTime > 0 && Time.time > feedbackEndTime)
		{
			feedbackEndTime = 0;
			ShowFeedback(false);
		}

		switch (taskState)
		{
			case TaskState.PreStimulusInterval:
				// Needs both the wait to expire and every sound from BuildSet to be ready.
				if (Time.time <= stateTimer || !stim.AllSoundsReady)
				{
					break;
				}
				
				if (!string.IsNullOrEmpty(stim.errorReport))
				{
					//if we got an error report before playing the trial, abort the assessment
					ConfirmQuit();
					
					ModalDialog.ShowSimpleModal(
						ModalDialog.Mode.Alert, "Stimulus Error",
						stim.errorReport, null);
					stim.errorReport = null;
					break;
				}

				if (stim.cachedExceptions.Count > 0)
				{
					//wait for lua script to finish running before playing and advancing to ResponseWindow state
					break;
				}
				newTaskState = TaskState.ResponseWindow;
				break;
			case TaskState.ResponseWindow:
				if (Time.time <= stateTimer)
				{
					break;
				}
				
				// Reaching the end of the window without a press counts as a miss.
				HandleTimeout();
				newTaskState = TaskState.PostTrialCleanup;
				break;
			case TaskState.ErrorForcedDelay:
				if (Time.time <= stateTimer)
				{
					break;
				}
				
				newTaskState = TaskState.ErrorButtonWait;
				break;
			case TaskState.PostTrialCleanup:
				if (!stim.AllSoundsReady || clipPlayer.IsPlaying)
				{
					break;
				}
				
				newTaskState = TaskState.PreStimulusInterval;
				break;
			case TaskState.PostTaskDelay:
				if (Time.time <= stateTimer)
				{
					break;
				}
				
				newTaskState = TaskState.Menu;
				break;
			case TaskState.Menu:
				break;
			case TaskState.ErrorButtonWait:
				break;
			default:
				Debug.LogError($"Unexpected TaskState: {taskState}");
				break;
		}

		if (newTaskState != TaskState.MAX)
		{
			HandleTaskTransition();
		}
	}

	
	//Applies the pending state transition
	public void HandleTaskTransition()
	{
		// Quitting overrides any pending state.
		if (quitting)
		{
			newTaskState = TaskState.Menu;
		}

		switch (newTaskState)
		{
			case TaskState.Menu:
				ShowFeedback(false);
				taskState = newTaskState;
				newTaskState = TaskState.MAX;
				instructionsText.text = "";
				if (quitting)
				{
					//reset quitting flag...
					quitting = false;
					
					//and trigger battery manager to quit
					BatteryManager.AbortBattery();
					return;
				}
				// Both Menu paths return early, so the assignments at the end of the method are
				// skipped; taskState and newTaskState were already set above.
				BatteryManager.AdvanceBatteryStage();
				return; //return now since we're in another scene
			case TaskState.PreStimulusInterval:
				if (algorithm.IsDone())
				{
					newTaskState = TaskState.PostTaskDelay;
					// When the algorithm is finished no new trial is set up; newTaskState is
					// changed first so the final assignment stores PostTaskDelay.
					goto case TaskState.PostTaskDelay;
				}
				trialStartTime = Epoch.Time;
				presentationTime = -1;
				taskButton.interactable = true;
				stim.BuildSet(targetSet);

				// After a timeout the next stimulus is due at once, so PreStimulusInterval
				// advances as soon as its sounds are ready.
				if (priorTrialTimeout)
				{
					stateTimer = Time.time;
					priorTrialTimeout = false;
				}
				else
				{
					stateTimer = Time.time + (float)openIntervalTask.GetPreStimulusInterval();
				}

				if (showParams)
				{
					ParameterDisplay.text = assessment.GetControlledParameterDisplay();
				}

				break;
			case TaskState.ResponseWindow:
				presentationTime = Epoch.Time;
				// Only the first clip is played, as the collection was built with one sound.
				stimulus = stim.GetClips().First();
				clipPlayer.PlayStream(stimulus, false);
				// For example, with Time.time at 10.0 and ResponseTimeInterval 2.5, Update times
				// out on the first frame after 12.5.
				stateTimer = Time.time + (float)openIntervalTask.ResponseTimeInterval;
				break;
			case TaskState.PostTaskDelay:
				// One second after the summary is logged, Update moves to Menu, which advances the
				// battery.
				stateTimer = Time.time + 1.0f;
				// Mean latency of hits only, or -1 when there were none; hits of 0.4 and 0.6 give
				// 0.5.
				var meanResponse = responseTimes.Count > 0 ? responseTimes.Average() : -1;
				openIntervalTask.NotifyStats(trialNum, meanResponse , falseAlarmCount);
				
				var aggregateJson = assessment.PopulateOutputs(scriptContext);
				LogManager.LogAssessment(assessmentName, taskStartTime, aggregateJson, scriptContext.Serialize(), null);
				BGC.Users.PlayerData.Save();
				
				PreBuiltNoise.ContinuousClipPlayer.Stop();
				break;
			case TaskState.ErrorForcedDelay:
				// The error panel shows with its confirm button disabled until Update moves on to
				// ErrorButtonWait.
				stateTimer = Time.time + (float)openIntervalTask.ErrorTextDuration;
				errorText.text = openIntervalTask.ErrorText;
				errorTextPanel.SetActive(true);
				errorConfirmButton.interactable = false;
				break;
			case TaskState.ErrorButtonWait:
				errorConfirmButton.interactable = true;
				break;
			case TaskState.PostTrialCleanup:
				// If playback has already ended, cleanup is skipped and the next trial is set up
				// in this same call; otherwise Update keeps polling.
				if (stim.AllSoundsReady && !clipPlayer.IsPlaying) //wait for sounds to finish playback before advancing
				{
					newTaskState = TaskState.PreStimulusInterval;
					goto case TaskState.PreStimulusInterval;
				}
				break;
			default:
				Debug.LogError($"Unexpected TaskState: {newTaskState}");
				break;
		}
		taskState = newTaskState;
		newTaskState = TaskState.MAX;
	}


	//Called from gameManager
	public void BeginTask(AssessmentInfo assessmentInfo, GlobalRuntimeContext scriptContext)
	{
		this.scriptContext = scriptContext;
		// Reminder: This clone should be serializable and not have constant evaluators
		assessment = assessmentInfo.Clone();
		assessment.InitializeParameters(scriptContext);

		openIntervalTask = assessment.TaskConfiguration as IOpenIntervalTask;
		ApplyConfiguration();

		progressBarUI.ApplyConfiguration(scriptContext);
		// ApplyConfiguration and the progress bar have already run; on a wrong task type no state
		// is queued and the battery advances once the alert is dismissed.
		if (openIntervalTask == null)
		{
			ModalDialog.ShowSimpleModal(ModalDialog.Mode.Alert, "Unknown Failure", "OpenIntervalTask received inappropriate Stimulus type.  Report to developer.", _ => BatteryManager.AdvanceBatteryStage());
			return;
		}
		stim = assessment.StimulusCollection.ConstructSound(1);

		assessment.InitializeScripts(scriptContext);
		algorithm = openIntervalTask.GetAlgorithm();
		algorithm.Initialize(0);
		assessment.InitializeAssessment();

		trialNum = 0;
		taskStartTime = Epoch.Time;

		feedbackEndTime = 0;
		priorTrialTimeout = false;

		assessmentName = assessment.Name;
		//fallback to generating an assessment name if empty to prevent data loss
		if (string.IsNullOrEmpty(assessmentName))
		{
			// Stimuli titled Tone and Noise, for example, give Custom_Tone_Noise.
			assessmentName = "Custom_" + string.Join("_", assessment.StimulusCollection.Stimuli.Select(x => x.ItemTitle));
		}
		assessmentName = BGC.IO.FilePath.SanitizeForFilename(assessmentName, ' ', "CustomAssessment");

		LogManager.CreateNewAssessmentLogFile(assessmentName, TaskType.OpenInterval, assessment, scriptContext.Serialize());

		// Queued only; the first Update applies it and starts trial one.
		newTaskState = TaskState.PreStimulusInterval;
		
		showParams = assessment.TestingFeatures.GetDisplayParameters();
		ParameterDisplay.gameObject.SetActive(showParams);
		if (showParams)
		{
			ParameterDisplay.text = assessment.GetControlledParameterDisplay();
		}

		errorTextPanel.SetActive(false);
		ShowFeedback(false);
		instructionsText.text = openIntervalTask.InstructionsText;
		
		// False alarms and response times accumulate across the whole task, not per trial.
		falseAlarmCount = 0;
		responseTimes.Clear();
	}

	private void QuitButtonPressed()
	{
		// Only Ok confirms and Cancel just closes; the other responses are logged as unexpected
		// for a Confirm dialog.
		ModalDialog.ShowSimpleModal(ModalDialog.Mode.Confirm, "Confirm Quit",
			"Are you sure you want to quit the current battery?",
			response =>
			{
				switch (response)
				{
					case ModalDialog.Response.Ok:
						ConfirmQuit();
						break;
					case ModalDialog.Response.Cancel:
						break;
					case ModalDialog.Response.No:
					case ModalDialog.Response.Yes:
					default:
						Debug.LogError($"Unexpected ModalDialog.Response: {response}");
						break;
				}
			});
	}

	//Stop playback and set quit flag so next update frame bails to menu
	private void ConfirmQuit()
	{
		// Teardown is deferred: the next Update sees quitting, forces Menu and aborts the battery
		// from there.
		clipPlayer.Stop(false);
		PreBuiltNoise.ContinuousClipPlayer.Stop();
		quitting = true;
	}

	//On ResponseWindow timeout, advance trial and inform parameter progression of miss
	private void HandleTimeout()
	{
		// A miss is logged with -1 as its response time.
		LogManager.LogOpenIntervalTrial(trialNum, false, false, true, trialStartTime, presentationTime, -1, assessment.GetLoggedParameters());
		trialNum++;
		algorithm.SubmitTrialResult(false);
		priorTrialTimeout = true;
	}

	//Display visual feedback components
	private void ShowFeedback(bool show)
	{
		responseLightNeutral.gameObject.SetActive(!show);
		responseLightIlluminated.gameObject.SetActive(show);
	}

	//Task button on click helper.  Visual response must come via UI onClick to allow any visual display changes 
	//to automatically bubble before response timing is measure.
	private void ResponseClicked()
	{
		taskButton.interactable = false;
		// A press before the stimulus starts is a false alarm; a press after it is a hit. The
		// button stays disabled until the next PreStimulusInterval, so each trial takes at most
		// one press.
		var detected = presentationTime != -1;
		LogManager.LogOpenIntervalTrial(trialNum, detected, true, detected, trialStartTime, presentationTime, Epoch.Time, assessment.GetLoggedParameters());
		trialNum++;
		newTaskState = TaskState.PostTrialCleanup;
		feedbackEndTime = Time.time + (float)openIntervalTask.FeedbackDuration;
		ShowFeedback(true);
		if (detected)
		{
			// Only hits reach the algorithm and the response-time list; false alarms still advance
			// trialNum.
			responseTimes.Add(Epoch.Time - presentationTime);
			algorithm.SubmitTrialResult(true);
			return;
		}
		falseAlarmCount++;
		// With two forgiven, the third false alarm shows the error; the count is never reset, so
		// every later false alarm does too.
		if (falseAlarmCount > openIntervalTask.GetFalseAlarmsForgiven())
		{
			// Replaces the PostTrialCleanup queued above, so the trial waits for the error to be
			// acknowledged.
			newTaskState = TaskState.ErrorForcedDelay;
		}
	}
	//Error confirm button handler
	private void ErrorConfirmClicked()
	{
		// After acknowledgement the trial goes to cleanup, then on to the next pre-stimulus wait.
		errorTextPanel.SetActive(false);
		errorConfirmButton.interactable = false;
		newTaskState = TaskState.PostTrialCleanup;
	}
	
	//Respond to battery manager events
	public override void FocusAcquired()
	{
		//not relevant
	}

	//Cleanup on focus loss
	public override void FocusLost()
	{
		// Drops per-task data and player state; BeginTask rebuilds all of it for the next run.
		responseTimes.Clear();
		clipPlayer.Clear();

		PreBuiltNoise.ContinuousClipPlayer.Clear();
		assessment.Cleanup();
		errorTextPanel.SetActive(false);
		stimulus = null;
		stim = null;
		assessment = null;
		algorithm = null;
		openIntervalTask = null;
	}

	#region CONFIGURATION

	private void ApplyConfiguration()
	{
		// Fetched fresh on each BeginTask, so battery-level text changes apply to the next run.
		configurationOptions = BatteryManager.GetConfiguration<ConfigurationOptions>();
		
		instructionsText.GetComponent<LocalizedText>().SetText(configurationOptions.InstructionsText);
		errorText.GetComponent<LocalizedText>().SetText(configurationOptions.ErrorText);
		errorConfirmButton.GetComponent<LocalizedButton>().SetText(configurationOptions.ErrorConfirmedText);
		quitButton.GetComponent<LocalizedButton>().SetText(configurationOptions.QuitButtonText);
	}
	#endregion
}
