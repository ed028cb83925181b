/*
 * Lets a branch of the tutorial run only once. The first activation goes to the green output and
 * every later one goes to the red fail output, depending on whether the tutorials manager has this
 * node's guid marked completed. The guid is created when the node is created and is serialized
 * with it.
 */
using System;
using UnityEngine;
using NodeEditorFramework;
using LandeLor;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Do Once Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class DoOnceNode : BaseNode
	{	
		private const string Id = "doOnceNode";
		
		[HideInInspector, SerializeField] 
		private string guid;
		
		// Second output, placed below the green one at offset 30.
		[ConnectionKnob(">", Direction.Out, "RedKnob", NodeSide.Right, 30)]
		public ConnectionKnob knobOutFail;

		public override string Title { get { return "Do Once Node"; } }
		public override Vector2 MinSize { get { return new Vector2(120, 80); } }
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }

		public override Type GetObjectType{get{return typeof(DoOnceNode);}}

		public DoOnceNode()
		{
			
		}

		protected override void OnCreate()
		{
			base.OnCreate();
			guid = Guid.NewGuid().ToString();
		}
		
		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);
			// Deactivated straight away: it passes activation on at once.
			Deactivate();

			if (Manager<TutorialsManager>.Instance.IsCompleted(guid) == false)
			{
				// Marked before the outputs run, so a path that loops straight back here takes the
				// fail branch.
				Manager<TutorialsManager>.Instance.MarkAsCompleted(guid);
				
				if (knobOut.connected())
				{
					for (int i = 0; i < knobOut.connections.Count; i++)
					{
						(knobOut.connections[i].body as BaseNode).Activate(nodeCanvas);
					}
				}
			}
			else
			{
				if (knobOutFail.connected())
				{
					for (int i = 0; i < knobOutFail.connections.Count; i++)
					{
						(knobOutFail.connections[i].body as BaseNode).Activate(nodeCanvas);
					}
				}
			}
		}
	}
}
