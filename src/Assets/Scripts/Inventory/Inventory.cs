/*
 * Holds a list of items and a separate list of ships, and mirrors the size setting into both
 * lists' capacity. Add refuses items typed as ships, so ships go through AddShip. Start applies
 * the size and drops null slots left by destroyed objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class Inventory : MonoBehaviour
{
      #region Variables
      [SerializeField] private InventoryType inventoryType;
      [SerializeField] private int inventorySize = 16;

      [HideInInspector] public List<Item> contents;
      [HideInInspector] public List<Ship> shipContents;

      [HideInInspector] public bool showDropdownInEditor;
      #endregion

      public InventoryType getInventoryType() {
            return inventoryType;
      }

      public int getSize() {
            return inventorySize;
      }

      public void setSize(int newSize) {
            // Setting a List's Capacity below its current Count throws, so shrinking below the
            // stored contents fails here.
            inventorySize = contents.Capacity = shipContents.Capacity = newSize;
      }


      #region MonoBehaviour Callbacks
      void Start()
      {
            setSize(inventorySize);
            RemoveNulls();
      }
      #endregion

      //Destroyed vessels still take up a slot, this cleans it up
      void RemoveNulls() {
            if(contents.Count != 0) {
                  // Walks backwards so RemoveAt does not shift indices still to be checked.
                  for(int i = contents.Count - 1; i >= 0 ;i--)
                  {
                        if(contents[i] == null) {
                              contents.RemoveAt(i);
                        }
                  }
                  // Returns after a non-empty item list, so ship nulls are cleared only when the
                  // item list is empty.
                  return;
            }

            if(shipContents.Count != 0) {
                  for(int i = shipContents.Count - 1; i >= 0 ;i--)
                  {
                        if(shipContents[i] == null) {
                              shipContents.RemoveAt(i);
                        }
                  }
            }
      }

      #region Inventory Helpers
      public void Add(Item item) {
            if(item.itemType == ItemType.ship) {
                  Debug.LogWarning("Cannot put ship in a regular inventory");
                  return;
            }

            contents.Add(item);
      }
      
      public void Remove(Item item) {
            contents.Remove(item);
      }

      public void AddShip(Ship ship) {
            shipContents.Add(ship);
      }
      
      public void RemoveShip(Ship ship) {
            shipContents.Remove(ship);
      }

      public void ResetContents() {
            // Assigns new empty lists rather than clearing, so code still holding the old lists
            // keeps their contents.
            contents = new List<Item>();
            shipContents = new List<Ship>();
      }
      #endregion
}
