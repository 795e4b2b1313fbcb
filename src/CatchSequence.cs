/*
 * Runs the escape minigame that follows a catch by the chaser: player movement and look are
 * frozen, the view turns toward the chaser, and the escape key must be pressed a set number of
 * times before a countdown ends. StartCatchSequence sets the state and UI, then starts the
 * EscapeSequence coroutine, which polls input every frame. Reaching the press count leads to
 * EscapeSuccess and the fade-and-teleport coroutine. Running out of time leads to EscapeFailed and
 * the game-over scene load. HolmesAI calls in through the static Instance, and EscapeWithFade
 * writes back into HolmesAI's state and NavMeshAgent to send it back to patrol.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using TMPro;

public class CatchSequence : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest instance; HolmesAI.CatchPlayer reads it and will not start a
    /// catch while it is null.
    /// </summary>
    public static CatchSequence Instance;

    [Header("UI References")]
    public GameObject catchPanel;
    public GameObject fadePanel;
    public TextMeshProUGUI instructionText;
    public UnityEngine.UI.Image progressBar;

    [Header("Escape Settings")]
    public int totalButtonPresses = 20;
    /// <summary>
    /// Countdown length in seconds, drained with unscaled time in EscapeSequence.
    /// </summary>
    public float timeLimit = 10f;
    public KeyCode escapeKey = KeyCode.E;
    public string gameOverSceneName = "GameOver";

    [Header("References")]
    public Transform escapeSpawnPoint;

    [Header("Audio")]
    public AudioClip runningSound;
    public float runningSoundVolume = 0.8f;
    /// <summary>
    /// Created in Start as a non-spatial looping source at volume 0; EscapeWithFade raises the
    /// volume only when it plays the clip.
    /// </summary>
    private AudioSource audioSource;

    private int currentPresses = 0;
    private float timer;
    /// <summary>
    /// Keeps the EscapeSequence loop alive; cleared by the success and failure paths.
    /// </summary>
    private bool isEscaping = false;
    private Transform player;
    private PlayerMovement playerMovement;
    private MouseLook mouseLook;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Requires an object tagged Player in the scene; MouseLook is searched among that object's
        // children as well.
        player = GameObject.FindGameObjectWithTag("Player").transform;
        playerMovement = player.GetComponent<PlayerMovement>();
        mouseLook = player.GetComponentInChildren<MouseLook>();

        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.spatialBlend = 0f;
        audioSource.loop = true;
        audioSource.volume = 0f;

        if (runningSound != null)
        {
            audioSource.clip = runningSound;
        }
        else
        {
            Debug.LogError("Running sound is not assigned in CatchSequence!");
        }

        // Both panels start hidden; FadeScreen reactivates fadePanel whenever it runs.
        catchPanel.SetActive(false);
        fadePanel.SetActive(false);
    }

    /// <summary>
    /// Called by HolmesAI.CatchPlayer; resets the press count and the countdown so each catch
    /// starts fresh.
    /// </summary>
    public void StartCatchSequence()
    {
        Debug.Log("StartCatchSequence called!");

        isEscaping = true;
        currentPresses = 0;
        timer = timeLimit;

        if (playerMovement != null)
            playerMovement.enabled = false;

        if (mouseLook != null)
            mouseLook.enabled = false;

        // Rotate player to look at Holmes
        if (HolmesAI.Instance != null && player != null)
        {
            // Zeroing y turns the player only around the vertical axis; when both positions
            // coincide horizontally the rotation is skipped, since LookRotation has no direction
            // to face.
            Vector3 direction = HolmesAI.Instance.transform.position - player.position;
            direction.y = 0f;
            if (direction != Vector3.zero)
            {
                player.rotation = Quaternion.LookRotation(direction);
            }

            // The camera's parent is used as the pitch pivot and set to a 10 degree upward tilt
            // (negative x rotation).
            Transform cameraHolder = player.GetComponentInChildren<Camera>().transform.parent;
            if (cameraHolder != null)
            {
                cameraHolder.localRotation = Quaternion.Euler(-10f, 0f, 0f);
            }
        }

        catchPanel.SetActive(true);
        progressBar.fillAmount = 0;
        instructionText.text = "Press E to Escape!";

        // The cursor is freed for the minigame; both the success and failure paths lock and hide
        // it again.
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;

        StartCoroutine(EscapeSequence());
    }

    /// <summary>
    /// The countdown uses unscaled time, so it runs whatever Time.timeScale is. With a 10 s limit,
    /// after 2.3 s the timer is 7.7 and the text shows 8 through CeilToInt. The key is checked
    /// before the timeout, so a final press on the frame the time runs out still counts as success.
    /// </summary>
    IEnumerator EscapeSequence()
    {
        while (isEscaping)
        {
            timer -= Time.unscaledDeltaTime;
            // Fraction of required presses made so far; for example, 5 of 20 gives 0.25.
            progressBar.fillAmount = (float)currentPresses / totalButtonPresses;
            instructionText.text = "Press E to Escape! (" + Mathf.CeilToInt(timer) + "s)";

            // GetKeyDown is true only on the frame the key goes down, so holding the key counts as
            // one press.
            if (Input.GetKeyDown(escapeKey))
            {
                currentPresses++;
                if (currentPresses >= totalButtonPresses)
                {
                    EscapeSuccess();
                    yield break;
                }
            }

            if (timer <= 0f)
            {
                StartCoroutine(EscapeFailed());
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// StopAllCoroutines halts every coroutine on this component before the chaser's stumble
    /// animation and the escape coroutine start.
    /// </summary>
    void EscapeSuccess()
    {
        isEscaping = false;
        StopAllCoroutines();

        catchPanel.SetActive(true);

        // Trigger stumble fall
        HolmesAnimator holmesAnimator = HolmesAI.Instance.GetComponentInChildren<HolmesAnimator>();
        if (holmesAnimator != null)
        {
            holmesAnimator.TriggerStumbleFall();
        }

        StartCoroutine(EscapeWithFade());
    }

    /// <summary>
    /// Order: running sound, 0.5 s fade to black, 1 s of darkness, sound stop, teleport, chaser
    /// reset, 0.5 s pause, controls restored, 0.5 s fade in. Controls come back while the screen is
    /// still black.
    /// </summary>
    IEnumerator EscapeWithFade()
    {
        catchPanel.SetActive(false);

        // Start running sound immediately
        if (runningSound != null)
        {
            audioSource.volume = runningSoundVolume;
            audioSource.Play();
        }

        // Fade to black
        yield return StartCoroutine(FadeScreen(0f, 1f, 0.5f));

        // Wait 1 second in darkness
        yield return new WaitForSeconds(1f);

        // Stop sound
        audioSource.Stop();

        // Teleport player
        if (escapeSpawnPoint != null && player != null)
        {
            // An enabled CharacterController overrides direct writes to the transform, so it is
            // switched off around the position change.
            CharacterController controller = player.GetComponent<CharacterController>();
            if (controller != null)
                controller.enabled = false;

            player.position = escapeSpawnPoint.position;

            if (controller != null)
                controller.enabled = true;
        }
        else
        {
            Debug.LogError("Escape Spawn Point is not assigned!");
        }

        // Reset Holmes
        if (HolmesAI.Instance != null)
        {
            // CatchPlayer left the agent stopped, so it is resumed here, given patrol speed and
            // cleared of its path along with the state change.
            HolmesAI.Instance.currentState = HolmesAI.HolmesState.Patrolling;
            HolmesAI.Instance.GetComponent<UnityEngine.AI.NavMeshAgent>().isStopped = false;
            HolmesAI.Instance.GetComponent<UnityEngine.AI.NavMeshAgent>().speed = HolmesAI.Instance.patrolSpeed;
            HolmesAI.Instance.GetComponent<UnityEngine.AI.NavMeshAgent>().ResetPath();
        }

        yield return new WaitForSeconds(0.5f);

        if (playerMovement != null)
            playerMovement.enabled = true;

        if (mouseLook != null)
            mouseLook.enabled = true;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Fade in
        yield return StartCoroutine(FadeScreen(1f, 0f, 0.5f));
    }

    /// <summary>
    /// Linearly moves the CanvasGroup alpha on fadePanel over unscaled time, adding a CanvasGroup
    /// if none exists. For 0 to 1 over 0.5 s, alpha is 0.5 after 0.25 s. The last step can
    /// overshoot, so alpha is set to the target afterward. The panel is hidden only after a fade to
    /// fully transparent, so a fade to black leaves it showing.
    /// </summary>
    IEnumerator FadeScreen(float startAlpha, float targetAlpha, float duration)
    {
        fadePanel.SetActive(true);
        CanvasGroup canvasGroup = fadePanel.GetComponent<CanvasGroup>();
        if (canvasGroup == null)
            canvasGroup = fadePanel.AddComponent<CanvasGroup>();

        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.unscaledDeltaTime;
            float progress = timer / duration;
            canvasGroup.alpha = Mathf.Lerp(startAlpha, targetAlpha, progress);
            yield return null;
        }

        canvasGroup.alpha = targetAlpha;

        if (targetAlpha == 0f)
        {
            fadePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Failure path: hides the panel, gives controls back and relocks the cursor. Time.timeScale is
    /// set to 1 so the scaled 0.3 s wait runs at normal speed before the scene named by
    /// gameOverSceneName loads.
    /// </summary>
    IEnumerator EscapeFailed()
    {
        isEscaping = false;
        catchPanel.SetActive(false);

        if (playerMovement != null)
            playerMovement.enabled = true;

        if (mouseLook != null)
            mouseLook.enabled = true;

        Time.timeScale = 1f;

        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        yield return new WaitForSeconds(0.3f);

        if (gameOverSceneName != "")
        {
            SceneManager.LoadScene(gameOverSceneName);
        }
        else
        {
            Debug.LogError("Game Over scene name is not set in CatchSequence!");
        }
    }

    /// <summary>
    /// Same linear interpolation as FadeScreen, applied to the audio volume over unscaled time and
    /// snapped to the target at the end.
    /// </summary>
    IEnumerator FadeRunningSound(float startVolume, float targetVolume, float duration)
    {
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.unscaledDeltaTime;
            float progress = timer / duration;
            audioSource.volume = Mathf.Lerp(startVolume, targetVolume, progress);
            yield return null;
        }
        audioSource.volume = targetVolume;
    }
}
