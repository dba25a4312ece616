/*
 * Builds Unity UI rows for the add-mode editors, each wrapping a value that an editor reads and
 * writes. Every container keeps its value in a plain field and creates its GameObject only on the
 * first GetSettingWidget call, using the shared static WidgetFactory. After that, property writes
 * are mirrored into the live control, while the control's submit or change callback writes user
 * edits back into the field. So properties work before and after the widget exists, and reads
 * never touch the UI. WidgetContainer.Initialize must supply the factory before any widget is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using BGC.IO;
using BGC.Parameters;
using BGC.Audio.Visualization;
using UnityEngine.Events;
using BGC.Parameters.View;
using TMPro;

namespace AddSpecial
{
    public abstract class WidgetContainer
    {
        /// <summary>
        /// Shared by every container of every type; Initialize must set it before the first
        /// GetSettingWidget, or CreateSettingWidget has no factory to build with.
        /// </summary>
        protected static WidgetFactory widgetFactory;

        public static void Initialize(WidgetFactory widgetFactory)
        {
            WidgetContainer.widgetFactory = widgetFactory;
        }

        protected GameObject settingWidget;

        /// <summary>
        /// Builds the widget on the first call and parents it under WidgetPool.pool. Later calls
        /// return the same object, so a container yields a single row however often it is asked.
        /// </summary>
        public GameObject GetSettingWidget()
        {
            if (settingWidget == null)
            {
                CreateSettingWidget();
                settingWidget.transform.SetParent(WidgetPool.pool, false);
            }
            return settingWidget;
        }

        /// <summary>
        /// Implementations must assign settingWidget, because GetSettingWidget reparents it right
        /// after this call. They build their controls from the stored values, so a rebuilt widget
        /// shows the current state.
        /// </summary>
        protected abstract void CreateSettingWidget();

        /// <summary>
        /// Destroys the setting widget, if one was created.
        /// </summary>
        public void Obliterate()
        {
            if (settingWidget != null)
            {
                UnityEngine.Object.Destroy(settingWidget);
                // Clearing the reference makes the next GetSettingWidget build a fresh widget from
                // the stored values.
                settingWidget = null;
            }
        }
    }

    /// <summary>
    /// A setting widget to input a key to store a new piece of data.
    /// </summary>
    public class KeyWidgetContainer : WidgetContainer
    {
        private readonly string label;
        private InputField keyInput;

        /// <summary>
        /// Holds the key even before the widget exists; the input field's submit callback keeps it
        /// up to date.
        /// </summary>
        private string key;

        public string Key
        {
            get
            {
                return key;
            }
            set
            {
                // Writing the input's text keeps the shown key in step when code sets it, as a
                // mode's Reset does.
                key = value;
                if (keyInput != null)
                {
                    keyInput.text = value;
                }
            }
        }

        public KeyWidgetContainer(string label, string defaultKey)
        {
            this.label = label;
            key = defaultKey;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.BIG_FILLER, 3);

            // The label's Text component is fetched but not kept, as the label string is readonly.
            widgetFactory.CreateLabelWidget(settingWidget, label, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleRight).GetComponent<Text>();

            // The Alphanumeric content type limits what can be typed; SubmitKey copies the
            // submitted text back into key.
            keyInput = widgetFactory.CreateInputFieldWidget(settingWidget, Key, null, WidgetFactory.EditorWidgetFormattingOptions.Parameters, InputField.ContentType.Alphanumeric, SubmitKey).GetComponent<InputField>();
        }

        private void SubmitKey(string input)
        {
            // Writes the backing field directly rather than the Key setter, since the input
            // already shows this text.
            key = input;
        }
    }

    /// <summary>
    /// A setting widget with an editable label, an editable key and a button.
    /// </summary>
    public class LKBWidgetContainer : WidgetContainer
    {
        private string _label;
        /// <summary>
        /// Chooses the formatting of the key input; the constructor turns a null type into double.
        /// </summary>
        private Type _type; 
        private string _key;
        private string _buttonText;

        private InputField labelInput;
        private InputField keyInput;
        private Button button;

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                if (labelInput != null)
                {
                    labelInput.text = value;
                }
            }
        }

        public Type KeyType
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
                if (keyInput != null)
                {
                    // Int, double, bool and string keys share the Parameters formatting, and a
                    // List<PlotPoint> key gets CustomList. Any other type only logs an error and
                    // keeps the previous formatting. This runs only once keyInput exists; before
                    // that, CreateSettingWidget picks the formatting.
                    if (KeyType == typeof(int) || KeyType == typeof(double) || KeyType == typeof(bool) || KeyType == typeof(string))
                    {
                        widgetFactory.UpdateInputFieldFormattingOptions(keyInput.gameObject, WidgetFactory.EditorWidgetFormattingOptions.Parameters);
                    }
                    else if (KeyType == typeof(List<PlotPoint>))
                    {
                        widgetFactory.UpdateInputFieldFormattingOptions(keyInput.gameObject, WidgetFactory.EditorWidgetFormattingOptions.CustomList);
                    }
                    else
                    {
                        Debug.LogError($"Unexpected KeyType: {KeyType}");
                    }
                }
            }
        }

        public string Key
        {
            get
            {
                return _key;
            }
            set
            {
                _key = value;
                if (keyInput != null)
                {
                    keyInput.text = value;
                }
            }
        }

        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
                if (button != null)
                {
                    // Looks up the Text under the button each time, as only the Button component
                    // is stored.
                    button.GetComponentInChildren<Text>().text = _buttonText;
                }
            }
        }

        public LKBWidgetContainer(string defaultLabel, string defaultKey, string buttonText, Type keyType = null)
        {
            _label = defaultLabel;
            _key = defaultKey;
            if (keyType == null)
            {
                keyType = typeof(double);
            }
            // At this point keyInput is still null, so the setter only stores the type.
            KeyType = keyType;
            _buttonText = buttonText;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.BIG_FILLER, 3);

            // Controls are added in this order: the button first, then the label input, then the
            // key input.
            button = widgetFactory.CreateButtonWidget(settingWidget, ButtonText, null, WidgetFactory.ButtonFormattingOptions.Wide, WidgetFactory.ContainerConfig.BASIC_STRETCH | WidgetFactory.ContainerConfig.NORMAL_FILLER).GetComponent<Button>();

            labelInput = widgetFactory.CreateInputFieldWidget(settingWidget, Label, null, WidgetFactory.EditorWidgetFormattingOptions.DefaultInputField, InputField.ContentType.Standard, SubmitLabel).GetComponent<InputField>();

            WidgetFactory.EditorWidgetFormattingOptions keyFormattingOptions = WidgetFactory.EditorWidgetFormattingOptions.Parameters;
            // Matches the KeyType setter, except that a type other than List<PlotPoint> falls back
            // to Parameters without logging.
            if (KeyType == typeof(List<PlotPoint>))
            {
                keyFormattingOptions = WidgetFactory.EditorWidgetFormattingOptions.CustomList;
            }
            keyInput = widgetFactory.CreateInputFieldWidget(settingWidget, Key, null, keyFormattingOptions, InputField.ContentType.Alphanumeric, SubmitKey).GetComponent<InputField>();
        }

        private void SubmitLabel(string input)
        {
            _label = input;
        }

        private void SubmitKey(string input)
        {
            _key = input;
        }

        public Button GetButton()
        {
            if (button == null)
            {
                // Building on demand lets a caller get the button before GetSettingWidget is
                // called. This path does not move the new widget under WidgetPool.pool as
                // GetSettingWidget does.
                CreateSettingWidget();
            }
            return button;
        }
    }

    /// <summary>
    /// A setting widget to display a header for something the user wants to input, together with a button.
    /// </summary>
    public class InputWidgetHeaderContainer : WidgetContainer
    {
        private string _text;
        private string _buttonText;

        private Text header;
        private Button button;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                if (header != null)
                {
                    header.text = value;
                }
            }
        }

        public string ButtonText
        {
            get
            {
                return _buttonText;
            }
            set
            {
                _buttonText = value;
                if (button != null)
                {
                    button.GetComponentInChildren<Text>().text = _buttonText;
                }
            }
        }

        public InputWidgetHeaderContainer(string text, string buttonText)
        {
            _text = text;
            _buttonText = buttonText;
        }

        protected override void CreateSettingWidget()
        {
            // The button is added first, followed by the header label.
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.BIG_FILLER, 2);

            button = widgetFactory.CreateButtonWidget(settingWidget, ButtonText, null, WidgetFactory.ButtonFormattingOptions.Wide, WidgetFactory.ContainerConfig.BASIC_STRETCH | WidgetFactory.ContainerConfig.NORMAL_FILLER).GetComponent<Button>();

            header = widgetFactory.CreateLabelWidget(settingWidget, Text, WidgetFactory.TextItemFormattingOptions.Header, TextAnchor.MiddleCenter, 0, 0, 1).GetComponent<Text>();
        }

        public Button GetButton()
        {
            if (button == null)
            {
                // Same on-demand build as LKBWidgetContainer.GetButton, also without the pool
                // reparenting.
                CreateSettingWidget();
            }
            return button;
        }
    }

    /// <summary>
    /// A setting widget to display a header.
    /// </summary>
    public class HeaderWidgetContainer : WidgetContainer
    {
        private readonly string text;

        public HeaderWidgetContainer(string text)
        {
            this.text = text;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.BIG_FILLER, 1);

            // No reference to the label is kept, since the header text is readonly.
            widgetFactory.CreateLabelWidget(settingWidget, text, WidgetFactory.TextItemFormattingOptions.Header, TextAnchor.MiddleCenter);
        }
    }

    /// <summary>
    /// An empty setting widget to space out the ones around it.
    /// </summary>
    public class SpacerWidgetContainer : WidgetContainer
    {
        protected override void CreateSettingWidget()
        {
            // Only the bare container is created; no controls are added to it.
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.BIG_FILLER, 0);
        }
    }

    /// <summary>
    /// A setting widget to display three labels side by side, such as column headers.
    /// </summary>
    public class LLLWidgetContainer : WidgetContainer
    {
        private readonly string label1;
        private readonly string label2;
        private readonly string label3;

        public LLLWidgetContainer(string label1, string label2, string label3)
        {
            this.label1 = label1;
            this.label2 = label2;
            this.label3 = label3;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.BIG_FILLER, 3);

            // All three labels use centred Category formatting and are not stored, since their
            // text is readonly.
            widgetFactory.CreateLabelWidget(settingWidget, label1, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleCenter);
            widgetFactory.CreateLabelWidget(settingWidget, label2, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleCenter);
            widgetFactory.CreateLabelWidget(settingWidget, label3, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleCenter);
        }
    }

    /// <summary>
    /// A setting widget to display a header, together with two buttons.
    /// </summary>
    public class HeaderButtonButtonWidgetContainer : WidgetContainer
    {
        private readonly string text;
        private readonly string button1Text;
        private readonly string button2Text;
        private readonly WidgetFactory.ButtonFormattingOptions button1Format;
        private readonly WidgetFactory.ButtonFormattingOptions button2Format;

        private Button button1;
        private Button button2;

        public HeaderButtonButtonWidgetContainer(string text, string button1Text, string button2Text,
            WidgetFactory.ButtonFormattingOptions button1Format, WidgetFactory.ButtonFormattingOptions button2Format)
        {
            this.text = text;
            this.button1Text = button1Text;
            this.button2Text = button2Text;
            this.button1Format = button1Format;
            this.button2Format = button2Format;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.BIG_FILLER, 3);

            // The header comes first, then the two buttons, each styled by the format given to the
            // constructor.
            widgetFactory.CreateLabelWidget(settingWidget, text, WidgetFactory.TextItemFormattingOptions.Header, TextAnchor.MiddleCenter, 0, 0, 1);

            button1 = widgetFactory.CreateButtonWidget(settingWidget, button1Text, null, button1Format, WidgetFactory.ContainerConfig.BASIC_STRETCH | WidgetFactory.ContainerConfig.NORMAL_FILLER).GetComponent<Button>();

            button2 = widgetFactory.CreateButtonWidget(settingWidget, button2Text, null, button2Format, WidgetFactory.ContainerConfig.BASIC_STRETCH | WidgetFactory.ContainerConfig.NORMAL_FILLER).GetComponent<Button>();
        }

        public Button GetButton1()
        {
            if (button1 == null)
            {
                // Either getter builds the whole row when its button is missing, so both buttons
                // exist afterwards.
                CreateSettingWidget();
            }
            return button1;
        }

        public Button GetButton2()
        {
            if (button2 == null)
            {
                CreateSettingWidget();
            }
            return button2;
        }
    }

    /// <summary>
    /// A setting widget for inputting scripts with TMP_InputField component.
    /// </summary>
    public class ScriptInputWidgetContainer : WidgetContainer
    {
        private string _text;
        private readonly float height;

        private TMP_InputField scriptInput;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                if (scriptInput != null)
                {
                    scriptInput.text = value;
                }
            }
        }

        public ScriptInputWidgetContainer(string text, float height = 800)
        {
            _text = text;
            this.height = height;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.DROPDOWN_FORCE_VERTICAL_GROWTH | WidgetFactory.ContainerConfig.BASIC_STRETCH, 1);
            // Sets the row's size delta to the configured height with a zero width delta. The
            // default height is 800 here and 400 in InputWidgetContainer.
            settingWidget.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height);

            // SubmitText copies submitted edits back into _text.
            scriptInput = widgetFactory.CreateScriptInputFieldWidget(settingWidget, Text, SubmitText).GetComponent<TMP_InputField>();
        }

        private void SubmitText(string input)
        {
            _text = input;
        }
    }

    /// <summary>
    /// A setting widget for inputting longer text with a TMP_InputField component.
    /// </summary>
    public class InputWidgetContainer : WidgetContainer
    {
        private string _text;
        private readonly float height;
        private TMP_InputField textInput;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                if (textInput != null)
                {
                    textInput.text = value;
                }
            }
        }

        public InputWidgetContainer(string text, float height = 400)
        {
            _text = text;
            this.height = height;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.DROPDOWN_FORCE_VERTICAL_GROWTH | WidgetFactory.ContainerConfig.BASIC_STRETCH, 1);
            settingWidget.GetComponent<RectTransform>().sizeDelta = new Vector2(0, height);

            // Same layout as ScriptInputWidgetContainer, but built with the large-input factory
            // method.
            textInput = widgetFactory.CreateLargeInputFieldWidget(settingWidget, Text, SubmitText).GetComponent<TMP_InputField>();
        }

        private void SubmitText(string input)
        {
            _text = input;
        }
    }

    /// <summary>
    /// A setting widget to display a label with a toggle.
    /// </summary>
    public class LTWidgetContainer : WidgetContainer
    {
        private string _label;
        private bool _toggled;

        private Text labelText;
        private Toggle toggleButton;

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                if (labelText != null)
                {
                    labelText.text = value;
                }
            }
        }

        public bool Toggled
        {
            get
            {
                return _toggled;
            }
            set
            {
                _toggled = value;
                if (toggleButton != null)
                {
                    toggleButton.isOn = value;
                }
            }
        }

        public LTWidgetContainer(string defaultLabel, bool value)
        {
            _label = defaultLabel;
            _toggled = value;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.MATH_TOP_2, 2);

            labelText = widgetFactory.CreateLabelWidget(settingWidget, Label, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleRight).GetComponent<Text>();

            // The toggle starts from the stored value; SetToggled routes user clicks through the
            // Toggled property.
            toggleButton = widgetFactory.CreateToggleWidget(settingWidget, _toggled, WidgetFactory.ButtonFormattingOptions.Basic, SetToggled).GetComponent<Toggle>();

        }
        private void SetToggled(bool value)
        {
            // The setter assigns isOn the value the toggle already holds, which in Unity does not
            // raise its change event again, so this does not loop.
            Toggled = value;
        }
    }

    /// <summary>
    /// A setting widget to display a label with an editable string on its right.
    /// </summary>
    public class StringWidgetContainer : WidgetContainer
    {
        private string _label;
        private string _text;

        private InputField stringInput;
        private Text labelText;

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                if (labelText != null)
                {
                    labelText.text = _label;
                }
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                if (stringInput != null)
                {
                    stringInput.text = value;
                }
            }
        }

        /// <summary>
        /// The text defaults to "Break" when no default is given.
        /// </summary>
        public StringWidgetContainer(string label, string defaultText = "Break")
        {
            _label = label;
            _text = defaultText;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.MATH_TOP_2, 2);

            labelText = widgetFactory.CreateLabelWidget(settingWidget, Label, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleRight).GetComponent<Text>();

            // Standard content type with Text formatting; SubmitEntry stores submitted edits into
            // _text.
            stringInput = widgetFactory.CreateInputFieldWidget(settingWidget, Text, null, WidgetFactory.EditorWidgetFormattingOptions.Text, InputField.ContentType.Standard, SubmitEntry).GetComponent<InputField>();

        }

        private void SubmitEntry(string input)
        {
            _text = input;
        }
    }

    /// <summary>
    /// A setting widget to display a label with a dropdown of selections to its right
    /// </summary>
    public class DropdownContainer : WidgetContainer
    {
        private string _label;
        /// <summary>
        /// A private copy of the options; CurrentText indexes into it with currentIndex.
        /// </summary>
        private List<string> choices;
        private int currentIndex;

        private Text labelText;
        private Dropdown dropdown;

        private readonly Action<int> onValueChanged;

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                if (labelText != null)
                {
                    labelText.text = _label;
                }
            }
        }

        public string CurrentText
        {
            get
            {
                // Throws when the list is empty, since index 0 then does not exist.
                return choices[currentIndex];
            }
        }

        public int CurrentIndex
        {
            get
            {
                return currentIndex;
            }
        }

        public DropdownContainer(string label, IEnumerable<string> choices, Action<int> onValueChanged = null, string currentChoice = "")
        {
            _label = label;

            this.choices = choices.ToList();
            // Example: choices [A, B] with currentChoice C become [A, B, C (Invalid)] with index
            // 2. With currentChoice B the index is 1, and an empty currentChoice selects index 0.
            if (!String.IsNullOrEmpty(currentChoice))
            {
                if (this.choices.Contains(currentChoice))
                {
                    currentIndex = this.choices.IndexOf(currentChoice);
                }
                else
                {
                    this.choices.Add(currentChoice + " (Invalid)");
                    currentIndex = this.choices.Count - 1;
                }
            }
            else
            {
                currentIndex = 0;
            }

            // Optional; ValueChanged calls it only when it is not null.
            this.onValueChanged = onValueChanged;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.MATH_TOP_2, 2);

            labelText = widgetFactory.CreateLabelWidget(settingWidget, Label, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleRight).GetComponent<Text>();

            dropdown = widgetFactory.CreateDropdownWidget(settingWidget, currentIndex, WidgetFactory.EditorWidgetFormattingOptions.DefaultDropdown, ValueChanged, choices).GetComponent<Dropdown>();
        }

        public void SetSelection(string value, bool addInvalidOnFail = false)
        {
            // An absent value leaves the index unchanged, unless addInvalidOnFail is set; then
            // "value (Invalid)" is appended to choices and selected. The built dropdown, if any,
            // is then set to the resulting index.
            if (choices.Contains(value))
            {
                currentIndex = choices.IndexOf(value);
            }
            else if (addInvalidOnFail)
            {
                choices.Add(value + " (Invalid)");
                currentIndex = choices.Count - 1;
            }
            if (dropdown != null)
            {
                dropdown.value = currentIndex;
                dropdown.RefreshShownValue();
            }
        }

        public void UpdateSelections(IEnumerable<string> choices)
        {
            this.choices = choices.ToList();
            // The selection always goes back to the first entry, so a caller that wants another
            // one calls SetSelection afterwards, as AddSubBatteryMode does.
            currentIndex = 0;
            if (dropdown != null)
            {
                dropdown.ClearOptions();
                dropdown.AddOptions(this.choices);
                dropdown.value = currentIndex;
                dropdown.RefreshShownValue();
            }
        }

        private void ValueChanged(int index)
        {
            // The pick is recorded before it is forwarded, so the callback already sees the new
            // CurrentText and CurrentIndex.
            currentIndex = index;
            if (onValueChanged != null)
            {
                onValueChanged(currentIndex);
            }
        }
    }

    /// <summary>
    /// A label with an integer input; Value holds the last successfully parsed number.
    /// </summary>
    public class IntWidgetContainer : WidgetContainer
    {
        private string _label;
        private int _value;

        private Text labelText;
        private InputField intInput;

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                _label = value;
                if (labelText != null)
                {
                    labelText.text = _label;
                }
            }
        }

        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                if (intInput != null)
                {
                    // The text is regenerated from the number, so a value set from code is shown
                    // in its plain integer form.
                    intInput.text = _value.ToString();
                }
            }
        }

        public IntWidgetContainer(string label, int defaultValue = 0)
        {
            _label = label;
            _value = defaultValue;
        }

        protected override void CreateSettingWidget()
        {
            settingWidget = widgetFactory.GetContainerWidget(WidgetFactory.ContainerConfig.MATH_TOP_2, 2);

            labelText = widgetFactory.CreateLabelWidget(settingWidget, Label, WidgetFactory.TextItemFormattingOptions.Category, TextAnchor.MiddleRight).GetComponent<Text>();

            // The IntegerNumber content type restricts typing to digits and a leading minus sign.
            intInput = widgetFactory.CreateInputFieldWidget(settingWidget, Value, null, WidgetFactory.EditorWidgetFormattingOptions.Text, InputField.ContentType.IntegerNumber, SubmitEntry).GetComponent<InputField>();
        }

        private void SubmitEntry(string input)
        {
            // TryParse overwrites _value even when it fails, setting it to 0, so the old value is
            // saved first. Example: with Value 2, submitting "-" or "99999999999" fails, and
            // setting Value back to 2 also rewrites the field to "2". Submitting "5" stores 5 and
            // leaves the typed text as it is.
            int _oldValue = Value;
            if (!int.TryParse(input, out _value))
            {
                Value = _oldValue;
            }
        }
    }
}
