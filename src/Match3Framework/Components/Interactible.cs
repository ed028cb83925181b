using DG.Tweening;
using UnityEngine;
using Match3Framework.Core;
using Match3Framework.Processess;
using Match3Framework.Systems;

namespace Match3Framework.Components
{
    /// <summary>
    /// Lets the player swap its element with a neighbour: the two elements trade places over
    /// tokenSwapTime and their cells are checked for a match pair or shape; then the turn starts,
    /// counted when they matched; when nothing matched they trade back.
    /// </summary>
    public class Interactible : ElementComponent<IActiveElement>
    {
        private enum SwapPhase { None, Swap, Check, SwapBack }

        private SwapPhase phase;
        private ActiveCell c1;
        private ActiveCell c2;
        private float timer;
        private bool bMatched;
        private bool bTurnPending;

        protected override void Awake()
        {
            base.Awake();

            pElement.IsInteractible = true;
        }

        void OnDisable()
        {
            if (InteractibleSystem.Instance != null)
            {
                InteractibleSystem.Instance.UnregisterActiveComponent(this);
            }
        }

        public void OnDoubleClickListener()
        {
            pElement.OnDoubleClick.Invoke();
        }

        public void OnSwipeListener(ActiveCell c1, ActiveCell c2)
        {
            this.c1 = c1;
            this.c2 = c2;
            M3Field field = c1.pField;
            Match3Data data = Config.Instance.match3Data;

            // A neighbour that cannot move, or an edge between the two, refuses the swap: the
            // element only nudges towards it, in a turn that does not count.
            BorderCell border = field.GetBorderCellBetween(c1, c2);
            if (c2.IsBlocked || c2.IsBusy || c2.pTopElement == null || !c2.pTopElement.IsInteractible || (border != null && border.IsOccupied))
            {
                field.bTurnCounts = false;
                bTurnPending = true;
                PlaySound(data.swapFailedSoundType);
                Vector3 nudge = (c2.LocalWorldPosition - c1.LocalWorldPosition) * 0.25f;
                pElement.Transform.DOLocalMove(c1.LocalWorldPosition + nudge, data.tokenSwapTime * 0.5f).SetLoops(2, LoopType.Yoyo);
                phase = SwapPhase.SwapBack;
                this.c2 = null;
                Begin(data.tokenSwapTime);
                return;
            }

            pElement.OnSwipe.Invoke(c1, c2);
            PlaySound(data.swapSoundType);
            phase = SwapPhase.Swap;
            TweenSwap();
        }

        public override bool UpdateMethod()
        {
            // The turn starts on the first update, once the input system is done with the swipe.
            if (bTurnPending)
            {
                bTurnPending = false;
                c1.pField.onTurnStarted.Invoke();
            }

            timer -= Time.deltaTime;
            if (timer > 0f)
            {
                return false;
            }

            switch (phase)
            {
                case SwapPhase.Swap:
                    SwapElements();
                    // The cells are matched in this frame's LateUpdate; the result is read on the
                    // next update.
                    bMatched = false;
                    c1.pField.onMatchShapeProcess.AddListener(OnMatchShapeProcessListener);
                    c1.pField.onMatchPairProcess.AddListener(OnMatchPairProcessListener);
                    MatchableSystem.Instance.RegisterMatchPair(c1, c2);
                    phase = SwapPhase.Check;
                    return false;

                case SwapPhase.Check:
                    c1.pField.onMatchShapeProcess.RemoveListener(OnMatchShapeProcessListener);
                    c1.pField.onMatchPairProcess.RemoveListener(OnMatchPairProcessListener);
                    // The turn starts once the swap is known to match or not: only a matching one counts.
                    c1.pField.bTurnCounts = bMatched;
                    c1.pField.onTurnStarted.Invoke();
                    if (bMatched)
                    {
                        phase = SwapPhase.None;
                        return true;
                    }
                    PlaySound(Config.Instance.match3Data.swapFailedSoundType);
                    phase = SwapPhase.SwapBack;
                    TweenSwap();
                    return false;

                case SwapPhase.SwapBack:
                    if (c2 != null)
                    {
                        SwapElements();
                    }
                    phase = SwapPhase.None;
                    return true;
            }
            return true;
        }

        private void TweenSwap()
        {
            float time = Config.Instance.match3Data.tokenSwapTime;
            c1.IsBusy = true;
            c2.IsBusy = true;
            c1.pTopElement.Transform.DOLocalMove(c2.LocalWorldPosition, time);
            c2.pTopElement.Transform.DOLocalMove(c1.LocalWorldPosition, time);
            Begin(time);
        }

        private void Begin(float time)
        {
            timer = time;
            InteractibleSystem.Instance.RegisterActiveComponent(this);
        }

        private void SwapElements()
        {
            c1.IsBusy = false;
            c2.IsBusy = false;

            IElement element1 = c1.pTopElement;
            IElement element2 = c2.pTopElement;

            c1.RemoveElement(element1);
            c2.RemoveElement(element2);

            c1.InsertElement(element2);
            c2.InsertElement(element1);

            element1.IsLastMovementVertical = element2.IsLastMovementVertical = c1.Column == c2.Column;
        }

        private void PlaySound(SoundType soundType)
        {
            if (soundType != null)
            {
                soundType.PlayAt(pElement.Transform.position);
            }
        }

        private void OnMatchShapeProcessListener(MatchShapeProcess process)
        {
            bMatched = true;
        }

        private void OnMatchPairProcessListener(MatchPairProcess process)
        {
            bMatched = true;
        }
    }
}
