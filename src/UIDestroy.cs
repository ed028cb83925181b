/*
 * Destroys the GameObject assigned to its serialized field when Destroy is invoked.
 */
using UnityEngine;

public class UIDestroy : MonoBehaviour
{
	public GameObject gameObject;

	public void Destroy()
	{
		Destroy(gameObject);
	}

	private void RegisterEvents()
	{
	}

	private void UnregisterEvents()
	{
	}
}
