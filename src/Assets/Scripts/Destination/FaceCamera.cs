/*
 * Billboards a mesh so it faces the same way as the main camera, and only while it is visible.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]

public class FaceCamera : MonoBehaviour
{
    #region Variables
    private Transform mainCameraTransform;
    #endregion

    private void OnBecameVisible() {
        enabled = true;
    }

    private void OnBecameInvisible() {
        enabled = false;
    }

    void Start()
    {
        mainCameraTransform = Camera.main.transform;
    }

    void LateUpdate()
    {
        // Copies the camera's forward and up axes rather than aiming at its position, so every
        // label stays parallel.
        transform.LookAt(transform.position + mainCameraTransform.rotation * Vector3.forward, mainCameraTransform.rotation * Vector3.up);
    }
}
