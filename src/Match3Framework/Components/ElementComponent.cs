using UnityEngine;
using Match3Framework.Core;

namespace Match3Framework.Components
{
    /// <summary>
    /// Base of the element components. They sit on the element prefab below the root that holds
    /// the element, which Awake finds.
    /// </summary>
    public abstract class ElementComponent<T> : MonoBehaviour, IElementComponent where T : class, IElement
    {
        public T pElement { get; private set; }

        protected virtual void Awake()
        {
            pElement = GetComponentInParent<T>();
        }

        public virtual bool UpdateMethod()
        {
            return true;
        }

        public object GetAsObject()
        {
            return this;
        }
    }
}
