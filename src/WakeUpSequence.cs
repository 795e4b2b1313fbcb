/*
 * Runs a one-time opening at scene start: the fade panel is held black through a CanvasGroup, the
 * Player-tagged object is moved to a spawn point and turned toward a target, and PlayerMovement
 * and MouseLook are disabled. The WakeUp coroutine then plays a scream after a delay, ramps a
 * looping heartbeat up during the scream and down after it, fades the panel out, re-enables the
 * controls, locks and hides the cursor, and sets a permanent objective. FadeScreen and FadeAudio
 * are linear helpers that WakeUp waits on in order.
 */
using UnityEngine;
using System.Collections;

public class WakeUpSequence : MonoBehaviour
{
    [Header("References")]
    public GameObject fadePanel;
    public Transform playerWakeUpPosition;
    public Transform bedLookTarget;

    [Header("Audio")]
    public AudioClip screamSound;
    public float screamVolume = 1f;
    public AudioClip heartbeatSound;

    [Header("Settings")]
    public float screamDelay = 0.5f;
    public float wakeUpFadeTime = 2f;
    public float heartbeatFadeTime = 3f;

    [Header("Objective")]
    public string wakeUpObjective = "Something is wrong. Find out what happened.";

    private AudioSource audioSource;
    private AudioSource heartbeatSource;

    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.spatialBlend = 0f;
        audioSource.volume = 0f;

        // A separate looping source lets the heartbeat volume be ramped independently of the
        // one-shot scream.
        heartbeatSource = gameObject.AddComponent<AudioSource>();
        heartbeatSource.spatialBlend = 0f;
        heartbeatSource.loop = true;
        heartbeatSource.volume = 0f;

        if (heartbeatSound != null)
        {
            heartbeatSource.clip = heartbeatSound;
            // Must start playing before ramp
            heartbeatSource.Play();
        }

        // Setup black screen
        if (fadePanel != null)
        {
            fadePanel.SetActive(true);
            var cg = fadePanel.GetComponent<CanvasGroup>();
            if (cg == null) cg = fadePanel.AddComponent<CanvasGroup>();
            cg.alpha = 1f;
        }

        // Position player in bed
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null && playerWakeUpPosition != null)
        {
            var cc = player.GetComponent<CharacterController>();
            // An enabled CharacterController can override a direct position change, so it is
            // switched off around the move.
            if (cc != null) cc.enabled = false;
            player.transform.position = playerWakeUpPosition.position;
            if (cc != null) cc.enabled = true;

            // Look at the bed
            if (bedLookTarget != null)
            {
                Vector3 lookDir = bedLookTarget.position - player.transform.position;
                // Flattening the direction keeps the player upright, turning only around the
                // vertical axis.
                lookDir.y = 0f;
                player.transform.rotation = Quaternion.LookRotation(lookDir);
            }
        }

        // Freeze player movement
        var move = FindObjectOfType<PlayerMovement>();
        var look = FindObjectOfType<MouseLook>();
        if (move != null) move.enabled = false;
        if (look != null) look.enabled = false;

        StartCoroutine(WakeUp());
    }

    IEnumerator WakeUp()
    {
        // Wait a moment then scream
        yield return new WaitForSeconds(screamDelay);

        if (screamSound != null)
        {
            audioSource.PlayOneShot(screamSound, screamVolume);
        }

        // Fade heartbeat up
        Coroutine heartbeatUp = StartCoroutine(FadeAudio(heartbeatSource, 0f, 0.5f, heartbeatFadeTime));

        // Wait for scream to finish
        yield return new WaitForSeconds(screamSound != null ? screamSound.length : 2f);

        // Fade heartbeat out, from wherever a fade-up cut short by a short scream has reached
        StopCoroutine(heartbeatUp);
        // Yielding on StartCoroutine waits for the fade to finish before the next step.
        yield return StartCoroutine(FadeAudio(heartbeatSource, heartbeatSource.volume, 0f, heartbeatFadeTime));
        // Stops the silent loop once it has faded to zero.
        heartbeatSource.Stop();

        // Fade screen in
        yield return StartCoroutine(FadeScreen(1f, 0f, wakeUpFadeTime));

        // Unlock player
        var move = FindObjectOfType<PlayerMovement>();
        var look = FindObjectOfType<MouseLook>();
        if (move != null) move.enabled = true;
        if (look != null) look.enabled = true;

        // The cursor is locked only once the controls are back.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Set up objective
        if (ObjectiveManager.Instance != null && wakeUpObjective != "")
        {
            ObjectiveManager.Instance.SetPermanentObjective(wakeUpObjective);
        }
    }

    IEnumerator FadeScreen(float startAlpha, float targetAlpha, float duration)
    {
        // Without a panel the screen fade is skipped and WakeUp continues at once.
        if (fadePanel == null) yield break;
        var cg = fadePanel.GetComponent<CanvasGroup>();
        if (cg == null) cg = fadePanel.AddComponent<CanvasGroup>();

        float timer = 0f;
        cg.alpha = startAlpha;

        while (timer < duration)
        {
            timer += Time.deltaTime;
            cg.alpha = Mathf.Lerp(startAlpha, targetAlpha, timer / duration);
            yield return null;
        }

        cg.alpha = targetAlpha;
        // The panel is deactivated only after a fade to zero; a fade to black leaves it active.
        if (targetAlpha == 0f) fadePanel.SetActive(false);
    }

    IEnumerator FadeAudio(AudioSource source, float startVolume, float targetVolume, float duration)
    {
        float timer = 0f;
        source.volume = startVolume;

        // Lerp clamps t above 1 on the last frame; a duration of zero or less skips the loop and
        // jumps to the target.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            source.volume = Mathf.Lerp(startVolume, targetVolume, timer / duration);
            yield return null;
        }

        source.volume = targetVolume;
    }
}
