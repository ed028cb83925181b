/*
 * Instantiates a configured list of prefabs through GameObjectFactory, optionally on every enable.
 * Each instance is placed as a sibling of this object and posed either relative to this transform
 * or at a fixed world pose. A color type stored with SetColorType is forwarded to every spawned
 * object by message.
 */
using UnityEngine;
using Match3Framework;
using LandeLor;

public class GameObjectSpawner : MonoBehaviour
{
    public bool bSpawnOnEnable;
    public Transform parent;
    public GameObjectSpawnerStruct[] spawns;

    private ColorType colorType;

    void OnEnable()
    {
        if(bSpawnOnEnable)
        {
            SpawnObjects();
        }
    }

    public void SetColorType(Match3Framework.ColorType colorType)
    {
        this.colorType = colorType;
    }

    public void SpawnObjects()
    {
        for (int i = 0; i < spawns.Length; ++i)
        {
            GameObject obj = GameObjectFactory.Instantiate(spawns[i].go, false);
            // Spawned objects become siblings of this object. Passing false keeps their local
            // values until the pose is assigned below.
            obj.transform.SetParent(transform.parent, false);
            if (colorType != null)
            {
                // The message needs no receiver, so spawned objects without a SetColorType method
                // are skipped silently.
                obj.SendMessage("SetColorType", colorType, SendMessageOptions.DontRequireReceiver);
            }

            // In relative mode the position offset is added in world space and is not rotated by
            // this transform, while the rotation is composed with it.
            if (spawns[i].bRelative)
            {
                obj.transform.position = transform.position + spawns[i].position;
                obj.transform.rotation = transform.rotation * Quaternion.Euler(spawns[i].rotation);
            }
            else
            {
                obj.transform.position = spawns[i].position;
                obj.transform.rotation = Quaternion.Euler(spawns[i].rotation);
            }
        }
    }
}
