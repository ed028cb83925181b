using System.Linq;
using UnityEngine;

namespace LandeLor
{
    /// <summary>
    /// A manager holding collection assets; Init starts every collection, and GetCollection finds
    /// one by its type.
    /// </summary>
    public abstract class CollectionManager<T> : Manager<T> where T : class
    {
        [SerializeField] GenericCollection[] collections;

        protected override void Init()
        {
            for (int i = 0; i < collections.Length; i++)
            {
                collections[i].Init();
            }
        }

        public C GetCollection<C>() where C : GenericCollection
        {
            return collections.OfType<C>().FirstOrDefault();
        }
    }
}
