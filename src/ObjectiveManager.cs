using UnityEngine;
using TMPro;
using System.Collections;

/// <summary>
/// Shows the current objective; a temporary one replaces the permanent one for a while.
/// </summary>
public class ObjectiveManager : MonoBehaviour
{
    public static ObjectiveManager Instance;

    [Header("UI References")]
    public TextMeshProUGUI objectiveText;

    [Header("Settings")]
    public float temporaryObjectiveTime = 5f;

    private string permanentObjective = "";

    void Awake()
    {
        Instance = this;
    }

    public void SetPermanentObjective(string objective)
    {
        // Cancels a temporary objective still on screen.
        StopAllCoroutines();
        permanentObjective = objective;
        objectiveText.text = objective;
    }

    public void SetObjective(string objective)
    {
        StopAllCoroutines();
        StartCoroutine(ShowTemporary(objective));
    }

    IEnumerator ShowTemporary(string objective)
    {
        objectiveText.text = objective;
        yield return new WaitForSeconds(temporaryObjectiveTime);
        objectiveText.text = permanentObjective;
    }
}
