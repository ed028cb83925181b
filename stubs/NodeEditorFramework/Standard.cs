// Stand-in for the Node Editor Framework's standard canvas parts (NodeEditorFramework.Standard:
// CanvasCalculator, GraphCanvasType, RootGraphNode): the calculator runs Calculate on each node once,
// from the nodes with nothing joined to their inputs along their outputs; a graph canvas has one root
// node, which its traversal calculates.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NodeEditorFramework.Standard
{
    public class CanvasCalculator : NodeCanvasTraversal
    {
        public CanvasCalculator(NodeCanvas canvas) : base(canvas) { }

        public override void TraverseAll()
        {
            var done = new HashSet<Node>();
            var queue = new Queue<Node>(nodeCanvas.nodes.Where(n => !InputKnobs(n).Any(k => k.connected())));
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                if (!done.Add(node) || !node.Calculate()) continue;
                foreach (var knob in OutputKnobs(node))
                    foreach (var other in knob.connections) queue.Enqueue(other.body);
            }
        }

        static IEnumerable<ConnectionKnob> Knobs(Node node)
        {
            return node.GetType().GetFields().Where(f => f.FieldType == typeof(ConnectionKnob)).Select(f => (ConnectionKnob)f.GetValue(node)).Where(k => k != null);
        }

        static IEnumerable<ConnectionKnob> InputKnobs(Node node) { return Knobs(node).Where(k => k.direction == Direction.In); }
        static IEnumerable<ConnectionKnob> OutputKnobs(Node node) { return Knobs(node).Where(k => k.direction == Direction.Out); }
    }

    [NodeCanvasType("Graph")]
    public class GraphCanvasType : NodeCanvas
    {
        public override string canvasName { get { return "Graph"; } }

        public RootGraphNode rootNode;

        protected override void ValidateSelf()
        {
            if (rootNode == null) rootNode = nodes.OfType<RootGraphNode>().FirstOrDefault();
            if (Traversal == null) Traversal = new GraphTraversal(this);
        }
    }

    [Node(false, "Graph/Root Node", new System.Type[] { typeof(GraphCanvasType) })]
    public class RootGraphNode : Node
    {
        public override string GetID { get { return "rootGraphNode"; } }
    }
}
