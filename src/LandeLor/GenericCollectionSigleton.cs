/*
 * Provides a lazily cached static instance for collection types. On first access it calls T's
 * static non-public parameterless GetCollection method through reflection.
 */
using System.Reflection;
using UnityEngine;

namespace LandeLor
{
    public abstract class GenericCollectionSigleton<T> : GenericCollection where T : class
    {
        protected static T _instance;

        public static T Instance
        {
            get
            {
                // A null result, including one that is not a T, is tried again on the next access.
                if (_instance == null)
                {
                    _instance = typeof(T).GetMethod("GetCollection", BindingFlags.Static | BindingFlags.NonPublic)
                        .Invoke(null, null) as T;
                }

                return _instance;
            }
        }

    }
}
