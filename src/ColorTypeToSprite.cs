/*
 * Swaps a SpriteRenderer's sprite to match a color type, looking it up in a serialized list of
 * color-to-sprite pairs.
 */
using UnityEngine;
using Match3Framework;

public class ColorTypeToSprite : MonoBehaviour
{
    public ColorTypeSprite[] dependency;

    public SpriteRenderer spriteRenderer;

    public void SetColorType(ColorType colorType)
    {
        // The first matching pair wins. If none matches, the current sprite stays as it is.
        for (int i = 0; i < dependency.Length; ++i)
        {
            if (dependency[i].colorType == colorType)
            {
                spriteRenderer.sprite = dependency[i].sprite;
                break;
            }
        }
    }
}

[System.Serializable]
public class ColorTypeSprite
{
    public ColorType colorType;
    public Sprite sprite;
}
