/*
 * Marks a place that can be travelled to, shows its name on a text label, and registers itself
 * with the shared destination logger. OnEnable registers only if the logger already exists. Start
 * registers only when that did not happen, which covers objects enabled before the logger's Awake.
 */
using UnityEngine;
using TMPro;

public class Destination : MonoBehaviour
{
    [SerializeField] private string placeName = "Unnamed";
    [SerializeField] private destinationTypes destinationType;
    [SerializeField] private string sceneName;
    [SerializeField] private TMP_Text nameText;

    private bool logged;

    public destinationTypes getDestinationType() {
        return destinationType;
    }

    public string getScene() {
        return sceneName;
    }

    public string GetName() {
        return placeName;
    }

    public void SetName(string newName) {
        placeName = newName;
        nameText.text = placeName;
    }

    public void toggleText() {
        // Flips the label's active state, so each call shows or hides it.
        nameText.gameObject.SetActive(!nameText.gameObject.activeSelf);
    }

    // Start is called before the first frame update
    void Start()
    {
        if(nameText == null) {
            Debug.LogWarning(string.Format("{0} name not assigned", destinationType));
        }
        else {
            nameText.text = placeName;
            if(!logged) {
                DestinationLogger.Instance.AddDestination(this);
            }
            // Ships keep their object name. Other types get the place name appended, so an object
            // "Dock" becomes "Dock - Unnamed".
            if(destinationType == destinationTypes.ship) {return;}
            name += " - " + placeName;
        }
    }

    void OnEnable() {
        if(DestinationLogger.Instance) {
            DestinationLogger.Instance.AddDestination(this);
            logged = true;
        }
    }

    void OnDisable() {
        DestinationLogger.Instance.RemoveDestination(this);
    }
}
