// Stand-in for DOTween Pro's DOTweenAnimation component: nothing in src configures one, so it drives only tweens targeting it.
using UnityEngine;

namespace DG.Tweening
{
    public class DOTweenAnimation : MonoBehaviour
    {
        public void DORewind()
        {
            DOTween.ForTarget(this, t => (t as Tweener)?.Rewind());
        }

        public void DOPlay()
        {
            DOTween.ForTarget(this, t => t.playing = true);
        }
    }
}
