/*
 * Gives the pursuer three AudioSources on its own object: footsteps, a partly 3D voice, and a
 * looping breath. UpdateAudioState takes the current state and advances the footstep timer and
 * breath volume by Time.deltaTime, so calling it once per frame keeps step intervals and fades in
 * seconds. Voice clips play when the state first becomes Searching, and when OnSpotPlayer or
 * OnCatchPlayer is called.
 */
using UnityEngine;

public class HolmesAudio : MonoBehaviour
{
    [Header("Footstep Sounds")]
    public AudioClip[] patrolFootsteps;
    public AudioClip[] chaseFootsteps;
    public float patrolStepInterval = 0.6f;
    public float chaseStepInterval = 0.3f;

    [Header("Voice Sounds")]
    public AudioClip[] spotSounds;
    public AudioClip[] searchSounds;
    public AudioClip[] catchSounds;
    public AudioClip breathingLoop;

    [Header("Audio Settings")]
    public float footstepVolume = 1f;
    public float voiceVolume = 0.8f;
    public float maxHearingDistance = 30f;

    private AudioSource footstepSource;
    private AudioSource voiceSource;
    private AudioSource breathingSource;
    private float stepTimer;
    private HolmesAI.HolmesState lastState;

    private void Start()
    {
        footstepSource = gameObject.AddComponent<AudioSource>();
        footstepSource.spatialBlend = 1f;
        footstepSource.rolloffMode = AudioRolloffMode.Linear;
        footstepSource.minDistance = 1f;
        footstepSource.maxDistance = maxHearingDistance;
        footstepSource.volume = footstepVolume;

        voiceSource = gameObject.AddComponent<AudioSource>();
        // A blend of 0.7 keeps part of the voice independent of distance and direction.
        voiceSource.spatialBlend = 0.7f;
        voiceSource.rolloffMode = AudioRolloffMode.Linear;
        voiceSource.minDistance = 2f;
        voiceSource.maxDistance = maxHearingDistance;
        voiceSource.volume = voiceVolume;

        breathingSource = gameObject.AddComponent<AudioSource>();
        breathingSource.spatialBlend = 1f;
        breathingSource.rolloffMode = AudioRolloffMode.Linear;
        breathingSource.minDistance = 1f;
        // With the default 30, breathing dies out at 15 units, half the footstep range.
        breathingSource.maxDistance = maxHearingDistance * 0.5f;
        breathingSource.loop = true;
        // Starts silent, and HandleBreathing fades it in from the first update.
        breathingSource.volume = 0f;

        if (breathingLoop != null)
        {
            breathingSource.clip = breathingLoop;
            breathingSource.Play();
        }
    }

    public void UpdateAudioState(HolmesAI.HolmesState state)
    {
        HandleFootsteps(state);
        HandleBreathing(state);

        // Compares with the previous call's state, so the search sound plays once on entry rather
        // than on every call.
        if (state == HolmesAI.HolmesState.Searching && lastState != HolmesAI.HolmesState.Searching)
        {
            PlayRandomClip(voiceSource, searchSounds);
        }

        lastState = state;
    }

    private void HandleFootsteps(HolmesAI.HolmesState state)
    {
        // In any other state the timer resets, so the first step after returning to a moving state
        // waits a full interval.
        if (state != HolmesAI.HolmesState.Patrolling && 
            state != HolmesAI.HolmesState.Chasing && 
            state != HolmesAI.HolmesState.Searching)
        {
            stepTimer = 0f;
            return;
        }

        float interval = state == HolmesAI.HolmesState.Chasing ? chaseStepInterval : patrolStepInterval;
        stepTimer += Time.deltaTime;

        // Example: chasing at 60 fps, 0.3 s takes 18 frames; leftover time is dropped on reset,
        // not carried over.
        if (stepTimer >= interval)
        {
            stepTimer = 0f;
            AudioClip[] clips = state == HolmesAI.HolmesState.Chasing ? chaseFootsteps : patrolFootsteps;
            PlayRandomClip(footstepSource, clips);
        }
    }

    private void HandleBreathing(HolmesAI.HolmesState state)
    {
        float targetVolume = state switch
        {
            HolmesAI.HolmesState.Chasing => 0.8f,
            HolmesAI.HolmesState.Searching => 0.4f,
            _ => 0.1f
        };

        // Each frame the volume moves twice deltaTime of the remaining gap, about 3% at 60 fps,
        // toward 0.8, 0.4 or the 0.1 floor.
        breathingSource.volume = Mathf.Lerp(breathingSource.volume, targetVolume, Time.deltaTime * 2f);
    }

    public void OnSpotPlayer()
    {
        PlayRandomClip(voiceSource, spotSounds);
    }

    public void OnCatchPlayer()
    {
        PlayRandomClip(voiceSource, catchSounds);
    }

    private void PlayRandomClip(AudioSource source, AudioClip[] clips)
    {
        // An unassigned or empty clip array plays nothing.
        if (clips == null || clips.Length == 0) return;
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        source.PlayOneShot(clip);
    }
}
