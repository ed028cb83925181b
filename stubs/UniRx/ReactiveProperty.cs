// Stand-in for UniRx (ReactiveProperty and its serializable typed forms): a value that tells its subscribers when it changes; stored as {"value": X}.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace UniRx
{
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>
    {
        [SerializeField]
        [JsonProperty("value")]
        T value;

        [NonSerialized]
        List<IObserver<T>> observers;

        public ReactiveProperty()
        {
        }

        public ReactiveProperty(T initialValue)
        {
            value = initialValue;
        }

        [JsonIgnore]
        public T Value
        {
            get { return value; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                if (observers == null)
                {
                    return;
                }
                foreach (IObserver<T> observer in observers.ToArray())
                {
                    // An observer removed by an earlier one during this change is skipped.
                    if (observers.Contains(observer))
                    {
                        observer.OnNext(value);
                    }
                }
            }
        }

        // The new observer gets the current value at once, then every change.
        public IDisposable Subscribe(IObserver<T> observer)
        {
            observer.OnNext(value);
            if (observers == null)
            {
                observers = new List<IObserver<T>>();
            }
            observers.Add(observer);
            return new AnonymousDisposable(() => observers.Remove(observer));
        }
    }

    [Serializable]
    public class IntReactiveProperty : ReactiveProperty<int>
    {
        public IntReactiveProperty()
        {
        }

        public IntReactiveProperty(int initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty()
        {
        }

        public BoolReactiveProperty(bool initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class StringReactiveProperty : ReactiveProperty<string>
    {
        public StringReactiveProperty()
        {
        }

        public StringReactiveProperty(string initialValue) : base(initialValue)
        {
        }
    }

    [Serializable]
    public class FloatReactiveProperty : ReactiveProperty<float>
    {
        public FloatReactiveProperty()
        {
        }

        public FloatReactiveProperty(float initialValue) : base(initialValue)
        {
        }
    }

    /// <summary>
    /// Only the parameterless constructor exists here, for this and the Vector2 and Vector3 forms,
    /// unlike UniRx, whose typed forms also take an initial value.
    /// </summary>
    [Serializable]
    public class ColorReactiveProperty : ReactiveProperty<Color>
    {
    }

    [Serializable]
    public class Vector2ReactiveProperty : ReactiveProperty<Vector2>
    {
    }

    [Serializable]
    public class Vector3ReactiveProperty : ReactiveProperty<Vector3>
    {
    }
}
