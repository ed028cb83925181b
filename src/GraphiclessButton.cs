/*
 * Text subclass that, when bOverrideRectTransform is set, resizes its RectTransform to customSize
 * during Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class GraphiclessButton : Text
{
    public bool bOverrideRectTransform;
    public Vector2 customSize;

    protected override void Awake()
    {
        base.Awake();

        if (bOverrideRectTransform)
        {
            GetComponent<RectTransform>().sizeDelta = customSize;
        }
    }
}
