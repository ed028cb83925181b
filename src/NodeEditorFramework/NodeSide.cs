/*
 * Node sides with explicit values Bottom 1, Right 2, Top 3, Left 4; no member is zero.
 */
using UnityEngine;
using NodeEditorFramework.Utilities;

namespace NodeEditorFramework 
{
	public enum NodeSide
	{
		Bottom = 1,
		Top = 3,
		Left = 4,
		Right = 2
	}
}
