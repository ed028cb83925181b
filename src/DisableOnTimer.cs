/*
 * Deactivates its own game object once timeout seconds have passed since it was last enabled.
 */
using UnityEngine;

public class DisableOnTimer : MonoBehaviour
{
	public float timeout;

    private float timer;

    void OnEnable()
    {
        timer = timeout;
    }

	void Update()
	{
        timer -= Time.deltaTime;
        if (timer <= 0f)
        {
            gameObject.SetActive(false);
        }
	}
}
