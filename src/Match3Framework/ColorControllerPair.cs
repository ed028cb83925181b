/*
 * Serialized row pairing a colour type with the animator controller used for it.
 */
namespace Match3Framework
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ColorControllerPair
    {
        public ColorType colorType;
        public RuntimeAnimatorController animationController;
    }
}
