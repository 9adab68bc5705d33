/*
 * Singleton that routes a MapPlayer's NavMeshAgent to a clicked point. A reachable point, or any
 * point clicked without Ctrl held, goes straight to SetDestination. With Ctrl held and an
 * incomplete path, findPort searches for a reachable port near the target and sends the player
 * there through MoveToDestination.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;

public class PathFinder : MonoBehaviour
{
    public static PathFinder Instance;

    [SerializeField] private List<Vector3> positions;

    void Awake() 
    {
        // A second PathFinder removes only this component, leaving the first as Instance.
        if (Instance != null && Instance != this) { Destroy(this); return; }
        Instance = this;
    }

    public void DirectPlayer(Vector3 point, MapPlayer player)
    {
        NavMeshAgent agent = player.GetAgent();
        NavMeshPath navMeshPath = new();
        Destination SelectedDestination = player.selectedDestination;
        agent.CalculatePath(point, navMeshPath);
        bool ctrlHeld = Keyboard.current.ctrlKey.isPressed;

        if (navMeshPath.status == NavMeshPathStatus.PathComplete) 
        {
            agent.SetDestination(point);
        }
        else if (ctrlHeld) 
        {
            StartCoroutine(findPort(point));
        } else 
        {
            agent.SetDestination(point);
        }

        IEnumerator findPort(Vector3 end)
        {
            positions = new();
            positions.Add(end);
            List<Destination> ports = DestinationLogger.Instance.PortList;
            Destination closestPort = null;
            // Each pass picks the port nearest the previous end by squared distance, skipping the
            // selected destination and ports already in positions. It then tests a path to that
            // port from the agent's position; ports at squared distances 25 and 9 give the 9 one.
            // From the second pass on, a pass with no new port leaves closestPort equal to
            // SelectedDestination, and the search stops.
            while (navMeshPath.status != NavMeshPathStatus.PathComplete)
            {
                float closestPortDist = Mathf.Infinity;
                for (int i = 0; i < ports.Count; i ++)
                {
                    Destination port = ports[i];
                    if (SelectedDestination == port || positions.Contains(port.transform.position)) continue;
                    Vector3 direction = port.transform.position - end;
                    float dist = direction.sqrMagnitude;
                    if (dist > closestPortDist) continue;
                    closestPortDist = dist;
                    closestPort = port;
                }
                if (closestPort == SelectedDestination) yield break;
                SelectedDestination = closestPort;
                end = closestPort.transform.position;
                agent.CalculatePath(end, navMeshPath); 
                positions.Add(end);
                yield return new WaitForEndOfFrame();
            }
            positions.Reverse();
            print(closestPort.GetName());
            player.MoveToDestination(closestPort);
        }
    }

}
