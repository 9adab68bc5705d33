/*
 * Drives the game from standard input. Main starts the game once, then passes each line to
 * Commands.Run until input ends. Run turns a command into simulated input on Host (cursor, mouse
 * button, keys, scroll) or into a direct call on a registered button, an inventory row or the
 * trade dropdown, and then runs one frame. The look, wait, click and unknown commands return
 * before that frame. The town walker's movement and looking are also passed straight to its Move,
 * Jump and Look handlers through built input contexts. Look prints the scene state and numbers
 * rows and dropdown options the way row and pick expect them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Plays the game from typed commands, one a line; a frame runs after each (see README).
public static class Program
{
    /// <summary>
    /// Game.Start must run before the first command; the loop stops when ReadLine returns null at
    /// the end of input.
    /// </summary>
    public static void Main()
    {
        Game.Start();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            Commands.Run(line);
        }
    }
}

public static class Commands
{
    public static void Run(string line)
    {
        // Runs of spaces are dropped, so "click  10   20" still gives three words; a blank line
        // does nothing and runs no frame.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        // Parses with the invariant culture, so "0.5" reads the same in every locale; a missing
        // word throws IndexOutOfRangeException and bad text throws FormatException, and the catch
        // below reports both.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        bool looked = false;
        try
        {
            switch (words[0])
            {
                case "look": Look(); return;
                // Runs exactly the given number of frames, with no extra one; the cast truncates,
                // so "wait 2.9" runs 2 frames and a negative count runs none.
                case "wait": Host.RunFrames((int)Number(1)); return;
                case "click":
                    // The button is down for exactly one frame, in which wasPressedThisFrame is
                    // set; the release is seen only in the frames of the next command.
                    Host.MoveCursor(Number(1), Number(2));
                    Host.PressLeftButton();
                    Host.RunFrames(1);
                    Host.ReleaseLeftButton();
                    return;
                case "cursor":
                    // The old position is read before the move so the look delta is new minus old:
                    // from (500, 350), "cursor 520 340" sends (20, -10).
                    Vector2 from = Mouse.current.position.ReadValue();
                    Host.MoveCursor(Number(1), Number(2));
                    looked = Walking();
                    if (looked) Game.Walker.Look(Host.InputContext(new Vector2(Number(1) - from.x, Number(2) - from.y)));
                    break;
                case "hold": Host.HoldKey(words[1]); Walk(words[1], true); break;
                case "release": Host.ReleaseKey(words[1]); Walk(words[1], false); break;
                case "scroll": Host.Scroll(Number(1)); break;
                case "press": Press(words[1]); break;
                case "row": ClickRow((int)Number(1)); break;
                case "pick": Pick((int)Number(1)); break;
                default: Console.WriteLine($"unknown command '{words[0]}'; see README.md"); return;
            }
        }
        catch (Exception e) when (e is FormatException or IndexOutOfRangeException or KeyNotFoundException or ArgumentOutOfRangeException)
        {
            Console.WriteLine($"cannot do '{line}'; see README.md");
            return;
        }
        Host.RunFrames(1);
        if (looked) Game.Walker.Look(Host.InputContext(Vector2.zero)); // a mouse movement lasts one frame
    }

    static bool Walking() => Game.Walker && Game.Walker.gameObject.activeInHierarchy;

    // the town player's input actions: w a s d move, space jumps
    static void Walk(string key, bool pressed)
    {
        if (!Walking()) return;
        var keys = Keyboard.current;
        // Jump fires only when space is pressed; every hold or release, space included, then
        // re-sends the movement read from the current key state.
        if (key == "space" && pressed) Game.Walker.Jump(Host.InputContext(1f));
        // Gives 1, -1 or 0 per axis; holding both keys of an axis cancels to 0, and w with d gives
        // (1, 1), not a unit vector.
        float Axis(ButtonControl plus, ButtonControl minus) => (plus.isPressed ? 1 : 0) - (minus.isPressed ? 1 : 0);
        Game.Walker.Move(Host.InputContext(new Vector2(Axis(keys.dKey, keys.aKey), Axis(keys.wKey, keys.sKey))));
    }

    static void Press(string name)
    {
        // An unregistered, destroyed or inactive button is reported before a non-interactable one;
        // otherwise the registered action runs directly rather than through a click.
        if (!Game.Buttons.TryGetValue(name, out var entry) || !entry.button || !entry.button.gameObject.activeInHierarchy)
            Console.WriteLine($"no button '{name}' on the screen");
        else if (!entry.button.interactable) Console.WriteLine($"'{name}' is not interactable");
        else entry.action();
    }

    // the shown list rows, in the order of their lists
    public static List<InventoryItem> Rows() => UnityEngine.Object.FindObjectsOfType<InventoryItem>().ToList();

    // a selected row shows another colour than its default
    public static bool Selected(InventoryItem row) => !((Image)Game.Get(row, "buttonImage")).color.Equals(Game.Get(row, "defaultColour"));

    static void ClickRow(int number)
    {
        // Rows are numbered from 1, as look prints them from the same Rows call; 0 or a number
        // past the end throws ArgumentOutOfRangeException, which Run reports.
        var row = Rows()[number - 1];
        if (row.transform.parent == Game.ShipsList) row.ShipAction();
        else if (row.transform.parent == Game.FerriesList) row.FerryShipAction();
        else row.TransferItem();
    }

    static void Pick(int option)
    {
        if (!Game.TradeDropdown || !Game.TradeDropdown.gameObject.activeInHierarchy) { Console.WriteLine("no trade dropdown on the screen"); return; }
        // SetTradePartner gets the value read back from the dropdown, so the partner set is
        // whatever the dropdown kept of the requested option.
        Game.TradeDropdown.value = option;
        Game.InventoryManager.SetTradePartner(Game.TradeDropdown.value);
    }

    public static void Look()
    {
        static string Name(UnityEngine.Object o) => o ? o.name : "none";
        var camera = Camera.main;
        var player = UnityEngine.Object.FindObjectOfType<MapPlayer>();
        if (player)
        {
            var destination = player.selectedDestination;
            Console.WriteLine($"player at {player.transform.position} {(player.onLand ? "on land" : "at sea")}, vessel {Name(player.vessel)}, destination {(destination ? destination.GetName() : "none")}");
            var rig = camera.GetComponent<MapCameraController>();
            Console.WriteLine($"camera fov {camera.fieldOfView:F1}, pan target {rig.panTarget.transform.position} turned {rig.panTarget.transform.eulerAngles.y:F0}, free cam {(rig.freeCamMode ? "on" : "off")}");
            foreach (var place in UnityEngine.Object.FindObjectsOfType<Destination>())
            {
                // Screen positions use the same pixel coordinates that click and cursor take, so a
                // printed destination can be clicked with those numbers.
                Vector3 p = camera.WorldToScreenPoint(place.transform.position);
                Console.WriteLine($"{place.getDestinationType()} {place.GetName()} at screen ({p.x:F0}, {p.y:F0})");
            }
        }
        if (Walking())
        {
            var walker = Game.Walker.transform;
            Console.WriteLine($"walker at {walker.position} turned {walker.eulerAngles.y:F0}, {(Game.FirstPersonCam.activeSelf ? "first" : "third")}-person camera");
            Console.WriteLine($"tree up {Game.Tree.transform.rotation * Vector3.up}, sign facing {Game.Sign.transform.rotation * Vector3.forward}, water offset {Game.WaterMaterial.GetTextureOffset("_WaveTex").y:F2}");
            var structures = (List<GameObject>)Game.Get(Game.City, "structures");
            Console.WriteLine($"city: {structures.Count(s => s.activeInHierarchy)} structures shown");
        }
        foreach (var (panel, texts) in Game.Panels.Where(p => p.Key && p.Key.activeInHierarchy))
            Console.WriteLine($"panel {panel.name}: {string.Join(" | ", texts.Select(t => t.text).Where(t => t != ""))}");
        var buttons = Game.Buttons.Where(b => b.Value.button && b.Value.button.gameObject.activeInHierarchy).Select(b =>
        {
            var label = b.Value.button.GetComponentInChildren<TMP_Text>();
            return b.Key + (label ? $" \"{label.text}\"" : "") + (b.Value.button.interactable ? "" : " (not interactable)");
        });
        Console.WriteLine("buttons: " + string.Join(", ", buttons));
        var rows = Rows();
        for (int i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            string item = row.referencedItem ? $" x{row.quantity} value {row.valueText.text}" : "";
            Console.WriteLine($"row {i + 1} in {row.transform.parent.name}: {row.itemText.text}{item}{(Selected(row) ? " (selected)" : "")}");
        }
        var dropdown = Game.TradeDropdown;
        if (dropdown && dropdown.gameObject.activeInHierarchy)
            Console.WriteLine($"trade with: {string.Join(", ", dropdown.options.Select((o, i) => $"{i} {o.text}"))}; picked {dropdown.value}");
        Vector2 cursor = Mouse.current.position.ReadValue();
        Console.WriteLine($"cursor at ({cursor.x:F0}, {cursor.y:F0}){(UnityEngine.Cursor.lockState == CursorLockMode.Locked ? ", locked" : "")}");
    }
}
