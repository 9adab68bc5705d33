/*
 * A pooled list row that shows an item's or ship's name, value, quantity and icon and passes
 * clicks on. Trade rows ask the scene's InventoryManager to move their Item. Ship rows call
 * MainCanvas.selectShip, which raises shipItemAction for every subscribed row's HandleState, so
 * the clicked row is highlighted and the others reset. SetMainCanvas must run before ShipAction.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class InventoryItem : MonoBehaviour
{
    [SerializeField] private bool isToggleGroup;
    private bool isSelected;
    private MainCanvas mainCanvas;
    public GameObject referencedWorldItem;
    public bool inPlayerInventory;

    public Item referencedItem;

    private int qty;


    public TMP_Text itemText;
    public TMP_Text valueText;
    public TMP_Text quantityText;

    [SerializeField] private Color selectedColour;
    [SerializeField] private Color defaultColour;
    [SerializeField] private Image buttonImage;
    [SerializeField] private Image iconImage;

    public void SetMainCanvas(MainCanvas canvas) {
        mainCanvas = canvas;
    }

    public int quantity {
        get {return qty;}
        set
        {
            qty = value;
            // The label is written only when quantityText is assigned, but the count is stored
            // either way.
            if(quantityText) {
                quantityText.text = qty.ToString();
            }
        }
    }

    public void SetIcon(Sprite icon) {
        iconImage.sprite = icon;
    }

    public void TransferItem() {
        FindObjectOfType<InventoryManager>().TransferItem(this);
    }

    /// <summary>
    /// On the first click, selectShip raises the event with this row, so HandleState highlights it.
    /// On the second click, resetState runs, and then the null event makes every subscribed row
    /// reset.
    /// </summary>
    public void ShipAction() {
        if(!isSelected) {
            mainCanvas.selectShip(referencedWorldItem.GetComponent<Ship>(), this);
            isSelected = true;
            return;
        }

        resetState();
        mainCanvas.selectShip(null, null);
    }

    public void FerryShipAction() {
    }

    public void HandleState(InventoryItem item) {
        if(item != this) {
            resetState();
            return;
        }

        if(!isSelected) {
            buttonImage.color = selectedColour;
            isSelected = true;
            return;
        }
    }

    void resetState() {
        isSelected = false;
        buttonImage.color = defaultColour;
        quantity = 0;
    }

    void OnDisable() {
        if(!isToggleGroup) {return;}
        resetState();
        MainCanvas.shipItemAction -= HandleState;
    }
}
