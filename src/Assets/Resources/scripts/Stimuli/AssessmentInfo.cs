using System.Collections.Generic;
using BGC.Parameters;
using BGC.Scripting;
using LightJson;

namespace Stimuli
{
	/// <summary>
	/// An auditory assessment: its open-interval task settings, its stimuli, its testing features
	/// and the variable key its result is written to ("" for none).
	/// </summary>
	public class AssessmentInfo : IPropertyGroup
	{
		public string Name { get; set; } = "";
		public string OutputKey { get; set; } = "";
		public OpenIntervalTask TaskConfiguration { get; set; }
		public StimulusCollection StimulusCollection { get; set; }
		public TestingFeatures TestingFeatures { get; set; }

		public AssessmentInfo()
		{
		}

		/// <param name="fillDefaults">Whether the parts missing from the data get their defaults.</param>
		public AssessmentInfo(JsonObject data, bool fillDefaults)
		{
			Name = data["Name"];
			OutputKey = data["OutputKey"];
			if (data.ContainsKey("Task"))
			{
				TaskConfiguration = new OpenIntervalTask((JsonObject)data["Task"]);
			}
			if (data.ContainsKey("Stimuli"))
			{
				StimulusCollection = new StimulusCollection(this, data["Stimuli"].AsJsonArray);
			}
			if (data.ContainsKey("DisplayParameters"))
			{
				TestingFeatures = new TestingFeatures(data["DisplayParameters"].AsBoolean);
			}
			if (fillDefaults)
			{
				((IPropertyGroup)this).BuildPartialPropertyGroup();
			}
		}

		/// <summary>
		/// Gives each missing part its default: an open-interval task, one tone, no parameter display.
		/// </summary>
		void IPropertyGroup.BuildPartialPropertyGroup()
		{
			TaskConfiguration ??= new OpenIntervalTask();
			StimulusCollection ??= new StimulusCollection(this, new JsonArray().Add(new Stimulus("1 kHz Tone", 1000, 0.5).Serialize()));
			TestingFeatures ??= new TestingFeatures(false);
		}

		public JsonObject Serialize() => new JsonObject
		{
			{ "Name", Name },
			{ "OutputKey", OutputKey },
			{ "Task", TaskConfiguration.Serialize() },
			{ "Stimuli", StimulusCollection.Serialize() },
			{ "DisplayParameters", TestingFeatures.GetDisplayParameters() },
		};

		public AssessmentInfo Clone() => new AssessmentInfo(Serialize(), false);

		/// <summary>
		/// Registers the variable the assessment's result is written to.
		/// </summary>
		public void ExtractVariables(InputRectificationContainer rectifier)
		{
			if (OutputKey != "")
			{
				BatteryStageInfo.RegisterVariable(rectifier, OutputKey, typeof(double), "Assessment: " + Name);
			}
		}

		public void InitializeParameters(GlobalRuntimeContext scriptContext)
		{
			// The parameters are plain values here; none is computed from the script context.
		}

		public void InitializeScripts(GlobalRuntimeContext scriptContext)
		{
			// This assessment holds no scripts.
		}

		public void InitializeAssessment()
		{
			// The staircase is started by the task; nothing else needs starting.
		}

		public void Cleanup()
		{
			// Nothing is held open between runs.
		}

		public string GetControlledParameterDisplay() => $"Level: {TaskConfiguration.Level:0.##} dB";

		public JsonObject GetLoggedParameters() => new JsonObject { { "Level", TaskConfiguration.Level } };

		/// <summary>
		/// Writes the final level to the output variable and returns the summary of the run.
		/// </summary>
		public JsonObject PopulateOutputs(GlobalRuntimeContext scriptContext)
		{
			if (OutputKey != "")
			{
				scriptContext.variables[OutputKey] = TaskConfiguration.Level;
			}

			return new JsonObject
			{
				{ "FinalLevel", TaskConfiguration.Level },
				{ "Trials", TaskConfiguration.Trials },
				{ "MeanResponseTime", TaskConfiguration.MeanResponseTime },
				{ "FalseAlarms", TaskConfiguration.FalseAlarms },
			};
		}
	}

	public class TestingFeatures
	{
		public bool DisplayParameters { get; set; }

		public TestingFeatures(bool displayParameters)
		{
			DisplayParameters = displayParameters;
		}

		public bool GetDisplayParameters() => DisplayParameters;
	}
}
