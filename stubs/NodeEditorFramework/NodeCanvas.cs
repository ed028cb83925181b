// Stand-in for the Node Editor Framework's canvases (NodeCanvas, NodeCanvasTypeAttribute,
// NodeCanvasTraversal, NodeCanvasSceneSave): a canvas is a ScriptableObject holding its nodes. No
// editor window and no save manager: a canvas is an asset in Assets/Resources that the Resources
// stand-in reads, its nodes inline sub-assets, its connections each joining a node's output knob to
// another node's input knob by node index and knob field name:
//   {"$type": "NodeBasedTutorial.TutorialNodeCanvas", "saveName": "MapTutorial",
//    "nodes": [{"$type": "NodeBasedTutorial.EventNode", "triggerEvent": "OnMapShown"},
//              {"$type": "NodeBasedTutorial.TimerNode", "time": 1}],
//    "connections": [{"from": 0, "fromKnob": "knobOut", "to": 1, "toKnob": "knobIn"}]}
// When the canvas is loaded (Awake) every node gets a knob for each of its [ConnectionKnob] fields,
// the connections join the knobs both ways (each lists the other), and the canvas validates itself
// (ValidateSelf). A NodeCanvasSceneSave in a scene holds the canvas that scene runs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NodeEditorFramework.Utilities;

namespace NodeEditorFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeCanvasTypeAttribute : Attribute
    {
        public NodeCanvasTypeAttribute(string displayName) { name = displayName; }

        public string name { get; private set; }
    }

    public abstract class NodeCanvas : ScriptableObject
    {
        [Serializable]
        public class KnobConnection
        {
            public int from;
            public string fromKnob;
            public int to;
            public string toKnob;
        }

        public List<Node> nodes = new List<Node>();
        public string saveName;
        [SerializeField] List<KnobConnection> connections = new List<KnobConnection>();

        [NonSerialized] public NodeCanvasTraversal Traversal;

        public virtual string canvasName { get { return "DEFAULT"; } }

        // Called when a canvas is made in the editor, never when one is loaded.
        protected virtual void OnCreate() { }

        // Called each time the canvas is loaded.
        protected virtual void ValidateSelf() { }

        public void Validate()
        {
            ValidateSelf();
        }

        void Awake()
        {
            var knobs = nodes.Select(KnobFields.MakeKnobs).ToList();
            foreach (var c in connections)
            {
                var a = Knob(knobs, c.from, c.fromKnob);
                var b = Knob(knobs, c.to, c.toKnob);
                a.connections.Add(b);
                b.connections.Add(a);
            }
            Validate();
        }

        ConnectionKnob Knob(List<Dictionary<string, ConnectionKnob>> knobs, int node, string knob)
        {
            ConnectionKnob k;
            if (node < 0 || node >= knobs.Count || !knobs[node].TryGetValue(knob, out k))
                throw new FormatException("Canvas " + name + ": node " + node + " has no knob '" + knob + "'");
            return k;
        }
    }

    public abstract class NodeCanvasTraversal
    {
        public NodeCanvas nodeCanvas;

        public NodeCanvasTraversal(NodeCanvas canvas)
        {
            nodeCanvas = canvas;
        }

        public abstract void TraverseAll();
    }

    public class NodeCanvasSceneSave : MonoBehaviour
    {
        public NodeCanvas savedNodeCanvas;
    }
}

namespace NodeEditorFramework.Utilities
{
    internal static class KnobFields
    {
        // A fresh, unjoined knob in each [ConnectionKnob] field of the node, by field name.
        internal static Dictionary<string, ConnectionKnob> MakeKnobs(Node node)
        {
            var knobs = new Dictionary<string, ConnectionKnob>();
            for (var t = node.GetType(); t != typeof(Node); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    var attribute = (ConnectionKnobAttribute)Attribute.GetCustomAttribute(f, typeof(ConnectionKnobAttribute));
                    if (attribute == null || f.FieldType != typeof(ConnectionKnob)) continue;
                    var knob = ScriptableObject.CreateInstance<ConnectionKnob>();
                    knob.name = attribute.name;
                    knob.body = node;
                    knob.direction = attribute.direction;
                    knob.styleID = attribute.styleID;
                    f.SetValue(node, knob);
                    knobs[f.Name] = knob;
                }
            return knobs;
        }
    }
}
