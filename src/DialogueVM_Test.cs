/*
 * On each left mouse click, sends one of four fixed strings of growing length, picked at random,
 * to the assigned dialogue view model, so messages of different sizes can be tried out.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DialogueVM_Test : MonoBehaviour
{
	public VM_Dialogue dialogueVM;

	List<string> messages;

	void OnEnable ()
    {
		messages = new List<string>();

		messages.Add( "test string" );
		messages.Add( "longer text string" );
		messages.Add( "long text string long text string long text string" );
		messages.Add( "even longer text string even longer text string even longer text string even longer text string even longer text string even longer text string " );
	}
	
	void Update ()
    {
		if(Input.GetMouseButtonDown(0))
		{
			dialogueVM.ShowMessage( messages[UnityEngine.Random.Range(0, messages.Count)], null, false);
		}

	}
}
