/*
 * On each click of this object's Button, plays an optional clip through the AudioManager and then
 * triggers each configured ButtonEvent in order. A ButtonEvent names an EventManager event and
 * carries up to four arguments stored as strings. Each argument is converted to int, float or
 * string by its type before the event is raised.
 */
using System;
using LandeLor;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [RequireComponent(typeof(Button))]
    public class ButtonExtender : MonoBehaviour
    {
        public AudioClip onClickAudio;
        public bool bStereo;
        public ButtonEvent[] onClickEvents;

        private Button button;

        private void Awake()
        {
            button = GetComponent<Button>();

            button.OnClickAsObservable().Subscribe(x =>
            {
                if (onClickAudio)
                {
                    Manager<AudioManager>.Instance.PlaySoundAt(onClickAudio);
                }

                // An empty array just plays the clip.
                for (int i = 0; i < onClickEvents.Length; i++)
                {
                    onClickEvents[i].Trigger();
                }
            });
        }

        void Start()
        {
        }

        void Update()
        {
        }
    }

    [Serializable]
    public class ButtonEvent
    {
        public string eventName;
        public EventArgument[] args;

        public void Trigger()
        {
            // Only 0 to 4 arguments are dispatched; a longer array matches no case and raises
            // nothing.
            switch (args.Length)
            {
                case 0:
                    EventManager.TriggerEvent(eventName);
                    break;
                case 1:
                    // Example: value "3" with type Float becomes the float 3 through
                    // Convert.ChangeType, while "abc" with type Int throws FormatException.
                    EventManager.TriggerEvent(eventName, Convert.ChangeType(args[0].value, GetType(args[0].type)));
                    break;
                case 2:
                    EventManager.TriggerEvent(eventName, Convert.ChangeType(args[0].value, GetType(args[0].type)), Convert.ChangeType(args[1].value, GetType(args[1].type)));
                    break;
                case 3:
                    EventManager.TriggerEvent(eventName, Convert.ChangeType(args[0].value, GetType(args[0].type)), Convert.ChangeType(args[1].value, GetType(args[1].type)), Convert.ChangeType(args[2].value, GetType(args[2].type)));
                    break;
                case 4:
                    EventManager.TriggerEvent(eventName, Convert.ChangeType(args[0].value, GetType(args[0].type)), Convert.ChangeType(args[1].value, GetType(args[1].type)), Convert.ChangeType(args[2].value, GetType(args[2].type)), Convert.ChangeType(args[3].value, GetType(args[3].type)));
                    break;
            }
        }

        private Type GetType(ValueType type)
        {
            if (type == ValueType.Int)
            {
                return typeof(int);
            }
            if (type == ValueType.Float)
            {
                return typeof(float);
            }
            // Any type other than Int or Float falls back to string, so the value passes through
            // unchanged.
            return typeof(string);
        }
    }

    [Serializable]
    public class EventArgument
    {
        public string value;
        public ValueType type;
    }
}
