/*
 * At Start or from the context menu, sets the grid's cell width to a fraction of the grid's own
 * width and keeps the cells' height-to-width ratio.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof (GridLayoutGroup))]
public class GridLayoutCellSizeSetter : MonoBehaviour {

    [Range(0.1f, 1f)]
    public float cellSizeWidthPercent;

    void Start()
    {
        UpdateCellSize();
    }

    [ContextMenu("UpdateCellSize")]
    void UpdateCellSize()
    {
        if ( cellSizeWidthPercent > 0f )
        {
            var grid = GetComponent<GridLayoutGroup>();
            // Example: 100×50 cells at 0.5 of a 600-wide rect become 300×150.
            var ratio = grid.cellSize.y / grid.cellSize.x;
            var targetWidth = GetComponent<RectTransform>().rect.size.x * cellSizeWidthPercent;
            grid.cellSize = new Vector2( targetWidth, targetWidth * ratio );
        }
    }
}
