/*
 * Knob style named "RedKnob", drawn red, which DoOnceNode's fail output uses.
 */
using UnityEngine;
using NodeEditorFramework;

namespace NodeBasedTutorial
{
	public class ConnectionKnob_Red : ConnectionKnobStyle
	{
		public override string Identifier { get { return "RedKnob"; } }
		public override Color Color { get { return Color.red; } }
	}
}
