using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// This is a singleton class
/// (This means, only 1 of this thing exists in our game at any point in time)
/// Only 1 is needed since Ship actions activation is similiar, all we need to do is
/// get CALL the method(s)
/// Also makes it easier to debug, for future devs :)
/// </summary>
public class ShipActionHandler : MonoBehaviour
{
    public static ShipActionHandler Instance;
    void Awake()
    {
        if (Instance != null && Instance != this) 
        { 
            Destroy(this); 
        } 
        else 
        { 
            Instance = this; 
        }
    }

    public void PortAction(MapPlayer player)
    {
        // Toggle navmeshagent
        // Add/Remove ship from port inventory 
        player.onLand = !player.onLand;
        // Toggle nav mesh agent
        player.ToggleNavMeshAgent();
        // Add/Remove ship from port inventory 
        Port p = player.selectedDestination.GetComponent<Port>();
        List<Vector3> spawnPositions = p.getSpawnPositions();
        if (player.onLand)
        {
            // Add ship to port's ship inventory
            p.shipsInventory.AddShip(player.vessel);
            // Deactivate ship mesh
            player.vessel.gameObject.SetActive(false);
            // Assign player's ship to null to avoid any bugs, dunno what 
            player.vessel = null;
            // Set player's raycast pos on the port's land spawn position
            player.transform.position = spawnPositions[0];
            
        }
        else
        {
            // Set player's ship again
            player.vessel = player.shipOfInterest;
            // Remove ship from port inventory
            p.shipsInventory.RemoveShip(player.vessel);
            // Activate ship mesh
            player.vessel.gameObject.SetActive(true);
            // Reset player's position to the port water spawn position
            player.transform.position =  spawnPositions[1];
        }
        player.ToggleNavMeshAgent();
    }
}
