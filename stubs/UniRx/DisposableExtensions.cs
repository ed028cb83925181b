// Stand-in for UniRx (AddTo, ObservableDestroyTrigger): disposes a subscription when its GameObject is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            ObservableDestroyTrigger trigger = gameObject.GetComponent<ObservableDestroyTrigger>();
            if (trigger == null)
            {
                trigger = gameObject.AddComponent<ObservableDestroyTrigger>();
            }
            trigger.disposables.Add(disposable);
            return disposable;
        }

        public static T AddTo<T>(this T disposable, Component component) where T : IDisposable
        {
            return AddTo(disposable, component == null ? null : component.gameObject);
        }
    }

    public class ObservableDestroyTrigger : MonoBehaviour
    {
        [NonSerialized]
        internal List<IDisposable> disposables = new List<IDisposable>();

        void OnDestroy()
        {
            foreach (IDisposable disposable in disposables.ToArray())
            {
                disposable.Dispose();
            }
            disposables.Clear();
        }
    }
}
