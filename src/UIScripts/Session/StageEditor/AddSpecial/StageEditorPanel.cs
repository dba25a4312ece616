using System.Collections.Generic;
using System.Linq;
using BGC.Parameters.View;
using UnityEngine;

/// <summary>
/// The stage editor: it makes the Add Special modes, shows the chosen mode's widgets in its frame,
/// and adds or updates the stages of the open battery, which it saves on each submit.
/// </summary>
public class StageEditorPanel : MonoBehaviour
{
    [SerializeField] private GameObject widgetFrame;
    [SerializeField] private Transform widgetPool;
    [SerializeField] private WidgetFactory widgetFactory;

    private List<AddSpecialModeBase> modes;
    private AddSpecialModeBase currentMode;
    private BatteryStageUIInfo editedStage;

    public BatteryInfo Battery { get; private set; }

    private void Awake()
    {
        WidgetPool.pool = widgetPool;
        AddSpecial.WidgetContainer.Initialize(widgetFactory);

        modes = new List<AddSpecialModeBase>
        {
            new AddBreakMode(),
            new AddClonedStageMode(),
            new AddConditionalSubBatteryMode(),
            new AddDogsMonkeysMode(),
            new AddExpInputMode(),
            new AddSubBatteryMode(),
            new AddSurveyMode(),
            new AddUCMRTMode(),
            new AddInstructionsMode(),
            new AddNewAssessmentMode(),
            new AddReportMode(),
            new AddScriptMode(),
            new AddSharedAssessmentMode(),
        };
    }

    /// <summary>
    /// Opens the named battery, or a new one if there is none of that name.
    /// </summary>
    public void OpenBattery(string batteryName)
    {
        Battery = Serialization.BatterySerialization.GetBattery(batteryName) ?? new BatteryInfo(batteryName);
        editedStage = null;
    }

    /// <summary>
    /// Shows the widgets of the named mode, to add a new stage.
    /// </summary>
    public void ChooseMode(string modeName)
    {
        editedStage = null;
        ShowMode(modes.First(x => x.Name == modeName));
    }

    /// <summary>
    /// Loads the stage at the index into the mode that edits its type.
    /// </summary>
    public void EditStage(int index)
    {
        BatteryStageUIInfo stage = new BatteryStageUIInfo(Battery.batteryStages[index]);
        AddSpecialModeBase mode = modes.FirstOrDefault(x => x.EditorOfType == stage.StageInfo.StageType);
        if (mode == null)
        {
            Debug.LogError($"No editor for stages of type {stage.StageInfo.StageType}");
            return;
        }

        mode.LoadFromBatteryStageUIInfo(stage);
        editedStage = stage;
        ShowMode(mode);
    }

    public void StartWithDefaults()
    {
        currentMode.Reset();
    }

    /// <summary>
    /// Adds a new stage, or updates the edited one, from the current values, and saves the battery.
    /// </summary>
    public void Submit()
    {
        if (!currentMode.CurrentValuesValid())
        {
            currentMode.MarkInvalidFields();
            return;
        }

        if (editedStage != null)
        {
            currentMode.UpdateBatteryStageUIInfo(editedStage);
        }
        else
        {
            BatteryStageUIInfo newStage = currentMode.NewBatteryStageUIInfo;
            if (newStage == null)
            {
                return;
            }
            Battery.batteryStages.Add(newStage.StageInfo);
        }

        Serialization.BatterySerialization.SaveBattery(Battery);
    }

    private void ShowMode(AddSpecialModeBase mode)
    {
        while (widgetFrame.transform.childCount > 0)
        {
            widgetFrame.transform.GetChild(0).SetParent(WidgetPool.pool, false);
        }

        currentMode = mode;
        currentMode.FillFrameWithWidgets(widgetFrame);
    }
}
