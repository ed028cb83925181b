/*
 * An element placed in border cells. It keeps a reference to a connected active cell and has
 * per-instance events for orientation and for elements passing through. BorderCell raises the
 * orientation event on insertion, and Passable listens to the pass-through event. It serializes
 * its prefab name and color the same way ActiveElement does.
 */
using LandeLor;
using UnityEngine;
using UnityEngine.Events;

namespace Match3Framework.Core
{
    [System.Serializable]
    public class IActiveElementEvent : UnityEvent<IActiveElement> { }

    public class BorderElement : Element, IBorderElement
    {
        /// <summary>
        /// Passable assigns this after a rotation completes.
        /// </summary>
        public IActiveCell ConnectedActiveCell { get; set; }

        protected BoolEvent onSetHorizontal = new BoolEvent();
        protected IActiveElementEvent onPassElementThrough = new IActiveElementEvent();

        // -------------------------------------------------

        public BoolEvent OnSetHorizontal
        {
            get { return onSetHorizontal; }
        }

        public IActiveElementEvent OnPassElementThrough
        {
            get { return onPassElementThrough; }
        }

        public override void SnapToCell(ICell targetCell = null)
        {
            base.SnapToCell(targetCell);
        }

        public BorderElementData Serialize()
        {
            BorderElementData elementData = new BorderElementData();
            // The instance name must contain "(Clone)"; "Gate(Clone)" gives "Gate".
            elementData.prefab = Transform.name.Substring(0, Transform.name.IndexOf("(Clone)"));
            elementData.colorType = ColorType != null ? ColorType.name : null;
            return elementData;
        }

        public void Deserialize(BorderElementData data)
        {
            // Assigning the looked-up color raises OnColorType.
            ColorType = Config.Instance.match3Data.GetColorTypeByName(data.colorType);
        }
    }

    /*****************************************************************************************
     * General Element data 
     * 
     *****************************************************************************************/
    [System.Serializable]
    public class BorderElementData
    {
        public string prefab;
        public string colorType;

        public BorderElementData()
        {
        }

        /// <summary>
        /// Copies both strings into a new independent instance.
        /// </summary>
        public BorderElementData Clone()
        {
            return new BorderElementData()
            {
                prefab = this.prefab,
                colorType = this.colorType
            };
        }
    }
}
