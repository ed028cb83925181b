/*
 * Fits a target RectTransform inside this object's rect, centred, padded on every side and keeping
 * the target's aspect ratio. Only the outermost container in a nested chain acts at Start. It
 * resizes itself and then each nested container. If either rect still has zero size, the work is
 * retried at the end of the frame by a coroutine. Rects come from walking the parent chain and
 * combining anchors and offsets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	public class RectTransformConteiner : MonoBehaviour {

		public RectTransform target;

		public float padding;

		RectTransformConteiner[] childs;

		// Use this for initialization
		void Start ()
		{
			// GetComponentsInChildren also returns this component, which is why ResizeChildes
			// skips itself.
			childs = GetComponentsInChildren<RectTransformConteiner>();
			// GetComponentsInParent also returns this component, so only another container higher
			// up makes this return false.
			if (CheckPerentForResize())
			{
				AddListnerForLayouts();
				Resize();
				ResizeChildes();

			}
		}
	
		[ContextMenu("Resize")]
		void Resize()
		{
			Rect targetRect = GetPosition(target);
			Rect conteinerRect = GetPosition(transform as RectTransform);

			// A zero size means layout has not produced sizes yet, so the method returns before
			// touching any anchors.
			if (conteinerRect.size == Vector2.zero || targetRect.size == Vector2.zero)
			{
				StartCoroutine(ResizeCoroutine());
				return;
			}
			
			// Centred anchors and zero offsets make sizeDelta alone set the target's final size.
			target.anchorMax = new Vector2(0.5f, 0.5f);
			target.anchorMin = new Vector2(0.5f, 0.5f);
			target.offsetMin = Vector2.zero;
			target.offsetMax = Vector2.zero;
			float scale;
			
			// For a 400x200 container, a 100x100 target and padding 10, the padded container is
			// wider in aspect than the target. The height fills to 180 and the width is scaled by
			// aspect to 180.
			if ( (conteinerRect.size.x - padding * 2f) / (conteinerRect.size.y - padding * 2f) > targetRect.size.x / targetRect.size.y)
			{
				scale = targetRect.size.x / targetRect.size.y;
				target.sizeDelta = new Vector2(targetRect.size.x + ((conteinerRect.size.y - targetRect.size.y - padding * 2f)) * scale, conteinerRect.size.y - padding * 2f);
			}
			else
			{
				scale = targetRect.size.y / targetRect.size.x;
				// For a 200x400 container, a 100x100 target and padding 10, the width fills to 180
				// and the height grows by the same ratio to 180.
				target.sizeDelta = new Vector2(conteinerRect.size.x - padding * 2f, targetRect.size.y + ((conteinerRect.size.x - targetRect.size.x - padding * 2f)) * scale);
			}

		}

		IEnumerator ResizeCoroutine()
		{
			yield return new WaitForEndOfFrame();
			Resize();
			ResizeChildes();

		} 

		bool CheckPerentForResize()
		{
			var conteiners = GetComponentsInParent<RectTransformConteiner>();

			foreach (var conteiner in conteiners)
			{
				if (conteiner.gameObject != gameObject)
				{
					return false;
				}

			}
			
			return true;
		}

		void ResizeChildes()
		{
			foreach (var child in childs)
			{
				if (child.gameObject != gameObject)
				{
					child.Resize();
				}
	
			}
		}
		bool AddListnerForLayouts()
		{
			return true;
		}

		/// <summary>
		/// At the root, the rect sits at the origin with sizeDelta as its size. Below the root, a
		/// parent 400 wide with anchors 0 to 1 and offsets 10 and -10 gives x 10 and width 380.
		/// </summary>
		Rect GetPosition(RectTransform rt)
		{
			if (rt.parent == null)
			{
				return new Rect(0, 0, rt.sizeDelta.x, rt.sizeDelta.y);
			}
			else
			{          
				Rect parentRect = GetPosition((RectTransform) rt.parent);

				return new Rect(parentRect.width * rt.anchorMin.x + rt.offsetMin.x + parentRect.x,
					parentRect.height * rt.anchorMin.y + rt.offsetMin.y + parentRect.y,
					parentRect.width * rt.anchorMax.x + rt.offsetMax.x -
					(parentRect.width * rt.anchorMin.x + rt.offsetMin.x),
					parentRect.height * rt.anchorMax.y + rt.offsetMax.y -
					(parentRect.height * rt.anchorMin.y + rt.offsetMin.y));
			}
		}
	}
}
