/*
 * Plays two independent layers of non-positional sound from one object: a background track that
 * fades in, holds and fades out with random pauses between tracks, and one-shot clips drawn at
 * random from a pooled set at random intervals. Start creates both AudioSources and fills the pool
 * before launching the two coroutines. The coroutines then run for the object's lifetime and read
 * that state on each pass. FadeAtmosphere is the only code that changes the background volume
 * after Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AmbientSoundManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake so other scripts can reach it from their own Start.
    /// </summary>
    public static AmbientSoundManager Instance;

    [Header("Background Atmosphere")]
    public AudioClip[] atmosphereTracks;
    public float atmosphereMinVolume = 0.1f;
    public float atmosphereMaxVolume = 0.3f;
    public float atmosphereFadeTime = 3f;
    public float atmosphereMinInterval = 5f;
    public float atmosphereMaxInterval = 15f;

    [Header("Random Ambient Sounds")]
    public AudioClip[] creakSounds;
    public AudioClip[] distantFootstepSounds;
    public AudioClip[] windSounds;
    public AudioClip[] pianoSounds;

    [Header("Random Timing")]
    public float minTimeBetweenSounds = 5f;
    public float maxTimeBetweenSounds = 20f;

    private AudioSource atmosphereSource;
    private AudioSource randomSource;

    /// <summary>
    /// Built once in Start from the four category arrays, skipping null entries; later edits to
    /// those arrays do not reach it.
    /// </summary>
    private List<AudioClip> allRandomSounds = new List<AudioClip>();

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        atmosphereSource = gameObject.AddComponent<AudioSource>();
        atmosphereSource.loop = false;
        atmosphereSource.spatialBlend = 0f;
        atmosphereSource.volume = 0f;

        randomSource = gameObject.AddComponent<AudioSource>();
        randomSource.spatialBlend = 0f;
        randomSource.volume = 0.4f;

        AddSoundsToPool(creakSounds);
        AddSoundsToPool(distantFootstepSounds);
        AddSoundsToPool(windSounds);
        AddSoundsToPool(pianoSounds);

        StartCoroutine(AtmosphereLoop());
        StartCoroutine(RandomSoundLoop());
    }

    void AddSoundsToPool(AudioClip[] clips)
    {
        if (clips == null) return;
        foreach (AudioClip clip in clips)
        {
            if (clip != null) allRandomSounds.Add(clip);
        }
    }

    IEnumerator AtmosphereLoop()
    {
        while (true)
        {
            if (atmosphereTracks != null && atmosphereTracks.Length > 0)
            {
                AudioClip track = atmosphereTracks[Random.Range(0, atmosphereTracks.Length)];
                // Float Random.Range includes both ends, so with defaults each track peaks
                // somewhere from 0.1 to 0.3.
                float targetVolume = Random.Range(atmosphereMinVolume, atmosphereMaxVolume);

                atmosphereSource.clip = track;
                atmosphereSource.Play();

                yield return StartCoroutine(FadeAtmosphere(0f, targetVolume));
                // Total audible time equals the clip length: fade-in, this wait, then the
                // fade-out ending with the clip. A track shorter than both fades gives a
                // negative wait, which returns at once.
                yield return new WaitForSeconds(track.length - 2f * atmosphereFadeTime);
                yield return StartCoroutine(FadeAtmosphere(targetVolume, 0f));

                float pause = Random.Range(atmosphereMinInterval, atmosphereMaxInterval);
                yield return new WaitForSeconds(pause);
            }
            else
            {
                // With no tracks assigned the loop checks once a second, so tracks assigned later
                // are still picked up.
                yield return new WaitForSeconds(1f);
            }
        }
    }

    /// <summary>
    /// Steps the volume each frame over atmosphereFadeTime. Mathf.Lerp clamps t, so a frame that
    /// overshoots lands on the target, and the assignment after the loop snaps it exactly. Example
    /// with 3 s: at timer 1.5, a fade from 0 to 0.2 gives 0.1.
    /// </summary>
    IEnumerator FadeAtmosphere(float startVolume, float targetVolume)
    {
        float timer = 0f;
        while (timer < atmosphereFadeTime)
        {
            timer += Time.deltaTime;
            float t = timer / atmosphereFadeTime;
            atmosphereSource.volume = Mathf.Lerp(startVolume, targetVolume, t);
            yield return null;
        }
        atmosphereSource.volume = targetVolume;
    }

    IEnumerator RandomSoundLoop()
    {
        while (true)
        {
            // The wait comes before the first sound, so nothing plays for at least
            // minTimeBetweenSounds after Start.
            float wait = Random.Range(minTimeBetweenSounds, maxTimeBetweenSounds);
            yield return new WaitForSeconds(wait);

            if (allRandomSounds.Count > 0)
            {
                AudioClip clip = allRandomSounds[Random.Range(0, allRandomSounds.Count)];
                randomSource.PlayOneShot(clip);
            }
        }
    }

    public void PlaySoundAtPosition(AudioClip clip, Vector3 position, float volume = 1f)
    {
        // Unlike the layers above, this sound is positional, played from a temporary object Unity
        // places at the given point.
        AudioSource.PlayClipAtPoint(clip, position, volume);
    }
}
