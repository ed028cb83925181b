/*
 * Gives a parallax effect by shifting each sprite and UI image under this object sideways by its
 * depth as the origin transform moves. Awake collects those items recursively and measures the
 * spread of their origin-space z values. It then reorders them in the hierarchy by world z.
 * LateUpdate repositions every item each frame. ParallaxItem keeps each item's starting offset
 * from the origin and recomputes its x from the origin's local x, scaled by the item's depth over
 * the spread and by zMovement.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ZBasedParallax : MonoBehaviour {

    public Transform origin;
    public float zMovement;

    private float zNearFarDist;
    List<ParallaxItem> items;

    void Awake () {
        
        items = new List<ParallaxItem>();
        CompileParallaxItemsRecursive ( items , transform );
        zNearFarDist = GetZDifference( items );

        GameObject itemsContainer = new GameObject();
        itemsContainer.transform.SetParent ( transform );

        // Parking every item under a temporary container and then reparenting them in descending z
        // order makes them direct children of this object in that order, with world positions
        // kept.
        for ( int it = 0; it < items.Count; it++ )
        {
            items[it].Item.SetParent ( itemsContainer.transform, true );
        }

        items = items.OrderByDescending ( x => x.Item.position.z ).ToList();

        for ( int it = 0; it < items.Count; it++ )
        {
            items[it].Item.SetParent ( transform, true );
        }

        Destroy ( itemsContainer );
    }

    private float GetZDifference ( List<ParallaxItem> items ) {
        // Both bounds start at 0, so the origin's own depth always falls inside the range; items
        // at z 2 and 5 give a range of 5.
        var zMin = 0f;
        var zMax = 0f;

        for ( var i = 0; i < items.Count; i++ ) {
            var z = origin.InverseTransformPoint ( items[ i ].Item.position ).z;

            zMin = Mathf.Min ( zMin, z );
            zMax = Mathf.Max ( zMax, z );
        }

        return zMax - zMin;
    }

    private void CompileParallaxItemsRecursive ( List<ParallaxItem> items, Transform item ) {

        // Only objects with a SpriteRenderer or an Image become items, but the children of every
        // object are searched.
        if ( item.GetComponent<SpriteRenderer> () != null || item.GetComponent<UnityEngine.UI.Image> () != null  ) {
            items.Add ( new ParallaxItem ( origin, item ) );
        }

        for ( int itt = 0; itt < item.childCount; itt++ ) {
            CompileParallaxItemsRecursive ( items, item.GetChild ( itt ) );
        }
    }

    // Update is called once per frame
    void LateUpdate () {
        for ( var i = 0; i < items.Count; i++ ) {
            items[ i ].Update ( zNearFarDist, zMovement );
        }
    }

}

public class ParallaxItem {

    public Transform Origin { get; private set; }
    public Transform Item { get; private set; }

    private Vector3 positionDifference;
    private Vector3 transformed;
    private Vector3 transformedResult;

    public ParallaxItem ( Transform origin, Transform item ) {
        Origin = origin;
        Item = item;
        positionDifference = origin.InverseTransformPoint ( item.position ) - origin.localPosition;
    }
    public void Update ( float zNearFarDist, float zMovement ) {
        transformed = Origin.InverseTransformPoint ( Item.position );

        // move items relative to z depth
        transformedResult = new Vector3 (
            positionDifference.x - ( Origin.localPosition.x * ( zNearFarDist != 0 ? transformed.z / zNearFarDist : 0 ) * zMovement ),
            transformed.y,
            transformed.z
        );

        Item.position = Origin.TransformPoint ( transformedResult );
    }
}
