/*
 * Holds the map state of one traveller, player or NPC, and drives its NavMeshAgent. Being on land
 * picks the agent's area mask and whether the player object is shown. Moves go through MovePlayer
 * to PathFinder, and MoveToDestination adds a coroutine that waits for arrival and then, only when
 * a MapPlayerController is attached, asks it to open the destination's screen.
 */
using UnityEngine.AI;
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.InputSystem;

[RequireComponent(typeof(NavMeshAgent))]
public class MapPlayer : MonoBehaviour
{
    [Header("General Info")]
    [SerializeField] Entity identity;
    [SerializeField] Inventory inventory;
    [SerializeField] GameObject playerObject;
    NavMeshAgent agent;
    public Entity GetIdentity() => identity;
    public Inventory GetInventory() => inventory;
    public NavMeshAgent GetAgent() => agent;
    public void ClearPath() { if(agent.enabled) agent.ResetPath(); }
    public void ToggleNavMeshAgent() { agent.enabled = !agent.enabled; }

    bool landBool;
    public bool onLand
    {
        get {return landBool;}
        set 
        {
            landBool = value;
            setMask();
        }
    }

    Ship playerVessel;
    public Ship vessel
    {
        get {return playerVessel;}
        set 
        {
            playerVessel = value;
            // Cleared through the shipOfInterest setter, so shipSetEvent listeners receive null
            // whenever the vessel changes.
            shipOfInterest = null;
            if (!isNPC) playerController.UpdateVessel();
        }
    }

    Ship playerShipOfInterest;
    public Ship shipOfInterest
    {
        set 
        {
            playerShipOfInterest = value;
            shipSetEvent?.Invoke(playerShipOfInterest);
        }

        get {return playerShipOfInterest;}
    }

    public event Action<Ship> shipSetEvent;

    Destination playerDestination;
    public Destination selectedDestination
    {
        set
        {
            playerDestination = value;
        } get {return playerDestination;}
    }

    bool isNPC; 
    MapPlayerController playerController;
    void Awake()
    {
        agent = GetComponent<NavMeshAgent>();
        isNPC = !TryGetComponent<MapPlayerController>(out playerController);
    }

    void OnEnable()
    {
        // On land means a nav mesh point of area mask 1 lies within 0.1 units, the same mask
        // setMask gives the agent on land.
        onLand = NavMesh.SamplePosition(transform.position, out _, 0.1f, 1);
        setMask();
    }

    public void setMask() 
    {
        if (!onLand) 
        {
            agent.areaMask = 8;
            playerObject.SetActive(false);
        } else 
        {
            agent.areaMask = 1;
            playerObject.SetActive(true);
        }
    }
    public void MovePlayer(Vector3 point) { PathFinder.Instance.DirectPlayer(point, this); }
    public void MoveToDestination (Destination destination, Vector3 preciseLocation = default)
    {
        // Set before MovePlayer because PathFinder reads selectedDestination to leave it out of
        // its port search.
        selectedDestination = destination;
        MovePlayer(destination.transform.position);
        if (waitArrival != null) StopCoroutine(waitArrival);
        waitArrival = StartCoroutine(waitForArrival(selectedDestination));
    }

    [Header("Misc")]
    [SerializeField] private float endGoalThreshold = 0.125f;
    private Coroutine waitArrival;
    private IEnumerator waitForArrival(Destination destination)
    {
        Vector3 endGoal = destination.transform.position;
        // From sea a port is approached at its second spawn position, and from land a ship at the
        // spawn position GetSpawnNum picks; the coroutine runs synchronously up to its first
        // yield, so this retarget follows MovePlayer within the same call.
        if (!onLand && destination.getDestinationType() == destinationTypes.port)
        {
            endGoal = destination.GetComponent<Port>().getSpawnPositions()[1];
            MovePlayer(endGoal);
        }
        if (onLand && destination.getDestinationType() == destinationTypes.ship)
        {
            endGoal = destination.GetComponent<Ship>().getSpawnPositions()[destination.GetComponent<Ship>().GetSpawnNum()];
            MovePlayer(endGoal); 
        }
        // Polls once per frame until within endGoalThreshold of the goal; if selectedDestination
        // changes meanwhile, as a plain map click sets it to null, the watch ends without opening
        // a screen.
        while (Vector3.Distance(transform.position, endGoal) > endGoalThreshold)
        {
            if (destination != selectedDestination) yield break;
            yield return null;
        }
        if (!isNPC) playerController.ShowDestinationScreen(destination);
    }
}
