/*
 * Every frame, including in the editor, sets a RectTransform's scale from its own rect size using
 * per-axis factors.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HeightToScale : MonoBehaviour
{
    public float widthToScaleX;
    public float heightToScaleY;

    private RectTransform _rect;

    public RectTransform Rect
    {
        get
        {
            if (_rect == null)
            {
                _rect = GetComponent<RectTransform>();
            }
            return _rect;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // If only one factor is nonzero, both axes use that dimension and the scale is uniform;
        // e.g. height 200 with heightToScaleY 0.01 gives (2, 2). Otherwise each axis uses its own
        // factor. Assigning a Vector2 sets the z scale to 0.
        if (heightToScaleY != 0 && widthToScaleX == 0)
        {
            Rect.localScale = new Vector2(Rect.rect.height * heightToScaleY, Rect.rect.height * heightToScaleY);
        }
        else if (heightToScaleY == 0 && widthToScaleX != 0)
        {
            Rect.localScale = new Vector2(Rect.rect.width * widthToScaleX, Rect.rect.width * widthToScaleX);
        }
        else
        {
            Rect.localScale = new Vector2(Rect.rect.width * widthToScaleX, Rect.rect.height * heightToScaleY);
        }
    }
}
