// The host: loads the scenes, plays one typed command as input to the stand-in engine and reports what is on screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Turns one typed command into simulated input, runs the player loop for a few fixed-length frames
/// and returns a text reply, or an empty string when there is nothing to report. Run splits the
/// line and Play picks the action from the first word. Arg and Number check that the argument count
/// is exact and throw FormatException otherwise, and Run turns that into the usage text. Pointer,
/// key and axis input is held for one or more frames and then released, and most actions then run
/// 0.3 s of frames so scripts and scene loads can react. Show lists the enabled labels, dropdowns,
/// toggles and buttons, plus a grid of the battle map when one exists, and Done tells the reading
/// loop to stop.
/// </summary>
public static class Host
{
    /// <summary>
    /// Each simulated frame advances 0.02 s, so the usual 0.3 s settle is 15 steps and the 0.1 s
    /// start-up is 5.
    /// </summary>
    const float Frame = 0.02f;
    const string Usage = "commands: click NAME | pick NAME I | check NAME on|off | tap X Z | drag DX DY | scroll D"
        + " | key K | axis NAME V S | wait S | show | quit";

    /// <summary>
    /// Cleared by Start and set only by the quit command; the caller's read loop checks it before
    /// reading another line.
    /// </summary>
    public static bool Done;

    /// <summary>
    /// Scenes must be registered before scene 0 is loaded, and the 5 start-up frames let that
    /// scene's scripts run before the first command.
    /// </summary>
    public static void Start(bool editor)
    {
        Scenes.Register();
        Done = false;
        Application.isEditor = editor;
        SceneManager.LoadScene(0);
        Frames(0.1f);
    }

    public static void Frames(float seconds)
    {
        // The frame count is rounded and never less than one, so "wait 0" or a negative time still
        // runs one step; e.g. wait 1 gives 50 steps. The loop stops early once a quit has been
        // requested.
        int count = Math.Max(1, (int)Math.Round(seconds / Frame));
        for (int i = 0; i < count && !Application.quitRequested; i++)
            PlayerLoop.Step(Frame);
    }

    public static string Run(string line)
    {
        // Runs of spaces and tabs count as one separator, and a blank line gives an empty reply
        // without touching the engine.
        var args = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (args.Length == 0)
            return string.Empty;
        try
        {
            // Non-empty replies get one trailing newline so each prints on its own line; replies
            // that already end in one are left as they are.
            string result = Play(args);
            return result.Length == 0 || result.EndsWith("\n") ? result : result + "\n";
        }
        catch (FormatException)
        {
            // Reached on a wrong argument count, an unparsable number, an unknown command or a bad
            // on/off word.
            return Usage + "\n";
        }
    }

    /// <summary>
    /// count is the number of words after the command, so the split line must hold exactly count +
    /// 1 entries; "click A B" fails even though index 1 exists.
    /// </summary>
    static string Arg(string[] args, int index, int count)
    {
        if (args.Length != count + 1)
            throw new FormatException();
        return args[index];
    }

    static float Number(string[] args, int index, int count)
    {
        // Invariant culture makes the dot the decimal separator whatever the machine's locale is.
        return float.Parse(Arg(args, index, count), CultureInfo.InvariantCulture);
    }

    static string Play(string[] args)
    {
        switch (args[0])
        {
            case "click":
                return Click(Arg(args, 1, 1));
            case "pick":
                // The cast truncates, so "pick X 1.9" selects option 1.
                return Pick(Arg(args, 1, 2), (int)Number(args, 2, 2));
            case "check":
                return Check(Arg(args, 1, 2), Arg(args, 2, 2));
            case "tap":
                return Tap((int)Number(args, 1, 2), (int)Number(args, 2, 2));
            case "drag":
                return Drag(Number(args, 1, 2), Number(args, 2, 2));
            case "scroll":
                // The scroll value lasts for a single frame and is then reset to 0, followed by
                // the shared settle after the switch.
                Input.SetAxis("Mouse ScrollWheel", Number(args, 1, 1));
                PlayerLoop.Step(Frame);
                Input.SetAxis("Mouse ScrollWheel", 0);
                break;
            case "key":
                return Key(Arg(args, 1, 1));
            case "axis":
                // The axis keeps its value for S seconds of frames and is then zeroed. args[1] is
                // safe to read here because Arg has already checked the count.
                Input.SetAxis(Arg(args, 1, 3), Number(args, 2, 3));
                Frames(Number(args, 3, 3));
                Input.SetAxis(args[1], 0);
                break;
            case "wait":
                Frames(Number(args, 1, 1));
                return string.Empty;
            case "show":
                // Called only to reject extra words after "show".
                Arg(args, 0, 0);
                return Show();
            case "quit":
                Done = true;
                return string.Empty;
            default:
                throw new FormatException();
        }
        // Only scroll and axis break out of the switch; every other case returns before reaching
        // this settle.
        Frames(0.3f);
        return string.Empty;
    }

    static T Find<T>(string name) where T : Component
    {
        // A missing object and an object without a T component both give null, which callers
        // report as "no active ...".
        var go = GameObject.Find(name);
        return go != null ? go.GetComponent<T>() : null;
    }

    static string Click(string name)
    {
        var button = Find<Button>(name);
        if (button == null)
            return "no active button " + name;
        // Disabled buttons are reported instead of invoked, so a script sees when an action is
        // unavailable.
        if (!button.interactable)
            return name + " is not interactable";
        // Calls the listeners directly, with no pointer event involved.
        button.onClick.Invoke();
        Frames(0.3f);
        return string.Empty;
    }

    static string Pick(string name, int index)
    {
        var dropdown = Find<Dropdown>(name);
        if (dropdown == null)
            return "no active dropdown " + name;
        // A dropdown with three options gives "has options 0 to 2"; one with none gives "0 to -1".
        if (index < 0 || index >= dropdown.options.Count)
            return name + " has options 0 to " + (dropdown.options.Count - 1);
        dropdown.value = index;
        Frames(0.3f);
        return string.Empty;
    }

    static string Check(string name, string state)
    {
        var toggle = Find<Toggle>(name);
        if (toggle == null)
            return "no active toggle " + name;
        // The toggle is looked up before the state word is checked, so an unknown name is reported
        // even when the state word is bad.
        if (state != "on" && state != "off")
            throw new FormatException();
        toggle.isOn = state == "on";
        Frames(0.3f);
        return string.Empty;
    }

    static string Tap(int x, int z)
    {
        var field = BattleField.Instance;
        if (field == null || field.cellsArray == null || Camera.main == null)
            return "no battle map";
        // Valid cells run from 0 to mapSize - 1 on both axes, and cellsArray is row-major, so cell
        // (x, z) is at x + z * mapSize.
        if (x < 0 || z < 0 || x >= field.mapSize || z >= field.mapSize)
            return "cells go from 0 0 to " + (field.mapSize - 1) + " " + (field.mapSize - 1);
        // The cell's world position is projected to screen pixels so the game's own click handling
        // picks that cell.
        var screen = Camera.main.WorldToScreenPoint(field.cellsArray[x + z * field.mapSize].transform.position);
        Input.mousePosition = new Vector3(screen.x, screen.y, 0);
        // The button is down for exactly one frame and up on the next.
        Input.SetMouseButton(0, true);
        PlayerLoop.Step(Frame);
        Input.SetMouseButton(0, false);
        Frames(0.3f);
        return string.Empty;
    }

    static string Drag(float dx, float dy)
    {
        var camera = Camera.main;
        // The drag starts at the screen centre, or at 400,300 when there is no main camera.
        var position = camera != null ? new Vector3(camera.pixelWidth / 2, camera.pixelHeight / 2, 0) : new Vector3(400, 300, 0);
        Input.mousePosition = position;
        Input.SetMouseButton(0, true);
        PlayerLoop.Step(Frame);
        // The pointer moves in ten equal steps while held; e.g. drag 100 0 moves 10 px per frame
        // and reaches +100 on the tenth step.
        for (int i = 1; i <= 10; i++)
        {
            Input.mousePosition = position + new Vector3(dx * i / 10, dy * i / 10, 0);
            PlayerLoop.Step(Frame);
        }
        Input.SetMouseButton(0, false);
        Frames(0.3f);
        return string.Empty;
    }

    static string Key(string name)
    {
        KeyCode key;
        // TryParse also accepts numeric text such as "9999", so IsDefined rejects values that have
        // no KeyCode name. Matching ignores case.
        if (!Enum.TryParse(name, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
            return "no key " + name;
        Input.SetKey(key, true);
        PlayerLoop.Step(Frame);
        Input.SetKey(key, false);
        Frames(0.3f);
        return string.Empty;
    }

    /// <summary>
    /// Walks up from the transform through its parents and returns the first Cell it finds, or null
    /// when none of them has one.
    /// </summary>
    static Cell CellOf(Transform transform)
    {
        for (; transform != null; transform = transform.parent)
        {
            var cell = transform.GetComponent<Cell>();
            if (cell != null)
                return cell;
        }
        return null;
    }

    static string Show()
    {
        var o = new StringBuilder();
        foreach (var text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            // Labels inside a cell are left out because the map grid shows those cells. Newlines
            // become " | " so each label stays on one line.
            if (text.enabled && CellOf(text.transform) == null)
                o.AppendLine(text.gameObject.name + ": " + (text.text ?? string.Empty).Replace("\n", " | "));
        }
        foreach (var dropdown in UnityEngine.Object.FindObjectsOfType<Dropdown>())
        {
            var options = dropdown.options.Select(option => option.text).ToList();
            // A value outside the option list shows as empty; the full list follows in brackets,
            // joined by slashes.
            string shown = dropdown.value >= 0 && dropdown.value < options.Count ? options[dropdown.value] : string.Empty;
            o.AppendLine(dropdown.gameObject.name + ": " + shown + " (" + string.Join("/", options) + ")");
        }
        foreach (var toggle in UnityEngine.Object.FindObjectsOfType<Toggle>())
            o.AppendLine(toggle.gameObject.name + ": " + (toggle.isOn ? "on" : "off"));
        var buttons = UnityEngine.Object.FindObjectsOfType<Button>();
        // Buttons that are not interactable carry an "(off)" suffix.
        o.AppendLine("buttons: " + string.Join(" ", buttons.Select(b => b.gameObject.name + (b.interactable ? string.Empty : "(off)"))));
        // A time scale of 0 is reported as paused.
        if (Time.timeScale == 0f)
            o.AppendLine("(paused)");
        var field = BattleField.Instance;
        if (field != null && field.cellsArray != null && field.mapSize > 0)
            ShowMap(field, o);
        return o.ToString();
    }

    static void ShowMap(BattleField field, StringBuilder o)
    {
        int size = field.mapSize;
        // The four leading spaces line the column numbers up with the row labels; each column is 5
        // characters wide.
        var header = new StringBuilder("    ");
        for (int x = 0; x < size; x++)
            header.Append(x.ToString().PadRight(5));
        o.AppendLine(header.ToString().TrimEnd());
        var marks = new List<string>();
        // Rows are printed from the highest z down, so larger z is higher on the screen.
        for (int z = size - 1; z >= 0; z--)
        {
            // Odd rows get two extra spaces, half a column, to match their half-cell shift on the
            // map; e.g. z = 3 starts " 3    " and z = 2 starts " 2  ".
            var row = new StringBuilder(z.ToString().PadLeft(2) + (z % 2 == 1 ? "    " : "  "));
            for (int x = 0; x < size; x++)
            {
                var cell = field.cellsArray[x + z * size];
                row.Append(Token(cell).PadRight(5));
                Mark(cell, x, z, marks);
            }
            o.AppendLine(row.ToString().TrimEnd());
        }
        if (marks.Count > 0)
            o.AppendLine(string.Join("; ", marks));
    }

    /// <summary>
    /// Fog hides everything else. Mountain and water show their symbol, and other cells show "."
    /// when empty or the army's Name followed by its unit count; e.g. Name "R" with 5 units on a
    /// castle gives "R5C".
    /// </summary>
    static string Token(Cell cell)
    {
        if (cell.IsFoggy)
            return "?";
        if (cell.TerrainType == TerrainType.MOUNTAIN)
            return "^";
        if (cell.TerrainType == TerrainType.WATER)
            return "~";
        string token = cell.OccupyingArmy == Army.NONE ? "." : cell.OccupyingArmy.Name + cell.Units;
        return token + (cell.IsCastle ? "C" : string.Empty) + (cell.IsFort ? "F" : string.Empty);
    }

    /// <summary>
    /// Foggy cells add no notes. A shown target label is named by the cell's TargetType, or, when
    /// that is NONE, by whether GameLogic allows a fort there; any visible score text is appended,
    /// as in "3,4 attack" followed by that text.
    /// </summary>
    static void Mark(Cell cell, int x, int z, List<string> marks)
    {
        if (cell.IsFoggy)
            return;
        if (cell.selectionObject != null && cell.selectionObject.activeSelf)
            marks.Add(x + "," + z + " selected");
        if (cell.targetTypeLabel != null && cell.targetTypeLabel.gameObject.activeSelf)
        {
            string kind = cell.TargetType != TargetType.NONE ? cell.TargetType.ToString().ToLowerInvariant()
                : GameLogic.CanMakeFort(cell) ? "fort" : "reinforce";
            if (cell.attackScoreText != null && cell.attackScoreText.gameObject.activeSelf)
                kind += " " + cell.attackScoreText.text.text;
            marks.Add(x + "," + z + " " + kind);
        }
    }
}
