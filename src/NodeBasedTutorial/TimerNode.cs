/*
 * Delays the graph. Each activation starts a DOTween sequence that waits time seconds, then
 * deactivates the node and activates its outputs. Only one wait is pending at a time, and
 * deactivating the node cancels it.
 */
using System;
using UnityEngine;
using DG.Tweening;
using NodeEditorFramework;

namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Timer Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class TimerNode : BaseNode
	{
		private static Color overrideColor = new Color(234, 79, 33);
		
		private const string Id = "timerNode";
		
		[TextArea(2, 2)]
		public string description;
		public float time;

		private float timer;

		private Sequence sequence;
		
		public override string Title { get { return "Timer Node"; } }
		public override Vector2 MinSize { get { return new Vector2(100, 80); } }
		
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }

		
		public override Type GetObjectType{get{return typeof(TimerNode);}}

		public TimerNode()
		{
			
		}

		protected override void OnCreate()
		{

		}

		public override void CopyParametersFrom (Node focusedNode)
		{
			TimerNode node = focusedNode as TimerNode;
			
			this.description = node.description;
			this.time = node.time;
		}
		
		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);

			if (sequence != null)
			{
				// Killing without completing drops the old OnComplete, so with time 3, activating
				// at 0 s and again at 2 s fires the outputs once, at 5 s.
				sequence.Kill(false);
			}

			sequence = DOTween.Sequence();
			sequence.AppendInterval(time).OnComplete(() =>
			{
				// Deactivated before the outputs are activated, so an output leading back to this
				// node keeps the sequence it starts.
				Deactivate();
				if (knobOut.connected())
				{
					for (int i = 0; i < knobOut.connections.Count; i++)
					{
						(knobOut.connections[i].body as BaseNode).Activate(nodeCanvas);
					}
				}
			});
			
			
		}
		
		public override void Deactivate()
		{
			base.Deactivate();
			if (sequence != null)
			{
				// Cancels a pending wait, so the outputs never run for it.
				sequence.Kill(false);
			}
		}

		public override string ToString()
		{
			// Shows the editor description in string concatenation, such as log output.
			return description;
		}
	}
}
