/*
 * Splits a port's ships so that ferries go to ferryInventory and the rest stay in the ship
 * inventory. The check runs on Start and again whenever shipsInventory is assigned, and the class
 * also exposes the world positions of its spawn points.
 */
using System.Collections.Generic;
using UnityEngine;

public class Port : MonoBehaviour
{
    [SerializeField] private Inventory shipInventory;
    public Inventory ferryInventory;
    [SerializeField] private Transform[] spawnPositions;
    public Inventory shipsInventory {
        get => shipInventory;
        set 
        {
            shipInventory = value;
            ValidateShipTypes();
        }
    }

    void Start() {
        ValidateShipTypes();
    }

    void ValidateShipTypes()
    {   
        for (int i = 0; i < shipInventory.shipContents.Count; i ++) 
        {
            Ship ship = shipInventory.shipContents[i];
            if (ship.shipClass != ShipClass.ferry) continue;
            shipInventory.RemoveShip(ship);
            // Stepping back keeps the loop on slot i, where the next ship sits once the removed
            // one is gone from shipContents.
            i--;
            ferryInventory.AddShip(ship);
        }
    }

    public List<Vector3> getSpawnPositions() 
    {
        List<Vector3> returnedPositions = new();
        for (int i = 0; i < spawnPositions.Length; i ++) 
        {
            returnedPositions.Add(spawnPositions[i].position);
        }
        return returnedPositions;
    }


}
