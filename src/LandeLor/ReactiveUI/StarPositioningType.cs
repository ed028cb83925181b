/*
 * Two serializable star positioning modes, Linear being the zero default, then Angular.
 */
using LandeLor;
using UnityEngine;

namespace LandeLor.ReactiveUI {
    [System.Serializable]
    public enum StarPositioningType {
        Linear,
        Angular,
    }
}
