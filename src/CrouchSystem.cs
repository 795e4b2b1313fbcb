/*
 * Moves a CharacterController between standing and crouching heights. Holding Left Control sets
 * the target low. Releasing it restores full height only when an upward raycast finds nothing
 * within standingHeight. Each frame, the height and the CameraHolder child's local Y ease toward
 * their targets.
 */
using UnityEngine;

public class CrouchSystem : MonoBehaviour
{
    [Header("Crouch Settings")]
    public float standingHeight = 2f;
    public float crouchHeight = 1f;
    public float crouchSpeed = 8f;
    public float standingCameraY = 0.6f;
    public float crouchCameraY = 0.2f;

    public bool isCrouching = false;

    private CharacterController controller;
    private Transform cameraHolder;
    private float targetHeight;
    private float currentHeight;

    void Start()
    {
        controller = GetComponent<CharacterController>();
        cameraHolder = transform.Find("CameraHolder");
        targetHeight = standingHeight;
        currentHeight = standingHeight;

        controller.height = standingHeight;
        controller.center = Vector3.zero;
    }

    void Update()
    {
        HandleCrouch();
        SmoothHeight();
    }

    void HandleCrouch()
    {
        if (Input.GetKey(KeyCode.LeftControl))
        {
            isCrouching = true;
            targetHeight = crouchHeight;
        }
        else
        {
            // The ray starts at the object's origin, so a low ceiling keeps the player crouched
            // after the key is released.
            if (!Physics.Raycast(transform.position, Vector3.up, standingHeight))
            {
                isCrouching = false;
                targetHeight = standingHeight;
            }
        }
    }

    void SmoothHeight()
    {
        // Moves a fixed fraction of the remaining gap each frame, about 13% with crouchSpeed 8 at
        // 60 fps, so the height eases in without quite arriving.
        currentHeight = Mathf.Lerp(currentHeight, targetHeight, Time.deltaTime * crouchSpeed);
        controller.height = currentHeight;
        controller.center = Vector3.zero;

        // Maps the height to 0..1: with heights 2 and 1, a current height of 1.5 gives 0.5 and a
        // camera target of 0.4.
        float heightPercent = (currentHeight - crouchHeight) / (standingHeight - crouchHeight);
        float targetCameraY = Mathf.Lerp(crouchCameraY, standingCameraY, heightPercent);
        Vector3 camPos = cameraHolder.localPosition;
        camPos.y = Mathf.Lerp(camPos.y, targetCameraY, Time.deltaTime * crouchSpeed);
        cameraHolder.localPosition = camPos;
    }

    public float GetCurrentCameraY()
    {
        float heightPercent = (currentHeight - crouchHeight) / (standingHeight - crouchHeight);
        return Mathf.Lerp(crouchCameraY, standingCameraY, heightPercent);
    }
}
