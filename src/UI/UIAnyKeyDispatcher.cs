/*
 * Triggers a ButtonEvent in every frame in which any key or mouse button is first pressed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class UIAnyKeyDispatcher : MonoBehaviour
    {
        public ButtonEvent dispatchedEvent;

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Input.anyKeyDown)
            {
                dispatchedEvent.Trigger();
            }
        }
    }
}
