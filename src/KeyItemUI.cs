using UnityEngine;
using TMPro;

/// <summary>
/// Panel showing a picked-up key; the next left click closes it and calls back once.
/// </summary>
public class KeyItemUI : MonoBehaviour
{
    public static KeyItemUI Instance;

    [Header("UI References")]
    public GameObject keyPanel;
    public UnityEngine.UI.Image keyIcon;
    public TextMeshProUGUI keyNameText;
    public TextMeshProUGUI keyDescriptionText;

    private System.Action onClosed;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        keyPanel.SetActive(false);
    }

    void Update()
    {
        if (onClosed == null) return;

        if (Input.GetMouseButtonDown(0))
        {
            keyPanel.SetActive(false);
            // Cleared before the call, so the callback runs only once.
            System.Action callback = onClosed;
            onClosed = null;
            callback();
        }
    }

    public void ShowKeyItem(InventoryItem item, System.Action onClose)
    {
        keyIcon.sprite = item.itemIcon;
        keyNameText.text = item.itemName;
        keyDescriptionText.text = item.itemDescription;
        keyPanel.SetActive(true);
        onClosed = onClose;
    }
}
