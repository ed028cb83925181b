/*
 * Pools GameObject instances per prefab. Instantiate hands out a pooled object when the prefab has
 * a pool and a plain copy otherwise. Destroy returns pooled objects to their pool by parenting
 * them under an inactive per-prefab container. Reset builds the pools for the configured
 * defaultPooledObjects, and Init calls it once the Manager base creates the instance. Pooled
 * objects that are in use are tracked, so the global "OnSceneCleanup" event can send them all back
 * and can optionally rebuild every pool.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LandeLor;
using UnityEngine.Events;

namespace LandeLor {
	[CreateAssetMenu(menuName = "LandeLor/Managers/GameObjectFactory")]
	public class GameObjectFactory : Manager<GameObjectFactory> {

		public Transform Transform { get; private set; }

		public bool bClearPoolOnSceneChange = false;
		[SerializeField] PrefabPreload[] defaultPooledObjects;

		static Dictionary<GameObject, ObjectPool<GameObject>> poolsDictionary;
		static Dictionary<GameObject, ObjectPool<GameObject>> instancePoolDictionary;
		static Dictionary<GameObject, Transform> transformDictionary;
		static List<GameObject> activePoolObjects;

		/// <summary>
		/// Manager.Instance finds this by reflection. An already loaded asset wins; otherwise the
		/// asset named GameObjectFactory is loaded from Resources.
		/// </summary>
		static GameObjectFactory GetInstance() {
			var i = Resources.FindObjectsOfTypeAll<GameObjectFactory>().FirstOrDefault();
			if (!i) { i = Resources.Load("GameObjectFactory") as GameObjectFactory; }
			return i;
		}

		protected override void Init() {

			EventManager.StartListening("OnSceneCleanup", OnSceneCleanup, EventType.GlobalEvent);
			
			GameObject factoryTransformObject = new GameObject();
			factoryTransformObject.name = "GameObjectFactory";
			Transform = factoryTransformObject.transform;
			DontDestroyOnLoad(factoryTransformObject);
			
			Reset();
		}

		/// <summary>
		/// Listeners of the reset event run before anything is torn down. Each old pool destroys
		/// its idle objects and each container is destroyed. Objects still in use are forgotten, so
		/// a later Destroy on them destroys them outright. A prefab listed twice in
		/// defaultPooledObjects makes Dictionary.Add throw.
		/// </summary>
		void Reset() {

			EventManager.TriggerEvent("GameObjectFactory_PoolReset");
			
			if (poolsDictionary != null) {
				foreach (var p in poolsDictionary) { poolsDictionary[p.Key].Clear(); }
				poolsDictionary.Clear(); poolsDictionary = null;
			}

			if (instancePoolDictionary != null) {
				instancePoolDictionary.Clear(); instancePoolDictionary = null;
			}

			if (transformDictionary != null) {
				foreach (var p in transformDictionary) { UnityEngine.Object.Destroy(p.Value.gameObject); }
				transformDictionary.Clear(); transformDictionary = null;
			}

			instancePoolDictionary = new Dictionary<GameObject, ObjectPool<GameObject>>();
			transformDictionary = new Dictionary<GameObject, Transform>();

			poolsDictionary = new Dictionary<GameObject, ObjectPool<GameObject>>();
			for(int i = 0; i < defaultPooledObjects.Length; i++) {
				poolsDictionary.Add(defaultPooledObjects[i].prefab, new ObjectPool<GameObject>(defaultPooledObjects[i].prefab));
			}

			if (activePoolObjects != null) { activePoolObjects.Clear(); activePoolObjects = null; }
			activePoolObjects = new List<GameObject>();
		}

		void OnSceneCleanup() {
			// The factory's own Destroy returns each object still out to its pool.
			for (int i = activePoolObjects.Count - 1; i >= 0; i--) { Destroy(activePoolObjects[i]); }
			// Entries for objects destroyed elsewhere stay in the list after the loop, because
			// Destroy returns early on Unity-null objects; this line drops them.
			activePoolObjects.Clear();
			if (bClearPoolOnSceneChange) { Reset(); }
		}
		
		static GameObject GetNext(GameObject prefab, ObjectPool<GameObject> pool) {
			GameObject res;
			bool bPooled = pool.GetNext(out res);
			// Only newly created objects are recorded; reused ones are already in the map, and are
			// taken out of their inactive pool container, keeping their local transform values.
			if (!bPooled) { instancePoolDictionary.Add(res, pool); } else { res.transform.SetParent(null, false); }
			return res;
		}

		public static GameObject Instantiate(GameObject prefab, bool bForcePooling = false) {
			
			GameObject instance = null;

			ObjectPool<GameObject> pool;
			
			// A prefab without a pool gets one only when bForcePooling is set. Otherwise the copy
			// is untracked, and Destroy later destroys it outright.
			if (poolsDictionary.TryGetValue(prefab, out pool)) {
				instance = GetNext(prefab, pool);
			} else if (bForcePooling) {
				var newPool = new ObjectPool<GameObject>(prefab);
				poolsDictionary.Add(prefab, newPool);
				instance = GetNext(prefab, newPool);
            }

			
			if (instance != null) {
				activePoolObjects.Add(instance);
				return instance;
			}
			
			return GameObject.Instantiate(prefab);
		}

		public static void Destroy(GameObject instance) {

			if (instance == null) { return; }

			ObjectPool<GameObject> pool;
			
			if (instancePoolDictionary.TryGetValue(instance, out pool)) {
				
				pool.ReturnToPool(instance);

				// Containers are made lazily, one per prefab, under the factory root and inactive.
				// Parking an object there deactivates it in the hierarchy without changing its own
				// active flag.
				if (!transformDictionary.ContainsKey(pool.Prefab)) {
					GameObject container = new GameObject(pool.Prefab.name + "_POOL");
					container.transform.SetParent(Instance.Transform);
					container.SetActive(false);
					transformDictionary.Add(pool.Prefab, container.transform);
                }

				instance.transform.SetParent(transformDictionary[pool.Prefab], false);

				activePoolObjects.Remove(instance);
				
			} else { GameObject.Destroy(instance); }
			
		}

		public void PreloadDefaultPrefabsAsync(System.Action<float> progressCallback, System.Action finishCallback) {
			GameObject preloaderObject = new GameObject();
			preloaderObject.AddComponent<PrefabsPreloader>();
			preloaderObject.GetComponent<PrefabsPreloader>().PreloadAsync(defaultPooledObjects, progressCallback, () => {
				Destroy(preloaderObject);
				finishCallback.Invoke();
			});
		}
	}

	public class ObjectPool<T> where T : UnityEngine.Object {
		List<T> pool;
		public T Prefab { get; private set; }
		public ObjectPool(T prefab) {
			pool = new List<T>();
			this.Prefab = prefab;
		}
		/// <summary>
		/// Hands out the oldest idle object, instantiating one first when none is idle. The result
		/// is false only for a freshly made object, which the factory's GetNext uses to record the
		/// object's pool.
		/// </summary>
		public bool GetNext(out T next) {
			bool bFromPool = true;
			if(pool.Count == 0) { bFromPool = false; Increase(); }
			next = pool[0];
			pool.RemoveAt(0);
			return bFromPool;
		}
		public void ReturnToPool(T instance) {
			pool.Add(instance);
		}
		public void Clear() {
			for (int i = 0; i < pool.Count; i++) { MonoBehaviour.Destroy(pool[i]); }
			pool.Clear(); pool = null;
		}
		void Increase() {
			var newInstance = MonoBehaviour.Instantiate(Prefab);
			ReturnToPool(newInstance);
		}
	}
	
	[System.Serializable]
	public class PrefabPreload {
		public GameObject prefab;
		public int amount;
		public PrefabPreload() { }
		/// <summary>
		/// All copies are taken before any is returned, so every copy beyond the idle count is
		/// newly made. With amount 3 and an empty pool, three objects are created and then all
		/// three sit idle. For a prefab without a pool, the copies are plain objects and are
		/// destroyed again.
		/// </summary>
		public void Preload() {

			List<GameObject> objects = new List<GameObject>();
			
			for (int i = 0; i < amount; i++) { objects.Add(GameObjectFactory.Instantiate(prefab)); }
			for (int i = 0; i < amount; i++) { GameObjectFactory.Destroy(objects[i]); }

			objects.Clear();
		}
	}
}
