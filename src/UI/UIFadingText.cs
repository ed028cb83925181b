/*
 * Shows a Text label at full opacity through its CanvasGroup, then after visibleTime seconds eases
 * the group's alpha over fadeOutTime, unless bKeepVisible holds it steady. Show and SetText
 * restart the countdown, and Hide zeroes alpha and both timers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	[RequireComponent(typeof(CanvasGroup), typeof(Text))]
	public class UIFadingText : MonoBehaviour
	{
		Text text;
		CanvasGroup group;
		public bool bKeepVisible;

		public float visibleTime;
		float visibleTimer;
		public float fadeOutTime;
		float fadeOutTimer;

		void Awake()
		{
			text = GetComponent<Text>();
			group = GetComponent<CanvasGroup>();
		}

		void Update()
		{
			if (!bKeepVisible)
			{
				if (visibleTimer > 0)
				{
					// Clamping at zero lets the exact equality check catch the frame the countdown
					// ends, so the fade starts once.
					visibleTimer = Mathf.Clamp(visibleTimer - Time.deltaTime, 0, float.MaxValue);
					if (visibleTimer == 0)
						fadeOutTimer = fadeOutTime;
				}

				if (fadeOutTimer > 0)
				{
					fadeOutTimer = Mathf.Clamp(fadeOutTimer - Time.deltaTime, 0, float.MaxValue);
					// Passes elapsed fade time: with fadeOutTime 2 and 0.5 left, that is 1.5.
					group.alpha = Ease2.CUBIC_OUT(fadeOutTime - fadeOutTimer, fadeOutTime, 1f, -1f);
				}
			}
		}

		public void SetText(string text)
		{
			this.text.text = text;
			// With bKeepVisible set, only alpha is forced to 1 and the timers stay untouched.
			if (!bKeepVisible)
				Show();
			else if (group.alpha != 1f)
				group.alpha = 1f;
		}

		public void Hide()
		{
			group.alpha = 0f;
			visibleTimer = 0;
			fadeOutTimer = 0;
		}

		public void Show()
		{
			group.alpha = 1f;
			visibleTimer = visibleTime;
			fadeOutTimer = 0f;
		}

		public void SetColor(Color color)
		{
			text.color = color;
		}

		public void SetFontSize(int size)
		{
			text.fontSize = size;
		}

		void RegisterEvents()
		{

		}

		void UnregisterEvents()
		{

		}
	}
}
