/*
 * Each frame, including in edit mode, rotates the origin pivot about Z so that its up axis points
 * at the target pivot, and stretches its Y scale to span the distance between them.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ResizeWithPivots : MonoBehaviour {

		public Transform originPivot;
		public Transform targetPivot;
		public float spriteHeight;
		public Animator animator;

	    private Vector3 dir;
		// Use this for initialization
		void Awake(){
		}

		// Update is called once per frame
		void LateUpdate () {
				dir = targetPivot.position - originPivot.position;
				
				// Y scale is the distance divided by spriteHeight; a gap of 4 with spriteHeight 2
				// gives a scale of 2.
				originPivot.transform.localScale = new Vector3 (originPivot.transform.localScale.x, dir.magnitude / spriteHeight, originPivot.transform.localScale.z);
				originPivot.transform.rotation = Quaternion.AngleAxis ( Vector3.SignedAngle ( Vector3.up, dir, Vector3.forward ), Vector3.forward );
		}
}
