/*
 * Pairs a canvas Type with the string used to display it.
 */
using UnityEngine;
using System;
using NodeEditorFramework.Utilities;

namespace NodeEditorFramework 
{
	public struct NodeCanvasTypeData
	{
		public string DisplayString;
		public Type CanvasType;
	}
}
