/*
 * Makes the object's collider a trigger zone with its own looping 2D ambience, which fades in when
 * the Player-tagged object enters. A static reference shared by every instance remembers the last
 * entered zone, so entering a new zone fades the previous one out. Entering also plays a random
 * enter clip through AmbientSoundManager, enables an assigned bed's collider and may set its scene
 * name, and sets a normal or permanent objective on ObjectiveManager. Each source starts playing
 * silently in Start, so the fades only change volume.
 */
using UnityEngine;

public class RoomAmbience : MonoBehaviour
{
    [Header("Room Settings")]
    public string roomName = "Room";

    [Header("Room Sounds")]
    public AudioClip[] roomEnterSounds;

    [Header("Ambience Settings")]
    public AudioClip roomAmbience;
    public float ambienceVolume = 0.2f;
    public float fadeTime = 2f;

    [Header("Objective Settings")]
    public string roomObjective = "";
    public bool isPermanentObjective = false;

    [Header("Trigger Settings")]
    public bool destroyAfterEnter = false;

    [Header("Bed Settings")]
    public BedInteract bedToActivate;
    public string bedNextSceneName = "";

    private AudioSource ambienceSource;
    private bool playerInRoom;
    /// <summary>
    /// Shared by all instances; the next zone entered calls StopAmbience on it.
    /// </summary>
    private static RoomAmbience currentRoom;

    void Start()
    {
        // Set up collider
        var col = GetComponent<Collider>();
        // A trigger makes OnTriggerEnter and OnTriggerExit fire instead of physical collisions.
        if (col != null) col.isTrigger = true;

        // Set up 2D ambience source
        ambienceSource = gameObject.AddComponent<AudioSource>();
        ambienceSource.loop = true;
        ambienceSource.spatialBlend = 0f;
        // Starts silent and stays playing; the volume is only raised once the player enters.
        ambienceSource.volume = 0f;

        if (roomAmbience != null)
        {
            ambienceSource.clip = roomAmbience;
            ambienceSource.Play();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player")) return;

        playerInRoom = true;

        // Stop previous room's ambience
        if (currentRoom != null && currentRoom != this)
        {
            currentRoom.StopAmbience();
        }
        currentRoom = this;

        if (roomEnterSounds != null && roomEnterSounds.Length > 0)
        {
            // The int overload of Random.Range excludes the max, so the index is 0 to Length-1.
            AudioClip enterSound = roomEnterSounds[Random.Range(0, roomEnterSounds.Length)];
            AmbientSoundManager.Instance.PlaySoundAtPosition(enterSound, other.transform.position, 0.5f);
        }
        if (bedToActivate != null)
        {
            bedToActivate.gameObject.GetComponent<Collider>().enabled = true;
            //get next scene name and apply to bedToActivate
            if (bedNextSceneName != "") bedToActivate.nextSceneName = bedNextSceneName;
        }
        if (destroyAfterEnter)
        {
            // Destroy takes effect after the current frame, so the lines below still run this
            // frame.
            Destroy(gameObject);
        }

        // Fade in room ambience
        StopAllCoroutines();
        StartCoroutine(FadeAmbience(ambienceSource.volume, ambienceVolume));
        if (roomObjective != "" && ObjectiveManager.Instance != null)
        {
            if (isPermanentObjective)
            {
                ObjectiveManager.Instance.SetPermanentObjective(roomObjective);
            }
            else
            {
                ObjectiveManager.Instance.SetObjective(roomObjective);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!other.CompareTag("Player")) return;
        playerInRoom = false;
    }

    /// <summary>
    /// Called by the next entered zone; the clip keeps playing at volume zero.
    /// </summary>
    public void StopAmbience()
    {
        StopAllCoroutines();
        StartCoroutine(FadeAmbience(ambienceSource.volume, 0f));
    }

    System.Collections.IEnumerator FadeAmbience(float startVolume, float targetVolume)
    {
        float timer = 0f;
        while (timer < fadeTime)
        {
            timer += Time.deltaTime;
            float t = timer / fadeTime;
            // Ease-out cubic: at t = 0.5 smoothed is 1 - 0.125 = 0.875, so most of the change
            // happens early.
            float smoothed = 1f - Mathf.Pow(1f - t, 3f);
            ambienceSource.volume = Mathf.Lerp(startVolume, targetVolume, smoothed);
            yield return null;
        }
        // Snaps to the exact target; with fadeTime zero or less the loop is skipped and the volume
        // jumps straight here.
        ambienceSource.volume = targetVolume;
    }
}
