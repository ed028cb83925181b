/*
 * Turns match events into score and floating UI text. Init subscribes to the field's match-shape
 * and turn-finished events. Each unfinished match-shape process calls AddReward, which multiplies
 * the shape score by a configured base multiplier and a per-turn combo multiplier, reports the
 * total through the field's reward event and spawns a label at the token's screen position. Shape
 * rewards raise the combo multiplier; at turn end a combo label appears if enough shapes scored,
 * then the multiplier resets to 1.
 */
using DG.Tweening;
using Match3Framework.Core;
using Match3Framework.Processess;
using LandeLor;
using Spine;
using UnityEngine;
using EventType = LandeLor.EventType;

namespace Match3Framework.Systems
{
    public class AwardableSystem : MonoBehaviour, ISystem
    {
        #region ISYSTEM
        public static AwardableSystem Instance { get; protected set; }
        public bool IsBusy { get; protected set; }

        #region fields
        protected Core.M3Field field;
        Canvas _canvas;
        /// <summary>
        /// Caches the first Canvas whose transform is its own root, meaning a top-level canvas. If
        /// none exists the field stays null, and the search runs again on the next access.
        /// </summary>
        Canvas CurrentCanvas
        {
            get
            {
                if (_canvas == null)
                {
                    var canvases = FindObjectsOfType<Canvas>();
                    for (int i = 0; i < canvases.Length; i++)
                    {
                        if (canvases[i].transform == canvases[i].transform.root)
                        {
                            _canvas = canvases[i];
                            break;
                        }
                    }
                }
                return _canvas;
            }
        }

        Transform _container;
        /// <summary>
        /// Built on first access as a child of the root canvas at sibling index 1, so labels draw
        /// after the canvas's first child. It needs CurrentCanvas to be non-null.
        /// </summary>
        Transform Container
        {
            get
            {
                if (_container == null)
                {

                    GameObject containerObj = new GameObject();
                    containerObj.name = "RewardTextContainer";
                    containerObj.transform.SetParent(CurrentCanvas.transform, false);
                    containerObj.transform.SetSiblingIndex(1);
                    _container = containerObj.transform;
                }
                return _container;
            }
        }
        #endregion

        #region methods

        /// <summary>
        /// Resets the field, the busy flag and the static Instance, so Init must run again before
        /// AddReward or OnTurnFinished can use field.
        /// </summary>
        public virtual void Clear()
        {
            field = null;
            IsBusy = false;

            Instance = null;
        }

        public virtual void Enable()
        {
            this.enabled = true;
        }

        public virtual void Disable()
        {
            this.enabled = false;
        }

        /// <summary>
        /// Must run before any reward is given, since both handlers dereference field.
        /// </summary>
        public virtual void Init(Core.M3Field field)
        {
            this.field = field;
            IsBusy = false;

            Instance = this;

            field.onTurnFinished.AddListener(OnTurnFinished);
            field.onMatchShapeProcess.AddListener(OnMatchShapeProcess);

        }

        /// <summary>
        /// Starts at 1 and is incremented after each shape reward. OnTurnFinished resets it, so it
        /// counts shape rewards within a single turn.
        /// </summary>
        int ComboMult = 1;
        #endregion
        #endregion ISYSTEM

        #region LOGIC
        /// <summary>
        /// The multiplier is applied before the increment, so the first shape of a turn is never
        /// boosted. Example: with reward 30 and basicMultiplier 2, the first shape gives 30*2*1=60
        /// and the second gives 30*2*2=120.
        /// </summary>
        public void AddReward(int reward, Color color, Vector3 at, bool bShape=false)
        {
            int award = reward * Config.Instance.match3Data.basicMultiplier * ComboMult;
            
            field.OnRewardAwarded.Invoke(award);
            if (bShape)
            {
                ComboMult++;
            }

            GameObject rewardTextObj = GameObjectFactory.Instantiate(Config.Instance.match3Data.rewardTextPrefab, false);
         
            // The prefab's local scale is saved here and restored after reparenting and
            // positioning, so the label ends at that scale whatever those steps do.
            var scale = rewardTextObj.transform.localScale;
            // Concatenating with string.Empty turns the int award into its text. The outline takes
            // the caller's colour.
            rewardTextObj.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = award + string.Empty;
            rewardTextObj.GetComponentInChildren<TMPro.TextMeshProUGUI>().outlineColor = color;
            rewardTextObj.transform.SetParent(Container, false);

            MathOps.SetGUIPosFromWorldPos(rewardTextObj, at, Camera.main, CurrentCanvas);

            rewardTextObj.transform.localScale = scale;
        }
        /// <summary>
        /// ComboMult &gt; 2 means at least two shape rewards this turn. The name index is
        /// ComboMult-3, clamped to the last entry: two shapes give index 0, and five shapes give
        /// index 3 or the last name if fewer exist. The label is placed at the field's parent
        /// position.
        /// </summary>
        void OnTurnFinished()
        {

            if (ComboMult > 2)
            {
                GameObject comboTextObj = GameObjectFactory.Instantiate(Config.Instance.match3Data.comboTextPrefab, false);
                var scale = comboTextObj.transform.localScale;
                comboTextObj.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Config.Instance.match3Data.comboNames[Mathf.Min(ComboMult - 1 - 2, Config.Instance.match3Data.comboNames.Length - 1)];

                comboTextObj.transform.SetParent(Container, false);
                MathOps.SetGUIPosFromWorldPos(comboTextObj, field.ParentTransform.position, Camera.main, CurrentCanvas);
                comboTextObj.transform.localScale = scale;
            }
            ComboMult = 1;
        }

        /// <summary>
        /// Processes that are already finished are skipped. The reward is placed at the origin
        /// token in its colour and counts toward the combo. Each matched cell with a top element is
        /// then told its reward was removed.
        /// </summary>
        void OnMatchShapeProcess(MatchShapeProcess process)
        {
            if (process.IsFinished)
            {
                return;
            }

            AddReward(process.matchShape.score, process.originCell.pToken.ColorType.color, process.originCell.pToken.Transform.position ,true);
            for (int i = 0; i < process.matchedCells.Count; i++)
            {
                if (process.matchedCells[i].pTopElement!=null)
                {
                    process.matchedCells[i].pTopElement.OnRewardRemoved.Invoke();
                }
            }
        }
        #endregion LOGIC
    }
}
