/*
 * Drives a map camera from mouse and keyboard each frame. The cursor near the top or bottom edge,
 * or the scroll wheel, changes the main camera's field of view. The cursor near the left or right
 * edge yaws panTarget, and WASD or the arrow keys move panTarget along its own local axes.
 * panTarget normally sits on axis; keyboard panning switches to freeCamMode, and
 * startResetPanTarget brings it back through the resetPanTarget coroutine, which shares the
 * panResetting flag. Input is ignored while mainCanvas is on, while the cursor is over it, or
 * while the cursor is off screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class MapCameraController : MonoBehaviour
{
    [Header("Camera Movement")]
    public GameObject panTarget;
    [SerializeField] private GameObject axis;
    public bool freeCamMode = false;
    [SerializeField] private bool panResetting = false;
    /// <summary>
    /// Kept so that keyboard panning can stop a reset that is running.
    /// </summary>
    private IEnumerator panCoroutine;

    [Header("Camera Settings")]
    [SerializeField] private float boundaryZoomMultiplier = 1f;
    [SerializeField] private float scrollZoomMultiplier = 1f;
    /// <summary>
    /// These bound the field of view. maxZoom is the lower limit and minZoom the upper one, since a
    /// smaller field of view looks closer.
    /// </summary>
    [SerializeField] private float minZoom = 80;
    [SerializeField] private float maxZoom = 10;
    [SerializeField] private float rotationMultiplier = 0.5f;
    [SerializeField] private float speed = 1f;
    [SerializeField] private float panResetSpeed = 1f;

    [Header("Other")]
    [SerializeField] private MainCanvas mainCanvas;
    [SerializeField] private Camera RenderCam;
    private Camera mainCamera;
    [SerializeField] private AnimationCurve resetCurve;

    private void Start()
    {
        mainCamera = Camera.main;
    }

    void zoomCamera(float zoomVal)
    {
        mainCamera.fieldOfView += zoomVal;
    }

    private void handleZoom() 
    {
        boundaryZoom();
        scrollZoom();
        mainCamera.fieldOfView = Mathf.Clamp(mainCamera.fieldOfView, maxZoom, minZoom);
        // RenderCam follows the clamped main value with a view that is always 7.5 degrees wider.
        RenderCam.fieldOfView = mainCamera.fieldOfView + 7.5f;
    }
    
    /// <summary>
    /// Zooms out when the cursor is in the bottom seventh of the screen and in when it is in the
    /// top seventh, faster the deeper it goes. With a height of 700 the bands end at 100 and 600,
    /// so a cursor at y 40 adds 60 * boundaryZoomMultiplier * deltaTime to the field of view.
    /// </summary>
    private void boundaryZoom()
    {
        float cursorPosVert = Mouse.current.position.y.ReadValue();
        int lowerBound = Screen.height / 7;
        int upperBound = Screen.height - lowerBound;

        if (cursorPosVert <= lowerBound) {
            zoomCamera((lowerBound - cursorPosVert) * boundaryZoomMultiplier * Time.deltaTime);
        } else if (cursorPosVert >= upperBound) {
            zoomCamera((upperBound - cursorPosVert) * boundaryZoomMultiplier * Time.deltaTime);
        }
    }

    private void scrollZoom()
    {
        if (!Mouse.current.scroll.y.IsActuated()) return;
        // Negated so that scrolling up, which reads as positive y, lowers the field of view and
        // zooms in.
        float scrollData = -Mouse.current.scroll.y.ReadValue();
        if (scrollData > 0) 
        {
            zoomCamera((scrollData) * scrollZoomMultiplier * Time.deltaTime);
        } else if (scrollData < 0)
        {
            zoomCamera(scrollData * scrollZoomMultiplier * Time.deltaTime);
        }
    }

    private void rotateCamera(float rotVal)
    {
        panTarget.transform.Rotate(0f, rotVal, 0f);
    }

    /// <summary>
    /// Uses the same edge scheme horizontally, in eighths of the width. With a width of 800, a
    /// cursor at x 20 yaws panTarget by 80 * rotationMultiplier * deltaTime, positive on the left
    /// edge and negative on the right.
    /// </summary>
    private void handleRotation()
    {
        float cursorPosHor = Mouse.current.position.x.ReadValue();
        int lowerBound = Screen.width / 8;
        int upperBound = Screen.width - lowerBound;

        if (cursorPosHor <= lowerBound)
        {
            rotateCamera((lowerBound - cursorPosHor) * rotationMultiplier * Time.deltaTime);      
        } else if (cursorPosHor >= upperBound)
        {
            rotateCamera((upperBound - cursorPosHor) * rotationMultiplier * Time.deltaTime);
        }
    }

    /// <summary>
    /// Does nothing if panTarget is already on axis or a reset is running. Outside free-cam mode
    /// the target snaps straight to axis, so the coroutine ends on its first check; it glides back
    /// only after keyboard panning.
    /// </summary>
    public void startResetPanTarget() 
    {
        if (panTarget.transform.position == axis.transform.position || panResetting) return;
        if (panTarget.transform.position != axis.transform.position && !freeCamMode) 
        {
            panTarget.transform.position = axis.transform.position;
        }
        freeCamMode = false;
        panCoroutine = resetPanTarget();
        StartCoroutine(panCoroutine);
    }

    private IEnumerator resetPanTarget ()
    {
        panResetting = true;
        // Each frame moves a curve-shaped fraction of the remaining distance and stops within
        // 0.025 units. Meanwhile panResetting keeps Update from snapping the target to axis.
        while (Vector3.Distance(panTarget.transform.position, axis.transform.position) > 0.025f)
        {
            panTarget.transform.position = Vector3.Lerp(panTarget.transform.position, axis.transform.position, resetCurve.Evaluate(Time.deltaTime * panResetSpeed));
            yield return null;
        }
        panResetting = false;
    }
    
    private void handleCameraPanning () 
    {
        if (!Keyboard.current.anyKey.isPressed) return;
        // Any held direction cancels a running reset and enters free-cam mode. TransformVector
        // makes forward follow panTarget's current yaw, and opposite keys cancel each other out.
        void movePanTarget (Vector3 direction) {
            if (panCoroutine != null)
            {
                panResetting = false;
                StopCoroutine(panCoroutine);
            }
            freeCamMode = true;
            panTarget.transform.position += panTarget.transform.TransformVector(direction) * speed * Time.smoothDeltaTime;
        };
        
        if (Keyboard.current.wKey.isPressed || Keyboard.current.upArrowKey.isPressed) movePanTarget(Vector3.forward); 
        if (Keyboard.current.sKey.isPressed || Keyboard.current.downArrowKey.isPressed) movePanTarget(Vector3.back); 
        if (Keyboard.current.aKey.isPressed || Keyboard.current.leftArrowKey.isPressed) movePanTarget(Vector3.left); 
        if (Keyboard.current.dKey.isPressed || Keyboard.current.rightArrowKey.isPressed) movePanTarget(Vector3.right); 
    }

    private void Update() 
    {
        if (mainCanvas.isOn) return;
        // Keeps axis unrotated, so yaw lives only on panTarget.
        axis.transform.rotation = Quaternion.identity;
        // Outside free-cam mode and resets, panTarget tracks axis every frame.
        if (!freeCamMode && !panResetting) panTarget.transform.position = axis.transform.position;
        if (mainCanvas.mouseOver) return;
        // Skips input while the cursor is outside the window, so edge zoom and rotation are not
        // driven from off screen.
        if (Mouse.current.position.y.ReadValue() < 0 || Mouse.current.position.y.ReadValue() > Screen.height
            || Mouse.current.position.x.ReadValue() < 0 || Mouse.current.position.x.ReadValue() > Screen.width) 
            {
                return;
            }
        handleZoom();
        handleRotation();  
        handleCameraPanning();
    }
}
