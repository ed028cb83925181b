/*
 * Drags this object with the mouse. Each frame, Update records how far the cursor moved in world
 * space. OnMouseDrag moves the transform by that amount.
 */
using UnityEngine;

namespace Spine.Unity.Examples {
    public class DraggableTransform : MonoBehaviour {
        Vector2 mousePreviousWorld;
        Vector2 mouseDeltaWorld;

        Camera mainCamera;

        void Start () {
            mainCamera = Camera.main;
        }

        void Update () {
            Vector2 mousePositionScreen = Input.mousePosition;
            // Passing the camera's negated z as depth projects the cursor onto the world plane at
            // z 0.
            Vector2 mousePositionWorld = mainCamera.ScreenToWorldPoint(new Vector3(mousePositionScreen.x, mousePositionScreen.y, -mainCamera.transform.position.z));
            mouseDeltaWorld = mousePositionWorld - mousePreviousWorld;
            mousePreviousWorld = mousePositionWorld;
        }

        void OnMouseDrag () {
            // Translate defaults to local space, so a rotated object moves along its own axes.
            transform.Translate(mouseDeltaWorld);
        }
    }
}
