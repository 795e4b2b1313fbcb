/*
 * Asset holding a speaker name and the lines shown one at a time.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Dialogue/DialogueData")]
public class DialogueData : ScriptableObject
{
    [Header("NPC Info")]
    public string npcName;

    [Header("Dialogue Lines")]
    [TextArea(2, 5)]
    public string[] lines;
}
