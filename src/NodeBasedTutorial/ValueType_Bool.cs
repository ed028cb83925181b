/*
 * Registers a value connection type named "Bool" for bool values, drawn red.
 */
using System;
using UnityEngine;
using NodeEditorFramework;

namespace NodeBasedTutorial
{
	public class ValueType_Bool : ValueConnectionType
	{
		public override string Identifier { get { return "Bool"; } }
		public override Type Type { get { return typeof(bool); } }
		public override Color Color { get { return Color.red; } }
	}
}
