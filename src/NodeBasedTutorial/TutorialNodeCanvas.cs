/*
 * Runs a tutorial made of nodes on a Node Editor canvas. Activate deactivates every node, then
 * activates each EventNode that reports IsFirst and passes the canvas to it. GetRootNode finds the
 * first of those entry nodes. Each time the canvas is validated, the localization language is
 * reloaded.
 */
using System;
using System.Linq;
using NodeEditorFramework;
using UnityEngine;

namespace NodeBasedTutorial
{
    [NodeCanvasType("Tutorial Canvas")]
    public class TutorialNodeCanvas : NodeCanvas
    {
        public string Name = "Tutorial";
        public UnityEngine.Object helperObject;
        public VM_Dialogue dialogueVM;

        public override string canvasName
        {
            get { return "Tutorial"; }
        }

        //this is called every time canvas is loaded
        protected override void ValidateSelf()
        {
            LandeLor.LocalizationManager.ReloadLanguage();
        }

        public void Activate()
        {
            // Every node is deactivated before any is activated, so calling Activate again starts
            // over from the entry nodes.
            Deactivate();

            int i;
            for (i = 0; i < nodes.Count; ++i)
            {
                // Every node is treated as a BaseNode here; the as-cast yields null for any other
                // node type.
                if ((nodes[i] as BaseNode).IsFirst())
                {
                    if (nodes[i] is EventNode)
                    {
                        (nodes[i] as BaseNode).Activate(this);
                    }
                }
            }

        }

        public void Deactivate()
        {
            int i;
            for (i = 0; i < nodes.Count; ++i)
            {
                (nodes[i] as BaseNode).Deactivate();
            }
        }

		public BaseNode GetRootNode(){
			// Returns null when no EventNode reports IsFirst; if several do, the earliest in the
			// nodes list is returned.
			return nodes.FirstOrDefault(x => x is EventNode && (x as BaseNode).IsFirst()) as BaseNode;
		}
    }


}
