// The example host: Unity does not run here, so this console program does Unity's part and no more.
// It builds the scene's objects with their serialized fields set, calls Awake, then reads commands,
// one a line, and after each prints the visible widgets (a number for each control) and any open dialog.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using BGC.Audio;
using BGC.Parameters.View;
using BGC.UI.Dialogs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds a fixed object tree that stands for the scene and drives it through Execute. Each call
/// runs one command and then prints the screen. The control numbers in the next command refer to
/// the list that this printout rebuilt.
/// </summary>
public class Host
{
	/// <summary>
	/// Simulated seconds per Update round in "wait". "wait 1" advances Time.time in 0.05 steps
	/// until it reaches the start plus 1, which takes about twenty rounds. Float rounding can add
	/// one round.
	/// </summary>
	private const float FRAME = 0.05f;

	/// <summary>
	/// Each root gets Awake once in the constructor and Update on every wait step while it is
	/// active.
	/// </summary>
	private readonly List<GameObject> roots = new List<GameObject>();
	/// <summary>
	/// Refilled by each Screen call in the order Describe meets the controls. A number n in a
	/// command means controls[n - 1] of the last printed screen.
	/// </summary>
	private readonly List<Component> controls = new List<Component>();
	/// <summary>
	/// Only its children are printed while the task engine's object is inactive.
	/// </summary>
	private readonly GameObject frame;
	/// <summary>
	/// Screen asks this player whether a tone is still playing.
	/// </summary>
	private readonly BGCClipPlayer clipPlayer;

	public StageEditorPanel Editor { get; }
	public OpenIntervalTaskEngine Engine { get; }
	public IReadOnlyList<Component> Controls => controls;

	public Host(string dataFolder)
	{
		// This must be set before anything reads or writes data. Battery and assessment files are
		// located under Application.persistentDataPath, so they land in dataFolder.
		Application.persistentDataPath = dataFolder;

		GameObject noise = Root("PreBuiltNoise");
		// Set fills private serialized fields by reflection. This is how a scene's references get
		// wired before Awake.
		Set(noise.AddComponent<PreBuiltNoise>(), "continuousClipPlayer", noise.AddComponent<BGCClipPlayer>());

		GameObject editor = Root("StageEditor");
		frame = Child(editor, "WidgetFrame");
		GameObject pool = Child(editor, "WidgetPool");
		pool.SetActive(false);
		Editor = editor.AddComponent<StageEditorPanel>();
		Set(Editor, "widgetFrame", frame);
		Set(Editor, "widgetPool", pool.transform);
		Set(Editor, "widgetFactory", editor.AddComponent<WidgetFactory>());

		GameObject engine = Root("OpenIntervalTask");
		Engine = engine.AddComponent<OpenIntervalTaskEngine>();
		clipPlayer = engine.AddComponent<BGCClipPlayer>();
		Set(Engine, "clipPlayer", clipPlayer);
		Set(Engine, "progressBarUI", Label(engine, "Progress").gameObject.AddComponent<ProgressBarUI>());
		Set(Engine, "ParameterDisplay", Label(engine, "ParameterDisplay"));
		Set(Engine, "instructionsText", Label(engine, "Instructions"));
		Set(Engine, "responseLightNeutral", Light(engine, "( )"));
		Set(Engine, "responseLightIlluminated", Light(engine, "(*)"));
		Set(Engine, "taskButton", ButtonWidget(engine, "Respond"));
		Set(Engine, "quitButton", ButtonWidget(engine, ""));
		GameObject errorPanel = Child(engine, "ErrorPanel");
		Set(Engine, "errorTextPanel", errorPanel);
		Set(Engine, "errorText", Label(errorPanel, "ErrorText"));
		Set(Engine, "errorConfirmButton", ButtonWidget(errorPanel, ""));

		GameObject manager = Root("BatteryManager");
		Set(manager.AddComponent<BatteryManager>(), "openIntervalTaskEngine", Engine);

		// Awake is sent in root-creation order: noise, editor, engine, then manager. SendMessage
		// reaches only the components on the root itself, not those on its children.
		foreach (GameObject root in roots)
		{
			root.SendMessage("Awake");
		}
		// The engine is disabled only after it has had Awake. It stays out of Update rounds and
		// off the screen until something activates it.
		engine.SetActive(false);
	}

	/// <summary>Carries out one command line and returns what the screen then shows.</summary>
	public string Execute(string line)
	{
		// The first word is the command and the rest is one argument. pair splits that argument
		// again, so "type 3 hello world" gives control "3" and text "hello world". A blank line
		// leaves no command and falls to the Unknown case.
		string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		string argument = words.Length > 1 ? words[1] : "";
		string[] pair = argument.Split(' ', 2);
		StringBuilder output = new StringBuilder();

		try
		{
			switch (words.FirstOrDefault())
			{
				case "open": Editor.OpenBattery(argument); break;
				case "mode": Editor.ChooseMode(argument); break;
				// Stages are numbered from 1 on screen, as in "stages", and from 0 in the battery
				// list.
				case "edit": Editor.EditStage(int.Parse(argument) - 1); break;
				case "defaults": Editor.StartWithDefaults(); break;
				case "submit": Editor.Submit(); break;
				case "stages":
					for (int i = 0; i < Editor.Battery.batteryStages.Count; i++)
					{
						output.AppendLine($"{i + 1}. {Editor.Battery.batteryStages[i].DisplayText}");
					}
					break;
				// A typed backslash-n becomes a real newline, so a multi-line field can be filled
				// from one command line.
				case "type": Type(controls[int.Parse(pair[0]) - 1], pair.Length > 1 ? pair[1].Replace("\\n", "\n") : ""); break;
				case "toggle": ((Toggle)controls[int.Parse(argument) - 1]).isOn ^= true; break;
				case "choose":
					Dropdown dropdown = (Dropdown)controls[int.Parse(pair[0]) - 1];
					int option = int.Parse(pair[1]) - 1;
					if (option < 0 || option >= dropdown.options.Count)
					{
						throw new ArgumentOutOfRangeException(nameof(option), $"dropdown {pair[0]} has no option {pair[1]}");
					}
					dropdown.value = option;
					dropdown.RefreshShownValue();
					break;
				case "click":
					Button button = (Button)controls[int.Parse(argument) - 1];
					// A disabled button ignores the click without a message; the screen already
					// marks it "(disabled)".
					if (button.interactable)
					{
						button.onClick.Invoke();
					}
					break;
				case "run": BatteryManager.StartBattery(argument); break;
				case "wait":
					// The end time is fixed before the loop, so a zero or negative argument runs
					// no round.
					for (float end = Time.time + float.Parse(argument); Time.time < end;)
					{
						Time.time += FRAME;
						// Active roots are collected before any Update runs. A root switched on or
						// off during a round is first counted in the next round.
						roots.Where(x => x.activeSelf).ToList().ForEach(x => x.SendMessage("Update"));
					}
					break;
				// Takes a ModalDialog.Response name, matched without regard to case.
				case "answer": ModalDialog.Answer(Enum.Parse<ModalDialog.Response>(argument, true)); break;
				default: output.AppendLine("Unknown command: " + line); break;
			}
		}
		catch (Exception ex)
		{
			// A bad number, a missing part, a wrong control type or a failing call is reported
			// here. Changes made before the throw remain, and the screen is still printed.
			output.AppendLine("Cannot do that: " + ex.Message);
		}

		return output.Append(Screen()).ToString();
	}

	/// <summary>
	/// Sets the text and then fires onEndEdit, as if the user had left the field, so the field's
	/// listeners receive the value. Any control that is not an InputField is cast to
	/// TMP_InputField, and a wrong type throws.
	/// </summary>
	private static void Type(Component control, string text)
	{
		if (control is InputField inputField)
		{
			inputField.text = text;
			inputField.onEndEdit.Invoke(text);
		}
		else
		{
			TMP_InputField largeField = (TMP_InputField)control;
			largeField.text = text;
			largeField.onEndEdit.Invoke(text);
		}
	}

	/// <summary>The visible widgets of the panel in use, a line for each row, and the open dialog.</summary>
	private string Screen()
	{
		// Numbering restarts at 1 on every screen.
		controls.Clear();
		StringBuilder screen = new StringBuilder($"--- t={Time.time:0.00}s ---\n");
		// While the task engine is active, its widgets replace the editor's frame.
		GameObject shown = Engine.gameObject.activeSelf ? Engine.gameObject : frame;
		for (int i = 0; i < shown.transform.childCount; i++)
		{
			// Each direct child gives one row. Trim drops the space Describe leaves after its last
			// item.
			string row = Describe(shown.transform.GetChild(i).gameObject).Trim();
			if (row != "")
			{
				screen.AppendLine(row);
			}
		}
		if (shown == Engine.gameObject && clipPlayer.IsPlaying)
		{
			screen.AppendLine("(a tone is playing)");
		}
		if (ModalDialog.IsOpen)
		{
			screen.AppendLine($"[Dialog {ModalDialog.OpenMode}: {ModalDialog.Title}] {ModalDialog.Body}");
		}
		return screen.ToString();
	}

	private string Describe(GameObject gameObject)
	{
		// An inactive object hides its whole subtree.
		if (!gameObject.activeSelf)
		{
			return "";
		}

		// The first match in this order wins. A control's children, such as a button's label, are
		// not listed on their own.
		Component control = gameObject.GetComponent<Button>() ?? gameObject.GetComponent<InputField>() ?? gameObject.GetComponent<TMP_InputField>() ??
			gameObject.GetComponent<Toggle>() ?? (Component)gameObject.GetComponent<Dropdown>();
		string text = control switch
		{
			Button button => $"<{button.GetComponentInChildren<Text>().text}>" + (button.interactable ? "" : "(disabled)"),
			InputField inputField => $"\"{inputField.text}\"",
			TMP_InputField largeField => $"\"{largeField.text.Replace("\n", "\\n")}\"",
			Toggle toggle => toggle.isOn ? "[x]" : "[ ]",
			Dropdown dropdown => $"{dropdown.captionText} v ({string.Join(", ", dropdown.options.Select((x, i) => $"{i + 1}.{x}"))})",
			_ => gameObject.GetComponent<Text>()?.text ?? (gameObject.GetComponent<Image>() != null ? gameObject.name : ""),
		};
		if (control != null)
		{
			controls.Add(control);
			// The number is the list size after adding, so the first control reads like
			// "[1]<Respond> ".
			return $"[{controls.Count}]{text} ";
		}

		// A non-control shows its own text, followed on the same row by all of its visible
		// children.
		StringBuilder row = new StringBuilder(text == "" ? "" : text + " ");
		for (int i = 0; i < gameObject.transform.childCount; i++)
		{
			row.Append(Describe(gameObject.transform.GetChild(i).gameObject));
		}
		return row.ToString();
	}

	/// <summary>
	/// Only objects made here receive Awake and Update.
	/// </summary>
	private GameObject Root(string name)
	{
		GameObject root = new GameObject(name);
		roots.Add(root);
		return root;
	}

	private static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>
	/// LocalizedText.SetText writes through GetComponent&lt;Text&gt;, so it needs the Text added
	/// alongside it on this object.
	/// </summary>
	private static Text Label(GameObject parent, string name)
	{
		GameObject label = Child(parent, name);
		label.AddComponent<LocalizedText>();
		return label.AddComponent<Text>();
	}

	/// <summary>
	/// The name is the light's only visible form on screen.
	/// </summary>
	private static Image Light(GameObject parent, string name) => Child(parent, name).AddComponent<Image>();

	/// <summary>A button whose label, if not given, comes from the task's configuration.</summary>
	private static Button ButtonWidget(GameObject parent, string label)
	{
		GameObject button = Child(parent, "Button");
		button.AddComponent<LocalizedButton>();
		// The label lives on a child object. LocalizedButton.SetText and Describe both reach it
		// through GetComponentInChildren<Text>.
		Label(button, "Label").text = label;
		return button.AddComponent<Button>();
	}

	/// <summary>Sets a serialized field, as a scene does when it is loaded.</summary>
	private static void Set(object target, string field, object value) =>
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
