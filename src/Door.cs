/*
 * Swings the door about its vertical axis between its starting rotation and one turned by
 * openAngle. The swing is an eased coroutine that blocks further interaction while it runs. A
 * locked door opens only if the inventory holds requiredKey, and then it unlocks and opens in the
 * same call. A carving NavMeshObstacle starts enabled only for a locked door, is off while the
 * door moves, and comes back on each time the door finishes closing unlocked. HolmesOpenDoor lets
 * the pursuer open the door and later close it.
 */
using UnityEngine;
using System.Collections;

public class Door : MonoBehaviour
{
    [Header("Door Settings")]
    public float openAngle = 90f;
    public float openSpeed = 2f;
    public string interactText = "Open Door";

    [Header("Lock Settings")]
    public bool isLocked = false;
    public string lockedText = "Locked";
    public InventoryItem requiredKey;

    public bool isOpen = false;
    public bool isAnimating = false;

    private Quaternion closedRotation;
    private Quaternion openRotation;
    private AudioSource audioSource;

    [Header("Sound Settings")]
    public AudioClip openSound;
    public AudioClip closeSound;
    public AudioClip unlockSound;
    public AudioClip lockedSound;

    private UnityEngine.AI.NavMeshObstacle navMeshObstacle;

    void Start()
    {
        navMeshObstacle = gameObject.AddComponent<UnityEngine.AI.NavMeshObstacle>();
        navMeshObstacle.carving = true;
        navMeshObstacle.carvingMoveThreshold = 0f;
        navMeshObstacle.shape = UnityEngine.AI.NavMeshObstacleShape.Box;
        // The obstacle box has a fixed size in the door's local space, set regardless of the
        // door's mesh.
        navMeshObstacle.size = new Vector3(1.5f, 2f, 0.3f);

        navMeshObstacle.enabled = isLocked; 

        closedRotation = transform.rotation;
        // Only yaw changes, so the open pose is relative to how the door was placed; a negative
        // openAngle swings it the other way.
        openRotation = Quaternion.Euler(
            transform.eulerAngles.x,
            transform.eulerAngles.y + openAngle,
            transform.eulerAngles.z
        );
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        // Linear rolloff makes door sounds fade to silence at 10 units.
        audioSource.maxDistance = 10f;
    }

    public void Interact()
    {
        if (isAnimating) return;

        if (isLocked)
        {
            if (requiredKey != null && HasKey())
            {
                isLocked = false;
                navMeshObstacle.enabled = false; 
                if (!isOpen && !isLocked) navMeshObstacle.enabled = true;
                interactText = "Open Door";
                HUDMessage.Instance.ShowMessage("Door unlocked!");
                if (unlockSound != null) audioSource.PlayOneShot(unlockSound);
                StartCoroutine(AnimateDoor());
            }
            else
            {
                HUDMessage.Instance.ShowMessage("This door is locked...");
                if (lockedSound != null) audioSource.PlayOneShot(lockedSound);
            }
            return;
        }

        StartCoroutine(AnimateDoor());
    }

    bool HasKey()
    {
        // A match needs the very same InventoryItem reference as requiredKey among the placed
        // items.
        foreach (InventoryManager.PlacedItem p in InventoryManager.Instance.placedItems)
        {
            if (p.item == requiredKey) return true;
        }
        return false;
    }

    IEnumerator AnimateDoor()
    {
        isAnimating = true;
        navMeshObstacle.enabled = false;

        if (!isOpen && openSound != null)
            audioSource.PlayOneShot(openSound);
        else if (isOpen && closeSound != null)
            audioSource.PlayOneShot(closeSound);

        Quaternion startRotation = transform.rotation;
        // Direction is chosen from isOpen at the start; isOpen flips only after the swing ends.
        Quaternion targetRotation = isOpen ? closedRotation : openRotation;
        float timer = 0f;

        while (timer < 1f)
        {
            // An openSpeed of 2 makes the swing last half a second.
            timer += Time.deltaTime * openSpeed;
            // Cubic ease-out: a timer of 0.5 gives t = 1 - 0.5^3 = 0.875. Once the timer passes 1,
            // t exceeds 1, but Quaternion.Lerp clamps it and the rotation is snapped after the
            // loop.
            float t = 1f - Mathf.Pow(1f - timer, 3f);
            transform.rotation = Quaternion.Lerp(startRotation, targetRotation, t);
            yield return null;
        }

        transform.rotation = targetRotation;
        isOpen = !isOpen;
        interactText = isOpen ? "Close Door" : "Open Door";
        isAnimating = false;
        if (!isOpen && !isLocked) navMeshObstacle.enabled = true;
    }

    public void HolmesOpenDoor()
    {
        // Only a closed, unlocked, idle door responds; a locked one stays shut to the pursuer.
        if (isLocked) return;
        if (isAnimating) return;
        if (isOpen) return;
        StartCoroutine(HolmesDoorSequence());
    }

    /// <summary>
    /// Opens, holds 4 seconds, then closes; it waits 2 more first if the pursuer is still within 2
    /// units. A door the player has closed or is swinging meanwhile is left as it is.
    /// </summary>
    IEnumerator HolmesDoorSequence()
    {
        yield return StartCoroutine(AnimateDoor());
        yield return new WaitForSeconds(4f);
        if (Vector3.Distance(HolmesAI.Instance.transform.position, transform.position) > 2f)
        {
            if (isOpen && !isAnimating) yield return StartCoroutine(AnimateDoor());
        }
        else
        {
            yield return new WaitForSeconds(2f);
            if (isOpen && !isAnimating) yield return StartCoroutine(AnimateDoor());
        }
    }
}
