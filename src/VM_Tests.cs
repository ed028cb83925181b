/*
 * Test view model for a bound list. One button appends a new element and randomly shows or hides
 * its GameObject, another removes the last element, and each present appends five elements.
 */
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using LandeLor.ReactiveUI;
using UnityEngine.UI;

[CreateAssetMenu(menuName = "Game/MVVM/VM_Tests")]
public class VM_Tests : ViewModel
{
	[HideInInspector]
	public ButtonEvent					buttonEvent;
	[HideInInspector]
	public ButtonEvent					buttonEvent2;

	public VM_TestArrayElement			testArrayElementVM;

	public List<VM_TestArrayElement>	testArrayElementVMs;

	protected override void OnEnable()
	{
		base.OnEnable();
		// The list is recreated on each enable, so elements from an earlier enable are dropped.
		testArrayElementVMs	= new List<VM_TestArrayElement>();
		buttonEvent.AddListener((btn) =>
		{
			var element = CreateArrayElement();
			testArrayElementVMs.Add(element);
			Debug.Log("go: " + element.go );
			// Each new element's GameObject is active or inactive with equal chance.
			element.go.Value.SetActive( Random.value < 0.5f ? false : true );
		});
		buttonEvent2.AddListener((btn) =>
		{
			if( testArrayElementVMs.Count > 0 )
			{
				testArrayElementVMs.RemoveAt( testArrayElementVMs.Count-1 );
			}
		});
	}

	public override void OnPresent()
	{
		base.OnPresent();
		testArrayElementVMs.Add( CreateArrayElement() );
		testArrayElementVMs.Add( CreateArrayElement() );
		testArrayElementVMs.Add( CreateArrayElement() );
		testArrayElementVMs.Add( CreateArrayElement() );
		VM_TestArrayElement e	= CreateArrayElement();
		testArrayElementVMs.Add( e );
		Debug.Log( "go: " + e.go );
	}

	VM_TestArrayElement CreateArrayElement()
	{
		var element			= Instantiate( testArrayElementVM );
		// num is the count before adding, which equals the element's index once appended; color
		// uses t from 0.5 to 1, so Random.value 0.2 gives t 0.6 and a grey of 0.6.
		element.num.Value	= testArrayElementVMs.Count;
		element.color.Value	= Color.Lerp( Color.black, Color.white, Random.value * 0.5f + 0.5f );
		return element;
	}
}
