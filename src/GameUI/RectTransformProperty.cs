/*
 * Lists six RectTransform properties by their exact Unity property names.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GameUI
{
	[Serializable]
	public enum RectTransformProperty {
		anchoredPosition,
		anchorMax,
		anchorMin,
		offsetMax,
		offsetMin,
		sizeDelta
	}
}
