// Stand-in for UniRx (Subscribe, ObserveEveryValueChanged, Unit): observers from actions and per-frame polling on the player loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public struct Unit
    {
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }
    }

    public static class ObserveExtensions
    {
        // Emits the current value at once, then polls once a frame and emits on change;
        // completes when the source is a destroyed UnityEngine.Object.
        public static IObservable<TProperty> ObserveEveryValueChanged<TSource, TProperty>(this TSource source, Func<TSource, TProperty> propertySelector) where TSource : class
        {
            return new AnonymousObservable<TProperty>(observer =>
            {
                // A source that is not a UnityEngine.Object is held by a strong reference here,
                // and its stream never completes, unlike UniRx, which holds such a source by a
                // weak reference and completes once it is collected.
                UnityEngine.Object unityObject = source as UnityEngine.Object;
                bool stopped = false;
                TProperty current = propertySelector(source);
                Action poll = null;
                poll = () =>
                {
                    if (stopped)
                    {
                        return;
                    }
                    if ((object)unityObject != null && unityObject == null)
                    {
                        stopped = true;
                        PlayerLoop.onUpdate -= poll;
                        observer.OnCompleted();
                        return;
                    }
                    TProperty next = propertySelector(source);
                    if (!EqualityComparer<TProperty>.Default.Equals(current, next))
                    {
                        current = next;
                        observer.OnNext(next);
                    }
                };
                observer.OnNext(current);
                PlayerLoop.onUpdate += poll;
                return new AnonymousDisposable(() =>
                {
                    stopped = true;
                    PlayerLoop.onUpdate -= poll;
                });
            });
        }
    }

    internal class AnonymousObservable<T> : IObservable<T>
    {
        readonly Func<IObserver<T>, IDisposable> subscribe;

        public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
        {
            this.subscribe = subscribe;
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            return subscribe(observer);
        }
    }

    internal class ActionObserver<T> : IObserver<T>
    {
        readonly Action<T> onNext;

        public ActionObserver(Action<T> onNext)
        {
            this.onNext = onNext;
        }

        public void OnNext(T value)
        {
            onNext(value);
        }

        public void OnError(Exception error)
        {
            throw error;
        }

        public void OnCompleted()
        {
        }
    }

    internal class AnonymousDisposable : IDisposable
    {
        Action dispose;

        public AnonymousDisposable(Action dispose)
        {
            this.dispose = dispose;
        }

        public void Dispose()
        {
            if (dispose != null)
            {
                Action action = dispose;
                dispose = null;
                action();
            }
        }
    }
}
