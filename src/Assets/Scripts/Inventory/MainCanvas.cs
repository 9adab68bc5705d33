/*
 * Runs the map UI: destination and port screens, ship lists, ship info and the vessel screen.
 * Serialized tag/content arrays become lookup dictionaries in Start, and all later UI access goes
 * through string keys. A missing key throws KeyNotFoundException. Ship rows are spawned from pools
 * and subscribed to the static shipItemAction. selectShip raises that event so all rows update
 * their highlight, then records the selection on player.shipOfInterest. The isOn flag is cleared
 * whenever a screen is left.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

/// <summary>
/// A pair editable in the Inspector. The tag becomes the dictionary key, and content supplies
/// either a component or the GameObject itself.
/// </summary>
[Serializable]
public class DictionaryItem {
    public string tag;
    public GameObject content;
}

public class MainCanvas : MonoBehaviour
{
    #region Variables
    [SerializeField] private MapPlayer player;
    /// <summary>
    /// Static, so it is shared by every canvas. Each spawned ship row adds its HandleState to it,
    /// and selectShip invokes it with the clicked row, or null to clear.
    /// </summary>
    public static Action<InventoryItem> shipItemAction;

    //Needed to disable items when inventory closes
    [HideInInspector] public List<InventoryItem> activeItemList;
    [HideInInspector] public List<InventoryItem> activeShipItemList;

    private bool mouseOverItem;
    private bool onState;

    [SerializeField] private DictionaryItem[] buttonArray;
    [SerializeField] private DictionaryItem[] shipInfoTextArray;
    [SerializeField] private DictionaryItem[] largeTextArray;
    [SerializeField] private DictionaryItem[] panelArray;

    private Dictionary<string, Button> buttons;
    private Dictionary<string, TMP_Text>shipInfoTexts;
    private Dictionary <string, TMP_Text> largeTexts;
    private Dictionary <string, GameObject> panels;
    #endregion

    #region Dictionary Generator
    private void HandleDictionaries() {
        buttons = makeDict<Button>(buttons, buttonArray);
        shipInfoTexts = makeDict<TMP_Text>(shipInfoTexts, shipInfoTextArray);
        largeTexts = makeDict<TMP_Text>(largeTexts, largeTextArray);
        panels = goMakeDict(panels, panelArray);
    }

    /// <summary>
    /// Stores the TValue component found on each content object. A content without that component
    /// is stored as null, and a repeated tag makes Dictionary.Add throw ArgumentException. The
    /// passed dictionary is replaced, not filled.
    /// </summary>
    Dictionary<string, TValue> makeDict<TValue>(Dictionary<string, TValue> dictionary, DictionaryItem[] array) {
        dictionary = new Dictionary<string, TValue>();
        for(int i = 0; i < array.Length; i++) {
            DictionaryItem item = array[i];
            var content = item.content.GetComponent<TValue>();
            dictionary.Add(item.tag, content);
        }
        return dictionary;
    }

    Dictionary<string, GameObject> goMakeDict(Dictionary<string, GameObject> dictionary, DictionaryItem[] array) {
        dictionary = new Dictionary<string, GameObject>();
        for(int i = 0; i < array.Length; i++) {
            DictionaryItem item = array[i];
            dictionary.Add(item.tag, item.content);
        }
        return dictionary;
    }
    #endregion

    #region Monobehaviour Callbacks
    void Start()
    {
        activeItemList = new List<InventoryItem>();
        activeShipItemList = new List<InventoryItem>();
        HandleDictionaries();
    }
    #endregion

    #region Public Accessors
    public bool mouseOver {
        get {return mouseOverItem;}
        set {mouseOverItem = value;}
    }

    public bool isOn {
        get {return onState;}
        set {onState = value;}
    }
    #endregion

    #region Destination Panel UI
    /// <summary>
    /// Opens the place screen with a welcome line. Ports get the port button layout. Any other
    /// destination shows only the enter button.
    /// </summary>
    public void showScreen(destinationTypes destinationType) {
        panels["placeScreen"].SetActive(true);
        largeTexts["place"].text = "Welcome to " + player.selectedDestination.GetName();
        if(destinationType == destinationTypes.port) {
            showPortScreen();
            return;
        }
        hideAllSecondaryButtons();
    }

    public void leave() {
        player.selectedDestination = null;
        panels["placeScreen"].SetActive(false);
        isOn = false;
    }

    /// <summary>
    /// Resets the secondary buttons to a layout where only enter is shown. showPortScreen then
    /// overrides the four flags.
    /// </summary>
    void hideAllSecondaryButtons() {
        buttons["enter"].gameObject.SetActive(true);
        buttons["land"].gameObject.SetActive(false);
        buttons["ships"].gameObject.SetActive(false);
        buttons["ferries"].gameObject.SetActive(false);
    }

    public void redirectEnterPlace() {
        isOn = false;
        FindObjectOfType<SceneMediator>().enterPlace();
    }
    #endregion

    #region Dropdown Helpers
    /// <summary>
    /// New options go at the end, so an option's index equals the option count before the call.
    /// </summary>
    public void AddOptionToDropdown(TMP_Dropdown dropdown, string optionText) {
        List<TMP_Dropdown.OptionData> options = new List<TMP_Dropdown.OptionData>();
        TMP_Dropdown.OptionData data = new TMP_Dropdown.OptionData();
        data.text = optionText;
        options.Add(data);
        dropdown.AddOptions(options);
    }

    /// <summary>
    /// Only the first option with matching text is removed. RefreshShownValue updates the caption.
    /// Nothing happens if no option matches.
    /// </summary>
    public void RemoveOptionFromDropdown(TMP_Dropdown dropdown, string optionText) {
        for(int i = 0; i < dropdown.options.Count; i++) {
            if(dropdown.options[i].text == optionText) {
                dropdown.options.Remove(dropdown.options[i]);
                dropdown.RefreshShownValue();
                return;
            }
        }
    }
    #endregion

    #region Inventory UI
    /// <summary>
    /// Deactivates every listed row that is still active and then empties the list, so the next
    /// rebuild starts fresh.
    /// </summary>
    public void disableActiveItems(List<InventoryItem> items) {
        for(int i = 0; i < items.Count; i++) {
            InventoryItem item = items[i];
            if(item.gameObject.activeSelf) {
                item.gameObject.SetActive(false);
            }
        }
        items.Clear();
    }
    #endregion

    #region ShipGrid UI
    //Shows the port screen based on if player is on land or not
    void showPortScreen() {
        // On land, ships, ferries and enter are shown and land is hidden. At sea, only land is
        // shown.
        hideAllSecondaryButtons();
        bool onLand = player.onLand;
        buttons["ships"].gameObject.SetActive(onLand);
        buttons["ferries"].gameObject.SetActive(onLand);
        buttons["enter"].gameObject.SetActive(onLand);
        buttons["land"].gameObject.SetActive(!onLand);
    }

    //Called when a ship is clicked from grid
    public void selectShip(Ship ship, InventoryItem origin) {
        // The event is raised first so row highlights change even when ship is null.
        // shipOfInterest is cleared before deciding, so a null ship leaves nothing selected and
        // sail disabled.
        shipItemAction?.Invoke(origin);
        player.shipOfInterest = null;

        panels["shipInfoScreen"].SetActive(false);
        if(ship == null) {
            buttons["sail"].interactable = false;
            return;
        }
        showShipInfo(ship);

        // Sail and the ship inventory button are available only for a ship whose owner matches the
        // player's identity.
        bool ownedShip = ship.ownedBy(player.GetIdentity());

        buttons["sail"].interactable = ownedShip;

        buttons["ships_inventory"].gameObject.SetActive(ownedShip);

        player.shipOfInterest = ship;

    }

    void showShipInfo(Ship ship) {
        panels["shipInfoScreen"].SetActive(true);
        shipInfoTexts["name"].text = ship.name;
        shipInfoTexts["class"].text = ship.shipClass.ToString();
        shipInfoTexts["owner"].text = ship.getOwner().ToString();
    }

    /// <summary>
    /// Disables the previous rows, then spawns one row per non-null ship from the named pool. Each
    /// row is subscribed to shipItemAction, given this canvas and linked to its ship object. Rows
    /// unsubscribe in their own OnDisable when flagged as a toggle group.
    /// </summary>
    void showVesselScreen(List<Ship> shipInventory, string shipItemName) {
        disableActiveItems(activeShipItemList);
        for(int i = 0; i < shipInventory.Count; i++) {
            Ship ship = shipInventory[i];
            if(ship == null) {continue;}
            InventoryItem item = PoolManager.Instance.SpawnFromPool(shipItemName, Vector3.zero, new Quaternion()).GetComponent<InventoryItem>();
            MainCanvas.shipItemAction += item.HandleState;
            activeShipItemList.Add(item);
            item.SetMainCanvas(this);
            item.referencedWorldItem = ship.gameObject;
            item.itemText.text = ship.name;
            item.SetIcon(ship.item.icon);
        }
    }

    public void showShipsScreen() {
        buttons["sail"].interactable = false;
        buttons["ships_inventory"].gameObject.SetActive(false);
        // Sail and ship inventory are disabled until a ship row is selected.
        showVesselScreen(player.selectedDestination.GetComponent<Port>().shipsInventory.shipContents, "ShipItem");
    }

    public void showFerriesScreen() {
        showVesselScreen(player.selectedDestination.GetComponent<Port>().ferryInventory.shipContents, "FerryShipItem");
    }
    #endregion

    #region Vessel UI
    public void embarkShip() {
        player.shipOfInterest.embark(player);
        buttons["map_ship"].gameObject.SetActive(true);
        isOn = false;
    }

    public void disembarkShip() {
        player.vessel.disembark(player);
        buttons["map_ship"].gameObject.SetActive(false);
        isOn = false;
    }

    public void showVesselScreen() {
        bool onLand = player.onLand;

        buttons["disembark"].gameObject.SetActive(!onLand);
        buttons["embark"].gameObject.SetActive(onLand);
        buttons["vessel_inventory"].gameObject.SetActive(true);

        if(!onLand) {
            // At sea, the vessel the player is aboard is checked. On land, the ship of interest is
            // checked. The button is enabled only when that ship is stationary and
            // readyToDisembark.
            if(!player.vessel.stationary || !player.vessel.readyToDisembark) {
                buttons["disembark"].interactable = false;
            }
            else {
                buttons["disembark"].interactable = true;
            }
            buttons["ship_leave"].GetComponentInChildren<TMP_Text>().text = "Back";
        }
        else {
            if(!player.shipOfInterest.stationary || !player.shipOfInterest.readyToDisembark) {
                buttons["embark"].interactable = false;
            }
            else {
                buttons["embark"].interactable = true;
            }
            buttons["ship_leave"].GetComponentInChildren<TMP_Text>().text = "Leave";
        }

        largeTexts["ship"].text = "Your Ship";
        panels["vesselScreen"].SetActive(true);
    }




    //Show enemy ship info
    public void showUnownedVesselScreen() {
        buttons["embark"].gameObject.SetActive(false);
        buttons["disembark"].gameObject.SetActive(false);
        buttons["vessel_inventory"].gameObject.SetActive(false);

        buttons["ship_leave"].GetComponentInChildren<TMP_Text>().text = "Leave";

        largeTexts["ship"].text = player.selectedDestination.GetName();
        panels["vesselScreen"].SetActive(true);
    }

    public void hideVesselScreen() {
        // The selection is cleared when on land or when the ship of interest belongs to someone
        // else. Aboard the player's own ship at sea, the destination and ship of interest are
        // kept.
        if(player.onLand || (player.shipOfInterest && player.GetIdentity() != player.shipOfInterest.getOwner())) {
            player.shipOfInterest = null;
            player.selectedDestination = null;
        }
        isOn = false;
    }

    public void portAction() {
        ShipActionHandler.Instance.PortAction(player);
        // After the port action, not being on land means the player has sailed off. The ship info
        // and place screens close and the map ship button appears. Otherwise the port layout is
        // shown again for the land state.
        if(!player.onLand) {
            panels["shipInfoScreen"].SetActive(false);
            buttons["map_ship"].gameObject.SetActive(true);
            isOn = false;
            leave();
            return;
        }
        buttons["map_ship"].gameObject.SetActive(false);
        showPortScreen();
    }
    #endregion
}
