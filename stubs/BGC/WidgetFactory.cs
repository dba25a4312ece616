// Stand-in for the maker's BGC.Parameters.View widget factory. Each widget is a child GameObject
// of the given parent, carrying the component its callers read, set to the given value, with the
// given callback wired to its event. Formatting options change nothing here.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BGC.Parameters.View
{
	public static class WidgetPool
	{
		/// <summary>Where new widgets wait until they are put in a frame.</summary>
		public static Transform pool;
	}

	public class WidgetFactory : MonoBehaviour
	{
		[Flags]
		public enum ContainerConfig
		{
			BASIC_STRETCH = 1,
			NORMAL_FILLER = 2,
			BIG_FILLER = 4,
			MATH_TOP_2 = 8,
			DROPDOWN_FORCE_VERTICAL_GROWTH = 16,
		}

		public enum TextItemFormattingOptions
		{
			Category,
			Header,
		}

		public enum EditorWidgetFormattingOptions
		{
			Parameters,
			CustomList,
			DefaultInputField,
			Text,
			DefaultDropdown,
		}

		public enum ButtonFormattingOptions
		{
			Basic,
			Wide,
			StandardThin,
			StandardLonger,
			StandardLongest,
		}

		public GameObject GetContainerWidget(ContainerConfig config, int columns) => new GameObject("Container");

		public GameObject CreateLabelWidget(GameObject parent, string text, TextItemFormattingOptions options, TextAnchor anchor,
			int marginLeft = 0, int marginRight = 0, int flexibleWidth = 0)
		{
			GameObject widget = CreateChild(parent, "Label");
			widget.AddComponent<Text>().text = text;
			return widget;
		}

		public GameObject CreateButtonWidget(GameObject parent, string text, UnityAction onClick, ButtonFormattingOptions options,
			ContainerConfig config = ContainerConfig.BASIC_STRETCH)
		{
			GameObject widget = CreateChild(parent, "Button");
			Button button = widget.AddComponent<Button>();
			CreateLabelWidget(widget, text, TextItemFormattingOptions.Category, TextAnchor.MiddleCenter);
			if (onClick != null)
			{
				button.onClick.AddListener(onClick);
			}
			return widget;
		}

		public GameObject CreateInputFieldWidget(GameObject parent, int value, string placeholder, EditorWidgetFormattingOptions options,
			InputField.ContentType contentType, UnityAction<string> onEndEdit) =>
			CreateInputFieldWidget(parent, value.ToString(), placeholder, options, contentType, onEndEdit);

		public GameObject CreateInputFieldWidget(GameObject parent, string value, string placeholder, EditorWidgetFormattingOptions options,
			InputField.ContentType contentType, UnityAction<string> onEndEdit)
		{
			GameObject widget = CreateChild(parent, "InputField");
			InputField inputField = widget.AddComponent<InputField>();
			inputField.text = value;
			inputField.onEndEdit.AddListener(onEndEdit);
			return widget;
		}

		public GameObject CreateScriptInputFieldWidget(GameObject parent, string value, UnityAction<string> onEndEdit) =>
			CreateLargeInputFieldWidget(parent, value, onEndEdit);

		public GameObject CreateLargeInputFieldWidget(GameObject parent, string value, UnityAction<string> onEndEdit)
		{
			GameObject widget = CreateChild(parent, "TMP_InputField");
			TMP_InputField inputField = widget.AddComponent<TMP_InputField>();
			inputField.text = value;
			inputField.onEndEdit.AddListener(onEndEdit);
			return widget;
		}

		public GameObject CreateToggleWidget(GameObject parent, bool value, ButtonFormattingOptions options, UnityAction<bool> onValueChanged)
		{
			GameObject widget = CreateChild(parent, "Toggle");
			Toggle toggle = widget.AddComponent<Toggle>();
			toggle.isOn = value;
			toggle.onValueChanged.AddListener(onValueChanged);
			return widget;
		}

		public GameObject CreateDropdownWidget(GameObject parent, int value, EditorWidgetFormattingOptions options,
			UnityAction<int> onValueChanged, List<string> choices)
		{
			GameObject widget = CreateChild(parent, "Dropdown");
			Dropdown dropdown = widget.AddComponent<Dropdown>();
			dropdown.AddOptions(choices);
			dropdown.value = value;
			dropdown.RefreshShownValue();
			dropdown.onValueChanged.AddListener(onValueChanged);
			return widget;
		}

		public void UpdateInputFieldFormattingOptions(GameObject inputField, EditorWidgetFormattingOptions options) { }

		private static GameObject CreateChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
