/*
 * Destroys its own game object through GameObjectFactory once timeout seconds have passed since it
 * was last enabled.
 */
using UnityEngine;

public class DestroyOnTimer : MonoBehaviour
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
            LandeLor.GameObjectFactory.Destroy(gameObject);
        }
	}
}
