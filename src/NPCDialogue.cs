/*
 * Per-NPC dialogue settings; an empty objectiveAfterDialogue means no objective follows.
 */
using UnityEngine;

public class NPCDialogue : MonoBehaviour
{
    public DialogueData dialogueData;
    public bool isPermanentObjective = false;
    public string interactText = "Talk";

    [Header("Objective")]
    public string objectiveAfterDialogue = "";
}
