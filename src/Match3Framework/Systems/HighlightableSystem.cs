/*
 * Spreads a highlight element over the board. When a match, potential match or activation involves
 * a cell that holds the highlight element type (taken from the prefab), the involved cells are
 * queued, and a queued cell gets a highlight element inserted when it is reported damaged. A pair
 * swap with a highlighted cell highlights its partner at once. During activations, damaged cells
 * that were not queued can still be highlighted by a highlighted cell on the straight line toward
 * the origin or, for diagonal offsets, by a highlighted cell damaged earlier by that process that
 * the field allows swapping with. The queue and the process map are rebuilt at each turn end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Match3Framework.Core;
using Match3Framework.Processess;
using LandeLor;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;

namespace Match3Framework.Systems
{
    public class HighlightableSystem : System<Components.Highlightable>
    {
        #region ISystemLogic
        public static HighlightableSystem Instance { get; private set; }

        /// <summary>
        /// A cell whose top element has one of these types is never given a highlight.
        /// </summary>
        public ElementType[] ignoreElementTypes;
        public GameObject highlightElementPrefab;
        ElementType highlightElementType;


        List<ActiveCell> cellsToHighlight;
        /// <summary>
        /// Maps each activation process of this turn to the cells it has damaged so far, in order.
        /// It feeds the diagonal check in OnActiveCellDamagedListener.
        /// </summary>
        Dictionary<ActivationProcess, List<ActiveCell>> processesDamagedCells;
        ActiveCell highlightedCell;

        float timer = 0f;
        /// <summary>
        /// highlightElementPrefab must carry an Element component, because its type defines what
        /// counts as highlighted.
        /// </summary>
        public override void Init(Core.M3Field field)
        {
            base.Init(field);

            Instance = this;

            highlightElementType = highlightElementPrefab.GetComponent<Element>().ElementType;


            bool bAnyHighlightables = false; 
            // The flag stops further type lookups after the first hit, but the iteration still
            // visits every active inner cell.
            field.ForEveryActiveInnerCell(cell =>
            {
                if(bAnyHighlightables == false && cell.ContainsElementWithType(highlightElementType))
                {
                    bAnyHighlightables = true;
                }
            });

            // If no cell holds the highlight type at start, no listeners are added and both
            // collections stay null, so the system does nothing for this field.
            if(bAnyHighlightables == false)
            {
                return;
            }

            field.onTurnStarted.AddListener(OnTurnStartedListener);
            field.onTurnFinished.AddListener(OnTurnFinishedListener);
            field.onMatchShapeProcess.AddListener(OnMatchShapeProcessListener);
            field.onActivationProcess.AddListener(OnActivationprocessListener);
            field.onMatchPairProcess.AddListener(OnMatchPairProcessListener);
            field.onElementDestroyed.AddListener(OnElementDestroyedListener);
            field.onPotentialMatchShape.AddListener(OnPotentialMatchShapeListener);
            field.onActiveCellDamaged.AddListener(OnActiveCellDamagedListener);

            cellsToHighlight = new List<ActiveCell>();
            processesDamagedCells = new Dictionary<ActivationProcess, List<ActiveCell>>();
        }




        public override void Clear()
        {
            base.Clear();

            Instance = null;
        }

        public void Update()
        {
        }

        /// <summary>
        /// Does nothing when the cell already holds the highlight type. Otherwise the cell's top
        /// element type is compared with each ignored type, so the cell is expected to have a top
        /// element. A fresh prefab instance is inserted only if no ignored type matched.
        /// </summary>
        void HighlightCell(Core.ActiveCell cell)
        {
            if(!cell.ContainsElementWithType(highlightElementType))
            {
                bool doHighlight = true;
                for (int i = 0; i < ignoreElementTypes.Length; i++)
                {
                    if(cell.pTopElement.ElementType==ignoreElementTypes[i])
                    {
                        doHighlight = false;
                        break;
                    }
                }
                if (doHighlight)
                {
                    cell.InsertElementFromGameObject(GameObjectFactory.Instantiate(highlightElementPrefab, false));
                }
            }
        }

        /// <summary>
        /// The origin and matched cells are queued only if one of them holds the highlight.
        /// Distinct keeps each cell once, so one damage event dequeues it.
        /// </summary>
        void OnMatchShapeProcessListener(MatchShapeProcess process)
        {
            bool bHighlightCells = false;
            if(process.originCell.ContainsElementWithType(highlightElementType))
            {
                bHighlightCells = true;
            }
            else
            {

                for (int i = 0; i < process.matchedCells.Count; i++)
                {
                    if (process.matchedCells[i].ContainsElementWithType(highlightElementType))
                    {
                        bHighlightCells = true;
                        break;
                    }
                }
            }

            if (bHighlightCells)
            {
                cellsToHighlight.AddRange(process.matchedCells);
                cellsToHighlight.Add(process.originCell);
                cellsToHighlight = cellsToHighlight.Distinct().ToList();
            }
        }

        /// <summary>
        /// Highlights spread immediately instead of through the queue. Both checks run in order: if
        /// only the start cell was highlighted, the target gets it first, and the second check then
        /// finds the start cell already highlighted, so HighlightCell leaves it unchanged.
        /// </summary>
        void OnMatchPairProcessListener(MatchPairProcess process)
        {
            if (process.startCell.ContainsElementWithType(highlightElementType))
            {
                HighlightCell(process.targetCell);
            }
            if (process.targetCell.ContainsElementWithType(highlightElementType))
            {
                HighlightCell(process.startCell);
            }
        }

        /// <summary>
        /// Works like the match-shape handler, but uses the shape's last checked cells together
        /// with the start cell.
        /// </summary>
        void OnPotentialMatchShapeListener(ActiveCell startCell, MatchShape matchShape)
        {
            bool bHighlightCells = false;
            if (startCell.ContainsElementWithType(highlightElementType))
            {
                bHighlightCells = true;
            }
            else
            {

                for (int i = 0; i < matchShape.lastCheckShapeCells.Count; i++)
                {
                    if (matchShape.lastCheckShapeCells[i].ContainsElementWithType(highlightElementType))
                    {
                        bHighlightCells = true;
                        break;
                    }
                }
            }

            if (bHighlightCells)
            {
                cellsToHighlight.AddRange(matchShape.lastCheckShapeCells);
                cellsToHighlight.Add(startCell);
                cellsToHighlight = cellsToHighlight.Distinct().ToList();
            }
        }

        /// <summary>
        /// Affected cells are queued only when the origin is highlighted. Every process gets an
        /// empty damage list regardless, and Dictionary.Add throws if the same process arrives
        /// twice before the turn-end reset.
        /// </summary>
        void OnActivationprocessListener(ActivationProcess process)
        {
            if((process.originCell as ActiveCell).ContainsElementWithType(highlightElementType))
            {
                cellsToHighlight.AddRange(process.affectedCells);
                cellsToHighlight = cellsToHighlight.Distinct().ToList();
            }
            processesDamagedCells.Add(process, new List<ActiveCell>());
        }

        void OnTurnStartedListener()
        {
        }

        /// <summary>
        /// Replacing both collections drops queued cells that were not damaged this turn, so
        /// highlights never carry over to the next turn.
        /// </summary>
        void OnTurnFinishedListener()
        {
            cellsToHighlight = new List<ActiveCell>();
            processesDamagedCells = new Dictionary<ActivationProcess, List<ActiveCell>>();
        }


        /// <summary>
        /// Null-safe: a null cell counts as not highlighted.
        /// </summary>
        bool IsHighlighted(ActiveCell cell)
        {
            return cell?.ContainsElementWithType(highlightElementType)==true ? true : false;
        }

        /// <summary>
        /// A queued cell is removed before highlighting, so a later damage in the same turn skips
        /// this branch. The return also skips the activation checks.
        /// </summary>
        void OnActiveCellDamagedListener(IActiveCell cell)
        {
            if (cellsToHighlight.Contains(cell as ActiveCell))
            {
                cellsToHighlight.Remove(cell as ActiveCell);
                HighlightCell(cell as ActiveCell);
                return;
            }

            
            foreach (var item in processesDamagedCells)
            {
                if(item.Key.affectedCells.Contains(cell as ActiveCell))
                {
                    // The cell is recorded before the checks, so the diagonal loop below sees it
                    // and has to skip itself.
                    processesDamagedCells[item.Key].Add(cell as ActiveCell);
                    {
                        if(!IsHighlighted((ActiveCell)cell))
                        {
                            // Offset from the origin in (column, row). For origin (3,3) and cell
                            // (3,6) the offset is (0,3), a straight line, so the walk steps in the
                            // direction picked by the offset's sign until it reaches the origin or
                            // a null lookup. Any highlighted cell on the way highlights this one.
                            // A zero offset means the cell is the origin, and the loop does not
                            // run.
                            var direction = new Vector2(cell.Column, cell.Row) - new Vector2(item.Key.originCell.Column, item.Key.originCell.Row);
                            if (direction.x == 0 || direction.y == 0)
                            {
                                bool bHighlight = false;
                                ActiveCell currentCell = cell as ActiveCell;
                                while (currentCell!=item.Key.originCell && currentCell != null)
                                {
                                    if(IsHighlighted(currentCell))
                                    {
                                        bHighlight = true;
                                        break;
                                    }
                                    else
                                    {
                                        if(direction.x!=0)
                                        {
                                            currentCell = field.GetActiveCellInDirection(currentCell, direction.x >0 ? CellDirection.Left : CellDirection.Right);
                                        }
                                        else
                                        {
                                            currentCell = field.GetActiveCellInDirection(currentCell, direction.y > 0 ? CellDirection.Bottom : CellDirection.Top);
                                        }
                                    }
                                }
                                if (bHighlight)
                                {
                                    HighlightCell(cell as ActiveCell);
                                }
                            }
                            else
                            {
                                //surroundings of 9-patch
                                for (int i = 0; i < item.Value.Count; i++)
                                {
                                    // Compares only with cells this process damaged earlier,
                                    // leaving out the current cell appended above.
                                    if(item.Value[i]!=cell)
                                    {
                                        if(field.IsSwapAllowed(cell as ActiveCell, item.Value[i]))
                                        {
                                            if (IsHighlighted(item.Value[i]))
                                            {
                                                HighlightCell(cell as ActiveCell);
                                            }
                                        }
                                    }
                                }
                            }
                              
                        }
                    }
                }
            }
        }

        void OnElementDestroyedListener(IElement element)
        {
        }
        #endregion
    }
}
