// The screen as text for the `show` command, and text typed into a widget.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class ScreenView
{
    /// <summary>
    /// The open dialogs with their texts and the commands that their widgets stand for, the score line, the bottom
    /// line, the toolbar and the board's resting tiles with the click that hits each.
    /// </summary>
    public static string Describe()
    {
        // Each call builds the whole description from scratch. Objects are looked up by the names
        // that Scenes and UiScene give them, and an object that cannot be found is skipped rather
        // than reported, so renaming an object there quietly drops it from the output.
        StringBuilder l_text = new StringBuilder();
        // The invariant culture keeps the decimal point fixed, so the line reads "time 1.50" and
        // never "time 1,50", whatever the machine's locale.
        l_text.AppendLine("time " + Time.time.ToString("0.00", CultureInfo.InvariantCulture));
        // A dialog counts as open only while it is active in the hierarchy and its UIPanel's alpha
        // is above zero, so a panel that is active but faded out is left out.
        // GetComponent<UIPanel>() is not checked for null because UiScene.Panel gives a UIPanel to
        // every name in DIALOGS.
        foreach (string l_name in UiScene.DIALOGS)
        {
            GameObject l_panel = Scenes.Find(l_name);
            if (l_panel != null && l_panel.activeInHierarchy && l_panel.GetComponent<UIPanel>().alpha > 0f)
            {
                l_text.AppendLine("== " + l_name);
                DescribeWidgets(l_panel, l_text);
            }
        }
        // Score, Time and Combo share one line. Combo's alpha starts at 0 in UiScene, so it is
        // missing from this line until the game raises it.
        AppendLabels(l_text, "score", "Score", "Time", "Combo");
        AppendLabels(l_text, "bottom line", "BottomLineText");
        // Each button is printed as its label text and its callWhenFinished. UiScene sets every
        // toolbar button's eventReceiver to the MainToolbar object, which is why the header tells
        // the user to send to MainToolbar.
        GameObject l_bar = Scenes.Find("ToolbarBar");
        if (l_bar != null && l_bar.activeInHierarchy)
        {
            List<string> l_buttons = new List<string>();
            foreach (ButtonMainToolbar l_button in l_bar.GetComponentsInChildren<ButtonMainToolbar>())
            {
                l_buttons.Add(l_button.label.text + " " + l_button.callWhenFinished);
            }
            l_text.AppendLine("== toolbar, send MainToolbar <method>: " + string.Join(", ", l_buttons));
        }
        MahjongManager l_manager = MahjongManager.Instance;
        // Before a game has set up its grid, the output stops after the toolbar. The sounds and
        // animations lines are inside this check, so they are missing too.
        if (l_manager != null && l_manager.mahjongGrid != null)
        {
            MahjongGrid l_grid = l_manager.mahjongGrid;
            DescribeSoundsAndAnimations(l_text);
            l_text.AppendLine("== board: " + l_grid.commandGetCountOfRestingTiles() + " tiles resting (index type value free|blocked, click x y)");
            for (int l_i = 0, l_count = l_grid.getCountOfTiles(); l_i < l_count; ++l_i)
            {
                // Tiles for which isTileAssociated is true are left out of the list. The count in
                // the header comes separately from commandGetCountOfRestingTiles.
                if (l_grid.isTileAssociated(l_i))
                {
                    continue;
                }
                // Each axis is start + increment × grid coordinate. For example, xStart -100, xInc
                // 20 and grid x 3 give x = -40. The camera then projects this centre to the screen
                // pixels that the click command expects.
                Vector3 l_center = new Vector3(l_manager.l_xStart + l_manager.l_xInc * l_grid.getXOfTileAt(l_i), l_manager.l_yStart + l_manager.l_yInc * l_grid.getYOfTileAt(l_i), l_manager.l_zStart + l_manager.l_zInc * l_grid.getZOfTileAt(l_i));
                Vector3 l_screen = l_manager.gameCamera.WorldToScreenPoint(l_center);
                // The {4:0} and {5:0} formats round the screen point to whole pixels, so 412.6
                // prints as 413. "free" or "blocked" comes from isTileAssociable.
                l_text.AppendLine(string.Format(CultureInfo.InvariantCulture, "tile {0} {1} {2} {3} click {4:0} {5:0}", l_i, l_grid.getTypeOfTileAt(l_i), l_grid.getValueOfTileAt(l_i),
                    l_grid.isTileAssociable(l_i) ? "free" : "blocked", l_screen.x, l_screen.y));
            }
        }
        return l_text.ToString();
    }

    /// <summary>
    /// What the audio sources played last, and the tiles' boards that show an event now (the renderers' animations).
    /// </summary>
    private static void DescribeSoundsAndAnimations(StringBuilder p_text)
    {
        List<string> l_sounds = new List<string>();
        // These names must match the objects that Scenes.BuildScene1 makes: four FxAudio sources
        // and MusicAudio. A source with no lastPlayedClip is left out.
        foreach (string l_name in new[] { "FxAudio0", "FxAudio1", "FxAudio2", "FxAudio3", "MusicAudio" })
        {
            AudioSource l_source = Scenes.Find<AudioSource>(l_name);
            if (l_source != null && l_source.lastPlayedClip != null)
            {
                // The volume is truncated to a whole percent, so 0.755 prints as 75%.
                l_sounds.Add(l_name + " " + l_source.lastPlayedClip.name + " " + (int)(l_source.lastPlayedVolume * 100f) + "%");
            }
        }
        // The header line is written even when nothing has played, so its list can be empty.
        p_text.AppendLine("== sounds played last: " + string.Join(" | ", l_sounds));
        List<string> l_events = new List<string>();
        TilesBehaviour l_tiles = Scenes.Find<TilesBehaviour>("Tiles");
        foreach (string l_field in new[] { "dynamicBoardsTransparents", "dynamicBoardsOpaques", "dynamicBoardsCombos" })
        {
            // These fields are non-public instance fields of TilesBehaviour, read through
            // reflection. Renaming one breaks this line only when it runs, not when it compiles. A
            // null array is walked as an empty one.
            MahjongRenderingComponent[] l_boards = l_tiles != null ? (MahjongRenderingComponent[])typeof(TilesBehaviour).GetField(l_field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(l_tiles) : null;
            foreach (MahjongRenderingComponent l_board in l_boards ?? new MahjongRenderingComponent[0])
            {
                if (l_board.gameObject != null && l_board.gameObject.activeSelf)
                {
                    // An event named BOARD_EVENT_X prints as "x". A negative tile2 means only one
                    // tile, giving "x 7" instead of "x 7+12".
                    l_events.Add(l_board.eventConcerned.ToString().Replace("BOARD_EVENT_", "").ToLowerInvariant() + " " + l_board.tile1 + (l_board.tile2 >= 0 ? "+" + l_board.tile2 : ""));
                }
            }
        }
        p_text.AppendLine("== shown on the board: " + string.Join(" | ", l_events));
    }

    /// <summary>
    /// Text typed into a widget: an input's text, a slider's value (0 to 1), a pop-up's selection, else a label's text.
    /// </summary>
    public static void Type(GameObject p_widget, string p_text)
    {
        // The checks run in a fixed order: input, then slider, then pop-up, then label. An object
        // that holds both a UIInput and a UILabel therefore gets the input's text set.
        if (p_widget.GetComponent<UIInput>() != null)
        {
            p_widget.GetComponent<UIInput>().text = p_text;
        }
        else if (p_widget.GetComponent<UISlider>() != null)
        {
            // A text that does not parse throws a FormatException, which Program's command loop
            // prints as an error.
            p_widget.GetComponent<UISlider>().sliderValue = float.Parse(p_text, CultureInfo.InvariantCulture);
        }
        else if (p_widget.GetComponent<UIPopupList>() != null)
        {
            p_widget.GetComponent<UIPopupList>().selection = p_text;
        }
        else if (p_widget.GetComponent<UILabel>() != null)
        {
            p_widget.GetComponent<UILabel>().text = p_text;
        }
        else
        {
            throw new NotSupportedException("no text widget on " + p_widget.name);
        }
    }

    /// <summary>
    /// The visible labels on one line (those that the game fills named), then a line for each button, slider,
    /// pop-up and input under p_root.
    /// </summary>
    private static void DescribeWidgets(GameObject p_root, StringBuilder p_text)
    {
        List<string> l_labels = new List<string>();
        StringBuilder l_widgets = new StringBuilder();
        // Every widget is gathered in one pass, but labels are collected into a list and widgets
        // into their own builder. This lets the joined labels line come before the widget lines.
        foreach (Transform l_transform in p_root.GetComponentsInChildren<Transform>())
        {
            GameObject l_object = l_transform.gameObject;
            UILabel l_label = l_object.GetComponent<UILabel>();
            string l_caption = l_label != null && !string.IsNullOrEmpty(l_label.text) ? l_label.text : l_object.name;
            // The command is checked first, so a button's own label becomes its caption and does
            // not also appear among the plain labels.
            string l_command = Command(l_object);
            if (l_command != null)
            {
                l_widgets.AppendLine("  [" + l_caption + "] " + l_command);
            }
            else if (l_object.GetComponent<UISlider>() != null && !string.IsNullOrEmpty(l_object.GetComponent<UISlider>().functionName))
            {
                // Sliders with no functionName only show a value and are skipped here. One such
                // slider is the theme-loading slider.
                l_widgets.AppendLine("  " + l_object.name + " " + l_object.GetComponent<UISlider>().sliderValue.ToString("0.00", CultureInfo.InvariantCulture) + ": type " + l_object.name + " <0..1>");
            }
            else if (l_object.GetComponent<UIPopupList>() != null)
            {
                UIPopupList l_popup = l_object.GetComponent<UIPopupList>();
                l_widgets.AppendLine("  " + l_object.name + " " + l_popup.selection + ": type " + l_object.name + " <" + string.Join("|", l_popup.items) + ">");
            }
            else if (l_object.GetComponent<UIInput>() != null)
            {
                l_widgets.AppendLine("  " + l_object.name + " '" + l_object.GetComponent<UIInput>().text + "': type " + l_object.name + " <text>");
            }
            else if (l_label != null && !string.IsNullOrEmpty(l_label.text) && l_label.alpha > 0f)
            {
                // A label with a UILocalize is a fixed caption and is printed bare. Other labels
                // are prefixed with their object's name so that values the game fills in can be
                // told apart. Newlines become spaces to keep everything on one line.
                l_labels.Add((l_object.GetComponent<UILocalize>() != null ? string.Empty : l_object.name + ": ") + l_label.text.Replace("\n", " ")
                    + (l_label.color.r > 0.5f && l_label.color.g < 0.5f ? " (red)" : string.Empty));
            }
        }
        if (l_labels.Count > 0)
        {
            p_text.AppendLine("  " + string.Join(" | ", l_labels));
        }
        p_text.Append(l_widgets);
    }

    /// <summary>
    /// The send command that a click on the object stands for, or null (also when its collider is off, as on a locked medal).
    /// </summary>
    private static string Command(GameObject p_object)
    {
        // An object with no collider at all still goes on to the other checks. Only a collider
        // that is present but disabled rules the object out.
        if (p_object.GetComponent<Collider>() != null && !p_object.GetComponent<Collider>().enabled)
        {
            return null;
        }
        ButtonCommand l_command = p_object.GetComponent<ButtonCommand>();
        if (l_command != null && l_command.eventReceiver != null)
        {
            // The receiver's name resolves through Scenes.Find only because every receiver in
            // UiScene is an object made by Scenes.Make.
            return "send " + l_command.eventReceiver.name + " " + l_command.callWhenFinished;
        }
        UIEventListener l_listener = p_object.GetComponent<UIEventListener>();
        // A UIEventListener with an onClick handler is sent to the object itself as OnClick.
        return l_listener != null && l_listener.onClick != null ? "send " + p_object.name + " OnClick" : null;
    }

    /// <summary>
    /// A name is listed only if its label is active, has text and has an alpha above zero, and its
    /// parent panel (if any) also has an alpha above zero. Fading the ScoreAndTime or BottomLine
    /// panel therefore hides that line completely.
    /// </summary>
    private static void AppendLabels(StringBuilder p_text, string p_title, params string[] p_names)
    {
        List<string> l_texts = new List<string>();
        foreach (string l_name in p_names)
        {
            GameObject l_object = Scenes.Find(l_name);
            UIPanel l_panel = l_object != null && l_object.transform.parent != null ? l_object.transform.parent.GetComponent<UIPanel>() : null;
            UILabel l_label = l_object != null ? l_object.GetComponent<UILabel>() : null;
            if (l_label != null && l_object.activeInHierarchy && !string.IsNullOrEmpty(l_label.text) && l_label.alpha > 0f && (l_panel == null || l_panel.alpha > 0f))
            {
                l_texts.Add(l_label.text);
            }
        }
        if (l_texts.Count > 0)
        {
            p_text.AppendLine("== " + p_title + ": " + string.Join(" | ", l_texts));
        }
    }
}
