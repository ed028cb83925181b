/*
 * Serialized row linking one colour type to its AnimatableData.
 */
namespace Match3Framework
{
    using System;

    [Serializable]
    public class AnimatableDataColorGroupEntry
    {
        public ColorType colorType;
        public AnimatableData animData;
    }
}
