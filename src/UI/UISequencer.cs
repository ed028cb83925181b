/*
 * Shows a list of GameObjects one after another. Each element is activated, counts up to its
 * delay, and then invokes a callback that makes the sequencer activate the next element. Awake
 * hides every item and gives each element that callback. OnEnable either starts the sequence at
 * once or subscribes to a named scene event that starts it. Begin hides all items and restarts
 * from the first, and Update ticks only the current element's timer.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LandeLor;

namespace UI
{
    public class UISequencer : MonoBehaviour
    {
        public bool bStartOnEvent;
        public bool bStartOnEnable;
        public string startEvent;
        public List<SequenceElement> sequence;

        private SequenceElement element;

        void Awake()
        {
            element = null;
            if (sequence.Count == 0)
                return;

            for (int i = 0; i < sequence.Count; i++)
            {
                sequence[i].Init(OnElementFinished);
            }
        }

        void OnEnable()
        {
            if (sequence.Count == 0)
                return;

            if (bStartOnEvent)
                EventManager.StartListening(startEvent, EventListener, LandeLor.EventType.SceneEvent, false);

            if (bStartOnEnable)
                EventListener();
        }

        void OnDisable()
        {
            if (sequence.Count == 0)
                return;

            if (bStartOnEvent)
                EventManager.StopListening(startEvent, EventListener);
        }

        void EventListener()
        {
            Begin();
        }

        public void Begin()
        {
            for (int i = 0; i < sequence.Count; i++)
            {
                sequence[i].Disable();
            }
            EnableElement(0);
        }

        void Update()
        {
            if (element != null)
                element.Update(Time.deltaTime);
        }

        void EnableElement(int i)
        {
            // Past the last element, clearing the current element stops Update from ticking any
            // timer, which ends the sequence.
            if (sequence.Count <= i)
            {
                element = null;
                return;
            }

            // Only the immediately preceding item is hidden; earlier items stay visible unless
            // their own successor hid them.
            if (i > 0 && sequence[i].bHidePrevious)
                sequence[i - 1].Disable();

            element = sequence[i];
            element.Enable();
        }

        void OnElementFinished()
        {
            EnableElement(sequence.IndexOf(element) + 1);
        }
    }

    /// <summary>
    /// One step of the sequence: an optional item to show, how long to wait before advancing, and
    /// whether to hide the item before it.
    /// </summary>
    [Serializable]
    public class SequenceElement
    {
        public GameObject item;
        public float delay;
        public bool bHidePrevious;

        private float timer;
        private Action callback;

        public void Init(Action callback)
        {
            this.callback = callback;
            if (item != null)
                item.SetActive(false);
        }

        public void Enable()
        {
            if (item != null)
                item.SetActive(true);
            timer = 0;
        }

        public void Disable()
        {
            if (item != null)
                item.SetActive(false);
        }

        public void Update(float time)
        {
            timer += Time.deltaTime;
            // The callback switches the sequencer to the next element, so this one stops being
            // updated. For example, with a delay of 0.5 and 0.2 s frames, it fires on the third
            // frame, at 0.6.
            if (timer > delay)
                callback.Invoke();
        }
    }
}
