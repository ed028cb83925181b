/*
 * In Awake, uses a UniRx observer on the Image's sprite so that each time the sprite changes, the
 * RectTransform's pivot is set to match the new sprite's pivot.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

[RequireComponent (typeof (Image))]
public class SetImagePivotToSpritePivot : MonoBehaviour {

    Image imageComponent;
    RectTransform rectTransformComponent;
	void Awake () {
        imageComponent = GetComponent<Image>();
        rectTransformComponent = GetComponent<RectTransform>();
        imageComponent
                .ObserveEveryValueChanged(imageComponent => imageComponent.sprite)
                .Subscribe(sprite => {
                    // An image without a sprite has no pivot to follow.
                    if (sprite == null) return;
                    // The sprite pivot is in pixels, so dividing by the rect size normalizes it;
                    // (32, 0) in a 64×64 sprite gives (0.5, 0).
                    Vector2 pivot = new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
                    rectTransformComponent.pivot = pivot;
                });
    }
}
