/*
 * Wraps a single prefab reference in an asset so that lists can hold and name it.
 */
using UnityEngine;

public class ElementPrefabData : ScriptableObject
{
	public GameObject prefab;
}
