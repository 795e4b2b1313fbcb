/*
 * When interacted with, freezes player movement and look, optionally fades in a looping drone,
 * waits, fades the drone and then the screen to black, and loads the next scene. The isSleeping
 * flag is never cleared here, so the sequence runs once per scene load.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class BedInteract : MonoBehaviour
{
    public string interactText = "Sleep";

    [Header("Audio")]
    public AudioClip[] breathingSlowdown;
    public AudioClip ambientDrone;

    [Header("UI")]
    public GameObject fadePanel;

    [Header("Settings")]
    public string nextSceneName = "Night2";
    public float fallAsleepDelay = 3f;

    private AudioSource audioSource;
    private bool isSleeping = false;

    void Start()
    {
        audioSource = gameObject.AddComponent<AudioSource>();
        audioSource.spatialBlend = 0f;
        audioSource.volume = 0f;
    }

    public void Interact()
    {
        if (isSleeping) return;
        isSleeping = true;
        StartCoroutine(FallAsleep());
    }

    IEnumerator FallAsleep()
    {
        // Looked up by type when sleep starts; either one missing is just skipped.
        PlayerMovement pm = Object.FindObjectOfType<PlayerMovement>();
        MouseLook ml = Object.FindObjectOfType<MouseLook>();

        if (pm != null) pm.enabled = false;
        if (ml != null) ml.enabled = false;

        // Start ambient drone
        if (ambientDrone != null)
        {
            audioSource.clip = ambientDrone;
            audioSource.loop = true;
            audioSource.Play();
            yield return StartCoroutine(FadeAudio(0f, 0.3f, 1f));
        }

        // With defaults the whole sequence takes 1 + 3 + 1 + 1.5 = 6.5 seconds with a drone, 5.5
        // without.
        yield return new WaitForSeconds(fallAsleepDelay);

        // Fade to black
        yield return StartCoroutine(FadeAudio(0.3f, 0f, 1f));
        audioSource.Stop();
        yield return StartCoroutine(FadeScreen(0f, 1f, 1.5f));

        SceneManager.LoadScene(nextSceneName);
    }

    IEnumerator FadeScreen(float startAlpha, float targetAlpha, float duration)
    {
        // The panel is switched on before the fade and gets a CanvasGroup added if it has none, so
        // any GameObject can serve as the fade panel.
        fadePanel.SetActive(true);
        CanvasGroup cg = fadePanel.GetComponent<CanvasGroup>();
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
    }

    IEnumerator FadeAudio(float startVolume, float targetVolume, float duration)
    {
        float timer = 0f;
        while (timer < duration)
        {
            timer += Time.deltaTime;
            // Lerp clamps the overshooting last frame's t to 1; the assignment after the loop
            // snaps the exact target.
            audioSource.volume = Mathf.Lerp(startVolume, targetVolume, timer / duration);
            yield return null;
        }
        audioSource.volume = targetVolume;
    }
}
