/*
 * These are concrete, serializable subclasses of the UniRx ReactiveProperty for GameObject, Sprite
 * and ScriptableObject values. Each has an empty constructor and one that takes the initial value,
 * so fields can be declared with a non-generic type.
 */
using System;
using UniRx;
using UnityEngine;

[Serializable]
public class GameObjectReactiveProperty : ReactiveProperty<GameObject>
{
	public GameObjectReactiveProperty() { }
	public GameObjectReactiveProperty(GameObject initialValue) : base(initialValue) { }
}

[Serializable]
public class SpriteReactiveProperty : ReactiveProperty<Sprite>
{
	public SpriteReactiveProperty() { }
	public SpriteReactiveProperty(Sprite initialValue) : base(initialValue) { }
}

[Serializable]
public class ScriptableObjectReactiveProperty : ReactiveProperty<ScriptableObject>
{
	public ScriptableObjectReactiveProperty() { }
	public ScriptableObjectReactiveProperty(ScriptableObject initialValue) : base(initialValue) { }
}
