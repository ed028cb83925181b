using System;
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework;

namespace NodeBasedTutorial
{
	/// <summary>
	/// Checks every condition against the canvas helper object, goes on through the output if all
	/// hold, and otherwise activates the nodes feeding its input.
	/// </summary>
	[Node(false, "Tutorial/Condition Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class ConditionNode : BaseNode
	{	
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// VARIABLES //////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////

		private const string Id = "conditionNode"; 

		public string description;
		// A null list makes the condition false; an empty list makes it true.
		public List<BooleanMethodInvoker> conditions;
		// Set when a failing condition after this one steps back into it: checked again it would go
		// straight back there, so it steps back to its own inputs instead.
		private bool bSteppingBack;
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// INITIALIZATION /////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////

		
		public override string Title { get { return "Condition Node"; } }
		public override Vector2 MinSize { get { return new Vector2(400, 80); } }
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }

		public override Type GetObjectType{get{return typeof(ConditionNode);}}
		
		public ConditionNode()
		{

		}

		protected override void OnCreate()
		{

		}

		///////////////////////////////////////////////////////////////////////////////////////////////

		public override void CopyParametersFrom (Node focusedNode)
		{
			// Assumes focusedNode is a ConditionNode with a non-null conditions list, since node
			// is dereferenced at once.
			ConditionNode node = focusedNode as ConditionNode;
			
			this.description = node.description;
			
			// Each invoker is cloned so editing the copy never changes the source node's invokers.
			this.conditions = new List<BooleanMethodInvoker>();

			for (int i = 0; i < node.conditions.Count; i++)
			{
				conditions.Add(node.conditions[i].Clone<BooleanMethodInvoker>());
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// METHODS ////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);
			// Deactivated straight away: evaluation is synchronous, so the node never stays
			// highlighted.
			Deactivate();
			bool condition = false;
			
			if (conditions != null && !bSteppingBack)
			{
				condition = true;
				for (int i = 0; i < conditions.Count; i++)
				{
					// Checks stop at the first false result, so later invokers are not called.
					// Example: with three conditions where the second fails, the third never runs.
					bool invokeResult = conditions[i].Invoke(nodeCanvas.helperObject);
				
					if (!invokeResult)
					{
						condition = false;
						break;
					}
				}
			}
			bSteppingBack = false;
			
			if (condition == true)
			{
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
				// On failure, every node wired into the input is activated again, so the graph
				// steps back to its predecessors rather than stopping; a condition among them steps
				// back in turn, on to the nodes that wait.
				if (knobIn.connected())
				{
					for (int i = 0; i < knobIn.connections.Count; i++)
					{
						if (knobIn.connections[i].body is ConditionNode)
						{
							(knobIn.connections[i].body as ConditionNode).bSteppingBack = true;
						}
						(knobIn.connections[i].body as BaseNode).Activate(nodeCanvas);
					}
				}
			}
		}
		
		public override void Deactivate()
		{
			base.Deactivate();
		}
	}
}
