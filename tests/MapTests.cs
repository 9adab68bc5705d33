/*
 * Plays the Map scene's walking, place screens, ctrl-click routing to a port, and camera controls,
 * checking positions, visible buttons and field-of-view values.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The map jobs, played through the example's Map scene as a player would.
public class MapTests : GameTest
{
    [Fact]
    public void ClickOnTheGroundWalksThereOrToTheNearestReachablePoint()
    {
        // (-5, 0, 3) lies inside the land box, so the player should reach that exact point.
        Click(new Vector3(-5, 0, 3));
        Run("wait 100");
        Near(new Vector3(-5, 0, 3), Player.transform.position);

        Click(new Vector3(6, 0, 3)); // the sea: the land ends at x = 0
        Run("wait 100");
        Near(new Vector3(0, 0, 3), Player.transform.position);
    }

    [Fact]
    public void ArrivingAtACityOrAPortOnLandOpensItsScreen()
    {
        ClickPlace("Ardena");
        Assert.Equal("Welcome to Ardena", Texts("placeScreen")[0]);
        Assert.Equal(new[] { "enter", "leave", "ship_leave", "save", "load" }, Visible());

        Run("press leave");
        ClickPlace("Eastport");
        Assert.Equal("Welcome to Eastport", Texts("placeScreen")[0]);
        Assert.Equal(new[] { "enter", "ships", "ferries", "leave", "ship_leave", "save", "load" }, Visible());
    }

    [Fact]
    public void CtrlClickInlandAtSeaSailsToTheNearestPort()
    {
        Embark();
        Run("hold ctrl");
        // Eastport at (0, -8) is about 6.3 from (-6, -6), and Northport at (-10, 20) is about 26.3
        // away, so the expected stop is Eastport's sea spawn at (1.5, 0, -8).
        Click(new Vector3(-6, 0, -6));
        Run("release ctrl", "wait 300");

        Assert.Contains("Eastport", Output);
        Near(new Vector3(1.5f, 0, -8), Player.transform.position);
        Assert.Equal(Place("Eastport"), Player.selectedDestination);
        Assert.Equal(new[] { "land", "leave", "ship_leave", "map_ship", "save", "load" }, Visible());

        Place("Eastport").transform.position = new Vector3(-8, 0, -8); // no port that the sea reaches
        Place("Northport").transform.position = new Vector3(-8, 0, 8);
        Run("hold ctrl");
        Click(new Vector3(-6, 0, -6));
        Run("release ctrl", "wait 20");
        // With both ports moved inland, the test expects the path finder's list to hold three
        // points and the player to stay at the sea spawn.
        Assert.Equal(3, ((List<Vector3>)Game.Get(PathFinder.Instance, "positions")).Count);
        Near(new Vector3(1.5f, 0, -8), Player.transform.position);
    }

    [Fact]
    public void CameraZoomsAndTurnsAtTheEdgesPansWithKeysAndComesBackOnAClick()
    {
        var camera = Camera.main;
        var rig = camera.GetComponent<MapCameraController>();
        var pan = rig.panTarget.transform;
        Run("wait 20"); // the cursor is off the screen
        Assert.Equal(60, camera.fieldOfView);

        // With the cursor 20 pixels from the top edge, the field of view widens to 80; near the
        // bottom edge it shrinks again.
        Run("cursor 500 20", "wait 30");
        Assert.Equal(80, camera.fieldOfView);
        Assert.Equal(87.5f, ((Camera)Game.Get(rig, "RenderCam")).fieldOfView);
        Run("cursor 500 690", "wait 5");
        Assert.True(camera.fieldOfView < 80);

        // Near the left edge the pan target turns; any yaw of at least one degree in either
        // direction passes.
        Run("cursor 20 350", "wait 10");
        Assert.InRange(pan.eulerAngles.y, 1, 359);

        // Panning with keys puts the rig into free-camera mode, and a click on the player ends
        // that mode and brings the pan target back to within 0.05.
        Run("cursor 500 350", "hold w", "hold right", "wait 20", "release w", "release right");
        Assert.True(rig.freeCamMode);
        Assert.True(Vector3.Distance(pan.position, Player.transform.position) > 3);

        Click(Player.transform.position);
        Run("wait 60");
        Assert.False(rig.freeCamMode);
        Near(Player.transform.position, pan.position, 0.05f);
    }

    [Fact]
    public void ScrollZooms()
    {
        var camera = Camera.main;
        Run("cursor 500 350", "scroll -120");
        // One scroll step of -120 adds 2.4 (60 → 62.4); +240 takes off two steps, 4.8, giving
        // 57.6.
        Assert.Equal(62.4f, camera.fieldOfView, 3);
        Run("scroll 240");
        Assert.Equal(57.6f, camera.fieldOfView, 3);
    }
}
