/*
 * Once at Start, scales and centers a sprite so it fills the main orthographic camera's view. It
 * either stretches each axis to the screen or keeps the sprite's texture aspect and covers the
 * screen.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class FitSpriteInCamera : MonoBehaviour
{
    public bool bPreserveAspect;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        Fit();
    }

    private void Fit()
    {
        if (spriteRenderer == null)
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        transform.localScale = Vector3.one;

        float width = spriteRenderer.sprite.bounds.size.x;
        float height = spriteRenderer.sprite.bounds.size.y;

        // The orthographic size is half the visible height in world units, and the width follows
        // from the screen's pixel aspect. For example, size 5 on a 1080x1920 screen gives a height
        // of 10 and a width of 5.625.
        float worldScreenHeight = Camera.main.orthographicSize * 2;
        float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;
        Vector2 scaleRatio = Vector2.one;

        if (bPreserveAspect)
        {
            float spriteAspect = spriteRenderer.sprite.textureRect.width / spriteRenderer.sprite.textureRect.height;
            float screenAspect = (float)Screen.width / (float)Screen.height;
            // A sprite no wider in aspect than the screen is matched to screen width and overflows
            // vertically; otherwise it is matched to height. When the bounds and texture rect
            // share proportions, the width/height factor cancels spriteAspect and the scale is
            // uniform.
            bool bHeightPreserve = spriteAspect <= screenAspect;
            if (bHeightPreserve)
            {
                scaleRatio.x = worldScreenWidth / width;
                scaleRatio.y = scaleRatio.x / spriteAspect * (width / height);
            }
            else
            {
                scaleRatio.y = worldScreenHeight / height;
                scaleRatio.x = scaleRatio.y * spriteAspect * (height / width);
            }
        }
        else
        {
            // Without aspect preservation, each axis is stretched on its own to fill the view
            // exactly.
            scaleRatio.x = worldScreenWidth / width;
            scaleRatio.y = worldScreenHeight / height;
        }

        transform.localScale = scaleRatio;
        // Places the sprite at the screen midpoint, 10 units in front of the camera along its
        // view.
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 10));
    }
}
