/*
 * Serializable building blocks for tutorials. Step links a TutorialStep to the steps that follow
 * on success and on failure. EntryEvent invokes a callback once a named event has fired a set
 * number of times.
 */
using UnityEngine;
using LandeLor;
using System;

namespace TutorialHelpers
{
    [Serializable]
    public class Step
    {
        public  TutorialStep    step;
        public  Step            nextStep;
        public  Step            failStep;
    }

    [Serializable]
    public class EntryEvent
    {
        [RangeAttribute(1,10000)]
        [SerializeField]
        private int     triggerCount = 1;
        [SerializeField]
        private string                      eventName;



        private int                         curCount;
        private Action                      callback;

        public void Init(Action callback)
        {
            // With no event name nothing is subscribed, so the callback never fires.
            if (string.IsNullOrEmpty(eventName))
            {
                return;
            }
            this.callback   = callback;
            curCount        = 0;
            EventManager.StartListening(eventName, CountEvent );
        }

        private void CountEvent()
        {
            curCount++;
            // With triggerCount 3, the third event invokes the callback and then unsubscribes, so
            // the callback fires once per Init.
            if (curCount >= triggerCount)
            {
                callback.Invoke();
                EventManager.StopListening( eventName, CountEvent );
            }
        }
    }

}
