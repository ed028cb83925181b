/*
 * Serializable UnityEvent that passes both the ActiveCell and the MatchShape to its listeners.
 */
using UnityEngine.Events;

namespace Match3Framework.Core
{
    [System.Serializable] public class PotentialMatchShapeEvent : UnityEvent<ActiveCell, MatchShape> {}
}
