using UnityEngine;

/// <summary>
/// One spawn of GameObjectSpawner: the prefab, its position (world, or an offset when bRelative)
/// and its rotation as Euler angles.
/// </summary>
[System.Serializable]
public class GameObjectSpawnerStruct
{
	public GameObject go;
	public bool bRelative;
	public Vector3 position;
	public Vector3 rotation;
}
