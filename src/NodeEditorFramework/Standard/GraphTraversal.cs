/*
 * Traverses a graph canvas by calling Calculate on its root node; the canvas is held as
 * GraphCanvasType so its rootNode can be reached.
 */
using UnityEngine;
using NodeEditorFramework;

namespace NodeEditorFramework.Standard
{
    public class GraphTraversal : NodeCanvasTraversal
    {
        GraphCanvasType Canvas;

        public GraphTraversal(GraphCanvasType canvas) : base(canvas)
        {
            Canvas = canvas;
        }

        public override void TraverseAll()
        {
            RootGraphNode rootNode = Canvas.rootNode;

            rootNode.Calculate();

        }
    }
}
