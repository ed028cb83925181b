/*
 * Over duration seconds, slides the object by the offset to in local space, restarting from its
 * current local position on each enable.
 */
using UnityEngine;

public class LocalMovement : MonoBehaviour {
	
    public Vector3 to;
    public float duration;

    private Vector3 start;
    private Vector3 target;
    private float timer;
    private bool bMoving;

    void OnEnable()
    {
        timer = 0f;
        start = transform.localPosition;
        target = transform.localPosition + to;
        bMoving = true;
    }

	void Update()
    {
        if(bMoving)
        {
            timer += Time.deltaTime;
            // Lerp clamps its fraction to 1, so the last frame lands exactly on target. For
            // example, with duration 2, after 0.5 s the object is a quarter of the way.
            transform.localPosition = Vector3.Lerp(start, target, timer / duration);
            if(timer >= duration)
            {
                bMoving = false;
            }
        }
	}
}
