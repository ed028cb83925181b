/*
 * Turns mouse or touch button 0 into selections and swipes on interactible elements. Update polls
 * the button each frame while both the system and input are enabled. Holding over an unblocked
 * cell with an interactible top element selects it. A later press on the same cell fires a double
 * click, a press or drag onto a cell the field allows swapping with fires a swipe, and anything
 * else deselects. Turn, shuffle and scene events toggle the system and input, and Enable and
 * Disable reset the selection and hide both brackets. Every frame it also steps active components.
 */
using System.Collections.Generic;
using DG.Tweening;
using Match3Framework.Components;
using Match3Framework.Core;
using LandeLor;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Framework.Systems
{
    public class InteractibleSystem : System<Interactible>
    {
        public static InteractibleSystem Instance { get; private set; }

        #region LOGIC
        bool bEnabled = false;


        /// <summary>
        /// c1 is the selected cell and c2 the candidate target. Both are cleared by Enable and by
        /// Disable.
        /// </summary>
        Core.ActiveCell c1;
        Core.ActiveCell c2;
        public bool IsEnabled
        {
            get
            {
                return bEnabled;
            }
        }

        public GameObject selectionBracketsPrefab;
        GameObject[] brackets;


        Core.ActiveCell selection;


        /// <summary>
        /// A UI raycast hit on any of these sorting layers stops cell picking.
        /// </summary>
        [SortingLayer] public int[] blockingSortingLayers;

        bool bInputEnabled;

        int lastFingerID = -1;
        Bounds touchAABB = new Bounds();

        bool bNewTouch;
        bool bContinuousTouch;

        float touchRadius;
        Vector3 touchPosition;
        Vector3 touchSize;

        /// <summary>
        /// These cells stay pickable even when a blocking UI layer is under the pointer.
        /// </summary>
        public List<ActiveCell> cellsToIgnoreRaycast = new List<ActiveCell>();

        public override void Init(Core.M3Field field)
        {
            base.Init(field);

            Instance = this;

            // Input is off while a turn or a shuffle runs. Both toggles also clear any selection.
            field.onTurnStarted.AddListener(() =>
            {
                Disable();
            });

            field.onTurnFinished.AddListener(() =>
            {
                Enable();
            });


            field.onShuffleStarted.AddListener(() =>
            {
                Disable();
            });

            field.onShuffleFinished.AddListener(() =>
            {
                Enable();
            });
           
            // Two hidden bracket instances under the field. Index 0 marks the selected cell and
            // index 1 the swap target.
            brackets = new GameObject[2];
            for (int i = 0; i < 2; i++)
            {
                brackets[i] = GameObjectFactory.Instantiate(selectionBracketsPrefab, false);
                brackets[i].transform.SetParent(field.ParentTransform, false);

                brackets[i].SetActive(false);
            }

            // Scene events set this flag independently of bEnabled, and Update reads input only
            // when both are true.
            bInputEnabled = true;
            EventManager.StartListening("OnInputEnabled", OnInputEnabledListener, LandeLor.EventType.SceneEvent);
            EventManager.StartListening("OnInputDisabled", OnInputDisabledListener, LandeLor.EventType.SceneEvent);

            Enable();
        }

        /// <summary>
        /// Clears both cells and the selection and hides the brackets. Calling Disable then Enable
        /// is used as a plain selection reset.
        /// </summary>
        public void Enable()
        {
            c1 = null;
            c2 = null;

            selection = null;
            bEnabled = true;

            for (int i = 0; i < 2; i++)
            {
                brackets[i].SetActive(false);
            }

        }

        public void Disable()
        {
            c1 = null;
            c2 = null;

            selection = null;
            bEnabled = false;

            for (int i = 0; i < 2; i++)
            {
                brackets[i].SetActive(false);
            }

            lastFingerID = -1;
        }

        /// <summary>
        /// Disable touches the brackets, so this needs Init to have run.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            Instance = null;
            Disable();
        }

        /// <summary>
        /// The cell comes from the current mouse position in the field's local space. screenPos
        /// only feeds the UI-layer test, and each caller here passes Input.mousePosition. When a
        /// blocking layer is hit, only cells in the ignore list are returned; otherwise the result
        /// is null.
        /// </summary>
        Core.ActiveCell RaycastActiveCell(Vector3 screenPos)
        {
            Vector3 worldPoint = field.ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
            var hitCell = field.GetActiveCell(worldPoint);

            if (MathOps.UIRaycastContainsSortingLayers(screenPos, blockingSortingLayers))
            {
                for (int i = 0; i < cellsToIgnoreRaycast.Count; i++)
                {
                    if(hitCell == cellsToIgnoreRaycast[i])
                    {
                        return hitCell;
                    }
                }
                return null;
            }

            return hitCell;

        }
        #endregion LOGIC

        public void Update()
        {
            if (bEnabled && bInputEnabled)
            {
                bNewTouch = false;
                bContinuousTouch = false;

                
                    // GetMouseButtonDown is true only on the frame of the press, while
                    // GetMouseButton stays true while held.
                    bNewTouch = Input.GetMouseButtonDown(0);
                    bContinuousTouch = Input.GetMouseButton(0);
                    touchPosition = field.ParentTransform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(Input.mousePosition));
                

                // With nothing selected, holding the button over a valid cell selects it and moves
                // bracket 0 there. The bracket is shown later, once the button is released.
                if (c1 == null)
                {
                    if (bContinuousTouch)
                    {
                        ActiveCell cell = null;

                 
                        cell = RaycastActiveCell(Input.mousePosition);
                
                    
                
                        if (cell != null)
                        {
                            if (!cell.IsBlocked && cell.pTopElement != null)
                            {
                                if (cell.pTopElement.IsInteractible)
                                {
                                    c1 = cell;

                                    field.onInteractibleSelected.Invoke();

                                    brackets[0].transform.localPosition = c1.LocalWorldPosition;
                                }
                            }
                        }
                    }
                }
                else
                {

                    // A fresh press while a cell is selected: the same cell means a double click,
                    // a cell the field allows swapping with means a swipe, and anything else
                    // deselects.
                    if (bNewTouch)
                    {
                        c2 = RaycastActiveCell(Input.mousePosition);
                   
                        if(c1 == c2)
                        {
                            c1.pTopElement.Transform.GetComponentInChildren<Interactible>().OnDoubleClickListener();

                            Disable();
                            Enable();
                        }
              
                        else if (field.IsSwapAllowed(c1, c2))
                        {
                            c1.pTopElement.Transform.GetComponentInChildren<Interactible>().OnSwipeListener(c1, c2);

                        

                            brackets[1].transform.localPosition = c2.LocalWorldPosition;

                            // Disable hides both brackets, then the loop shows both for
                            // tokenSwapTime before a DOTween sequence hides each one. Unity's null
                            // comparison skips a destroyed bracket. The system stays disabled
                            // until a turn or shuffle event enables it again.
                            Disable();
                            for (int i = 0; i < 2; i++)
                            {
                                var bracket = brackets[i];
                                bracket.SetActive(true);
                                var seq = DOTween.Sequence();

                                seq.AppendInterval(Config.Instance.match3Data.tokenSwapTime)
                                .OnComplete(() =>
                                {
                                    if (bracket != null)
                                        bracket.SetActive(false);
                                });
                            }
                        }
                    

                        else
                        {
                            field.onInteractibleDeselected.Invoke();
                            Disable();
                            Enable();
                        }
                    }
                    else
                    {
                        // Still holding from the selecting press: dragging onto another cell
                        // swipes or deselects, while staying over c1 does nothing.
                        if (bContinuousTouch)
                        {
                            c2 = RaycastActiveCell(Input.mousePosition);
                    
                            if (c1 != c2)
                            {
                                if (field.IsSwapAllowed(c1, c2))
                                {
                                    c1.pTopElement.Transform.GetComponentInChildren<Interactible>().OnSwipeListener(c1, c2);
                                    Disable();
                                }
                                else
                                {
                                    field.onInteractibleDeselected.Invoke();
                                    Disable();
                                    Enable();
                                }
                        
                            }
                        }
                        else
                        {
                            // The button was released after selecting, so the selection bracket is
                            // shown.
                            brackets[0].SetActive(true);
                        }
                    }
                }
            }

            // Runs whether or not input is enabled. Components whose UpdateMethod returns true are
            // finished and removed. IsBusy is recomputed only when the list was non-empty at the
            // start of the frame.
            if (activeComponents.Count > 0)
            {
                activeComponents.RemoveAll(component =>
                {
                    return component.UpdateMethod();
                });
                IsBusy = !(activeComponents.Count == 0);
            }
        }

        void OnInputDisabledListener()
        {
            bInputEnabled = false;
        }

        void OnInputEnabledListener()
        {
            bInputEnabled = true;
        }
    }
}
