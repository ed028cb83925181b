/*
 * Knob style named "GreenKnob", drawn green, which BaseNode's input and output knobs use.
 */
using UnityEngine;
using NodeEditorFramework;

namespace NodeBasedTutorial
{
	public class ConnectionKnob_Green : ConnectionKnobStyle
	{
		public override string Identifier { get { return "GreenKnob"; } }
		public override Color Color { get { return Color.green; } }
	}
}
