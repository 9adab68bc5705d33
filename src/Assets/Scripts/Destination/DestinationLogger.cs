/*
 * Keeps one scene-wide registry of destinations, split into city and port lists. Destination
 * components add themselves as they are enabled and remove themselves as they are disabled. Other
 * destination types are ignored by both methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class DestinationLogger : MonoBehaviour
{
    #region Singleton
    public static DestinationLogger Instance;

    void Awake() {
        // A second logger destroys only its own component, so the first Instance and its lists
        // stay in place.
        if(Instance != null && Instance != this) {
            Destroy(this);
            return;
        }
        Instance = this;

        // Lists exist only after this Awake, which is why Destination checks Instance before
        // adding.
        CityList = new List<Destination>();
        PortList = new List<Destination>();
    }
    #endregion

    public List<Destination> CityList;
    public List<Destination> PortList;

    public void AddDestination(Destination destination) {
        switch (destination.getDestinationType())
        {
            case destinationTypes.city:
                CityList.Add(destination);
                break;
            case destinationTypes.port:
                PortList.Add(destination);
                break;
        }
    }

    public void RemoveDestination(Destination destination) {
        switch (destination.getDestinationType())
        {
            case destinationTypes.city:
                CityList.Remove(destination);
                break;
            case destinationTypes.port:
                PortList.Remove(destination);
                break;
        }
    }
}
