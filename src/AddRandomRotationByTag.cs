/*
 * Starts endless spin tweens on this object and on every descendant whose tag is in the tags list.
 * Each one gets its own random direction and period.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class AddRandomRotationByTag : MonoBehaviour
{
    public List<string> tags;
    [MinMaxRange(0.1f, 200f)]
    public RangedFloat rotationTime;

    private List<GameObject> items;

    // Use this for initialization
    void Start()
    {
        items = new List<GameObject>();
        GetObjectsByTagRecursive(items, transform, tag);
        for (int i = 0; i < items.Count; ++i)
        {
            // Each item turns 360 degrees about its local z axis, added to its current rotation,
            // with even odds of either direction. It takes a duration drawn from rotationTime, and
            // linear easing with -1 loops repeats it forever.
            items[i].transform.DOLocalRotate(Vector3.forward * 360f * (Random.value < 0.5f ? 1 : -1), Random.Range(rotationTime.minValue, rotationTime.maxValue), RotateMode.LocalAxisAdd).SetEase(Ease.Linear).SetLoops(-1);
        }
    }

    /// <summary>
    /// A depth-first walk that checks a node before its children, so the root itself is collected
    /// when its tag is listed. Only the tags list decides a match.
    /// </summary>
    private void GetObjectsByTagRecursive(List<GameObject> items, Transform item, string tag)
    {
        if (tags.Contains(item.tag))
        {
            items.Add(item.gameObject);
        }

        for (int i = 0; i < item.childCount; ++i)
        {
            GetObjectsByTagRecursive(items, item.GetChild(i), tag);
        }
    }
}
