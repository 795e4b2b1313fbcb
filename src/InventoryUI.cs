using UnityEngine;

/// <summary>
/// Inventory panel toggled with Tab; one Image per grid cell, row by row, shows the item icons.
/// </summary>
public class InventoryUI : MonoBehaviour
{
    [Header("UI References")]
    public GameObject inventoryPanel;
    public KeyCode toggleKey = KeyCode.Tab;

    /// <summary>
    /// Built in Start under the panel, one per grid cell, row by row.
    /// </summary>
    [HideInInspector]
    public UnityEngine.UI.Image[] cellImages;

    void Start()
    {
        int width = InventoryManager.Instance.gridWidth;
        int height = InventoryManager.Instance.gridHeight;
        cellImages = new UnityEngine.UI.Image[width * height];
        for (int i = 0; i < cellImages.Length; i++)
        {
            GameObject cell = new GameObject("Cell " + (i % width) + "," + (i / width));
            cell.transform.SetParent(inventoryPanel.transform);
            cellImages[i] = cell.AddComponent<UnityEngine.UI.Image>();
            cellImages[i].enabled = false;
        }
        inventoryPanel.SetActive(false);
    }

    void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            inventoryPanel.SetActive(!inventoryPanel.activeSelf);
        }
    }

    public void AddItemToUI(InventoryManager.PlacedItem placed)
    {
        // A rotated item covers its height in columns and its width in rows.
        int placeWidth = placed.isRotated ? placed.item.height : placed.item.width;
        int placeHeight = placed.isRotated ? placed.item.width : placed.item.height;
        int gridWidth = InventoryManager.Instance.gridWidth;

        for (int x = placed.x; x < placed.x + placeWidth; x++)
        {
            for (int y = placed.y; y < placed.y + placeHeight; y++)
            {
                UnityEngine.UI.Image cell = cellImages[y * gridWidth + x];
                cell.sprite = placed.item.itemIcon;
                cell.enabled = true;
            }
        }
    }
}
