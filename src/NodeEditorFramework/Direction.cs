/*
 * Direction values: None as the zero default, then In and Out.
 */
using UnityEngine;
using NodeEditorFramework.Utilities;

namespace NodeEditorFramework 
{
	public enum Direction { None, In, Out };
}
