/*
 * An abstract MonoBehaviour base for board elements. It holds the serialized insertion type, color
 * and element type, the cell link, a sort order and capability flags. It also provides
 * per-instance UnityEvents exposed through read-only properties. Setting ColorType or SortOrder
 * raises the matching event. Awake resets the capability flags, and OnDisable resets the local
 * rotation. SnapToCell moves the element to a cell's position, and Kill destroys it through
 * GameObjectFactory.
 */
using LandeLor;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Framework.Core
{
    [System.Serializable]
    public class ColorTypeEvent : UnityEvent<ColorType> { }

    public abstract class Element : MonoBehaviour, IElement
    {
        /// <summary>
        /// Set in the inspector and read-only at runtime; ActiveCell uses it to pick the element's
        /// layer.
        /// </summary>
        [SerializeField]
        private CellInsertion insertionType;
        [SerializeField]
        private ColorType colorType;
        [SerializeField]
        private ElementType elementType;

        // -------------------------------------------------
        // PROPERTIES
        // -------------------------------------------------
        public ICell pCell { get; set; }

        // -------------------------------------------------
        // RAW PROPERTIES
        // -------------------------------------------------
        public Transform Transform
        {
            get { return transform; }
        }
        public CellInsertion InsertionType
        {
            get { return insertionType; }
        }
        public ColorType ColorType
        {
            get { return colorType; }
            set
            {
                colorType = value;
                // The event fires on every assignment, even when the value is unchanged.
                OnColorType.Invoke(colorType);
            }
        }
        public ElementType ElementType
        {
            get { return elementType; }
        }
        private int sortOrder;
        public int SortOrder
        {
            get { return sortOrder; }
            set
            {
                this.sortOrder = value;
                // ActiveCell reassigns this on every insertion and removal in a layer, so
                // listeners hear each renumbering.
                OnSortOrder.Invoke(this.sortOrder);
            }
        }

        // -------------------------------------------------
        // PROPERTIES
        // -------------------------------------------------
        public bool IsInteractible { get; set; }
        /// <summary>
        /// Not reset in Awake, unlike the other capability flags.
        /// </summary>
        public bool IsDamageable { get; set; }
        public bool IsMatchable { get; set; }
        public bool IsMovable { get; set; }
        public bool IsRotatable { get; set; }
        public bool IsShuffelable { get; set; }

        public bool IsLastMovementVertical { get; set; }

        // -------------------------------------------------
        // EVENT PROPERTIES
        // -------------------------------------------------

        protected IElementEvent onRemoval = new IElementEvent();
        protected ColorTypeEvent onColorType = new ColorTypeEvent();
        protected IntEvent onSortOrder = new IntEvent();
        protected IntEvent onDamage = new IntEvent();
        protected EmptyEvent onRewardRemoved = new EmptyEvent();
        protected IntEvent onNeighbourDamage = new IntEvent();
        protected IntEvent onTokenDestroyed = new IntEvent();
        protected EmptyEvent onExposure = new EmptyEvent();

        // -------------------------------------------------

        public IElementEvent OnRemoval
        {
            get { return onRemoval; }
        }
        public ColorTypeEvent OnColorType
        {
            get { return onColorType; }
        }
        public IntEvent OnSortOrder
        {
            get { return onSortOrder; }
        }
        public IntEvent OnDamage
        {
            get { return onDamage; }
        }
        public EmptyEvent OnRewardRemoved
        {
            get { return onRewardRemoved; }
        }
        public IntEvent OnNeighbourDamage
        {
            get { return onNeighbourDamage; }
        }
        public IntEvent OnTokenDestroyed
        {
            get { return onTokenDestroyed; }
        }
        public EmptyEvent OnExposure
        {
            get { return onExposure; }
        }

        // -------------------------------------------------

        protected virtual void Awake()
        {
            // Every flag here starts false; components such as Rotatable and Shuffelable turn them
            // on, so their Awake must run after this one.
            IsInteractible = false;
            IsMatchable = false;
            IsMovable = false;
            IsRotatable = false;
            IsShuffelable = false;
        }

        private void OnDisable()
        {
            // A disabled element loses its rotation, so an instance enabled again starts
            // unrotated.
            transform.localRotation = Quaternion.identity;
        }

        // -------------------------------------------------

        public virtual void SnapToCell(ICell targetCell = null)
        {
            // With no target, the element snaps to its own pCell, which must already be set.
            transform.localPosition = targetCell != null ? targetCell.LocalWorldPosition : pCell.LocalWorldPosition;
        }

        public virtual void Kill()
        {
            // Destruction goes through GameObjectFactory, the same factory that instantiates
            // elements and effects.
            GameObjectFactory.Destroy(gameObject);
        }
    }
}
