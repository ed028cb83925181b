/*
 * On every enable, assigns the main camera to this object's canvas and sets the canvas plane one
 * unit away.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class UIInjectMainCamera : MonoBehaviour {

	private void OnEnable()
	{
        GetComponent<Canvas>().worldCamera = Camera.main;
		GetComponent<Canvas>().planeDistance = 1.0f;
	}
	
    private void RegisterEvents()
    {
    }

	private void UnregisterEvents()
	{
	}
}
