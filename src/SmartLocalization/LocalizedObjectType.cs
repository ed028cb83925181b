using System;
using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// Asset types for the SmartCultures.
    /// </summary>
    public enum LocalizedObjectType
    {
        /// <summary>
        /// String type
        /// </summary>
        STRING,
        /// <summary>
        /// GameObject type
        /// </summary>
        GAME_OBJECT,
        /// <summary>
        /// AudioClip type
        /// </summary>
        AUDIO,
        /// <summary>
        /// Texture type
        /// </summary>
        TEXTURE,
        /// <summary>
        /// TextAsset type
        /// </summary>
        TEXT_ASSET,
        /// <summary>
        /// Font type
        /// </summary>
        FONT,
        /// <summary>
        /// Sprite type
        /// </summary>
        SPRITE,
        /// <summary>
        /// Invalid type
        /// </summary>
        INVALID,
    }
}
