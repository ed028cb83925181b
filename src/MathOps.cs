using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Small math and lookup helpers shared by the framework, the board and the tutorials.
/// </summary>
public static class MathOps
{
	/// <summary>
	/// Maps value linearly from [fromMin, fromMax] onto [toMin, toMax]; values outside the first range
	/// map outside the second.
	/// </summary>
	public static float GetValueInDifferentRange(float value, float fromMin, float fromMax, float toMin, float toMax)
	{
		return toMin + (value - fromMin) * (toMax - toMin) / (fromMax - fromMin);
	}

	/// <summary>
	/// Every T on the scene's objects, inactive ones included.
	/// </summary>
	public static List<T> FindObjectsOfTypeAll<T>(Scene scene)
	{
		var results = new List<T>();
		foreach (GameObject root in scene.GetRootGameObjects())
		{
			results.AddRange(root.GetComponentsInChildren<T>(true));
		}
		return results;
	}

	/// <summary>
	/// Places a GUI object over a world position as the camera sees it.
	/// </summary>
	public static void SetGUIPosFromWorldPos(GameObject guiObject, Vector3 worldPos, Camera camera, Canvas canvas)
	{
		SetGUIPosFromWorldPos(guiObject.transform as RectTransform, worldPos, camera, canvas);
	}

	public static void SetGUIPosFromWorldPos(RectTransform guiTransform, Vector3 worldPos, Camera camera, Canvas canvas)
	{
		Vector3 screenPos = camera.WorldToScreenPoint(worldPos);
		if (canvas.worldCamera != null)
		{
			screenPos.z = canvas.planeDistance;
			guiTransform.position = canvas.worldCamera.ScreenToWorldPoint(screenPos);
		}
		else
		{
			guiTransform.position = new Vector3(screenPos.x, screenPos.y, guiTransform.position.z);
		}
	}

	/// <summary>
	/// True when a UI graphic on one of the sorting layers lies under the screen position.
	/// </summary>
	public static bool UIRaycastContainsSortingLayers(Vector3 screenPos, int[] sortingLayers)
	{
		var results = new List<RaycastResult>();
		EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = screenPos }, results);
		return results.Any(r => sortingLayers.Contains(r.sortingLayer));
	}
}
