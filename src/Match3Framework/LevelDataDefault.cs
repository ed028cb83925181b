/*
 * Serializable level record holding a FieldData that starts out non-null.
 */
namespace Match3Framework
{
    using Match3Framework.Core;
    using System;
    using UnityEngine;

    [Serializable]
    public class LevelDataDefault
    {
        public FieldData fieldData = new FieldData();
    }
}
