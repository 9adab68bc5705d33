/*
 * Forwards the call to exitPlace on the first SceneMediator found.
 */
using UnityEngine;

public class WorldCanvas : MonoBehaviour
{
    public void redirectExitPlace() {
        FindObjectOfType<SceneMediator>().exitPlace();
    }
}
