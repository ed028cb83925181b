/*
 * An empty component marked to run in edit mode; it has no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LevelButtonsTracker : MonoBehaviour {

}
