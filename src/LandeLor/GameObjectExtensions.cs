using UnityEngine;

namespace LandeLor
{
	public static class GameObjectExtensions
	{
		/// <summary>
		/// Returns a pooled object to its GameObjectFactory pool; any other object is destroyed.
		/// </summary>
		public static void Destroy(this GameObject instance)
		{
			GameObjectFactory.Destroy(instance);
		}
	}
}
