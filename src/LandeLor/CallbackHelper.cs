using System;
using UnityEngine;

namespace LandeLor
{
	/// <summary>
	/// Runs the callback given last once every frame; a callback may replace itself.
	/// </summary>
	public class CallbackHelper : MonoBehaviour
	{
		Action callback;

		public void SetCallback(Action callback)
		{
			this.callback = callback;
		}

		void Update()
		{
			if (callback != null)
			{
				callback();
			}
		}
	}
}
