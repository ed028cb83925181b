/*
 * Makes the required Canvas sort on its own with the configured sorting layer ID and order,
 * applying this on every enable and again at Start.
 */
using UnityEngine;

[RequireComponent(typeof(Canvas))]
public class CanvasSortingOverride : MonoBehaviour
{
    [SortingLayer]
    public int sortingLayer;
    public int sortingOrder;

    void OnEnable()
    {
        ApplySorting();
    }

    void Start()
    {
        ApplySorting();
    }

    public void ApplySorting()
    {
        GetComponent<Canvas>().overrideSorting = true;
        GetComponent<Canvas>().sortingLayerID = sortingLayer;
        GetComponent<Canvas>().sortingOrder = sortingOrder;
    }
}
