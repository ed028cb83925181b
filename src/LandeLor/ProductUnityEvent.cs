/*
 * Gives UnityEvent a concrete, serializable subclass typed on Product that the Unity inspector can
 * show.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using LandeLor;
using UnityEngine.Purchasing;

namespace LandeLor
{
    [Serializable] public class ProductUnityEvent : UnityEvent<Product> { }
}
