/*
 * Each physics step, turns the target object so its up axis points away from the sphere's centre.
 */
using UnityEngine;

public class ObjectUpright : MonoBehaviour
{
    [SerializeField] private Transform sphere;
    [SerializeField] private GameObject objectToRotate;

    private void FixedUpdate() {
        Vector3 gravity = transform.position - sphere.position;
        Vector3 newUp = gravity.normalized;

        // Crossing this object's right axis with the new up gives a forward at right angles to up,
        // which LookRotation needs.
        Vector3 newForward = Vector3.Cross(transform.right, newUp).normalized;
        objectToRotate.transform.rotation = Quaternion.LookRotation(newForward, newUp);
    }
}
