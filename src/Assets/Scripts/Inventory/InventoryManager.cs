/*
 * Runs the trade screen between the player's inventory and a chosen partner inventory.
 * showInventory disables the old rows and rebuilds two columns from pooled rows. TransferItem
 * moves one Item and then rebuilds. Index 0 of availableTradePartners is an empty placeholder
 * Inventory created in Start. The player's ship inventory is added when shipSetEvent brings a ship
 * and removed when it brings null. Dropdown option order follows list order, so
 * SetTradePartner(num) takes the dropdown index straight into the list.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
public class InventoryManager : MonoBehaviour
{
    #region Variables
    [SerializeField] private MainCanvas mainCanvas;
    [SerializeField] private MapPlayer player;
    [SerializeField] private TMP_Dropdown tradeDropdown;
    [SerializeField] private List<Inventory> availableTradePartners;

    private Inventory opposingInventory;
    private Dictionary<Item, InventoryItem> stackableItemPair;

    [SerializeField] private int addedShipIndex;
    #endregion

    #region PrimaryMethods
    public void showInventory() {
        OnInventoryOpen();
        mainCanvas.disableActiveItems(mainCanvas.activeItemList);
        displayInventory(player.GetInventory(), true);
        displayInventory(opposingInventory, false);
    }

    /// <summary>
    /// Stacking uses a fresh map on each call, so it only merges within one inventory. For example,
    /// contents [A, A, B] with A stackable give an A row with quantity 2 and a B row with quantity
    /// 1. A non-stackable A would give two rows.
    /// </summary>
    void displayInventory(Inventory inventoryToDisplay, bool displayForPlayer) {
        stackableItemPair = new Dictionary<Item, InventoryItem>();

        List<Item> contents = inventoryToDisplay.contents;

        for(int i = 0; i < contents.Count; ++i) {
            Item item = contents[i];

            //Stacking
            if(stackableItemPair.ContainsKey(item)) {
                // This goes through the quantity setter, so the row's label also shows the new
                // count.
                stackableItemPair[item].quantity++;
                continue;
            }

            InventoryItem inventoryItem;

            if(displayForPlayer){
                inventoryItem = PoolManager.Instance.SpawnFromPool("InventoryItem", Vector3.zero, new Quaternion()).GetComponent<InventoryItem>();
            }
            else {
                inventoryItem = PoolManager.Instance.SpawnFromPool("InventoryItemOpposing", Vector3.zero, new Quaternion()).GetComponent<InventoryItem>();
            }

            //Assigned so they can be disabled later
            //Moved because if a stackable item is not placed it will remain unselectable
            mainCanvas.activeItemList.Add(inventoryItem);

            inventoryItem.itemText.text = item.itemName; 
            inventoryItem.valueText.text = item.value.ToString();

            inventoryItem.inPlayerInventory = displayForPlayer;
            inventoryItem.referencedItem = item;
            inventoryItem.quantity = 1;
            inventoryItem.SetIcon(item.icon);

            if(item.stackable) {
                stackableItemPair.Add(item, inventoryItem);
            }
        }
    }

    /// <summary>
    /// Moves one Item reference. The direction comes from inPlayerInventory, which was set when the
    /// row was shown. Both columns are then rebuilt, because rows and counts change.
    /// </summary>
    public void TransferItem(InventoryItem inventoryItem) {
        Item selectedItem = inventoryItem.referencedItem;

        Inventory playerInventory = player.GetInventory();
        if(inventoryItem.inPlayerInventory) {
            playerInventory.Remove(selectedItem);
            opposingInventory.Add(selectedItem);
        }
        else {
            opposingInventory.Remove(selectedItem);
            playerInventory.Add(selectedItem);
        }

        showInventory();
    }

    public void SetTradePartner(int num) {
        opposingInventory = availableTradePartners[num];
        showInventory();
    }

    //Needed to manage the lifecycle of the ship as a trading partner
    void ManageShipAsTradePartner(Ship vesselToManage) {
        // Null means the ship was unset. An addedShipIndex of 0 means no ship was added, since
        // slot 0 is the placeholder. If the player still has a vessel whose inventory sits at that
        // index, it is kept. Otherwise the "Ship" option is removed, the placeholder becomes the
        // partner, the dropdown steps back one, and the list entry is removed if the index is in
        // range.
        if(vesselToManage == null) {
            if(addedShipIndex == 0) {return;}
            if(player.vessel && availableTradePartners.IndexOf(player.vessel.GetInventory()) == addedShipIndex) {
                print("UJALA");
                return;
            }
            mainCanvas.RemoveOptionFromDropdown(tradeDropdown, "Ship");
            opposingInventory = availableTradePartners[0];
            tradeDropdown.value--;

            if(addedShipIndex >= availableTradePartners.Count) {return;}
            availableTradePartners.RemoveAt(addedShipIndex);
            return;
        }
        // For example, starting from [placeholder], the ship inventory is added at index 1,
        // becomes the partner, and is selected in the dropdown. Its index is then stored for later
        // removal.
        AddTradePartner("Ship", vesselToManage.GetInventory());
        addedShipIndex = availableTradePartners.IndexOf(vesselToManage.GetInventory());
    }

    void AddTradePartner(string name, Inventory inventory) {
        // The count is read before Add, so it equals the new element's index. Setting the dropdown
        // to that index selects the option that was just added at the end.
        int lastIndex = availableTradePartners.Count;
        availableTradePartners.Add(inventory);
        opposingInventory = availableTradePartners[lastIndex];

        mainCanvas.AddOptionToDropdown(tradeDropdown, name);
        tradeDropdown.value = lastIndex;
    }
    #endregion

    #region MonoBehaviour Callbacks
    void Start()
    {
        //We need this index to 0 to help us 
        availableTradePartners = new List<Inventory>();
        // The empty partner at index 0 is added to this object as a component. Its size is set to
        // 0.
        Inventory newInventory = gameObject.AddComponent<Inventory>();
        newInventory.ResetContents();
        newInventory.setSize(0);
        availableTradePartners.Add(newInventory);
        opposingInventory = availableTradePartners[0];

        //Needed if player happens to load in with ship
        if(!player.vessel) {return;}
        ManageShipAsTradePartner(player.vessel);
    }
    #endregion

    #region Pseudo Callbacks
    public void OnInventoryOpen() {
        player.ClearPath();
    }

    public void OnInventoryClose() {
        // Anything the player moved into the placeholder partner is discarded when the screen
        // closes.
        availableTradePartners[0].ResetContents();
    }
    #endregion
    void OnEnable() {
        // The matching unsubscribe in OnDisable keeps a disabled manager from reacting to ship
        // changes.
        player.shipSetEvent += ManageShipAsTradePartner;
    }

    void OnDisable() {
        player.shipSetEvent -= ManageShipAsTradePartner;
    }
}
