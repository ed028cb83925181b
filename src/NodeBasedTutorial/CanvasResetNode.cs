/*
 * When reached, this small node highlights itself and then calls Activate on the canvas it runs
 * in; it does not activate the nodes wired to its own output knob.
 */
using System;
using UnityEngine;
using NodeEditorFramework;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Canvas Reset Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class CanvasResetNode : BaseNode
	{	
		private const string Id = "canvasResetNode"; 
		public override string Title { get { return "Canvas Reset Node"; } }
		public override Vector2 MinSize { get { return new Vector2(120, 80); } }
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }

		public override Type GetObjectType{get{ return typeof(CanvasResetNode);}}

		public CanvasResetNode()
		{

		}

		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);
			
			nodeCanvas.Activate();
		}
	}
}
