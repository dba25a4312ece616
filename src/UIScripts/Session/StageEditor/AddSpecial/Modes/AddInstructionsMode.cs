/*
 * Builds the editor for an instructions stage: a window name field plus a variable list of text
 * entries, each shown as a header row with a delete button above an input box. The header
 * containers and input containers are kept in two parallel lists, index for index, and every add,
 * delete, load, prune and reset changes both together. AddInstructions inserts a new pair into the
 * live frame right after the last entry, while LoadFromBatteryStageUIInfo only records new
 * containers and leaves their placement to FillFrameWithWidgets. NewBatteryStageUIInfo and
 * UpdateBatteryStageUIInfo turn the entries, in list order, into text elements of an
 * InstructionsStageInfo.
 */
using BGC.Parameters.View;
using BGC.UI.Dialogs;
using BGC.UI.Panels;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This enables a Instructions Stage editor.  
/// </summary>
public class AddInstructionsMode : AddSpecialModeBase
{
    /// <summary>
    /// Becomes the stage header; the constructor and Reset both set it to "Instructions Window".
    /// </summary>
    private readonly AddSpecial.StringWidgetContainer windowName;

    private readonly AddSpecial.SpacerWidgetContainer instructionsSpacer;
    /// <summary>
    /// Header row whose first button adds a text entry; when no entries exist it is also the widget
    /// that a new entry is inserted after.
    /// </summary>
    private readonly AddSpecial.HeaderButtonButtonWidgetContainer instructionsLabel;

    /// <summary>
    /// Header rows, one per entry in instructionsElements at the same index; FillFrameWithWidgets
    /// and DeleteTextPressed read both lists at the same position, so their counts must stay equal.
    /// </summary>
    private readonly List<AddSpecial.InputWidgetHeaderContainer> instructionsHeaderElements = new List<AddSpecial.InputWidgetHeaderContainer>();
    private readonly List<AddSpecial.InputWidgetContainer> instructionsElements = new List<AddSpecial.InputWidgetContainer>();

    public override string Name { get { return "Instructions Screen"; } }
    public override BatteryStageType EditorOfType { get { return BatteryStageType.Instructions; } }

    public AddInstructionsMode()
    {
        windowName = new AddSpecial.StringWidgetContainer("Window Name", "Instructions Window");

        instructionsSpacer = new AddSpecial.SpacerWidgetContainer();
        instructionsLabel = new AddSpecial.HeaderButtonButtonWidgetContainer("Instructions", "Add Text", "Add Image", WidgetFactory.ButtonFormattingOptions.StandardThin, WidgetFactory.ButtonFormattingOptions.StandardThin);
        instructionsLabel.GetButton1().onClick.AddListener(AddInstructions);
        instructionsLabel.GetButton2().onClick.AddListener(AddImage);
        // The image button starts non-interactable, so from the UI only text entries can be added.
        instructionsLabel.GetButton2().interactable = false;
    }


    public override void FillFrameWithWidgets(GameObject parent)
    {
        AddWidgetToFrame(parent, windowName.GetSettingWidget());

        AddWidgetToFrame(parent, instructionsSpacer.GetSettingWidget());
        AddWidgetToFrame(parent, instructionsLabel.GetSettingWidget());

        // The bound comes from the input list and indexes the header list too, relying on equal
        // counts; each header is parented before its input box so it shows above it.
        for (int i = 0; i < instructionsElements.Count; i++)
        {
            AddWidgetToFrame(parent, instructionsHeaderElements[i].GetSettingWidget());
            AddWidgetToFrame(parent, instructionsElements[i].GetSettingWidget());
        }
    }

    public void AddInstructions()
    {
        var headerContainer = new AddSpecial.InputWidgetHeaderContainer("Text Element", "X");
        var newEntry = new AddSpecial.InputWidgetContainer("Explanatory Text", 400);


        // The lambda captures this exact container, so deletion finds it by reference and stays
        // correct after earlier entries are removed and the indices shift.
        headerContainer.GetButton().onClick.AddListener(() => { DeleteTextPressed(newEntry); });


        int siblingIndex;
        GameObject parent;
        // The new pair is anchored after the header row when the list is empty, otherwise after
        // the last input box, which keeps entries in list order on screen.
        if (instructionsElements.Count == 0)
        {
            siblingIndex = instructionsLabel.GetSettingWidget().transform.GetSiblingIndex();
            parent = instructionsLabel.GetSettingWidget().transform.parent.gameObject;
        }
        else
        {
            siblingIndex = instructionsElements[instructionsElements.Count - 1].GetSettingWidget().transform.GetSiblingIndex();
            parent = instructionsElements[instructionsElements.Count - 1].GetSettingWidget().transform.parent.gameObject;
        }


        instructionsHeaderElements.Add(headerContainer);
        instructionsElements.Add(newEntry);

        AddWidgetToFrame(parent, headerContainer.GetSettingWidget());
        AddWidgetToFrame(parent, newEntry.GetSettingWidget());

        // Both widgets go to siblingIndex + 1, input first: e.g. with the anchor at 4 the input
        // moves to 5, then the header takes 5 and pushes the input to 6, so the header sits
        // directly above its input box.
        newEntry.GetSettingWidget().transform.SetSiblingIndex(siblingIndex + 1);
        headerContainer.GetSettingWidget().transform.SetSiblingIndex(siblingIndex + 1);
    }

    public void AddImage()
    {
        throw new NotSupportedException();
    }

    public void DeleteTextPressed(AddSpecial.InputWidgetContainer container)
    {
        int index;
        bool found = false;
        // Matches by reference, not by text, so two entries with identical text are still told
        // apart.
        for (index = 0; index < instructionsElements.Count; index++)
        {
            if (instructionsElements[index] == container)
            {
                found = true;
                break;
            }
        }

        // A container not in the list cannot be mapped to a header row, so this throws instead of
        // removing the wrong pair.
        if (!found)
        {
            throw new System.ArgumentException("Unable to find expected input widget container");
        }

        // The header at the same index is removed along with the input to keep the two lists
        // paired.
        instructionsHeaderElements[index].Obliterate();
        instructionsHeaderElements.RemoveAt(index);
        instructionsElements[index].Obliterate();
        instructionsElements.RemoveAt(index);
    }

    public override bool CurrentValuesValid()
    {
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
            // Every entry becomes a text element, in the same order as on screen.
            List<InstructionsUIElement> elements = new List<InstructionsUIElement>();
            foreach(var instruction in instructionsElements)
            {
                elements.Add(new InstructionsUITextElement(instruction.Text));
            }
            return new BatteryStageUIInfo(new InstructionsStageInfo(windowName.Text, elements));
        }
    }

    public override void LoadFromBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        InstructionsStageInfo instructionsInfo = info.StageInfo as InstructionsStageInfo;
        if (instructionsInfo == null)
        {
            throw new System.ArgumentException("Unable to cast InstructionsUIInfo.  Probably wrong type.");
        }

        windowName.Text = instructionsInfo.header;
        for (int i = 0; i < instructionsInfo.instructionsElements.Count; i++)
        {
            InstructionsUIElement instruction = instructionsInfo.instructionsElements[i];

            // Existing containers are reused in place, so their widgets keep their frame positions
            // and only their text is overwritten.
            if (i < instructionsElements.Count)
            {
                switch (instruction.ElementType)
                {
                    case InstructionsUIElement.InstructionType.Text:
                        instructionsElements[i].Text = (instruction as InstructionsUITextElement).text;
                        break;
                    case InstructionsUIElement.InstructionType.Image:
                        throw new NotSupportedException();
                    default:
                        Debug.LogError(String.Format("Unexpected Type: {0}", instruction.ElementType));
                        break;
                }
            }
            else
            {
                switch (instruction.ElementType)
                {
                    case InstructionsUIElement.InstructionType.Text:
                        InstructionsUITextElement text = instruction as InstructionsUITextElement;
                        AddSpecial.InputWidgetHeaderContainer headerContainer = new AddSpecial.InputWidgetHeaderContainer("Text", "X");
                        // The loaded text is passed where AddInstructions passes its default text;
                        // these new containers are not parented here and appear only when
                        // FillFrameWithWidgets next walks the lists.
                        AddSpecial.InputWidgetContainer container = new AddSpecial.InputWidgetContainer(text.text, 400);

                        headerContainer.GetButton().onClick.AddListener(() => { DeleteTextPressed(container); });

                        instructionsHeaderElements.Add(headerContainer);
                        instructionsElements.Add(container);

                        break;
                    case InstructionsUIElement.InstructionType.Image:
                        throw new NotSupportedException();
                    default:
                        Debug.LogError(String.Format("Unexpected Type: {0}", instruction.ElementType));
                        break;
                }
            }
        }

        // Prune this if this is a shorter test...we don't want to have to scroll over stuff because
        // a previous menu had widgets scrolled down longer.
        if (instructionsElements.Count > instructionsInfo.instructionsElements.Count)
        {
            // Removes widgets left over from a longer previous stage: e.g. 5 editor entries and 3
            // loaded elements obliterate indices 3 and 4.
            for (int i = instructionsInfo.instructionsElements.Count; i < instructionsElements.Count; i++)
            {
                instructionsHeaderElements[i].Obliterate();
                instructionsElements[i].Obliterate();
            }

            // Both lists are cut at the same start and by the same count, e.g. RemoveRange(3, 2),
            // so they stay paired.
            instructionsHeaderElements.RemoveRange(instructionsInfo.instructionsElements.Count, instructionsHeaderElements.Count - instructionsInfo.instructionsElements.Count);
            instructionsElements.RemoveRange(instructionsInfo.instructionsElements.Count, instructionsElements.Count - instructionsInfo.instructionsElements.Count);
        }
    }

    public override void UpdateBatteryStageUIInfo(BatteryStageUIInfo info)
    {
        InstructionsStageInfo instructionsInfo = info.StageInfo as InstructionsStageInfo;
        if (instructionsInfo == null)
        {
            throw new System.ArgumentException("Unable to cast InstructionsUIInfo.  Probably wrong type.");
        }

        instructionsInfo.header = windowName.Text;
        // Walks the editor entries, so the stage ends up with exactly one element per entry.
        for (int i = 0; i < instructionsElements.Count; i++)
        {
            AddSpecial.InputWidgetContainer container = instructionsElements[i];

            // Elements at matching indices are edited in place by type rather than replaced.
            if (i < instructionsInfo.instructionsElements.Count)
            {
                switch (instructionsInfo.instructionsElements[i].ElementType)
                {
                    case InstructionsUIElement.InstructionType.Text:
                        (instructionsInfo.instructionsElements[i] as InstructionsUITextElement).text = container.Text;
                        break;
                    case InstructionsUIElement.InstructionType.Image:
                        throw new NotSupportedException();
                    default:
                        Debug.LogError(String.Format("Unexpected Type: {0}", instructionsInfo.instructionsElements[i].ElementType));
                        break;
                }
            }
            else
            {
                // Entries beyond the stage's current element count are appended as new text
                // elements.
                instructionsInfo.instructionsElements.Add(new InstructionsUITextElement(container.Text));
            }
        }

        // Drops stage elements with no editor entry: e.g. 2 entries against 4 elements removes
        // RemoveRange(2, 2).
        if (instructionsInfo.instructionsElements.Count > instructionsElements.Count)
        {
            instructionsInfo.instructionsElements.RemoveRange(instructionsElements.Count, instructionsInfo.instructionsElements.Count - instructionsElements.Count);
        }
    }

    public override void Reset()
    {
        // Same default window name the constructor sets.
        windowName.Text = "Instructions Window";

        for (int i = 0; i < instructionsElements.Count; i++)
        {
            instructionsHeaderElements[i].Obliterate();
            instructionsElements[i].Obliterate();
        }

        // The widgets are obliterated first, then both lists are emptied together.
        instructionsHeaderElements.Clear();
        instructionsElements.Clear();
    }
}
