/*
 * Serialized row pairing one colour type with one sprite.
 */
namespace Match3Framework
{
    using System;
    using UnityEngine;

    [Serializable]
    public class ColorSpritePair
    {
        public ColorType color;
        public Sprite sprite;
    }
}
