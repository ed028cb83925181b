/*
 * Drives an Image's fillAmount from a float ReactiveProperty in the context, with two inspector
 * limits shaping the result.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(Image))]
    public class ReactiveImageFill : ReactiveGUIElement
    {
        [Range(0, 1)]
        public float fillLimitBottom;
        [Range(0, 1)]
        public float fillLimitTop = 1;
        public string normalizedValue;

        private ReactiveProperty<float> normalizedValueProperty;
        private Image image;


        protected override void Init()
        {
            if (VarIsValid(normalizedValue))
            {
                normalizedValueProperty = GetContextProperty(normalizedValue) as ReactiveProperty<float>;
                image = GetComponent<Image>();

                AddToDisposables(normalizedValueProperty.Subscribe(x =>
                {
                    UpdateData();
                }));
            }
        }


        protected override void UpdateData()
        {
            // The property value goes to MathOps together with the bounds 0 and 1 and the two
            // inspector limits; with the default limits of 0 and 1, both ranges are the same.
            image.fillAmount = MathOps.GetValueInDifferentRange(normalizedValueProperty.Value, 0, 1, fillLimitBottom, fillLimitTop);
            base.UpdateData();
        }
    }
}
