/*
 * Carries out one tutorial step. On activation it calls each configured method on the canvas's
 * helper object in list order, then raises its event actions, then activates every node on its
 * output, and deactivates itself only after all of that returns. A method that cannot be called is
 * logged by its invoker and skipped, so the remaining ones still run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NodeEditorFramework;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Step Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class StepNode : BaseNode
	{	
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// VARIABLES //////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////

		private const string Id = "stepNode"; 

		public string description;
		public EmptyEvent eventActions;
		public List<VoidMethodInvoker> methods;
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// INITIALIZATION /////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////

		
		public override string Title { get { return "Step Node"; } }
		public override Vector2 MinSize { get { return new Vector2(400, 80); } }
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }

		public override Type GetObjectType{get{return typeof(StepNode);}}
		
		public StepNode()
		{

		}

		protected override void OnCreate()
		{

		}

		///////////////////////////////////////////////////////////////////////////////////////////////

		public override void CopyParametersFrom (Node focusedNode)
		{
			StepNode node = focusedNode as StepNode;
			
			this.description = node.description;
			
			this.methods = new List<VoidMethodInvoker>();

			for (int i = 0; i < node.methods.Count; i++)
			{
				// Methods are deep-cloned so the copy's arguments are separate, while eventActions
				// is left as it was on this node.
				methods.Add(node.methods[i].Clone<VoidMethodInvoker>());
			}
		}
		
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// METHODS ////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);

			
			// methods must not be null here, and an empty list goes straight to the event actions.
			for (int i = 0; i < methods.Count; i++)
			{
				methods[i].Invoke(nodeCanvas.helperObject);
			}
			// Raised after the methods, so handlers see their effects.
			eventActions.Invoke();
			
			if (knobOut.connected())
			{
				for (int i = 0; i < knobOut.connections.Count; i++)
				{
					(knobOut.connections[i].body as BaseNode).Activate(nodeCanvas);
				}
			}
			
			// The successors are activated synchronously, so the node stays highlighted until they
			// have returned.
			Deactivate();
		}

		public override void Deactivate()
		{
			base.Deactivate();
		}
	}
}
