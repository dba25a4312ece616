// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events) and TextMeshPro's input field (TMPro).
// As in Unity, setting isOn or value to a new value fires onValueChanged; setting text fires nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke()
		{
			foreach (UnityAction listener in listeners.ToArray())
			{
				listener();
			}
		}
	}

	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void RemoveAllListeners() => listeners.Clear();

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> listener in listeners.ToArray())
			{
				listener(arg0);
			}
		}
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : MonoBehaviour
	{
		public string text = "";
	}

	public class Image : MonoBehaviour { }

	public class Button : MonoBehaviour
	{
		public readonly UnityEvent onClick = new UnityEvent();
		public bool interactable = true;
	}

	public class Toggle : MonoBehaviour
	{
		public readonly UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		private bool _isOn;

		public bool isOn
		{
			get => _isOn;
			set
			{
				if (_isOn != value)
				{
					_isOn = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class InputField : MonoBehaviour
	{
		public enum ContentType
		{
			Standard,
			IntegerNumber,
			Alphanumeric,
		}

		public readonly UnityEvent<string> onEndEdit = new UnityEvent<string>();
		public string text = "";
	}

	public class Dropdown : MonoBehaviour
	{
		public readonly UnityEvent<int> onValueChanged = new UnityEvent<int>();
		public readonly List<string> options = new List<string>();
		private int _value;

		/// <summary>The text of the chosen option, as the closed dropdown shows it.</summary>
		public string captionText { get; private set; } = "";

		public int value
		{
			get => _value;
			set
			{
				// Unlike Unity, which clamps the value to the options and refreshes the caption on
				// each set, this stub keeps any value, and captionText changes only when
				// RefreshShownValue is called.
				if (_value != value)
				{
					_value = value;
					onValueChanged.Invoke(value);
				}
			}
		}

		public void ClearOptions() => options.Clear();
		public void AddOptions(List<string> newOptions) => options.AddRange(newOptions);
		public void RefreshShownValue() => captionText = _value < options.Count ? options[_value] : "";
	}
}

namespace TMPro
{
	using UnityEngine;
	using UnityEngine.Events;

	public class TMP_InputField : MonoBehaviour
	{
		public readonly UnityEvent<string> onEndEdit = new UnityEvent<string>();
		public string text = "";
	}
}
