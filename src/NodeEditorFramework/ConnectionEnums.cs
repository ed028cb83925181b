/*
 * Connection count, draw method and shape options for the node editor.
 */
using UnityEngine;
using System;

namespace NodeEditorFramework 
{
	public enum ConnectionCount { Single, Multi, Max }
	public enum ConnectionDrawMethod { Bezier, StraightLine }
	public enum ConnectionShape { Line, Bezier }
}
