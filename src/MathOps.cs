using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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

	/// <summary>
	/// Names of the target's void methods that the flags select, for a method picker.
	/// </summary>
	public static List<string> CompileMethods(object target, BindingFlags flags)
	{
		return target.GetType().GetMethods(flags).Where(m => !m.IsSpecialName && m.ReturnType == typeof(void)).Select(m => m.Name).ToList();
	}

	/// <summary>
	/// Names of the target's methods returning T that the flags select.
	/// </summary>
	public static List<string> CompileMethods<T>(object target, BindingFlags flags)
	{
		return target.GetType().GetMethods(flags).Where(m => !m.IsSpecialName && m.ReturnType == typeof(T)).Select(m => m.Name).ToList();
	}

	/// <summary>
	/// The first method of that name that the flags select, or null.
	/// </summary>
	public static MethodInfo GetMethodInfo(string method, object target, BindingFlags flags)
	{
		return target.GetType().GetMethods(flags).FirstOrDefault(m => m.Name == method);
	}

	public static ParameterInfo[] GetMethodParameters(string method, object target, BindingFlags flags)
	{
		MethodInfo methodInfo = GetMethodInfo(method, target, flags);
		return methodInfo != null ? methodInfo.GetParameters() : null;
	}
}
