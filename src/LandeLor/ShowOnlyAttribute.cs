using UnityEngine;

namespace LandeLor
{
	/// <summary>
	/// Marks a field that the inspector shows read-only.
	/// </summary>
	public class ShowOnlyAttribute : PropertyAttribute { }
}
