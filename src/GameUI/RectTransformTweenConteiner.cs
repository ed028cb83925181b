/*
 * Adapts a serialized list of RectTransformTween components to AbstractTweenerConteiner, with each
 * element forwarding Show and Hide to its tween.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameUI
{
	public class RectTransformTweenConteiner : AbstractTweenerConteiner
	{
		[Serializable]
		public class RectTransformTweenElement : AbstractTweenerElement
		{
			public RectTransformTween element;

			public override void Hide()
			{
				element.Hide();
			}

			public override void Show()
			{
				element.Show();
			}
		}

		public List<RectTransformTweenElement> rectTransformTweenElements = new List<RectTransformTweenElement>();
		/// <summary>
		/// A fresh list is built on each call because a list of the derived type cannot be returned
		/// as a list of the base type.
		/// </summary>
		protected override List<AbstractTweenerElement> GetElements()
		{
			List<AbstractTweenerElement> elements = new List<AbstractTweenerElement>();
			for (int i = 0; i < rectTransformTweenElements.Count; i++)
			{
				elements.Add(rectTransformTweenElements[i]);

			}

			return elements;
		}
	}
}
