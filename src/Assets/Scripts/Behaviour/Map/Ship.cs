/*
 * Represents a ship that a MapPlayer boards and leaves. embark moves the player onto the ship and
 * disables its collider. checkForDisembarkability, run on enable, finds a spawn point next to the
 * NavMesh so that disembark can put the player ashore there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class Ship : MonoBehaviour
{
    [SerializeField] private Entity owner;
    public ShipClass shipClass;
    [SerializeField] private Inventory inventory;
    public Item item;

    [SerializeField] private Destination shipDestination;
    [SerializeField] private BoxCollider shipCollider;
    [SerializeField] private float landDetectionThreshold = 0.19f;
    [HideInInspector] public bool stationary = false;
    [HideInInspector] public bool readyToDisembark = false;
    private Vector3 spawnPosition;
    private int spawnNum;
    [SerializeField] private Transform[] spawnPositions;

    public Entity getOwner() => owner;
    public Inventory GetInventory() => inventory;
    public bool ownedBy(Entity entity) 
    {
        if (entity != owner) return false;
        return true;
    }

    public int GetSpawnNum() => spawnNum;

    /// <summary>
    /// Tests spawn points in order and keeps the first one within landDetectionThreshold of the
    /// NavMesh (area mask 1), storing its position and index. If none qualifies, readyToDisembark
    /// ends false and the earlier spawnPosition is kept.
    /// </summary>
    public void checkForDisembarkability() 
    {
        stationary = true;
        for (int i = 0; i < getSpawnPositions().Count; i ++)
        { 
            readyToDisembark = NavMesh.SamplePosition(getSpawnPositions()[i], out _, landDetectionThreshold, 1);
            if (readyToDisembark) 
            {
                spawnPosition = getSpawnPositions()[i];
                spawnNum = i;
                return;
            }
        }
    }


    /// <summary>
    /// Rebuilt on every call from the transforms' current world positions, so it follows the ship
    /// as it moves.
    /// </summary>
    public List<Vector3> getSpawnPositions() 
    {
        List<Vector3> returnedPositions = new();
        for (int i = 0; i < spawnPositions.Length; i ++) 
        {
            returnedPositions.Add(spawnPositions[i].position);
        }
        return returnedPositions;
    }



    /// <summary>
    /// Uses the spawnPosition from the last checkForDisembarkability call, so that check should run
    /// first.
    /// </summary>
    public void disembark (MapPlayer player)
    {
        
        player.transform.position = spawnPosition;
        shipCollider.enabled = true;
        player.vessel = null;
        player.onLand = true;
        player = null;

        shipDestination.SetName(gameObject.name);
        shipDestination.toggleText();
        
    }

    public void embark (MapPlayer player)
    {
        // The vessel comes from the player's shipOfInterest, not from this ship.
        player.vessel = player.shipOfInterest;
        player.transform.SetPositionAndRotation(transform.position, transform.rotation);
        // The collider stays off while the ship is boarded and is turned back on in disembark.
        shipCollider.enabled = false;
        player.onLand = false;
        shipDestination.toggleText();
    }

    void OnEnable()
    {
        checkForDisembarkability();
    }
}
