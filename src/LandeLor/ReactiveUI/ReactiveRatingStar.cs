/*
 * Places one star of a rating display and lights it when the score reaches it. The star's
 * threshold and the maximum drive UpdatePosition, which puts the star at threshold/maximum along a
 * RectTransform axis or around an arc. The current score and the threshold drive UpdateData, which
 * toggles starActiveState. The two bindings are set up independently, so either can be used alone.
 */
using UniRx;
using System;

using UnityEngine;
using UnityEngine.EventSystems;



namespace LandeLor.ReactiveUI
{
	public class ReactiveRatingStar : ReactiveGUIElement
	{
		public StarPositioningType positioningType;
		public bool bVertical;

		[Range(0f, 360f)]
		public float maxAngle;
		
		public string starScore;
		public string maxScore;
		public string scoreValue;
		
		ReactiveProperty<int> starScoreProperty;
		ReactiveProperty<int> maxScoreProperty;
		ReactiveProperty<int> scoreValueProperty;
		

		public GameObject starActiveState;

		protected override void Init()
		{
			// Hidden at start so the star stays unlit until a score is applied.
			starActiveState.SetActive(false);

			if(VarIsValid(starScore) && VarIsValid(maxScore)){
				starScoreProperty = (ReactiveProperty<int>)GetContextProperty(starScore);
				maxScoreProperty = (ReactiveProperty<int>)GetContextProperty(maxScore);

				AddToDisposables(starScoreProperty.Subscribe(x=>{
					UpdatePosition();
				}));
				AddToDisposables(maxScoreProperty.Subscribe(x=>{
					UpdatePosition();
				}));
			}

			// This block fetches the threshold itself, so it works without maxScore; when both
			// blocks run, a threshold change updates both position and state.
			if(VarIsValid(scoreValue) && VarIsValid(starScore)){
				scoreValueProperty = GetContextProperty(scoreValue) as ReactiveProperty<int>;
				starScoreProperty = (ReactiveProperty<int>)GetContextProperty(starScore);

				AddToDisposables(scoreValueProperty.Subscribe(x=>{
					UpdateData();
				}));
				AddToDisposables(starScoreProperty.Subscribe(x=>{
					UpdateData();
				}));
			}
		}

		void OnEnable()
		{
			if (scoreValueProperty != null)
			{
				UpdateData();
			}
		}

		protected override void UpdateData()
		{
			// Example: a score of 3 lights the stars with thresholds 1 to 3 and leaves 4 and 5
			// dark.
			if(scoreValueProperty.Value >= starScoreProperty.Value){
				// activeSelf is checked so SetActive is only called on an actual change.
				if(!starActiveState.activeSelf){
					starActiveState.SetActive(true);
				}
			}else{
				if(starActiveState.activeSelf){
					starActiveState.SetActive(false);
				}
			}
			base.UpdateData();
		}

		void UpdatePosition()
		{
			// A zero maximum would divide by zero, so the star keeps its last placement.
			if(maxScoreProperty.Value == 0){
				return;
			}

			// Example: threshold 3 and maximum 5 give t 0.6, which is 60% along the axis in Linear
			// mode or 108 degrees when maxAngle is 180 in Angular mode.
			float t = (float)starScoreProperty.Value / maxScoreProperty.Value;
			switch (positioningType)
			{
			case StarPositioningType.Linear:
				RectTransform rt = transform as RectTransform;

				// Both anchors share t on the chosen axis and keep the other axis; the zeroed
				// offsets then make the rect span exactly its anchors.
				if(bVertical){
					rt.anchorMin = new Vector2(rt.anchorMin.x, t);
					rt.anchorMax = new Vector2(rt.anchorMax.x, t);
				}else{
					rt.anchorMin = new Vector2(t, rt.anchorMin.y);
					rt.anchorMax = new Vector2(t, rt.anchorMax.y);
				}
				rt.offsetMin = new Vector2(0,0);
				rt.offsetMax = new Vector2(0,0);
				break;
			case StarPositioningType.Angular:
				transform.localRotation = Quaternion.AngleAxis(t * maxAngle, Vector3.forward);
				break;
			default:
				break;
			}
		}
	}
}
