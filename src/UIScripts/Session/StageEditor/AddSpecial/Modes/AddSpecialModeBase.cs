using UnityEngine;

/// <summary>
/// Base class for all add special mode editors.  Editors are window-specific UIs generated
/// when the user selects a new (or asks to view an existing) window with special formatting options.
/// 
/// Each editor covers these concepts:
/// 
/// 1) DRAWING WIDGETS - FillFrameWithWidgets parents the editor's widgets under the given frame.
/// 
/// 2) VALIDATING DATA - CurrentValuesValid returns whether the current values will produce a valid
///    stage.  MarkInvalidFields is meant to indicate the fields that are invalid.
/// 
/// 3) CREATING, UPDATING AND INSPECTION - NewBatteryStageUIInfo builds a new stage from the current
///    values, UpdateBatteryStageUIInfo writes the current values into an existing stage, and
///    LoadFromBatteryStageUIInfo loads an existing stage into the editor.
/// 
/// 4) RESETTING - Reset returns the editor to its defaults, as though the UI was just created.
/// </summary>
public abstract class AddSpecialModeBase
{
    public abstract string Name { get; }

    /// <summary>
    /// Populates the frame with the editor's widgets.
    /// </summary>
    /// <param name="parent">The parent GameObject that all of the widgets will be parented under.</param>
    public abstract void FillFrameWithWidgets(GameObject parent);

    /// <summary>
    /// Checks whether the current values are valid.
    /// </summary>
    /// <returns>true if the current settings are valid, false if they may cause an error (and the user need review)</returns>
    public abstract bool CurrentValuesValid();

    /// <summary>
    /// Indicates the invalid fields to the session architect.
    /// </summary>
    public abstract void MarkInvalidFields();

    /// <summary>
    /// A new stage built from the current values of the editor.
    /// </summary>
    public abstract BatteryStageUIInfo NewBatteryStageUIInfo { get; }

    /// <summary>
    /// Loads the values of an existing stage into the editor.
    /// </summary>
    /// <param name="info">BatteryStageUIInfo that should be used to initialize the UI.</param>
    public abstract void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info);

    /// <summary>
    /// Writes the current values of the editor into an existing stage.
    /// </summary>
    public abstract void UpdateBatteryStageUIInfo(BatteryStageUIInfo info);

    /// <summary>
    /// Reset internal state to defaults.  Specifically this is used during a Start With Defaults
    /// call.
    /// </summary>
    public abstract void Reset();

    // Utility to help you generate new child widgets.
    public void AddWidgetToFrame(GameObject parent, GameObject widget)
    {
        // Passing false keeps the widget's local layout values instead of preserving its world
        // position under the new parent.
        widget.transform.SetParent(parent.transform, false);
        // Scale is forced to 1 so that widgets are not shrunk or stretched by the parent's scale.
        widget.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // The widget is activated because it may have been built or left inactive; callers can
        // hide it again afterwards, as the report column headers are.
        widget.SetActive(true);
    }

    /// <summary>
    /// MAX is the value for editors that are not tied to one stage type, such as the assessment
    /// modes, which do not override it.
    /// </summary>
    public virtual BatteryStageType EditorOfType { get { return BatteryStageType.MAX; } }
}
