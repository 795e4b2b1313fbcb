/*
 * Keeps one inventory grid in which a placed item fills a rectangle of cells, with each cell
 * holding a reference to the item and its rotation flag. TryPlaceItem writes the rectangle only
 * when it fits in bounds and is free, then records a PlacedItem. RemoveItem clears the rectangle
 * computed from the origin and rotation it is given, and drops the matching records.
 */
using System.Collections.Generic;
using UnityEngine;

public class InventoryManager : MonoBehaviour
{
    public static InventoryManager Instance;

    [Header("Grid Settings")]
    public int gridWidth = 6;
    public int gridHeight = 4;

    private InventoryItem[,] grid; // grid vùng item
    private bool[,] rotated;       // lưu trạng thái xoay
    public List<PlacedItem> placedItems = new List<PlacedItem>(); // để tớ lưu item đã đặt (nếu cần tra sau này)

    private void Awake()
    {
        // The first instance becomes the shared Instance, and any later one destroys its own
        // GameObject.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        grid = new InventoryItem[gridWidth, gridHeight];
        rotated = new bool[gridWidth, gridHeight];
    }

    /// <summary>
    /// Thử đặt item vào tọa độ x,y. Trả về true nếu đặt thành công.
    /// 'isRotated' biểu thị xoay 90 độ.
    /// </summary>
    public bool TryPlaceItem(InventoryItem item, int x, int y, bool isRotated)
    {
        // Rotation swaps the footprint, so a 2x3 item placed rotated covers 3 columns and 2 rows.
        int placeWidth = isRotated ? item.height : item.width;
        int placeHeight = isRotated ? item.width : item.height;

        // With the default 6-wide grid, x = 5 and placeWidth = 2 give 7 > 6, so the item is
        // rejected before any cell is touched.
        if (x + placeWidth > gridWidth || y + placeHeight > gridHeight) return false;
        if (x < 0 || y < 0) return false;


        for (int i = x; i < x + placeWidth; i++)
        {
            for (int j = y; j < y + placeHeight; j++)
            {
                if (grid[i, j] != null) return false;
            }
        }


        for (int i = x; i < x + placeWidth; i++)
        {
            for (int j = y; j < y + placeHeight; j++)
            {
                grid[i, j] = item;
                rotated[i, j] = isRotated;
            }
        }

        placedItems.Add(new PlacedItem { item = item, x = x, y = y, isRotated = isRotated });

        return true;
    }


    public void RemoveItem(InventoryItem item, int x, int y, bool isRotated)
    {
        int placeWidth = isRotated ? item.height : item.width;
        int placeHeight = isRotated ? item.width : item.height;

        for (int i = x; i < x + placeWidth; i++)
        {
            for (int j = y; j < y + placeHeight; j++)
            {
                grid[i, j] = null;
                rotated[i, j] = false;
            }
        }

        // Records are matched by item and origin only, so the rotation flag is ignored here.
        placedItems.RemoveAll(p => p.item == item && p.x == x && p.y == y);
    }

    public bool IsCellEmpty(int x, int y)
    {
        if (x < 0 || y < 0 || x >= gridWidth || y >= gridHeight) return false;
        return grid[x, y] == null;
    }

    public InventoryItem GetItemAt(int x, int y)
    {
        if (x < 0 || y < 0 || x >= gridWidth || y >= gridHeight) return null;
        return grid[x, y];
    }

    [System.Serializable]
    public class PlacedItem
    {
        public InventoryItem item;
        public int x;
        public int y;
        public bool isRotated;
    }
}
