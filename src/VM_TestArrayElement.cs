/*
 * Test view model for one list entry, holding a GameObject reference, a number and a color for
 * binding.
 */
using UniRx;
using UnityEngine;
using LandeLor.ReactiveUI;

[CreateAssetMenu(menuName = "Game/MVVM/VM_TestArrayElement")]
public class VM_TestArrayElement : ViewModel
{
	[HideInInspector]
	public GameObjectReactiveProperty	go;

	public IntReactiveProperty	num;
	public ColorReactiveProperty	color;
}
