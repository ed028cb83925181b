using UnityEngine;
using System.Collections.Generic;

namespace LandeLor
{
    /// <summary>
    /// One way pool for Unity objects which requires linear increment and ordered, deterministic sequence
    /// Only for situation where we need a pool of objects AND where their sequence of changes is going to be determined.
    /// Why don't we use normal MonoBehaviour pooling here? 
    /// Because their movement is usually deternimistic and we can do their pool much easier in form of one way pool.
    /// </summary>
    public class UnityObjectOneWayPool<T> where T : UnityEngine.Object
    {
        private T objectPrefab;
        private List<T> pool;
        private int next;

        public UnityObjectOneWayPool(T objectPrefab)
        {
            this.objectPrefab = objectPrefab;
            pool = new List<T>();
            Reset();
        }

        public T GetNext()
        {
            // The pool grows only when the cursor reaches its end, so after Reset the same
            // instances return in the same order.
            if (next >= pool.Count)
            {
                pool.Add(GameObject.Instantiate(objectPrefab));
            }
			
            next++;
            return pool[next - 1];
        }

        /// <summary>
        /// Rewinds the cursor only; handed-out objects keep their state until reused.
        /// </summary>
        public void Reset()
        {
            next = 0;
        }

        /// <summary>
        /// Destroys every instance, then empties the list so the pool can grow again from the
        /// prefab.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < pool.Count; i++)
            {
                GameObject.Destroy(pool[i]);
            }
            pool.Clear();
        }
    }
}
