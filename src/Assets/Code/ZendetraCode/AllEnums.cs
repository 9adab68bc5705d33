using UnityEngine;

// For Inventory Manager
public enum InventoryType 
{ 
    general, ship, 
}
public enum ItemType { general, weapon, ship }
public enum ShipClass { merchant, independent, military, ferry }

// For DestinationUI
public enum destinationTypes { city, village, fortress, port, ship }

// For SaveLocation
public enum Entity { none, monke, murada, state }
