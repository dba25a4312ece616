/*
 * Builds the editor for a report stage: header and body text plus a list of report rows, each
 * holding a label, a key, a key type and a delete button. Rows added through the Add Variable and
 * Add Plot buttons are inserted into the live frame right after the column-header row or the last
 * row, while rows created by LoadFromBatteryStageUIInfo are placed later by FillFrameWithWidgets.
 * The column-header row is hidden when the frame is filled with no rows and after the last row is
 * deleted, and shown again when a row is added. NewBatteryStageUIInfo and UpdateBatteryStageUIInfo
 * turn the rows, in order, into ReportStageElement values of a ReportStageInfo.
 */
using BGC.Audio.Visualization;
using BGC.Parameters.View;
using BGC.UI.Panels;
using BGC.UI.Dialogs;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This enables a Report Stage editor.  
/// </summary>
public class AddReportMode : AddSpecialModeBase
{
    private AddSpecial.HeaderWidgetContainer header;
    /// <summary>
    /// Maps to the stage's header; defaults to "Results" in the constructor and Reset.
    /// </summary>
    private AddSpecial.StringWidgetContainer windowHeader; // We would normally call this windowName but it is showed as a header.
    private AddSpecial.StringWidgetContainer windowText;

    private AddSpecial.SpacerWidgetContainer reportItemSpacer;
    private AddSpecial.HeaderButtonButtonWidgetContainer reportItemLabel;
    /// <summary>
    /// Column titles above the rows; also the anchor a new row is inserted after when the list is
    /// empty.
    /// </summary>
    private AddSpecial.LLLWidgetContainer reportColumnHeaders;

    /// <summary>
    /// Rows in display order; row i maps to reportElements[i] when loading and updating.
    /// </summary>
    private List<AddSpecial.LKBWidgetContainer> reports;

    public override string Name { get { return "Report Screen"; } }
    public override BatteryStageType EditorOfType { get { return BatteryStageType.Report; } }

    public AddReportMode()
    {
        header = new AddSpecial.HeaderWidgetContainer("Report Variables");

        windowHeader = new AddSpecial.StringWidgetContainer("Report Header", "Results");
        windowText = new AddSpecial.StringWidgetContainer("Report Text", "Here are your results.");

        reportItemSpacer = new AddSpecial.SpacerWidgetContainer();
        reportItemLabel = new AddSpecial.HeaderButtonButtonWidgetContainer("Report Variables", "Add Variable", "Add Plot", WidgetFactory.ButtonFormattingOptions.StandardLonger, WidgetFactory.ButtonFormattingOptions.StandardLongest);
        reportColumnHeaders = new AddSpecial.LLLWidgetContainer("", "Label", "Variable Name");
        reports = new List<AddSpecial.LKBWidgetContainer>();

        reportItemLabel.GetButton1().onClick.AddListener(AddVariable);
        reportItemLabel.GetButton2().onClick.AddListener(AddPlot);
    }

    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, header.GetSettingWidget());
        AddWidgetToFrame(parent, windowHeader.GetSettingWidget());
        AddWidgetToFrame(parent, windowText.GetSettingWidget());

        AddWidgetToFrame(parent, reportItemSpacer.GetSettingWidget());
        AddWidgetToFrame(parent, reportItemLabel.GetSettingWidget());
        AddWidgetToFrame(parent, reportColumnHeaders.GetSettingWidget());
        // With no rows the column titles would label nothing, so they start hidden.
        if (reports.Count == 0) { reportColumnHeaders.GetSettingWidget().SetActive(false); }
        for (int i = 0; i < reports.Count; i++)
        {
            AddWidgetToFrame(parent, reports[i].GetSettingWidget());
        }
    }
    
    public override bool CurrentValuesValid()
    {
        // Every row needs a non-empty key; labels are not checked, and an empty list is valid.
        for(int i = 0; i < reports.Count; i++)
        {
            if(reports[i].Key == "")
            {
                return false;
            }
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
            List<ReportStageElement> reportElements = new List<ReportStageElement>();
            foreach (var report in reports)
            {
                // Each row's label, key type and key are copied in list order.
                reportElements.Add(new ReportStageElement(report.Label, report.KeyType, report.Key));
            }
            return new BatteryStageUIInfo(new ReportStageInfo(windowHeader.Text, windowText.Text, reportElements));
        }
    }

    public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        ReportStageInfo reportInfo = info.StageInfo as ReportStageInfo;
        if (reportInfo == null)
        {
            throw new System.ArgumentException("Unable to cast ReportUIInfo.  Probably wrong type.");
        }

        windowHeader.Text = reportInfo.header;
        windowText.Text = reportInfo.body;
        for (int i = 0; i < reportInfo.reportElements.Count; i++)
        {
            ReportStageElement element = reportInfo.reportElements[i];
            // Existing rows are reused in place and only their three values are overwritten.
            if (i < reports.Count)
            {
                reports[i].Label = element.label;
                reports[i].KeyType = element.type;
                reports[i].Key = element.key;
            }
            else
            {
                // New rows are not parented here; FillFrameWithWidgets places them when it next
                // walks the list.
                var newEntry = new AddSpecial.LKBWidgetContainer(element.label, element.key, "X", element.type);
                reports.Add(newEntry);
                newEntry.GetButton().onClick.AddListener(() => { DeleteReportPressed(newEntry); });
            }
        }

        // Prune this if this is a shorter test...we don't want to have to scroll over stuff because
        // a previous menu had widgets scrolled down longer.
        if (reports.Count > reportInfo.reportElements.Count)
        {
            // Removes rows left over from a longer previous report: e.g. 6 rows and 4 loaded
            // elements obliterate rows 4 and 5 before RemoveRange(4, 2).
            for (int i = reportInfo.reportElements.Count; i < reports.Count; i++)
            {
                reports[i].Obliterate();
            }

            reports.RemoveRange(reportInfo.reportElements.Count, reports.Count - reportInfo.reportElements.Count);
        }
    }

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        ReportStageInfo reportInfo = info.StageInfo as ReportStageInfo;
        if (reportInfo == null)
        {
            throw new System.ArgumentException("Unable to cast ReportUIInfo.  Probably wrong type.");
        }

        reportInfo.header = windowHeader.Text;
        reportInfo.body = windowText.Text;
        for (int i = 0; i < reports.Count; i++)
        {
            AddSpecial.LKBWidgetContainer container = reports[i];

            // Matching indices get a new ReportStageElement instead of having the existing one
            // edited.
            if (i < reportInfo.reportElements.Count)
            {
                reportInfo.reportElements[i] = new ReportStageElement(container.Label, container.KeyType, container.Key);
            }
            else
            {
                reportInfo.reportElements.Add(new ReportStageElement(container.Label, container.KeyType, container.Key));
            }
        }

        // Drops stage elements with no matching row, e.g. 3 rows against 5 elements removes
        // RemoveRange(3, 2).
        if (reportInfo.reportElements.Count > reports.Count)
        {
            reportInfo.reportElements.RemoveRange(reports.Count, reportInfo.reportElements.Count - reports.Count);
        }
    }

    public void AddVariable()
    {
        // A plain variable row passes a null key type; AddPlot differs only in passing
        // typeof(List<PlotPoint>).
        var newEntry = new AddSpecial.LKBWidgetContainer("Variable Label", "variableName", "X", null);
        newEntry.GetButton().onClick.AddListener(() => { DeleteReportPressed(newEntry); });
        int siblingIndex;
        GameObject parent;
        // The first row re-shows the column titles and is anchored after them; later rows go after
        // the last row.
        if (reports.Count == 0)
        {
            reportColumnHeaders.GetSettingWidget().SetActive(true);
            siblingIndex = reportColumnHeaders.GetSettingWidget().transform.GetSiblingIndex();
            parent = reportColumnHeaders.GetSettingWidget().transform.parent.gameObject;
        }
        else
        {
            siblingIndex = reports[reports.Count - 1].GetSettingWidget().transform.GetSiblingIndex();
            parent = reports[reports.Count - 1].GetSettingWidget().transform.parent.gameObject;
        }

        reports.Add(newEntry);

        AddWidgetToFrame(parent, newEntry.GetSettingWidget());

        // Places the row right after its anchor: e.g. column titles at index 5 put the first row
        // at 6, and a last row at 8 puts the next one at 9.
        newEntry.GetSettingWidget().transform.SetSiblingIndex(siblingIndex + 1);
    }

    public void AddPlot()
    {
        // Same insertion as AddVariable, but the key type marks the row as a plot of PlotPoint
        // values.
        var newEntry = new AddSpecial.LKBWidgetContainer("Variable Label", "variableName", "X", typeof(List<PlotPoint>));
        newEntry.GetButton().onClick.AddListener(() => { DeleteReportPressed(newEntry); });
        int siblingIndex;
        GameObject parent;
        if (reports.Count == 0)
        {
            reportColumnHeaders.GetSettingWidget().SetActive(true);
            siblingIndex = reportColumnHeaders.GetSettingWidget().transform.GetSiblingIndex();
            parent = reportColumnHeaders.GetSettingWidget().transform.parent.gameObject;
        }
        else
        {
            siblingIndex = reports[reports.Count - 1].GetSettingWidget().transform.GetSiblingIndex();
            parent = reports[reports.Count - 1].GetSettingWidget().transform.parent.gameObject;
        }

        reports.Add(newEntry);

        AddWidgetToFrame(parent, newEntry.GetSettingWidget());

        newEntry.GetSettingWidget().transform.SetSiblingIndex(siblingIndex + 1);
    }

    public void DeleteReportPressed(AddSpecial.LKBWidgetContainer container)
    {
        int index;
        bool found = false;
        // Matches by reference, so rows with identical labels or keys are still told apart.
        for (index = 0; index < reports.Count; index++)
        {
            if (reports[index] == container)
            {
                found = true;
                break;
            }
        }

        if (!found)
        {
            throw new System.ArgumentException("Unable to find expected input widget container");
        }

        reports[index].Obliterate();
        reports.RemoveAt(index);

        // Removing the last row hides the column titles again.
        if (reports.Count == 0)
        {
            reportColumnHeaders.GetSettingWidget().SetActive(false);
        }
    }

    public override void Reset()
    {
        windowHeader.Text = "Results";
        windowText.Text = "Here are your results.";

        for (int i = 0; i < reports.Count; i++)
        {
            // Widgets are obliterated before the list is cleared.
            reports[i].Obliterate();
        }

        reports.Clear();
    }
}
