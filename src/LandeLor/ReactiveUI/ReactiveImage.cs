/*
 * Shows a Sprite ReactiveProperty from the context on the Image, hides the Image while the sprite
 * is null, and can copy the sprite's pivot onto the RectTransform. It can also write this
 * GameObject into a second context property, once per Init.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(Image))]
    public class ReactiveImage : ReactiveGUIElement
    {
        public bool bUseSpritePivot;
        public string image;
        public string go;

        private Image imageComponent;
        private ReactiveProperty<Sprite> imageProperty;
        private ReactiveProperty<GameObject> goProperty;
        private RectTransform rectTransformComponent;


        protected override void Init()
        {
            if (VarIsValid(image))
            {
                imageComponent = GetComponent<Image>();
                rectTransformComponent = GetComponent<RectTransform>();
                imageProperty = GetContextProperty(image) as ReactiveProperty<Sprite>;

                AddToDisposables(imageProperty.Subscribe(x =>
                {
                    UpdateData();
                }));
            }

            if (VarIsValid(go))
            {
                goProperty = GetContextProperty(go) as ReactiveProperty<GameObject>;
                goProperty.Value = gameObject;
            }
        }


        protected override void UpdateData()
        {
            imageComponent.sprite = imageProperty.Value;
            imageComponent.enabled = imageComponent.sprite != null;

            if (bUseSpritePivot && imageComponent.sprite != null)
            {
                // Sprite.pivot is in pixels, so dividing by the rect size normalises it; for
                // example, pivot (32, 0) on a 64x128 sprite gives (0.5, 0).
                rectTransformComponent.pivot = new Vector2(imageComponent.sprite.pivot.x / imageComponent.sprite.rect.width, imageComponent.sprite.pivot.y / imageComponent.sprite.rect.height);
            }

            base.UpdateData();
        }
    }
}
