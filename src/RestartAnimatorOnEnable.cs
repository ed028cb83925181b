/*
 * Rebinds this object's Animator every time it is enabled, fetching and caching it on first use.
 */
using UnityEngine;

public class RestartAnimatorOnEnable : MonoBehaviour {

		Animator animator;

		void OnEnable(){
				if ( animator == null ){
						animator = GetComponent<Animator>();
				}
				animator.Rebind ();
		}
}
