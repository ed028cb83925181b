using UnityEngine;

/// <summary>
/// A predicate asset; a Tutorial launches only when all its launching conditions pass.
/// </summary>
public abstract class Condition : ScriptableObject
{
	public abstract bool Evaluate(Tutorial tutorial);
}
