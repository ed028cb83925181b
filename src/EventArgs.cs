using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

/// <summary>
/// The following are the Events and Event Types you can use
/// If you need one that's not here make a new class
/// </summary>

[Serializable]
public class EmptyEvent : UnityEvent { };

/// <summary>
/// Concrete non-generic subclasses let Unity serialize these events and show them in the inspector.
/// </summary>
[Serializable]
public class FloatEvent : UnityEvent<float> { };

[Serializable]
public class FloatFloatEvent : UnityEvent<float, float> { };

[Serializable]
public class IntEvent : UnityEvent<int> { };

[Serializable]
public class IntIntEvent : UnityEvent<int, int> { };

[Serializable]
public class StringEvent : UnityEvent<string> { };

[Serializable]
public class BoolEvent : UnityEvent<bool> { };

[Serializable]
public class GameObjectEvent : UnityEvent<GameObject> { };

[Serializable]
public class ScriptableObjectEvent : UnityEvent<ScriptableObject> { };

[Serializable]
public class ObjectEvent : UnityEvent<object> { };

/// <summary>
/// Accepts any Unity asset or component, unlike the GameObject and ScriptableObject variants.
/// </summary>
[Serializable]
public class UnityObjectEvent : UnityEvent<UnityEngine.Object> { };

[Serializable]
public class ButtonEvent : UnityEvent<Button> { };

[Serializable]
public class ToggleEvent : UnityEvent<Toggle> { };
