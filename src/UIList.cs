/*
 * Sets the grid cell width to this rect's width every frame, so cells span the full width while
 * keeping their height.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIList : MonoBehaviour {
    
    RectTransform rt;
    GridLayoutGroup grid;
    
    void Awake()
    {
        rt = GetComponent<RectTransform>();
        grid = GetComponent<GridLayoutGroup>();
    }

    void Update()
    {
        if (rt == null || grid == null)
            return;
        grid.cellSize = new Vector2(rt.rect.width, grid.cellSize.y);
    }
}
