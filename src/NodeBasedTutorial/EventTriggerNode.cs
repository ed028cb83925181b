/*
 * Fires a named event the moment it is reached and then activates its outputs, all in the same
 * call, deactivating itself before either.
 */
using System;
using NodeEditorFramework;
using UnityEngine;
using UnityEngine.Events;
using LandeLor;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Event Trigger Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class EventTriggerNode : BaseNode
	{	
		private const string Id = "eventTriggerNode";
		public string triggerEvent;
		
		public override string Title { get { return "Event Trigger Node"; } }
		public override Vector2 MinSize { get { return new Vector2(200, 80); } }
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }

		
		public override Type GetObjectType{get{return typeof(EventTriggerNode);}}

		public EventTriggerNode()
		{
			
		}

		protected override void OnCreate()
		{

		}
		
		public override void CopyParametersFrom (Node focusedNode)
		{
			EventTriggerNode node = focusedNode as EventTriggerNode;
			this.triggerEvent = node.triggerEvent;
		}
		
		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);
			TriggerEventListener();
		}
		
		private void TriggerEventListener()
		{
			Deactivate();
			
			// The event fires before the outputs are activated, so an EventNode that only starts
			// listening because of this node's outputs misses this firing.
			EventManager.TriggerEvent(triggerEvent);
			if (knobOut.connected())
			{
				for (int i = 0; i < knobOut.connections.Count; i++)
				{
					(knobOut.connections[i].body as BaseNode).Activate(nodeCanvas);
				}
			}
		}

		public override string ToString()
		{
			// Concatenating this node into a string shows the event name.
			return triggerEvent;
		}
	}
}
