/*
 * On each frame with a left click, logs the name of the 2D collider under the cursor on one named
 * layer, or a placeholder when nothing is hit.
 */
using UnityEngine;

public class ClickedColliderLogger : MonoBehaviour {

// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
		if ( Input.GetMouseButtonDown(0) )
        {
           
            // The main camera converts the mouse position to world space, and the layer index is
            // shifted into a bit mask so only that layer is tested.
            Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition), 1 << LayerMask.NameToLayer ( "WolrldInteractibles" ) );

            if ( hit != null )
            {
                              Debug.Log ( hit.gameObject.name );
            }
            else
            {
                Debug.Log ( " -/- " );
            };

        }
	}
}
