/*
 * Copies a Color ReactiveProperty from the context onto whichever of a SpriteRenderer and an Image
 * sit on this object, reapplying it on every property change.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    public class ReactiveColor : ReactiveGUIElement
    {
        public string color;

        private ReactiveProperty<Color> colorProperty;
        private SpriteRenderer spriteRendererComponent;
        private Image imageComponent;


        protected override void Init()
        {
            if (VarIsValid(color))
            {
                // Either lookup may return null; UpdateData skips a missing one, so with neither
                // present the colour is read but applied nowhere.
                spriteRendererComponent = GetComponent<SpriteRenderer>();
                imageComponent = GetComponent<Image>();
                colorProperty = GetContextProperty(color) as ReactiveProperty<Color>;

                AddToDisposables(colorProperty.Subscribe(x =>
                {
                    UpdateData();
                }));
            }
        }


        protected override void UpdateData()
        {
            if (spriteRendererComponent != null)
            {
                spriteRendererComponent.color = colorProperty.Value;
            }

            if (imageComponent != null)
            {
                imageComponent.color = colorProperty.Value;
            }

            base.UpdateData();
        }
    }
}
