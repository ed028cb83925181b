/*
 * Defines the "Float" connection type: its values are of type float, and it is shown in cyan.
 */
using System;
using UnityEngine;

namespace NodeEditorFramework.Standard
{
	public class FloatConnectionType : ValueConnectionType 
	{
		public override string Identifier { get { return "Float"; } }
		public override Color Color { get { return Color.cyan; } }
		public override Type Type { get { return typeof(float); } }
    }
}
