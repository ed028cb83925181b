/*
 * Runs the merge that follows a matched shape. Init snapshots the matched cells, the colour and
 * the bonus prefab from the origin token. Start gathers the top elements of the unblocked matched
 * cells, subscribes to the field's destruction event and hands off to the shape's merge. The
 * shape's MergeFinish is triggered when every gathered element has been destroyed, or when the
 * one-second fallback timer runs out.
 */
using System.Collections.Generic;
using Match3Framework.Core;
using Match3Framework.Systems;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Framework.Processess
{
    public class MatchShapeProcess : IProcess
    {
        public MatchShape matchShape;
        public ActiveCell originCell;
        public List<ActiveCell> matchedCells;

        public float timer1;
        private float extraTimer;

        public IElement pBonus;
        public ColorType colorType;
        public GameObject bonusPrefab;

        private List<IElement> elements;

        public ActiveCell bonusCell;
        
        public bool IsFinished { get; set; }
        
        #region Processes

        public void Init(ActiveCell originCell, List<ActiveCell> matchedCells, MatchShape matchShape)
        {
            this.originCell = originCell;
            // A copy, so later changes to the caller's list do not affect this process.
            this.matchedCells = new List<ActiveCell>();
            this.matchedCells.AddRange(matchedCells);
            this.matchShape = matchShape;
            this.colorType = originCell.pToken.ColorType;
            this.bonusPrefab = matchShape.GetBonusPrefab(originCell.pToken);

            // The process counts as finished until Start is called.
            IsFinished = true;
        }

        public void Start()
        {
            IsFinished = false;

            ProcessSystem.Instance.RegisterActiveComponent(this);

            originCell.pField.onElementDestroyed.AddListener(OnElementDestroyedListener);

            elements = new List<IElement>();

            // Blocked cells contribute no element, so they are never waited on.
            for (var i = 0; i < matchedCells.Count; i++)
            {
                if (matchedCells[i].IsBlocked)
                    continue;

                elements.Add(matchedCells[i].pTopElement);
            }

            extraTimer = 1.0f;
                    
            matchShape.StartWithProcess(this);
        }

        private void OnElementDestroyedListener(IElement element)
        {
            // Remove ignores elements not in the list, but the count is still checked. If every
            // matched cell was blocked, the first destruction of any element ends the merge.
            elements.Remove(element);

            if (elements.Count == 0)
            {
                originCell.pField.onElementDestroyed.RemoveListener(OnElementDestroyedListener);
                matchShape.MergeFinish(this);
            }
        }

        public void Update()
        {
            matchShape.UpdateWithProcess(this);

            if (extraTimer > 0)
            {
                // Uses scaled frame time, so at 60 fps about sixty frames pass before the fallback
                // fires.
                extraTimer -= Time.deltaTime;

                if (extraTimer <= 0)
                {
                    Debug.Log("extra reset");
                    originCell.pField.onElementDestroyed.RemoveListener(OnElementDestroyedListener);
                    matchShape.MergeFinish(this);
                }
            }
        }

        public void Finish()
        {
            IsFinished = true;
        }
        #endregion
    }
}
