/*
 * Turns left clicks on the map into movement for the attached MapPlayer and keeps its vessel on
 * the player at sea. Each frame, unless the main canvas is open, the vessel is updated first. Then
 * a click not over the UI is raycast from the camera: hitting a Destination starts a tracked
 * journey, and anything else is a plain move. When MapPlayer reports arrival,
 * ShowDestinationScreen picks the canvas screen to open.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(MapPlayer))]
public class MapPlayerController : MonoBehaviour
{
    [SerializeField] private MainCanvas mainCanvas;
    private MapPlayer player;
    private Ship vessel;
    private Camera mainCamera;
    private MapCameraController cameraController;

    public void UpdateVessel() => vessel = player.vessel;

    void Awake()
    {
        mainCamera = Camera.main;
        cameraController = mainCamera.GetComponent<MapCameraController>();
        player = GetComponent<MapPlayer>();
    }   

    public void ShowDestinationScreen(Destination destination)
    {
        if (destination.getDestinationType() == destinationTypes.ship)
        {
            // Setting shipOfInterest raises MapPlayer.shipSetEvent, so listeners get the ship
            // before its screen opens.
            player.shipOfInterest = destination.GetComponent<Ship>();
            bool playerOwns = player.shipOfInterest.ownedBy(player.GetIdentity());
            if (player.onLand)
            {
                if (playerOwns) 
                {
                    mainCanvas.showVesselScreen();
                } else 
                {
                    mainCanvas.showUnownedVesselScreen();
                }
            } else if (playerOwns)
            {
                print("not added yet");
                
            } else 
            {
                mainCanvas.showUnownedVesselScreen();
            }
        } else mainCanvas.showScreen(destination.getDestinationType());
    }

    private void ManageVessel()
    {
        if (player.onLand || !vessel) return;
        vessel.transform.SetPositionAndRotation(transform.position, transform.rotation);
        // A moving ship whose agent has no path has stopped, so it checks whether it can
        // disembark; a stationary ship that gains a path is marked as moving again.
        if (!vessel.stationary && !player.GetAgent().hasPath) {
            vessel.checkForDisembarkability();
        } else if (vessel.stationary && player.GetAgent().hasPath) {
            vessel.stationary = false;
        }
    }
    
    

    void Update()
    {
        if (mainCanvas.isOn) return;
        ManageVessel();

        if (!Mouse.current.leftButton.wasPressedThisFrame || mainCanvas.mouseOver) return;        
        if (!Physics.Raycast(mainCamera.ScreenPointToRay(Mouse.current.position.ReadValue()), out RaycastHit hit, float.PositiveInfinity)) return;
        gizmo = hit.point;

        cameraController.startResetPanTarget();

        if (hit.collider.TryGetComponent<Destination>(out Destination destination))
        {
            player.MoveToDestination(destination);
            return;
        }
        // Clearing the destination also ends any arrival watcher in MapPlayer, which compares
        // against selectedDestination.
        player.selectedDestination = null;
        player.MovePlayer(hit.point);
    }

    Vector3 gizmo;
    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawSphere(gizmo, 0.2f);
    }

}
