/*
 * Defines the stage kinds of a battery and the JSON round trip they all share. Serialize writes a
 * "StageType" tag and lets the subclass add its own fields. Deserialize reads the tag back and
 * picks the matching subclass constructor, so a new stage kind needs an enum member, a subclass
 * and a case here. RegisterVariable is the common check the stages' UpdateStateVarRectifier calls
 * use to agree on variable types across a battery. StageVariableElement and BatteryInfo reuse the
 * same JSON pattern for labelled variables and for a named, ordered list of stages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BGC.Audio.Visualization;
using BGC.Parameters.Exceptions;
using BGC.Scripting;
using LightJson;

public enum BatteryStageType
{
	SubBattery,
	Survey,
	Visualization,
	Break,
	ConditionalSubBattery,
	DogsAndMonkeys,
	Input,
	MatrixReasoning,
	Instructions,
	Report,
	Script,
	LocalAssessment,
	SharedAssessment,
	/// <summary>
	/// MAX has no stage class, so Deserialize sends it to the default case and throws.
	/// </summary>
	MAX
}

/// <summary>
/// One stage of a battery.  Each stage type writes its own fields in SerializeInto and reads them back
/// in its JsonObject constructor.
/// </summary>
public abstract class BatteryStageInfo
{
	public abstract BatteryStageType StageType { get; }
	public abstract string DisplayText { get; }
	public abstract string DisplayName { get; }

	protected abstract void SerializeInto(JsonObject data);

	/// <summary>
	/// Registers the variables the stage writes, and throws a KeyMismatchException when one is already of another type.
	/// </summary>
	public abstract void UpdateStateVarRectifier(InputRectificationContainer rectifier);

	public JsonObject Serialize()
	{
		// The tag is the enum member's name, such as "Break", and Deserialize parses that name
		// back, so renaming a member breaks saved data.
		JsonObject data = new JsonObject { { "StageType", StageType.ToString() } };
		SerializeInto(data);
		return data;
	}

	public static BatteryStageInfo Deserialize(JsonObject data)
	{
		// Enum.Parse throws on a name that is not a member. The default case is reached only for a
		// parsable value that has no case, such as "MAX" or a number outside the named members.
		switch (Enum.Parse<BatteryStageType>(data["StageType"]))
		{
			case BatteryStageType.SubBattery: return new SubBatteryStageInfo(data);
			case BatteryStageType.Survey: return new SurveyStageInfo(data);
			case BatteryStageType.Visualization: return new VisualizationStageInfo(data);
			case BatteryStageType.Break: return new BreakStageInfo(data);
			case BatteryStageType.ConditionalSubBattery: return new ConditionalSubBatteryStageInfo(data);
			case BatteryStageType.DogsAndMonkeys: return new DogsAndMonkeysStageInfo(data);
			case BatteryStageType.Input: return new InputStageInfo(data);
			case BatteryStageType.MatrixReasoning: return new MatrixReasoningStageInfo(data);
			case BatteryStageType.Instructions: return new InstructionsStageInfo(data);
			case BatteryStageType.Report: return new ReportStageInfo(data);
			case BatteryStageType.Script: return new ScriptStageInfo(data);
			case BatteryStageType.LocalAssessment: return new LocalAssessmentStageInfo(data);
			case BatteryStageType.SharedAssessment: return new SharedAssessmentStageInfo(data);
			default: throw new ArgumentException($"Unexpected StageType: {data["StageType"].AsString}");
		}
	}

	/// <summary>
	/// Makes a deep copy by way of JSON. Only what SerializeInto writes is carried over, so a field
	/// left out of it is reset in the copy.
	/// </summary>
	public BatteryStageInfo Clone() => Deserialize(Serialize());

	/// <summary>
	/// Registers a variable of the given type, as SurveyStageInfo does for its output key.
	/// </summary>
	public static void RegisterVariable(InputRectificationContainer rectifier, string key, Type type, string stageText)
	{
		// A stage now produces this key, so it no longer counts as unsatisfied.
		rectifier.unsatisfiedVariables.Remove(key);

		// The first registration fixes the key's type, and later registrations of the same type do
		// nothing. For example, an Input stage registers "score" as Integer, and an assessment
		// whose OutputKey is "score" then registers it as double and throws here.
		if (!rectifier.typeMapping.ContainsKey(key))
		{
			rectifier.typeMapping.Add(key, new KeyInfo(type, key));
		}
		else if (rectifier.typeMapping[key].valueType != type)
		{
			throw new KeyMismatchException(key, stageText, type, rectifier.typeMapping[key].valueType,
				$"Variable {key} of type {type.Name} mismatched existing variable of type {rectifier.typeMapping[key].valueType.Name}");
		}
	}
}

public class BatteryStageUIInfo
{
	public BatteryStageInfo StageInfo { get; }

	public BatteryStageUIInfo(BatteryStageInfo stageInfo)
	{
		StageInfo = stageInfo;
	}
}

/// <summary>
/// A labelled variable of an Input or Report stage.  Its type is stored by name.
/// </summary>
public abstract class StageVariableElement
{
	/// <summary>
	/// These names are what is saved under "Type".
	/// </summary>
	private static readonly Dictionary<string, Type> typeNames = new Dictionary<string, Type>
	{
		{ "Integer", typeof(int) },
		{ "Double", typeof(double) },
		{ "Boolean", typeof(bool) },
		{ "String", typeof(string) },
		{ "Plot", typeof(List<PlotPoint>) },
	};

	public string label;
	public Type type;
	public string key;

	protected StageVariableElement(string label, Type type, string key)
	{
		this.label = label;
		this.type = type;
		this.key = key;
	}

	protected StageVariableElement(JsonObject data)
	{
		label = data["Label"];
		// A saved type name that is missing from the table throws KeyNotFoundException on load.
		type = typeNames[data["Type"]];
		key = data["Key"];
	}

	/// <summary>
	/// The type's name is found by searching the table for the stored Type, so First throws when
	/// saving any type outside the five listed.
	/// </summary>
	public JsonObject Serialize() => new JsonObject
	{
		{ "Label", label },
		{ "Type", typeNames.First(x => x.Value == type).Key },
		{ "Key", key },
	};

	public static JsonArray SerializeAll(IEnumerable<StageVariableElement> elements)
	{
		JsonArray data = new JsonArray();
		foreach (StageVariableElement element in elements)
		{
			data.Add(element.Serialize());
		}
		return data;
	}
}

public class BatteryInfo
{
	public string name;
	public readonly List<BatteryStageInfo> batteryStages = new List<BatteryStageInfo>();

	public BatteryInfo(string name)
	{
		this.name = name;
	}

	public BatteryInfo(JsonObject data)
	{
		name = data["Name"];
		// Stages are rebuilt in array order, which is the order BatteryManager walks them.
		batteryStages.AddRange(data["Stages"].AsJsonArray.Select(x => BatteryStageInfo.Deserialize(x.AsJsonObject)));
	}

	public JsonObject Serialize()
	{
		JsonArray stages = new JsonArray();
		foreach (BatteryStageInfo stage in batteryStages)
		{
			stages.Add(stage.Serialize());
		}
		return new JsonObject { { "Name", name }, { "Stages", stages } };
	}
}
