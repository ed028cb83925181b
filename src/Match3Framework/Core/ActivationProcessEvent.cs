/*
 * Serializable UnityEvent with one ActivationProcess argument, so its listeners can be assigned in
 * the Inspector.
 */
using UnityEngine.Events;

namespace Match3Framework.Core
{
	using Match3Framework.Processess;

    [System.Serializable] public class ActivationProcessEvent : UnityEvent<ActivationProcess> {}
}
