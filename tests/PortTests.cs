/*
 * Plays port ship lists, ship selection, sailing out, landing, embarking and disembarking at sea,
 * other owners' ships and item trading in the Map scene. Each test compares rows, panel texts,
 * button states and positions with the layout that Game builds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Ports, ships and trade, played through the example's Map scene.
public class PortTests : GameTest
{
    /// <summary>
    /// Rows are numbered from 1 here, as they are in the "row" command.
    /// </summary>
    static bool Selected(int row) => Commands.Selected(Commands.Rows()[row - 1]);

    [Fact]
    public void APortListsItsShipsAndEveryFerryApart()
    {
        ClickPlace("Eastport");
        Run("press ships");
        // Gull and Marlin are the port's own and foreign ships; the two ferry-class ships show
        // only in the ferry list.
        Assert.Equal(new[] { "Gull", "Marlin" }, Rows());
        Run("press ferries");
        Assert.Equal(new[] { "Dolphin", "Pelican" }, Rows());
    }

    [Fact]
    public void SelectingAShipShowsItsInfoAndOnlyAnOwnShipCanSail()
    {
        ClickPlace("Eastport");
        Run("press ships", "row 1");
        Assert.Equal(new[] { "Gull", "merchant", "monke" }, Texts("shipInfoScreen"));
        Assert.True(Interactable("sail"));
        Assert.Contains("ships_inventory", Visible());

        // Marlin belongs to another owner, so sail is disabled and the inventory button is hidden;
        // selecting it also deselects Gull.
        Run("row 2");
        Assert.Equal(new[] { "Marlin", "independent", "murada" }, Texts("shipInfoScreen"));
        Assert.False(Interactable("sail"));
        Assert.DoesNotContain("ships_inventory", Visible());
        Assert.False(Selected(1));
        Assert.True(Selected(2));

        // Pressing a selected row again deselects it, and sail stays disabled.
        Run("row 2");
        Assert.False(Selected(2));
        Assert.False(Interactable("sail"));
    }

    [Fact]
    public void SailingOutPutsThePlayerOnBoardAtTheSeaSpawn()
    {
        var port = Place("Eastport").GetComponent<Port>();
        ClickPlace("Eastport");
        Run("press ships", "row 1", "press sail");
        var gull = Player.vessel;

        Assert.Equal("Gull", gull.name);
        // Sailing takes Gull out of the port's ship inventory and makes it active, with the player
        // at sea on Eastport's sea spawn.
        Assert.DoesNotContain(gull, port.shipsInventory.shipContents);
        Assert.True(gull.gameObject.activeSelf);
        Assert.False(Player.onLand);
        Near(new Vector3(1.5f, 0, -8), Player.transform.position);
        // The place screen has closed, so only the canvas-level buttons remain.
        Assert.Equal(new[] { "ship_leave", "map_ship", "save", "load" }, Visible());

        Click(new Vector3(8, 0, -2));
        Run("wait 100");
        Near(new Vector3(8, 0, -2), Player.transform.position);
        // The ship moves with the player.
        Near(Player.transform.position, gull.transform.position);
    }

    [Fact]
    public void LandingPutsTheShipInThePortAndThePlayerAtTheLandSpawn()
    {
        Embark();
        var swallow = Player.vessel;
        ClickPlace("Eastport", 300);
        Run("press land");

        // Landing stores Swallow in Eastport's ship inventory, deactivates it and puts the player
        // at the land spawn (-1.5, 0, -8).
        Assert.Contains(swallow, Place("Eastport").GetComponent<Port>().shipsInventory.shipContents);
        Assert.False(swallow.gameObject.activeSelf);
        Assert.True(Player.onLand);
        Near(new Vector3(-1.5f, 0, -8), Player.transform.position);
        Assert.Equal(new[] { "enter", "ships", "ferries", "leave", "ship_leave", "save", "load" }, Visible());
    }

    [Fact]
    public void EmbarkAndDisembarkOnTheMap()
    {
        ClickPlace("Swallow");
        Assert.Equal("Your Ship", Texts("vesselScreen")[0]);
        Assert.True(Interactable("embark"));
        Run("press embark");
        var swallow = Player.vessel;
        Assert.Equal("Swallow", swallow.name);
        Assert.False(Player.onLand);
        // The ship's collider is off while the player is aboard and is back on after disembarking.
        Assert.False(swallow.GetComponent<BoxCollider>().enabled);

        Click(new Vector3(8, 0, 8)); // open sea: no land beside the ship
        Run("wait 100", "press map_ship");
        // In open sea, disembark is disabled.
        Assert.False(Interactable("disembark"));
        Run("press ship_leave");

        Click(new Vector3(1.2f, 0, 4));
        Run("wait 100");
        Click(new Vector3(1.2f, 0, 12)); // northwards along the coast: the spawn point on the left is on land
        Run("wait 100", "press map_ship");
        Assert.True(Interactable("disembark"));
        Run("press disembark");
        Assert.True(Player.onLand);
        Assert.Null(Player.vessel);
        // The ship's spawn point is 1.6 to its left: 1.2 - 1.6 = -0.4.
        Near(new Vector3(-0.4f, 0, 12), Player.transform.position);
        Assert.True(swallow.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void ReachingAShipOfAnotherOwnerShowsItsNameOnly()
    {
        Embark();
        ClickPlace("Kraken");
        Assert.Equal("Kraken", Texts("vesselScreen")[0]);
        // For another owner's ship, the vessel screen shows only the name, and neither embark nor
        // disembark is visible.
        Assert.DoesNotContain("embark", Visible());
        Assert.DoesNotContain("disembark", Visible());
    }

    [Fact]
    public void TradeMovesOneItemAtATimeWithTheChosenPartner()
    {
        var dropdown = Game.TradeDropdown;
        ClickPlace("Swallow");
        Assert.Equal(new[] { "Ground", "Ship" }, dropdown.options.Select(o => o.text));
        Run("press vessel_inventory");
        // The player's rows come first, with the two identical Rum items stacked as "Rum x2",
        // followed by the partner's Spice.
        Assert.Equal(new[] { "Rum x2", "Sword x1", "Chart x1", "Spice x1" }, Rows());

        // Each press moves one Rum, leaving "Rum x1" on each side.
        Run("row 1");
        Assert.Equal(new[] { "Rum x1", "Sword x1", "Chart x1", "Spice x1", "Rum x1" }, Rows());

        // Option 0 is Ground. The Sword, the second player row, moves to it, and the Ship's items
        // are no longer listed.
        Run("pick 0", "row 2");
        Assert.Equal(new[] { "Rum x1", "Chart x1", "Sword x1" }, Rows());
        Run("press close");
        // After closing, the ground inventory on the inventory manager's object is empty.
        Assert.Empty(Game.InventoryManager.GetComponent<Inventory>().contents);

        Run("press ship_leave");
        Assert.Equal(new[] { "Ground" }, dropdown.options.Select(o => o.text));
        // Leaving the ship removes the Ship option and makes the ground inventory the trade
        // partner again.
        Assert.Same(Game.InventoryManager.GetComponent<Inventory>(), Game.Get(Game.InventoryManager, "opposingInventory"));
    }
}
