/*
 * Waits for a named scene event. Activation subscribes a listener with the event manager, and when
 * the event fires the node deactivates, which unsubscribes it, and then activates its outputs.
 */
using System;
using NodeEditorFramework;
using UnityEngine;
using UnityEngine.Events;
using LandeLor;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Event Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class EventNode : BaseNode
	{	
		private const string Id = "eventNode";
		
		public string triggerEvent;
		public override string Title { get { return "Event Node"; } }
		public override Vector2 MinSize { get { return new Vector2(200, 80); } }
		public override bool AutoLayout { get { return true; } }
		
		public override Type GetObjectType{get{return typeof(EventNode);}}
		public override string GetID { get { return Id; } }
		
		
		public EventNode()
		{
			
		}

		protected override void OnCreate()
		{

		}
		
		public override void CopyParametersFrom (Node focusedNode)
		{
			EventNode node = focusedNode as EventNode;
			this.triggerEvent = node.triggerEvent;
		}
		
		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);
			
			EventManager.StartListening(triggerEvent, TriggerEventListener, LandeLor.EventType.SceneEvent, true);
		}

		public override void Deactivate()
		{
			base.Deactivate();
			// Deactivating a node that is still waiting also cancels the wait, so its outputs
			// never run for that activation.
			EventManager.StopListening(triggerEvent, TriggerEventListener);	
		}
		
		private void TriggerEventListener()
		{
			// Unsubscribing first means a second firing of the same event does not activate the
			// outputs again.
			Deactivate();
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
			// Concatenating this node into a string, as the log calls do, shows the event name.
			return triggerEvent;
		}
	}
}
