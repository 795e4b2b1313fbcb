/*
 * Each frame casts one ray from the child camera along its forward direction, up to reach. It
 * checks the first collider hit for Door, WorldItem, BedInteract or NPCDialogue, in that order of
 * precedence. The match's prompt is shown, and the interact key uses it; a character is talked to
 * through DialogueManager.Instance. When nothing matches, the prompt is emptied and hidden.
 */
using UnityEngine;
using TMPro;

/// <summary>
/// Looks along the camera for a door, item, bed or character in reach, shows its prompt and uses
/// it on the interact key.
/// </summary>
public class PlayerInteract : MonoBehaviour
{
    [Header("Interact Settings")]
    public float reach = 2.5f;
    public KeyCode interactKey = KeyCode.E;

    [Header("UI References")]
    public TextMeshProUGUI promptText;

    private Camera playerCamera;

    void Start()
    {
        playerCamera = GetComponentInChildren<Camera>();
    }

    void Update()
    {
        RaycastHit hit;
        string prompt = "";
        bool use = Input.GetKeyDown(interactKey);

        // Only the nearest collider counts, so anything solid in front hides a target.
        if (Physics.Raycast(playerCamera.transform.position, playerCamera.transform.forward, out hit, reach))
        {
            Door door = hit.collider.GetComponent<Door>();
            WorldItem worldItem = hit.collider.GetComponent<WorldItem>();
            BedInteract bed = hit.collider.GetComponent<BedInteract>();
            NPCDialogue npc = hit.collider.GetComponent<NPCDialogue>();

            if (door != null)
            {
                // A locked door shows lockedText, but Interact is still called on it.
                prompt = door.isLocked ? door.lockedText : door.interactText;
                if (use) door.Interact();
            }
            else if (worldItem != null)
            {
                prompt = worldItem.interactText;
                if (use) worldItem.Interact();
            }
            else if (bed != null)
            {
                prompt = bed.interactText;
                if (use) bed.Interact();
            }
            else if (npc != null)
            {
                prompt = npc.interactText;
                if (use) DialogueManager.Instance.StartDialogue(npc.dialogueData, npc);
            }
        }

        promptText.text = prompt;
        promptText.gameObject.SetActive(prompt != "");
    }
}
