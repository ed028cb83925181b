/*
 * Shows or hides a list of UI elements one at a time, waiting each element's delay between steps.
 * Subclasses supply the elements through GetElements, which Start collects once. Show and Hide
 * only set the running flags, a start index and a timer. Update then walks forward through the
 * list while showing and backward while hiding. Each element's isShow flag records whether it is
 * visible, and the start indices use those flags to resume from the first hidden element or the
 * last shown one.
 */
using UnityEngine;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GameUI {
    public abstract class AbstractTweenerConteiner : MonoBehaviour {

        /// <summary>
        /// One step of the sequence. When showing, delay is the wait after this element appears;
        /// when hiding, it is the wait before this element disappears.
        /// </summary>
        public abstract class AbstractTweenerElement {
            public float delay;
            [HideInInspector]
            public bool isShow;

            public abstract void Hide();
            public abstract void Show();
        }

        List<AbstractTweenerElement> elements = new List<AbstractTweenerElement>();

        float timer;

        int index;

        /// <summary>
        /// Start sets both flags to true, so nothing runs until Show or Hide is called; false means
        /// that sequence is in progress.
        /// </summary>
        bool showComplite;
        bool hideComplite;

        void Start () {
            showComplite = true;
            hideComplite = true;
            elements = GetElements();
        }

        public void Show () {
            // Marking the hide as complete lets Show interrupt a running Hide, and a zero timer
            // makes the first element appear on the next Update.
            hideComplite = true;
            showComplite = false;
            index = GetShowIndex();
            timer = 0f;
        }

        protected virtual int GetShowIndex () {
            // Example: with isShow flags [true, true, false] the show resumes at index 2; if every
            // element is already shown, it starts again from 0.
            int numb = elements.FindIndex(x => !x.isShow);
            if ( numb == -1 ) numb = 0;
            return numb;
        }

        public void Hide () {
            hideComplite = false;
            showComplite = true;
            index = GetHideIndex();
            timer = 0f;
        }

        protected virtual int GetHideIndex () {
            // Example: with isShow flags [true, true, false] the hide starts at index 1; if none
            // are shown, it starts at 0.
            int numb = elements.FindLastIndex(x => x.isShow == true);
            if ( numb == -1 ) numb = 0;
            return numb;
        }

        void ShowElement ( int numb ) {
            elements[numb].Show();
            elements[index].isShow = true;
        }

        void HideElement ( int numb ) {
            elements[numb].Hide();
            elements[index].isShow = false;
        }

        void Update () {

            if ( !showComplite ) {
                if ( timer <= 0f ) {
                    ShowElement ( index );
                    timer = elements[index].delay;

                    index += 1;
                    if ( index == elements.Count ) {
                        ComliteShow();
                    }

                } else {
                    timer -= Time.deltaTime;
                }
            }

            if ( !hideComplite ) {
                if ( timer <= 0f ) {
                    HideElement ( index );
                    // Stepping below zero ends the hide; otherwise the next element's delay sets
                    // how long to wait before hiding it.
                    index -= 1;
                    if ( index == -1 ) {
                        ComliteHide();
                    } else {
                        timer = elements[index].delay;
                    }
                } else {
                    timer -= Time.deltaTime;
                }
            }
        }

        void ComliteShow () {
            showComplite = true;
        }

        void ComliteHide () {
            hideComplite = true;
        }

        protected abstract List<AbstractTweenerElement> GetElements();
    }
}
