/*
 * Binds a ViewModel to a branch of the hierarchy, and elements find the nearest ContextProvider by
 * walking up through parents. Each enable finds the nearest Canvas up the parent chain and hands
 * it to the context. Start makes the first ShowContext call in play mode, later re-enables call it
 * again, and OnDisable calls HideContext.
 */
using UnityEngine;

namespace LandeLor.ReactiveUI
{
    public class ContextProvider : MonoBehaviour
    {
        public ViewModel context;

        private Canvas canvas;
        /// <summary>
        /// Set in Start so OnEnable calls ShowContext only on re-enables; the first OnEnable runs
        /// before Start, which makes that call itself.
        /// </summary>
        private bool bStarted;


        private void OnEnable()
        {
            // The Canvas is looked up once and cached, so moving the object under another Canvas
            // later keeps the first result.
            if (canvas == null)
            {
                canvas = GetCanvasRecursive(transform);
            }

            if (context != null)
            {
                context.canvas = canvas;

                // Skips the first enable, which comes before Start, and every enable in edit mode.
                if (bStarted && Application.isPlaying)
                {
                    context.ShowContext();
                }
            }
        }

        private void Start()
        {
            bStarted = true;
            if (Application.isPlaying && context != null)
            {
                context.ShowContext();
            }
        }

        private void OnDisable()
        {
            if (Application.isPlaying && context != null)
            {
                context.HideContext();
            }
        }

        public object GetVariable(string variable)
        {
            // Reads a public field of the context by name through reflection; a property of that
            // name is not found this way.
            return context.GetType().GetField(variable).GetValue(context);
        }


        public static ScriptableObject GetContext(Transform t)
        {
            var provider = GetContextProvider(t);

            // Uses Unity's object truth test, so a destroyed provider counts as none and yields
            // null.
            return provider ? provider.context : null;
        }


        public static ContextProvider GetContextProvider(Transform t)
        {
            return GetContextProviderRecursive(t);
        }


        //######################## PRIVATE ########################//
        private static ContextProvider GetContextProviderRecursive(Transform t)
        {
            if (t == null)
            {
                return null;
            }

            var provider = t.GetComponent<ContextProvider>();
            // The transform itself is checked before its parents, so a provider on the same object
            // wins over one higher up.
            return provider ? provider : GetContextProviderRecursive(t.parent);
        }


        private static Canvas GetCanvasRecursive(Transform t)
        {
            if (t == null)
            {
                return null;
            }

            var canvas = t.GetComponent<Canvas>();
            return canvas ? canvas : GetCanvasRecursive(t.parent);
        }
    }
}
