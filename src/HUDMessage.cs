/*
 * Shows one text line for displayTime seconds through a coroutine, with Instance set in Awake for
 * callers. ShowMessage stops any running timer first, so an earlier message's timeout cannot hide
 * a newer one.
 */
using UnityEngine;
using TMPro;
using System.Collections;

/// <summary>
/// Short on-screen message; a newer one replaces it and restarts the display time.
/// </summary>
public class HUDMessage : MonoBehaviour
{
    public static HUDMessage Instance;

    [Header("UI References")]
    public TextMeshProUGUI messageText;

    [Header("Settings")]
    public float displayTime = 2f;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // The text stays hidden until the first ShowMessage.
        messageText.gameObject.SetActive(false);
    }

    public void ShowMessage(string message)
    {
        StopAllCoroutines();
        StartCoroutine(ShowForTime(message));
    }

    IEnumerator ShowForTime(string message)
    {
        messageText.text = message;
        messageText.gameObject.SetActive(true);
        yield return new WaitForSeconds(displayTime);
        messageText.gameObject.SetActive(false);
    }
}
