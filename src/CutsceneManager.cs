/*
 * Holds a single scene-wide flag that other scripts read and set through the static Instance
 * assigned in Awake.
 */
using UnityEngine;

public class CutsceneManager : MonoBehaviour
{
    public static CutsceneManager Instance;
    private bool isCutscenePlaying = false;

    void Awake()
    {
        Instance = this;
    }

    public bool IsCutscenePlaying()
    {
        return isCutscenePlaying;
    }

    public void SetCutscenePlaying(bool value)
    {
        isCutscenePlaying = value;
    }
}
