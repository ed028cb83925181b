using UnityEngine;

namespace LandeLor
{
	/// <summary>
	/// An event asset: raising it triggers the EventManager event of the asset's name.
	/// </summary>
	[CreateAssetMenu(menuName = "LandeLor/GameEvent")]
	public class GameEvent : ScriptableObject
	{
		public void Raise()
		{
			EventManager.TriggerEvent(name);
		}
	}
}
