/*
 * Marks the end of one priority-chain step. When reached, it tells the tutorials manager that a
 * chain element is complete, activates every node on its output and finally deactivates itself.
 */
using System;
using UnityEngine;
using NodeEditorFramework;
using LandeLor;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Chain Execution Complete Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class ChainExecutionCompleteNode : BaseNode
	{	
		private static Color overrideColor = new Color(234, 79, 33);
		
		private const string Id = "chainExecutionCompleteNode"; 
		public override string Title { get { return "Chain Execution Complete"; } }
		public override Vector2 MinSize { get { return new Vector2(200, 80); } }
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }


		public override Type GetObjectType{get{ return typeof(ChainExecutionCompleteNode);}}
		
		public ChainExecutionCompleteNode()
		{
			
		}

		protected override void OnCreate()
		{

		}

		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);

			Debug.Log(this + " priority complete");
			
			// Reported before the successors are activated and before this node deactivates.
			Manager<TutorialsManager>.Instance.PriorityChainElementComplete();

			if (knobOut.connected())
			{
				for (int i = 0; i < knobOut.connections.Count; i++)
				{
					(knobOut.connections[i].body as BaseNode).Activate(nodeCanvas);
				}
			}
			
			// Comes last, after every successor's Activate has returned, since they are called
			// synchronously.
			Deactivate();
		}
		
		
	}
}
