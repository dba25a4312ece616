using System;
using System.Collections.Generic;
using System.Linq;
using BGC.Audio;
using LightJson;

namespace Stimuli
{
	/// <summary>
	/// A pure tone of an assessment.
	/// </summary>
	public class Stimulus
	{
		public string ItemTitle { get; set; }
		public double Frequency { get; set; }
		public double Duration { get; set; }

		public Stimulus(string itemTitle, double frequency, double duration)
		{
			ItemTitle = itemTitle;
			Frequency = frequency;
			Duration = duration;
		}

		public JsonObject Serialize() => new JsonObject
		{
			{ "Title", ItemTitle },
			{ "Frequency", Frequency },
			{ "Duration", Duration },
		};
	}

	/// <summary>
	/// The tones of an assessment, played at the level of its task.
	/// </summary>
	public class StimulusCollection
	{
		public readonly AssessmentInfo assessment;
		public List<Stimulus> Stimuli { get; }

		public StimulusCollection(AssessmentInfo assessment, JsonArray data)
		{
			this.assessment = assessment;
			Stimuli = data.Select(x => new Stimulus(x.AsJsonObject["Title"], x.AsJsonObject["Frequency"].AsNumber, x.AsJsonObject["Duration"].AsNumber)).ToList();
		}

		public JsonArray Serialize()
		{
			JsonArray data = new JsonArray();
			foreach (Stimulus stimulus in Stimuli)
			{
				data.Add(stimulus.Serialize());
			}
			return data;
		}

		public StimulusCollectionRenderer ConstructSound(int intervalCount) => new StimulusCollectionRenderer(this, intervalCount);
	}

	/// <summary>
	/// Renders the sets of a run: each set takes the collection's next tone, at the task's current level.
	/// </summary>
	public class StimulusCollectionRenderer
	{
		public const double MAX_LEVEL = 90.0;

		private readonly StimulusCollection collection;
		private readonly int intervalCount;
		private List<IBGCStream> clips;
		private int setCount;

		public bool AllSoundsReady => clips != null;
		public string errorReport;
		// Stimuli run no scripts here, so no exception is ever cached.
		public readonly List<Exception> cachedExceptions = new List<Exception>();

		public StimulusCollectionRenderer(StimulusCollection collection, int intervalCount)
		{
			this.collection = collection;
			this.intervalCount = intervalCount;
		}

		/// <summary>
		/// Renders one tone stream per interval: the tone where it is a target, silence elsewhere.
		/// </summary>
		public void BuildSet(bool[] targets)
		{
			Stimulus stimulus = collection.Stimuli[setCount++ % collection.Stimuli.Count];
			double level = collection.assessment.TaskConfiguration.Level;
			clips = new List<IBGCStream>();

			if (targets.Length != intervalCount)
			{
				errorReport = $"Expected {intervalCount} intervals but received {targets.Length}.";
			}
			else if (level > MAX_LEVEL || stimulus.Frequency < 20 || stimulus.Frequency > 20000)
			{
				errorReport = $"Unable to render {stimulus.ItemTitle} ({stimulus.Frequency} Hz) at {level} dB: " +
					$"tones must be 20 to 20000 Hz and at most {MAX_LEVEL} dB.";
			}
			else
			{
				clips.AddRange(targets.Select(x => new ToneStream(stimulus.Frequency, x ? level : double.NegativeInfinity, stimulus.Duration)));
			}
		}

		public IEnumerable<IBGCStream> GetClips() => clips;
	}
}
