/*
 * Mirrors a list of view models as child objects. The first child is a template kept hidden; every
 * later child is an item slot whose ContextProvider receives one list entry. Whenever the list's
 * Count changes, existing slots are reused in order, missing ones are cloned from the template,
 * and spare slots are deactivated with their context cleared.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace LandeLor.ReactiveUI
{
	public class ReactiveViewModels : ReactiveGUIElement
	{
		public string reactiveCollection;
		IList list;
		
		GameObject element;
		
		protected override void Init()
		{
			for (int i = 0; i < transform.childCount; i++) {
				transform.GetChild(i).gameObject.SetActive(false);

				// Child 0 is only hidden in the hierarchy; every other child must carry a
				// ContextProvider.
				if(i==0){
					transform.GetChild(i).gameObject.hideFlags = HideFlags.HideInHierarchy;
				}else{
					transform.GetChild(i).GetComponent<ContextProvider>().context = null;
				}
			}

			if(VarIsValid(reactiveCollection)){
				list = GetContextProperty(reactiveCollection) as IList;

				// Only a change in Count triggers a rebuild; replacing an entry in place doesn't.
				AddToDisposables(list.ObserveEveryValueChanged(x=>x.Count).Subscribe(count =>{
					UpdateData();
				}));
			}
		}

		protected override void UpdateData(){
			if(list != null){
				for (int i = 0; i < list.Count; i++) {
					element = null;

					// The slot for item i is child i+1 because child 0 is the template, and clones
					// are appended last, which keeps that mapping. Example: a template, two slots
					// and four items reuse children 1 and 2 and clone two more.
					if(i < transform.childCount-1){
						element = transform.GetChild(i+1).gameObject;
						if(!element.activeSelf){ element.SetActive(true); }
					}else{
						element = GameObject.Instantiate(transform.GetChild(0).gameObject);
						element.transform.SetParent(transform, false);
						element.SetActive(true);

						element.name = "Element";
					}
					
					element.GetComponent<ContextProvider>().context = list[i] as ViewModel;
				}

				// Example: dropping from four items to one deactivates children 2 to 4.
				for (int i = list.Count+1; i < transform.childCount; i++) {
					transform.GetChild(i).gameObject.SetActive(false);
					transform.GetChild(i).GetComponent<ContextProvider>().context = null;
				}
			}
		}
	}
}
