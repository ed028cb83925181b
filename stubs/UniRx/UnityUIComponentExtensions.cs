// Stand-in for UniRx (UnityEvent and uGUI observables): listeners on the controls' UnityEvents; value ones emit the current value first.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityEventExtensions
    {
        public static IObservable<T> AsObservable<T>(this UnityEvent<T> unityEvent)
        {
            return new AnonymousObservable<T>(observer =>
            {
                UnityAction<T> listener = x => observer.OnNext(x);
                unityEvent.AddListener(listener);
                return new AnonymousDisposable(() => unityEvent.RemoveListener(listener));
            });
        }
    }

    public static class UnityUIComponentExtensions
    {
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return new AnonymousObservable<Unit>(observer =>
            {
                UnityAction listener = () => observer.OnNext(new Unit());
                button.onClick.AddListener(listener);
                return new AnonymousDisposable(() => button.onClick.RemoveListener(listener));
            });
        }

        public static IObservable<float> OnValueChangedAsObservable(this Slider slider)
        {
            return CurrentThenChanges(() => slider.value, slider.onValueChanged);
        }

        public static IObservable<bool> OnValueChangedAsObservable(this Toggle toggle)
        {
            return CurrentThenChanges(() => toggle.isOn, toggle.onValueChanged);
        }

        public static IObservable<string> OnValueChangedAsObservable(this InputField inputField)
        {
            return CurrentThenChanges(() => inputField.text, inputField.onValueChanged);
        }

        static IObservable<T> CurrentThenChanges<T>(Func<T> current, UnityEvent<T> unityEvent)
        {
            return new AnonymousObservable<T>(observer =>
            {
                observer.OnNext(current());
                return unityEvent.AsObservable().Subscribe(observer);
            });
        }
    }
}
