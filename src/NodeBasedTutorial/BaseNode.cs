/*
 * Base for every tutorial graph node, with a green input knob on the left and a green output knob
 * on the right. The graph runs by one node's Activate calling Activate on the BaseNode at the
 * other end of each of its output connections. Activate marks the node yellow and keeps the
 * canvas, and Deactivate turns it white again. Subclasses call base.Activate first, so nodeCanvas
 * is set before their own work or any deferred callback reads it.
 */
using System;
using UnityEngine;
using NodeEditorFramework;
using NodeEditorFramework.Utilities;

namespace NodeBasedTutorial
{
	[Node(true, "Tutorial/Base Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public abstract class BaseNode : Node
	{		
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// VARIABLES //////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		// A Node needs at least one ConnectionKnob to connect to other nodes. This specific KnobStyle shows a green knob. 
		[ConnectionKnob(">", Direction.In, "GreenKnob", NodeSide.Left, 10)]
		public ConnectionKnob knobIn;

		[ConnectionKnob(">", Direction.Out, "GreenKnob", NodeSide.Right, 10)]
		public ConnectionKnob knobOut;
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// INITIALIZATION /////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		
		public override Vector2 MinSize { get { return new Vector2(350, 200); } }
		public override bool AutoLayout { get { return true; } }
		public override GUISkin GetSkin { get { return NodeBasedTutorialsGUI.Skin; } }

		// Each subclass returns its own concrete type here.
		public abstract Type GetObjectType{ get; }
		
		// Assigned only in Activate, so it is null until the node has been activated once.
		protected TutorialNodeCanvas nodeCanvas;
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// METHODS ////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////

		public virtual void Activate(TutorialNodeCanvas nodeCanvas)
		{
			backgroundColor = Color.yellow;
			this.nodeCanvas = nodeCanvas;
		}

		public virtual void Deactivate()
		{
			backgroundColor = Color.white;
		}
		
		///////////////////////////////////////////////////////////////////////////////////////////////

		public bool IsFirst()
		{
			// A node with nothing wired into its input is a starting point of the graph.
			return !knobIn.connected();
		}
	}
}
