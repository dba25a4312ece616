// Stand-in for the maker's BGC.Parameters library: property groups and their display attributes,
// the variable-mismatch exception, and a binary-outcome algorithm (an up-down staircase).
using System;
using System.Linq;
using System.Reflection;

namespace BGC.Parameters
{
	public interface IPropertyGroup
	{
		/// <summary>Fills in the defaults of the group's missing values.</summary>
		void BuildPartialPropertyGroup();
	}

	public abstract class CommonPropertyGroup : IPropertyGroup
	{
		/// <summary>Sets each [DisplayInputField] property to the default of the class's field attribute of that name.</summary>
		public void BuildPartialPropertyGroup()
		{
			FieldDisplayAttribute[] fields = GetType().GetCustomAttributes<FieldDisplayAttribute>().ToArray();
			foreach (PropertyInfo property in GetType().GetProperties())
			{
				DisplayInputField input = property.GetCustomAttribute<DisplayInputField>();
				FieldDisplayAttribute field = fields.FirstOrDefault(x => x.fieldName == input?.fieldName);
				if (field != null && property.GetValue(this) == null)
				{
					property.SetValue(this, field.initial);
				}
			}
		}
	}

	public enum ChoiceRenderingModifier
	{
		None,
	}

	[AttributeUsage(AttributeTargets.Class)]
	public class PropertyChoiceTitle : Attribute
	{
		public readonly string title;
		public readonly string serializationString;
		public readonly ChoiceRenderingModifier renderingModifier;

		public PropertyChoiceTitle(string title, string serializationString, ChoiceRenderingModifier renderingModifier)
		{
			this.title = title;
			this.serializationString = serializationString;
			this.renderingModifier = renderingModifier;
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public abstract class FieldDisplayAttribute : Attribute
	{
		public readonly string fieldName;
		public readonly string displayTitle;
		public readonly string initial;

		protected FieldDisplayAttribute(string fieldName, string displayTitle, string initial)
		{
			this.fieldName = fieldName;
			this.displayTitle = displayTitle;
			this.initial = initial;
		}
	}

	public class StringFieldDisplay : FieldDisplayAttribute
	{
		public StringFieldDisplay(string fieldName, string displayTitle, string initial) : base(fieldName, displayTitle, initial) { }
	}

	public class MultiLineStringFieldDisplay : FieldDisplayAttribute
	{
		public MultiLineStringFieldDisplay(string fieldName, string displayTitle, string initial) : base(fieldName, displayTitle, initial) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public class DisplayInputField : Attribute
	{
		public readonly string fieldName;

		public DisplayInputField(string fieldName)
		{
			this.fieldName = fieldName;
		}
	}
}

namespace BGC.Parameters.Exceptions
{
	public class KeyMismatchException : Exception
	{
		public readonly string key;
		public readonly string stage;
		public readonly Type expectedType;
		public readonly Type existingType;

		public KeyMismatchException(string key, string stage, Type expectedType, Type existingType, string message) : base(message)
		{
			this.key = key;
			this.stage = stage;
			this.expectedType = expectedType;
			this.existingType = existingType;
		}
	}
}

namespace BGC.Parameters.Algorithms
{
	public interface IBinaryOutcomeAlgorithm
	{
		void Initialize(int startingStep);
		bool IsDone();
		void SubmitTrialResult(bool correct);
	}

	/// <summary>
	/// An up-down staircase on a level: a correct answer steps down (quieter), a miss steps up.
	/// Done after a set number of reversals or trials.
	/// </summary>
	public class UpDownStaircase : IBinaryOutcomeAlgorithm
	{
		private readonly double startLevel;
		private readonly double stepSize;
		private readonly int maxReversals;
		private readonly int maxTrials;

		private int trials;
		private int reversals;
		private int lastDirection;

		public double Level { get; private set; }

		public UpDownStaircase(double startLevel, double stepSize, int maxReversals, int maxTrials)
		{
			this.startLevel = startLevel;
			this.stepSize = stepSize;
			this.maxReversals = maxReversals;
			this.maxTrials = maxTrials;
			Level = startLevel;
		}

		/// <summary>Starts over, the given number of steps above the start level.</summary>
		public void Initialize(int startingStep)
		{
			trials = 0;
			reversals = 0;
			lastDirection = 0;
			Level = startLevel + startingStep * stepSize;
		}

		public bool IsDone() => reversals >= maxReversals || trials >= maxTrials;

		public void SubmitTrialResult(bool correct)
		{
			int direction = correct ? -1 : 1;
			if (lastDirection != 0 && direction != lastDirection)
			{
				reversals++;
			}
			lastDirection = direction;
			trials++;
			Level += direction * stepSize;
		}
	}
}
