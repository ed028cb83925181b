/*
 * Stores the sprite's color in Awake and writes it back whenever the object is disabled, undoing
 * any tint applied in the meantime.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent (typeof (SpriteRenderer))]
public class RestoreSpriteRenderer : MonoBehaviour {

		private SpriteRenderer spriteRenderer;
		private Color color;
		// Use this for initialization
		void Awake () {
			spriteRenderer = GetComponent<SpriteRenderer> ();
			color = spriteRenderer.color;
		}
		
		private void OnDisable () {
			spriteRenderer.color = color;
		}
}
