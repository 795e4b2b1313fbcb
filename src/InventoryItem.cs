/*
 * Defines an editor-created item asset holding its display text and icon, a category, and the cell
 * width and height it fills in the inventory grid.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Inventory/Item")]
public class InventoryItem : ScriptableObject
{
    [Header("Item Info")]
    public string itemName;
    public Sprite itemIcon;
    public string itemDescription;

    [Header("Item Type")]
    public ItemType itemType;

    [Header("Grid Size")]
    public int width = 1;
    public int height = 1;

    public enum ItemType
    {
        Key,
        Document,
        Weapon,
        Ammo,
        Medicine,
        Misc
    }
}
