/*
 * Shared base for the xUnit tests. Each test instance captures console output, resets the host
 * engine, points saves at a new temporary folder and, unless told otherwise, builds the Map scene.
 * Tests then drive the scene through text commands and read results from Game's button and panel
 * tables.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // the engine is static

// Each test starts from an empty engine and, unless told not to, the Map scene as the example loads it.
public abstract class GameTest : IDisposable
{
    readonly StringWriter output = new();
    readonly TextWriter console = Console.Out;

    /// <summary>
    /// The console is redirected before Reset and Start, so messages logged while the scene is
    /// built land in Output. SaveFolder is set before Start because BuildMap reads it.
    /// </summary>
    protected GameTest(bool start = true)
    {
        Console.SetOut(output);
        Host.Reset();
        Game.SaveFolder = Directory.CreateTempSubdirectory("game-test").FullName + "/";
        if (start) Game.Start();
    }

    public void Dispose() => Console.SetOut(console);

    protected string Output => output.ToString();
    protected static MapPlayer Player => UnityEngine.Object.FindObjectOfType<MapPlayer>();
    protected static void Run(params string[] commands) { foreach (var c in commands) Commands.Run(c); }

    // a click where the screen shows this world point; the cursor then goes back to the middle
    protected static void Click(Vector3 world)
    {
        // Formatted with the invariant culture, so the coordinates use '.' as the decimal
        // separator whatever the machine's culture.
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        Commands.Run(FormattableString.Invariant($"click {p.x} {p.y}"));
        Host.MoveCursor(500, 350);
    }

    protected static Destination Place(string name) => UnityEngine.Object.FindObjectsOfType<Destination>().First(d => d.GetName() == name);
    protected static void ClickPlace(string name, int frames = 250)
    {
        // Half a unit up is the centre of the box collider that Game.Place gives every
        // destination.
        Click(Place(name).transform.position + Vector3.up * 0.5f);
        Host.RunFrames(frames);
    }

    /// <summary>
    /// Follows the order of Game.Buttons and keeps only buttons that still exist and are active in
    /// the hierarchy, so a button inside an inactive panel counts as hidden.
    /// </summary>
    protected static string[] Visible() => Game.Buttons.Where(b => b.Value.button && b.Value.button.gameObject.activeInHierarchy).Select(b => b.Key).ToArray();
    protected static bool Interactable(string button) => Game.Buttons[button].button.interactable;
    /// <summary>
    /// Only rows with a referenced item get " x" and a quantity, so ship rows read as bare names.
    /// </summary>
    protected static string[] Rows() => Commands.Rows().Select(r => r.itemText.text + (r.referencedItem ? " x" + r.quantity : "")).ToArray();
    protected static string[] Texts(string panel) => Game.Panels.First(p => p.Key.name == panel).Value.Select(t => t.text).ToArray();

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.15f) =>
        Assert.True(Vector3.Distance(expected, actual) < tolerance, $"expected {expected}, got {actual}");

    protected static void Embark()
    {
        ClickPlace("Swallow");
        Run("press embark");
    }
}
