/*
 * Lets a scene object be picked up into a grid inventory. Interact ignores repeat or unassigned
 * pickups. A Key item is first shown by KeyItemUI and added only when that UI invokes the
 * callback, while other items are added at once. AddToInventory scans the InventoryManager grid
 * for the first cell where TryPlaceItem succeeds, passes the newest placed entry to InventoryUI,
 * and hides this object, or shows an "Inventory is full!" message.
 */
using UnityEngine;

public class WorldItem : MonoBehaviour
{
    [Header("Item Data")]
    public InventoryItem item;

    [Header("Interact Settings")]
    public string interactText = "Pick Up";

    /// <summary>
    /// Set only after a successful placement, so a full inventory lets the player try again.
    /// </summary>
    private bool hasBeenPickedUp = false;

    public void Interact()
    {
        if (hasBeenPickedUp) return;
        if (item == null)
        {
            Debug.LogError("WorldItem on " + gameObject.name + " has no item assigned!");
            return;
        }

        if (item.itemType == InventoryItem.ItemType.Key)
        {
            // Adding waits until KeyItemUI invokes this callback.
            KeyItemUI.Instance.ShowKeyItem(item, () =>
            {
                AddToInventory();
            });
        }
        else
        {
            AddToInventory();
        }
    }

    void AddToInventory()
    {
        bool placed = false;

        // Row-major scan: y is the outer loop, so (1, 0) is tried before (0, 1).
        for (int y = 0; y < InventoryManager.Instance.gridHeight; y++)
        {
            for (int x = 0; x < InventoryManager.Instance.gridWidth; x++)
            {
                if (InventoryManager.Instance.TryPlaceItem(item, x, y, false))
                {
                    placed = true;
                    Debug.Log("Item placed at: " + x + ", " + y);
                    InventoryUI invUI = FindObjectOfType<InventoryUI>(true);
                    if (invUI == null)
                    {
                        Debug.LogError("InventoryUI not found in scene!");
                        // This exits only the inner loop; placed is already true, so the outer
                        // loop stops and the object is still hidden.
                        break;
                    }
                    Debug.Log("InventoryUI found");
                    if (InventoryManager.Instance.placedItems.Count == 0)
                    {
                        Debug.LogError("placedItems list is empty!");
                        break;
                    }
                    // Takes the last entry of placedItems as the item just placed.
                    InventoryManager.PlacedItem lastItem = InventoryManager.Instance.placedItems[InventoryManager.Instance.placedItems.Count - 1];
                    Debug.Log("Calling AddItemToUI for: " + lastItem.item.itemName);
                    invUI.AddItemToUI(lastItem);
                    break;
                }
            }
            if (placed) break;
        }

        if (placed)
        {
            hasBeenPickedUp = true;
            gameObject.SetActive(false);
        }
        else
        {
            HUDMessage.Instance.ShowMessage("Inventory is full!");
        }
    }
}
