/*
 * Captures the local position, rotation and scale in Awake and restores them on each disable, so
 * the object comes back in its starting pose when re-enabled.
 */
using UnityEngine;

[RequireComponent (typeof (Transform))]
public class RestoreTransform : MonoBehaviour {

    Vector3 localPosition;
    Quaternion localRotation;
    Vector3 localScale;

    // Use this for initialization
    void Awake () {
        localPosition = transform.localPosition;
        localRotation = transform.localRotation;
        localScale = transform.localScale;
    }
	
	private void OnDisable () {
        transform.localPosition = localPosition;
        transform.localRotation = localRotation;
        transform.localScale = localScale;
    }
}
