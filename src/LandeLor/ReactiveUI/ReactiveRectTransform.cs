/*
 * Copies every value published by bound Vector3 and Vector2 reactive properties onto the attached
 * RectTransform's localScale and pivot. Each binding is optional and independent of the other.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



namespace LandeLor.ReactiveUI
{
	[RequireComponent(typeof(RectTransform))]
	public class ReactiveRectTransform : ReactiveGUIElement
	{
		RectTransform rectTransformComponent;
		
		public string localScale;
		Vector3ReactiveProperty localScaleProperty;
		
		public string pivot;
		Vector2ReactiveProperty pivotProperty;

		protected override void Init()
		{			
			rectTransformComponent = GetComponent<RectTransform>();


			if(VarIsValid(localScale)){
				localScaleProperty = GetContextProperty(localScale) as Vector3ReactiveProperty;

				AddToDisposables(localScaleProperty.Subscribe(x=>{
					// The property's Value already holds x when the subscriber is notified.
					rectTransformComponent.localScale = localScaleProperty.Value;
				}));
			}

			if(VarIsValid(pivot)){
				pivotProperty = GetContextProperty(pivot) as Vector2ReactiveProperty;

				AddToDisposables(pivotProperty.Subscribe(x=>{
					rectTransformComponent.pivot = pivotProperty.Value;
				}));
			}
		}
	}
}
