/*
 * Integration tests that drive the game with scripted command strings passed to Run, then check
 * scene objects, private fields read through Game.Get, and the save file. Most tests first enter
 * the town through EnterTown, which clicks a place on the map and presses enter. The save test
 * stays on the map instead: it saves, resets the host, starts the game again and loads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Entering the city's Town scene, walking in it, leaving it, and saving the game.
public class TownTests : GameTest
{
    /// <summary>
    /// Looked up again on each call, so an assertion sees the roots as they are after the scene has
    /// changed.
    /// </summary>
    static GameObject[] MapRoots() => SceneManager.GetSceneByName("Map").GetRootGameObjects();

    static void EnterTown()
    {
        ClickPlace("Ardena");
        Run("press enter", "wait 30");
    }

    [Fact]
    public void EnteringAPlaceHidesTheMapAndLeavingShowsItAsItWas()
    {
        // Snapshot of the map roots that were active, so the check after leaving compares the same
        // set and not just any active roots.
        var shown = MapRoots().Where(r => r.activeSelf).ToArray();
        EnterTown();
        Assert.True(Game.Walker.gameObject.activeInHierarchy);
        Assert.All(MapRoots(), root => Assert.False(root.activeSelf));

        Run("press exit", "wait 1");
        // Unity's bool conversion on an object is false once it is destroyed, so this checks that
        // the walker is gone.
        Assert.False(Game.Walker);
        Assert.Equal(shown, MapRoots().Where(r => r.activeSelf));
        Near(Place("Ardena").transform.position, Player.transform.position);
    }

    [Fact]
    public void TheWalkerMovesOnTheGroundJumpsTurnsAndSwapsCameras()
    {
        EnterTown();
        var walker = Game.Walker.transform;
        Near(new Vector3(0, 1, 0), walker.position, 0.01f);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        Run("hold w", "wait 50", "release w", "wait 50");
        Assert.True(walker.position.z > 1);
        Run("hold d", "wait 50", "release d", "wait 50"); // to the camera's right
        Assert.True(walker.position.x > 1);
        Run("hold space", "release space", "wait 5");
        Assert.True(walker.position.y > 1.1f);
        Run("wait 80");
        // The third argument is decimal precision, so y must round to 1.00 once the walker has
        // landed.
        Assert.Equal(1, walker.position.y, 2);

        Run("press camera");
        Assert.True(Game.FirstPersonCam.activeSelf);
        Run("cursor 600 350");
        // Euler y between 1 and 180 means the cursor move turned the walker to the right by at
        // least one degree.
        Assert.InRange(walker.eulerAngles.y, 1, 180);
        Run("press camera");
        Assert.False(Game.FirstPersonCam.activeSelf);

        Run("press exit", "wait 1");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    [Fact]
    public void TheTownKeepsItsTreeUprightItsSignFacingTheCameraAndItsWaterMoving()
    {
        EnterTown();
        // The difference is (2, 5, 2); the tree's up axis must point along that vector,
        // normalized.
        Vector3 up = new Vector3(-8, 0, 12) - new Vector3(-10, -5, 10);
        Near(up.normalized, Game.Tree.transform.rotation * Vector3.up, 0.01f);
        Near(Camera.main.transform.rotation * Vector3.forward, Game.Sign.transform.rotation * Vector3.forward, 0.01f);

        float before = Game.WaterMaterial.GetTextureOffset("_WaveTex").y;
        Run("wait 1");
        // The offset goes down over time, and after 100 more waits it must still lie in [-1, 0],
        // so it wraps instead of growing.
        Assert.True(Game.WaterMaterial.GetTextureOffset("_WaveTex").y < before);
        Run("wait 100");
        Assert.InRange(Game.WaterMaterial.GetTextureOffset("_WaveTex").y, -1, 0);
    }

    [Fact]
    public void GeneratePlacesPooledStructuresOnLandAndHidesTheFormerSet()
    {
        EnterTown();
        Assert.Equal(3, (int)Game.Get(Game.City, "canvasSize")); // the grid is 3 x 3
        Assert.Equal(6, ((List<Vector3>)Game.Get(Game.City, "raycastedVertices")).Count); // all on land, past the corner over nothing
        var structures = (List<GameObject>)Game.Get(Game.City, "structures");
        Run("press generate");
        var first = structures = (List<GameObject>)Game.Get(Game.City, "structures");
        Assert.NotEmpty(first);
        Assert.All(first, s => Assert.True(s.activeInHierarchy && s.transform.position.x < 33.2f && s.transform.position.y < 0.02f));

        Run("press generate");
        var second = (List<GameObject>)Game.Get(Game.City, "structures");
        // Structures from the first set that were not used again must be inactive, not destroyed.
        Assert.All(first.Except(second), s => Assert.False(s.activeSelf));
        Assert.All(second, s => Assert.True(s.activeInHierarchy));
    }

    [Fact]
    public void SaveWritesThePlayerAndCameraAndLoadPutsThemBackInANewRun()
    {
        Click(new Vector3(-5, 0, 3));
        Run("wait 100", "cursor 500 20", "wait 10", "cursor 500 350", "press save");
        Assert.True(File.Exists(Game.SaveFolder + "savedFile.json"));
        float zoom = Camera.main.fieldOfView;

        // Reset and restart, so the values checked after load can only come from the saved file.
        Host.Reset();
        Game.Start();
        Run("press load");
        Near(new Vector3(-5, 0, 3), Player.transform.position);
        Assert.True(Player.onLand);
        Assert.Equal(zoom, Camera.main.fieldOfView);
        Near(new Vector3(-5, 0, 3), Camera.main.GetComponent<MapCameraController>().panTarget.transform.position);
    }
}
