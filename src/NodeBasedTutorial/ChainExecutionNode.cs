/*
 * Defers its part of the graph through the tutorials manager's priority chain. On activation it
 * hands the manager a callback with this node's priority, and only when the manager runs that
 * callback are the output nodes activated and this node deactivated. Until then the node stays
 * highlighted.
 */
using System;
using UnityEngine;
using NodeEditorFramework;
using LandeLor;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Chain Execution Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class ChainExecutionNode : BaseNode
	{	
		private static Color overrideColor = new Color(234, 79, 33);
		
		private const string Id = "chainExecutionNode";
		
		public int priority;
		
		[HideInInspector, SerializeField]
		private string guid;
		
		public override string Title { get { return "Chain Execution"; } }
		public override Vector2 MinSize { get { return new Vector2(200, 80); } }
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }


		public override Type GetObjectType{get{ return typeof(ChainExecutionNode);}}
		
		public ChainExecutionNode()
		{
			
		}

		protected override void OnCreate()
		{
			// Gives each created node a fresh identifier, kept serialized but hidden in the
			// inspector.
			guid = Guid.NewGuid().ToString();
		}
		
		public override void CopyParametersFrom(Node focusedNode)
		{
			ChainExecutionNode node = focusedNode as ChainExecutionNode;
			// Only priority is copied, so the copy keeps its own guid; focusedNode is expected to
			// be a ChainExecutionNode.
			priority = node.priority;
		}

		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);

			Manager<TutorialsManager>.Instance.AddToPriorityChain(priority, () =>
			{
				Debug.Log(this + " priority chain");
				
				if (knobOut.connected())
				{
					for (int i = 0; i < knobOut.connections.Count; i++)
					{
						(knobOut.connections[i].body as BaseNode).Activate(nodeCanvas);
					}
				}
				Deactivate();
				return;
			});
		}
		
		
	}
}
