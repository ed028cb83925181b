/*
 * An element that lives in active cells. It gives each instance its own events for cell changes,
 * token landing, swipes and double clicks. Its Awake forwards every damage event to the field as
 * damage to its current cell. Serialize stores the prefab name and color name, and Deserialize
 * restores only the color.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Match3Framework.Core
{
    [System.Serializable]
    public class ActiveCellTupleEvent : UnityEvent<ActiveCell, ActiveCell> { }

    public class ActiveElement : Element, IActiveElement
    {
        protected ActiveCellTupleEvent onCellChange = new ActiveCellTupleEvent();
        protected EmptyEvent onTokenLanded = new EmptyEvent();
        protected ActiveCellTupleEvent onSwipe = new ActiveCellTupleEvent();
        protected EmptyEvent onDoubleClick = new EmptyEvent();

        public ActiveCellTupleEvent OnCellChange
        {
            get { return onCellChange; }
        }
        public EmptyEvent OnTokenLanded
        {
            get { return onTokenLanded; }
        }
        public ActiveCellTupleEvent OnSwipe
        {
            get { return onSwipe; }
        }
        public EmptyEvent OnDoubleClick
        {
            get { return onDoubleClick; }
        }

        protected override void Awake()
        {
            // The base Awake resets the capability flags before the damage forwarding is attached.
            base.Awake();

            // invoke cell damage which is used for cell propertiy changes
            onDamage.AddListener(value => pCell.pField.onActiveCellDamaged.Invoke(pCell as ActiveCell));
        }

        public ActiveElementData Serialize()
        {
            ActiveElementData elementData = new ActiveElementData();
            // The instance name must contain "(Clone)", which Unity appends to instantiated
            // copies; "Gem(Clone)" gives "Gem".
            elementData.prefab = Transform.name.Substring(0, Transform.name.IndexOf("(Clone)"));
            // A null color is stored as null.
            elementData.colorType = ColorType != null ? ColorType.name : null;
            return elementData;
        }

        public void Deserialize(ActiveElementData data)
        {
            // The color is looked up by name, and assigning it raises OnColorType.
            ColorType = Config.Instance.match3Data.GetColorTypeByName(data.colorType);
        }
    }

    /*****************************************************************************************
     * General Element data 
     * 
     *****************************************************************************************/
    [System.Serializable]
    public class ActiveElementData
    {
        public string prefab;
        public string colorType;

        public ActiveElementData()
        {
        }

        /// <summary>
        /// Both fields are strings, so copying them gives an independent clone.
        /// </summary>
        internal ActiveElementData Clone()
        {
            return new ActiveElementData()
            {
                prefab = this.prefab,
                colorType = this.colorType
            };
        }
    }
}
