using BGC.Parameters.Algorithms;

/// <summary>
/// The settings an open-interval task runs with.  Times are in seconds.
/// </summary>
public interface IOpenIntervalTask
{
	double ResponseTimeInterval { get; }
	double FeedbackDuration { get; }
	double ErrorTextDuration { get; }
	string ErrorText { get; }
	string InstructionsText { get; }

	double GetPreStimulusInterval();
	int GetFalseAlarmsForgiven();
	IBinaryOutcomeAlgorithm GetAlgorithm();
	void NotifyStats(int trials, double meanResponseTime, int falseAlarms);
}
