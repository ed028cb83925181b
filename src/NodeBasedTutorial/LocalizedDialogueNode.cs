/*
 * Drives the canvas's dialogue view. On activation it sets the speaking character, pack and
 * emotion, then shows a localized message, hides the message or shows nothing. It moves on to its
 * outputs either at once or when the shown message reports back through its callback.
 * ActivateNextNode is the single way forward: it optionally hides the message, activates the
 * outputs and deactivates this node.
 */
using System;
using UnityEngine;
using LandeLor;
using SmartLocalization;
using NodeEditorFramework;


namespace NodeBasedTutorial
{
	[Node(false, "Tutorial/Localized Dialogue Node", new Type[] { typeof(TutorialNodeCanvas) })]
	public class LocalizedDialogueNode : BaseNode
	{	
		private static Color overrideColor = new Color(56, 176, 52);
		
		private const string Id = "localizedDialogueNode"; 
		
		public GameCharacter character;
		public SkeletonAnimationPackType pack;
		public SkeletonAnimationEmotionType emotion;
		public string localizationKey;

		public bool bShowDialogue;
		public bool bAutoHide;
		public bool bInstantNext;
		
		private Vector2 minSize = new Vector2(250, 100);
		public override string Title { get { return "Localized Dialogue Node"; } }
		public override Vector2 MinSize { get { return minSize; } }
		
		public override bool AutoLayout { get { return true; } }
		public override string GetID { get { return Id; } }
		
		public override Type GetObjectType{get{return typeof(LocalizedDialogueNode);}}

		public LocalizedDialogueNode()
		{
			
		}

		protected override void OnCreate()
		{
			
		}

		public override void CopyParametersFrom(Node focusedNode)
		{
			LocalizedDialogueNode node = focusedNode as LocalizedDialogueNode;
			
			character = node.character;
			pack = node.pack;
			emotion = node.emotion;
			localizationKey = node.localizationKey;
			bShowDialogue = node.bShowDialogue;
			bAutoHide = node.bAutoHide;
			bInstantNext = node.bInstantNext;
		}
		
		public override void Activate(TutorialNodeCanvas nodeCanvas)
		{
			base.Activate(nodeCanvas);
			VM_Dialogue dialogueVM = nodeCanvas.dialogueVM;
			if (dialogueVM != null)
			{
				dialogueVM.SetCharacter(character, pack, emotion);
				
				if (bShowDialogue)
				{
					// A missing key or missing text falls through to the immediate
					// ActivateNextNode below, so the graph goes on without showing anything.
					if (!string.IsNullOrEmpty(localizationKey) && Manager<LocalizationManager>.Instance.LanguageManager.GetTextValue(localizationKey) != null)
					{
						if (bInstantNext)
						{
							// With bInstantNext the message stays up with a no-op callback and the
							// graph continues at once.
							dialogueVM.ShowMessage(Manager<LocalizationManager>.Instance.LanguageManager.GetTextValue(localizationKey), () => { }, false);
							ActivateNextNode(nodeCanvas);	
						}
						else
						{
							// Otherwise the graph waits, and the outputs run only when the
							// dialogue view calls this callback.
							dialogueVM.ShowMessage(Manager<LocalizationManager>.Instance.LanguageManager.GetTextValue(localizationKey), () => ActivateNextNode(nodeCanvas), true);
						}
						// Returning here keeps ActivateNextNode from running a second time.
						return;
					}
				}
				else
				{
					dialogueVM.HideMessage();
				}
			}
			
			// Reached when there is no dialogue view, when bShowDialogue is off, or when the text
			// is missing.
			ActivateNextNode(nodeCanvas);
		}
		
		public override void Deactivate()
		{
			base.Deactivate();
		}

		private void ActivateNextNode(TutorialNodeCanvas nodeCanvas)
		{
			// As in Activate, a canvas with no dialogue view has no message to hide.
			if (bAutoHide && nodeCanvas.dialogueVM != null)
			{
				nodeCanvas.dialogueVM.HideMessage();
			}
			
			if (knobOut.connected())
			{
				for (int i = 0; i < knobOut.connections.Count; i++)
				{
					(knobOut.connections[i].body as BaseNode).Activate(nodeCanvas);
				}
			}
			
			Deactivate();
		}
	}
}
