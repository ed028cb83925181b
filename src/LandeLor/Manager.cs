/*
 * Lazy singleton base for ScriptableObject managers. On first access, Instance calls the
 * subclass's private static GetInstance by reflection, keeps the result across scene loads and
 * then invokes its Init.
 */
using System;
using System.Reflection;
using UnityEngine;
using LandeLor;

namespace LandeLor {
	public abstract class Manager<T> : ScriptableObject where T : class {
		protected static T _instance;
		public static T Instance {
			get {
				// T is constrained only to class, so this is a reference check, and an instance
				// that Unity has destroyed is not replaced.
				if (_instance == null) {
					_instance = typeof(T).GetMethod(
						"GetInstance", BindingFlags.NonPublic | BindingFlags.Static
					).Invoke(null, null) as T;
					if (_instance != null) {
						DontDestroyOnLoad(_instance as UnityEngine.Object);
						typeof(T).GetMethod(
							"Init", BindingFlags.NonPublic | BindingFlags.Instance
						).Invoke(_instance, null);
					}
				}
				return _instance;
			}
		}
		[SerializeField] bool bVerbose = false;
		protected abstract void Init();
		protected virtual void Log(string message) { if (bVerbose) { Debug.Log(this + ": " + message); } }
	}
}
