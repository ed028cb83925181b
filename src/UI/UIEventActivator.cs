/*
 * Holds a list of event names and a bToggle flag. It calls its register hook on enable and its
 * unregister hook on disable, so the two stay paired.
 */
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.EventSystems;

namespace UI
{
    public class UIEventActivator : MonoBehaviour
    {
        public string[] events;

        public bool bToggle = true;

        private void OnEnable()
        {
            RegisterEvents();
        }

        private void OnDisable()
        {
            UnregisterEvents();
        }

        private void RegisterEvents()
        {
        }

        private void UnregisterEvents()
        {
        }
    }
}
