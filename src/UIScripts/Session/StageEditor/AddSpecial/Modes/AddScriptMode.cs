/*
 * Builds the editor for a script stage: a name field and a multi-line script box that starts with
 * an empty Run method. CurrentValuesValid parses the script against a single Run overload
 * returning void and, on a parsing error, shows the line, column and message in a modal. Text
 * written into a stage is trimmed and stripped of carriage returns, and text loaded from a stage
 * is trimmed.
 */
using BGC.Parameters.View;
using BGC.Scripting;
using System;
using UnityEngine;

/// <summary>
/// This enables a Script Stage editor.  
/// </summary>
public class AddScriptMode : AddSpecialModeBase
{
    private readonly AddSpecial.StringWidgetContainer scriptName;
    private readonly AddSpecial.ScriptInputWidgetContainer scriptText;

    /// <summary>
    /// Uses "\n" line breaks only, matching the carriage-return-free form stages store.
    /// </summary>
    private const string DEFAULT_SCRIPT = "void Run()\n{\n    //Custom Script\n}";

    public override string Name { get { return "Script Stage"; } }
    public override BatteryStageType EditorOfType { get { return BatteryStageType.Script; } }

    public AddScriptMode()
    {
        scriptName = new AddSpecial.StringWidgetContainer("Script Name", "Script Stage");
        scriptText = new AddSpecial.ScriptInputWidgetContainer(DEFAULT_SCRIPT, 800);
    }
    
    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, scriptName.GetSettingWidget());
        
        AddWidgetToFrame(parent, scriptText.GetSettingWidget());
    }
    
    public override bool CurrentValuesValid()
    {
        try
        {
            // The script is parsed against exactly one signature, a Run method returning void.
            FunctionSignature[] overloads = new FunctionSignature[] { new FunctionSignature("Run", typeof(void)) };
            ScriptParser.LexAndParseScript(scriptText.Text, overloads);
        }
        catch (ScriptParsingException e)
        {
            BGC.UI.Dialogs.ModalDialog.ShowSimpleModal(BGC.UI.Dialogs.ModalDialog.Mode.Modal, "Parsing Error", string.Format("A parsing error occurred on Line {0}, Column {1}:\n{2}", e.line, e.column, e.Message));
            // Only ScriptParsingException is caught and turned into a modal and a false result.
            return false;
        }

        return true;
    }

    public override void MarkInvalidFields()
    {
        Debug.LogError("Currently Unimplemented");
    }

    public override BatteryStageUIInfo NewBatteryStageUIInfo
    {
        get
        {
            // E.g. "  void Run()\r\n{\r\n}\r\n" is trimmed to "void Run()\r\n{\r\n}" and then
            // stored as "void Run()\n{\n}".
            return new BatteryStageUIInfo(new ScriptStageInfo(scriptName.Text.Trim(), scriptText.Text.Trim().Replace("\r", "")));
        }
    }

    public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        ScriptStageInfo scriptInfo = info.StageInfo as ScriptStageInfo;
        if (scriptInfo == null)
        {
            throw new System.ArgumentException("Unable to cast ScriptStageInfo.  Probably wrong type.");
        }

        scriptName.Text = scriptInfo.header.Trim().Replace("\r", "");
        scriptText.Text = scriptInfo.scriptText.Trim();
    }

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        ScriptStageInfo scriptInfo = info.StageInfo as ScriptStageInfo;
        if (scriptInfo == null)
        {
            throw new System.ArgumentException("Unable to cast ScriptStageInfo.  Probably wrong type.");
        }

        scriptInfo.header = scriptName.Text.Trim();
        // Same normalization as NewBatteryStageUIInfo, so created and updated stages store the
        // same text for the same input.
        scriptInfo.scriptText = scriptText.Text.Trim().Replace("\r", "");
    }

    public override void Reset()
    {
        scriptName.Text = "Script Stage";
        scriptText.Text = DEFAULT_SCRIPT.Replace("\r", "");
    }
}
