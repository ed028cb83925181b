/*
 * Serializable UnityEvent that passes an IActiveCell to each of its listeners.
 */
using UnityEngine.Events;

namespace Match3Framework.Core
{
    [System.Serializable] public class ActiveCellEvent : UnityEvent<IActiveCell> {}
}
