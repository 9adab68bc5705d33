/*
 * Moves a Rigidbody player with a first-person or third-person camera. The input callbacks only
 * store the latest values. FixedUpdate pushes velocity toward the input target while grounded, and
 * LateUpdate turns the body or camera. The grounded flag comes from trigger contact with any
 * collider other than the one found in Start.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class WorldPlayerController : MonoBehaviour
{
    #region Variables
    [SerializeField] private bool firstPerson = false;
    private bool grounded = false;

    [SerializeField] private GameObject firstPersonCam;
    [SerializeField] private GameObject thirdPersonCam;
    GameObject child;

    [SerializeField] Transform cam;
    [SerializeField] Rigidbody rigidBody;

    [SerializeField] float movementSpeed;
    [SerializeField] float maxForce;
    [SerializeField] float jumpForce;
    [SerializeField] float camSensitivity;
    [SerializeField] float turnSmoothTime;

    private float lookRotation;
    private float turnSmoothVelocity;

    private Vector2 movementInput;
    private Vector2 lookInput;
    #endregion

    #region InputMethods
    public void Move(InputAction.CallbackContext context) {
        movementInput = context.ReadValue<Vector2>();
    }

    public void Look(InputAction.CallbackContext context) {
        lookInput = context.ReadValue<Vector2>();
    }

    public void Jump(InputAction.CallbackContext context) {
        PlayerJump();
    }
    #endregion

    #region Monobehaviour callbacks
    void FixedUpdate()
    {
        PlayerMove();  
    }
    
    void LateUpdate()
    {
        if(firstPerson) {
            FirstPersonLook();
        }
        else {
            ThirdPersonLook();
        }
    }
    #endregion

    #region Player Control
    void PlayerMove() {
        if(!grounded) {return;}

        Vector3 currentVelocity = rigidBody.velocity;
        Vector3 targetVelocity = new Vector3(movementInput.x, 0, movementInput.y);

        targetVelocity *= movementSpeed;
        targetVelocity = firstPerson ? transform.TransformDirection(targetVelocity) : Quaternion.Euler(0f, cam.eulerAngles.y, 0f) * targetVelocity;

        // The difference includes vertical speed, so a grounded body's y velocity is also pushed
        // toward 0. In FixedUpdate, deltaTime is the fixed step. For example, with speed 5, input
        // (0,1), a still body and a 0.02 step, the change is 0.1 per step, capped at maxForce.
        Vector3 velocityChange = (targetVelocity - currentVelocity) * Time.deltaTime;
        velocityChange = Vector3.ClampMagnitude(velocityChange, maxForce);

        rigidBody.AddForce(velocityChange, ForceMode.VelocityChange);
    }

    void PlayerJump(){
        if(!grounded) {return;}

        Vector3 jumpVelocity = Vector3.zero;
        // This is an instant upward velocity change of jumpForce times the fixed step. For
        // example, with jumpForce 250 and a 0.02 step, the change is 5 units per second.
        jumpVelocity.y = Vector3.up.y * jumpForce * Time.fixedDeltaTime;
        rigidBody.AddForce(jumpVelocity, ForceMode.VelocityChange);
    }
    #endregion
    #region Collisions
    /// <summary>
    /// Contacts with the collider found in Start are ignored, so the player's own collider does not
    /// count as ground.
    /// </summary>
    void OnTriggerEnter(Collider other) {
        if(other.gameObject == child) {return;}
        grounded = true;
    }

    void OnTriggerStay(Collider other) {
        if(other.gameObject == child) {return;}
        grounded = true;
    }

    void OnTriggerExit(Collider other) {
        if(other.gameObject == child) {return;}
        grounded = false;
    }
    #endregion

    #region Camera Control
    void FirstPersonLook() {
        transform.Rotate(Vector3.up * lookInput.x * camSensitivity * Time.deltaTime);
        lookRotation += (-lookInput.y * camSensitivity * Time.deltaTime);
        // Pitch is kept in its own value and clamped to straight up or straight down. Yaw turns
        // the whole body. The camera keeps its own y and z angles.
        lookRotation = Mathf.Clamp(lookRotation, -90f, 90f);

        firstPersonCam.transform.eulerAngles = new Vector3(lookRotation, firstPersonCam.transform.eulerAngles.y, firstPersonCam.transform.eulerAngles.z);
    }

    void ThirdPersonLook() {
        Vector3 direction = new Vector3(movementInput.x, 0, movementInput.y).normalized;
        // A normalized vector has length 0 or 1, so this runs for any nonzero input. For example,
        // input (1,0) with a camera yaw of 90 gives a target of 180, which is reached smoothly
        // over turnSmoothTime.
        if(direction.magnitude >= 0.1f) {
            float targetAngle = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg + cam.eulerAngles.y;
            float angleWithSmoothing = Mathf.SmoothDampAngle(transform.eulerAngles.y, targetAngle, ref turnSmoothVelocity, turnSmoothTime);
            transform.rotation = Quaternion.Euler(0f, angleWithSmoothing, 0f);
        }
    }

    public void ChangeCamMode() {
        firstPerson = !firstPerson;
        if(firstPerson) {
            thirdPersonCam.SetActive(false);
            firstPersonCam.SetActive(true);
        }
        else {
            firstPersonCam.SetActive(false);
            thirdPersonCam.SetActive(true);
        }
    }
    #endregion

    #region MonoBehaviour Callbacks
    void Start()
    {
        // GetComponentInChildren searches this object first, so this may be the player's own
        // GameObject.
        child = gameObject.GetComponentInChildren<Collider>().gameObject;
    }

    void OnEnable() {
        Cursor.lockState = CursorLockMode.Locked;
    }

    void OnDisable() {
        Cursor.lockState = CursorLockMode.None;
    }
    #endregion
}
