/*
 * Exposes a callable that destroys the immediate parent object through GameObjectFactory.
 */
using UnityEngine;

public class DestroyParent : MonoBehaviour
{
    public void DestroyParentGameObject()
    {
        LandeLor.GameObjectFactory.Destroy(transform.parent.gameObject);
    }
}
