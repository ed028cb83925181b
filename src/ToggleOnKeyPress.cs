/*
 * Only in the editor, each press of the chosen key flips the target object's active state.
 */
using UnityEngine;

public class ToggleOnKeyPress : MonoBehaviour {

    public GameObject go;
    public KeyCode key;

    void Update()
    {
        if (Application.isEditor && Input.GetKeyDown(key))
        {
            go.SetActive(!go.activeSelf);
        }
    }
}
