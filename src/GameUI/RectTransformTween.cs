/*
 * Moves one chosen RectTransform property between its value at Start and a configured end value
 * with DOTween, eased by an animation curve. Start records the starting value. Show and Hide kill
 * any running tween, start one toward the end or start value, and set the flag at once. When a
 * tween finishes, OnShow or OnHide fires, chosen by that flag. Switch picks the direction from the
 * same flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

namespace GameUI
{
	public class RectTransformTween :  MonoBehaviour {

		public RectTransformProperty rectTransformProperty;
		public float duration;

		/// <summary>
		/// The default curve is linear from 0 to 1.
		/// </summary>
		public AnimationCurve curve = new AnimationCurve(new Keyframe[]
		{
			new Keyframe(0,0),
			new Keyframe(1,1)
		});
		
		public Vector2 endValue;

		public UnityEvent OnShow = new UnityEvent();
		public UnityEvent OnHide = new UnityEvent();
		
		
		private RectTransform targetRectTransform;
		private Vector2 startValue;

		private Tweener tween;

		/// <summary>
		/// This is set when a tween starts, not when it ends, so a Switch call during a running
		/// tween reverses it.
		/// </summary>
		private bool inEndValue = false;
		// Use this for initialization
		void Start ()
		{
			targetRectTransform = GetComponent<RectTransform>();
			switch (rectTransformProperty)
			{
				case RectTransformProperty.anchoredPosition:
					startValue = targetRectTransform.anchoredPosition;
					break;
				
				case RectTransformProperty.anchorMax:
					startValue = targetRectTransform.anchorMax;
					break;
				
				case RectTransformProperty.anchorMin:
					startValue = targetRectTransform.anchorMin;
					break;
				
				case RectTransformProperty.offsetMax:
					startValue = targetRectTransform.offsetMax;
					break;
				
				case RectTransformProperty.offsetMin:
					startValue = targetRectTransform.offsetMin;
					break;
				
				case RectTransformProperty.sizeDelta:
					startValue = targetRectTransform.sizeDelta;
					break;
			}
		}

		public void Switch()
		{
			if (inEndValue)
			{
				Hide();
			}
			else
			{
				Show();
			}
		}
		
		[ContextMenu("Show")]
		public void Show()
		{
			if (tween != null)
			{
				// Killing without completing stops two tweens from driving the same property, and
				// the killed tween's OnComplete does not run.
				tween.Kill();
			}

			tween = GetTweener(endValue).SetEase(curve);
			inEndValue = true;
			
		}
		[ContextMenu("Hide")]
		public void Hide()
		{
			if (tween != null)
			{
				tween.Kill();
			}

			tween = GetTweener(startValue).SetEase(curve);
			inEndValue = false;
		}

		public  Tweener GetTweener(Vector2 value)
		{
			switch (rectTransformProperty)
			{
				case RectTransformProperty.anchoredPosition:
					return targetRectTransform.DOAnchorPos(value, duration).OnComplete(Invoke);
				
				case RectTransformProperty.anchorMax:
					return targetRectTransform.DOAnchorMax(value, duration).OnComplete(Invoke);
				
				case RectTransformProperty.anchorMin:
					return targetRectTransform.DOAnchorMin(value, duration).OnComplete(Invoke);
				
				case RectTransformProperty.offsetMax:
					// offsetMax and offsetMin have no shortcut method, so a generic getter/setter
					// tween drives them.
					return DOTween.To(() => targetRectTransform.offsetMax, x => targetRectTransform.offsetMax = x, value, duration).OnComplete(Invoke);
				
				case RectTransformProperty.offsetMin:
					return DOTween.To(() => targetRectTransform.offsetMin, x => targetRectTransform.offsetMin = x, value, duration).OnComplete(Invoke);

				case RectTransformProperty.sizeDelta:
					return targetRectTransform.DOSizeDelta(value, duration).OnComplete(Invoke);

				default: return null;

			}
			
		}

		/// <summary>
		/// The flag is read at completion time, and any newer Show or Hide has already killed older
		/// tweens, so the event matches the direction that finished.
		/// </summary>
		private void Invoke()
		{
			if (inEndValue)
			{
				OnShow.Invoke();
			}
			else
			{
				OnHide.Invoke();
			}
		}
	}
}
