/*
 * Drives a CanvasGroup's alpha from a float ReactiveProperty in the context, and can also stop it
 * blocking raycasts while the value is zero or below.
 */
using UniRx;
using UnityEngine;

namespace LandeLor.ReactiveUI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class ReactiveCanvasGroup : ReactiveGUIElement
    {
        public bool bDisableOnAlphaZero;
        public string alpha;

        private ReactiveProperty<float> alphaProperty;
        private CanvasGroup canvasGroupComponent;


        protected override void Init()
        {
            if (VarIsValid(alpha))
            {
                canvasGroupComponent = GetComponent<CanvasGroup>();
                alphaProperty = GetContextProperty(alpha) as ReactiveProperty<float>;

                AddToDisposables(alphaProperty.Subscribe(x =>
                {
                    UpdateData();
                }));
            }
        }


        protected override void UpdateData()
        {
            canvasGroupComponent.alpha = alphaProperty.Value;

            if (bDisableOnAlphaZero)
            {
                // Example: alpha 0 or -0.1 stops raycast blocking and 0.01 restores it; with
                // bDisableOnAlphaZero off, blocksRaycasts is never touched.
                canvasGroupComponent.blocksRaycasts = !(alphaProperty.Value <= 0);
            }

            base.UpdateData();
        }
    }
}
