/*
 * Base asset for filling an M3Field with a test layout. Subclasses implement Mock, and numRows and
 * numColumns hold a size setting.
 */
namespace Match3Framework
{
    using Match3Framework.Core;
    using UnityEngine;

    public abstract class FieldMocker : ScriptableObject
    {
        public int numRows;
        public int numColumns;

        protected FieldMocker()
        {
        }

        public abstract void Mock(M3Field field);
    }
}
