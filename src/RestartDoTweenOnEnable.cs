/*
 * On every enable, rewinds and replays the DOTween animations on this object and on its children.
 * The list is gathered once, on the first enable.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;

public class RestartDoTweenOnEnable : MonoBehaviour {
    List<DOTweenAnimation> tweens;
	// Use this for initialization
	void OnEnable () {
        if (tweens == null) Init();
        for ( int it = 0; it< tweens.Count; it++ )
        {
            tweens[it].DORewind();
            tweens[it].DOPlay();
        }
	}

    private void Init()
    {
        tweens = GetComponents<DOTweenAnimation>().ToList();
        tweens.AddRange(GetComponentsInChildren<DOTweenAnimation>());
    }
}
