/*
 * Runs one conversation at a time in a fading panel. StartDialogue unlocks the cursor, disables
 * player movement and look, and types each line character by character. A left click either
 * finishes the line being typed or advances to the next. After the last line, EndDialogue may set
 * an objective from the NPC, then the panel fades out before control and the locked cursor return.
 * isDialogueActive gates both input and new conversations.
 */
using UnityEngine;
using TMPro;
using System.Collections;

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance;

    [Header("UI References")]
    public GameObject dialoguePanel;
    public TextMeshProUGUI nameText;
    public TextMeshProUGUI dialogueText;
    public TextMeshProUGUI continuePrompt;

    [Header("Typewriter Settings")]
    public float typewriterSpeed = 0.04f;
    public float panelFadeTime = 0.3f;

    private string[] currentLines;
    private int currentLineIndex = 0;
    private bool isTyping = false;
    private bool isDialogueActive = false;
    private CanvasGroup panelCanvasGroup;
    private Coroutine typewriterCoroutine;
    private NPCDialogue currentNPC;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        panelCanvasGroup = dialoguePanel.GetComponent<CanvasGroup>();
        if (panelCanvasGroup == null)
            panelCanvasGroup = dialoguePanel.AddComponent<CanvasGroup>();

        panelCanvasGroup.alpha = 0f;
        dialoguePanel.SetActive(false);
        continuePrompt.gameObject.SetActive(false);
    }

    void Update()
    {
        if (!isDialogueActive) return;

        if (Input.GetMouseButtonDown(0))
        {
            if (isTyping)
            {
                // Stopping the typewriter and writing the full line leaves the same state as if it
                // had finished on its own.
                StopCoroutine(typewriterCoroutine);
                dialogueText.text = currentLines[currentLineIndex];
                isTyping = false;
                continuePrompt.gameObject.SetActive(true);
            }
            else
            {
                NextLine();
            }
        }
    }

    public void StartDialogue(DialogueData data, NPCDialogue npc = null)
    {
        // A second call while a conversation runs is ignored rather than queued.
        if (isDialogueActive) return;
        // Cancels a fade-out still closing the last conversation, so it cannot close this one.
        StopAllCoroutines();

        currentNPC = npc;
        isDialogueActive = true;
        currentLines = data.lines;
        currentLineIndex = 0;
        nameText.text = data.npcName;

        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        PlayerMovement pm = Object.FindObjectOfType<PlayerMovement>();
        MouseLook ml = Object.FindObjectOfType<MouseLook>();
        if (pm != null) pm.enabled = false;
        if (ml != null) ml.enabled = false;

        dialoguePanel.SetActive(true);
        StartCoroutine(FadePanel(0f, 1f, panelFadeTime));

        ShowLine();
    }

    void ShowLine()
    {
        continuePrompt.gameObject.SetActive(false);
        // Keeps the handle so a click can stop exactly this coroutine.
        typewriterCoroutine = StartCoroutine(TypewriterEffect(currentLines[currentLineIndex]));
    }

    IEnumerator TypewriterEffect(string line)
    {
        isTyping = true;
        dialogueText.text = "";

        foreach (char letter in line.ToCharArray())
        {
            dialogueText.text += letter;
            // One character per typewriterSpeed seconds: a 50-character line at 0.04 takes 2
            // seconds.
            yield return new WaitForSeconds(typewriterSpeed);
        }

        isTyping = false;
        continuePrompt.gameObject.SetActive(true);
    }

    void NextLine()
    {
        currentLineIndex++;
        // On the last line the index passes the end, and EndDialogue clears isDialogueActive, so
        // Update no longer reads currentLines with it.
        if (currentLineIndex < currentLines.Length)
        {
            ShowLine();
        }
        else
        {
            EndDialogue();
        }
    }

    void EndDialogue()
    {
        // Cleared before the fade, so clicks stop and a new StartDialogue can begin while the
        // panel is still closing.
        isDialogueActive = false;
        continuePrompt.gameObject.SetActive(false);

        // Nothing is set when no NPC was passed or its objective is the empty string.
        if (currentNPC != null && currentNPC.objectiveAfterDialogue != "" 
            && ObjectiveManager.Instance != null)
        {
            if (currentNPC.isPermanentObjective)
                ObjectiveManager.Instance.SetPermanentObjective(currentNPC.objectiveAfterDialogue);
            else
                ObjectiveManager.Instance.SetObjective(currentNPC.objectiveAfterDialogue);
        }

        StartCoroutine(FadeAndClose());
    }

    IEnumerator FadeAndClose()
    {
        yield return StartCoroutine(FadePanel(1f, 0f, panelFadeTime));
        dialoguePanel.SetActive(false);

        // Player control comes back only after the fade completes.
        PlayerMovement pm = Object.FindObjectOfType<PlayerMovement>();
        MouseLook ml = Object.FindObjectOfType<MouseLook>();
        if (pm != null) pm.enabled = true;
        if (ml != null) ml.enabled = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    IEnumerator FadePanel(float startAlpha, float targetAlpha, float duration)
    {
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            // Alpha steps by Time.deltaTime; Lerp clamps t, so the last frame's overshoot is
            // harmless.
            panelCanvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, timer / duration);
            yield return null;
        }
        panelCanvasGroup.alpha = targetAlpha;
    }
}
