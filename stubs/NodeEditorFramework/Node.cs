// Stand-in for the Node Editor Framework's nodes (NodeEditorFramework.Node, NodeAttribute,
// ConnectionKnob, ConnectionKnobAttribute, ConnectionKnobStyle, ValueConnectionType): a node is a
// ScriptableObject whose [ConnectionKnob] fields hold its knobs; each knob knows its node (body) and
// the knobs it is joined to (connections), as the canvas data says (see NodeCanvas.cs). No editor,
// no drawing: the editor-only members (Title, MinSize, AutoLayout, GetSkin) are only there to be
// overridden.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeEditorFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class NodeAttribute : Attribute
    {
        public NodeAttribute(bool hideNode, string contextText, Type[] limitToCanvasTypes = null)
        {
            hide = hideNode;
            this.contextText = contextText;
            this.limitToCanvasTypes = limitToCanvasTypes;
        }

        public bool hide { get; private set; }
        public string contextText { get; private set; }
        public Type[] limitToCanvasTypes { get; private set; }
    }

    public abstract class Node : ScriptableObject
    {
        public Color backgroundColor = Color.white;

        public virtual string Title { get { return GetType().Name; } }
        public virtual Vector2 MinSize { get { return new Vector2(100, 50); } }
        public virtual bool AutoLayout { get { return false; } }
        public virtual GUISkin GetSkin { get { return null; } }
        public abstract string GetID { get; }

        // Called when a node is made in the editor, never when a canvas is loaded.
        protected virtual void OnCreate() { }

        // The editor copies a node's settings onto a duplicate through this.
        public virtual void CopyParametersFrom(Node node) { }

        public virtual bool Calculate() { return true; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ConnectionKnobAttribute : Attribute
    {
        public ConnectionKnobAttribute(string name, Direction direction, string styleID, NodeSide nodeSide, float nodeSidePos = 0)
        {
            this.name = name;
            this.direction = direction;
            this.styleID = styleID;
            this.nodeSide = nodeSide;
            this.nodeSidePos = nodeSidePos;
        }

        public string name { get; private set; }
        public Direction direction { get; private set; }
        public string styleID { get; private set; }
        public NodeSide nodeSide { get; private set; }
        public float nodeSidePos { get; private set; }
    }

    public class ConnectionKnob : ScriptableObject
    {
        public Node body;
        public Direction direction;
        public string styleID;
        public List<ConnectionKnob> connections = new List<ConnectionKnob>();

        public bool connected() { return connections.Count > 0; }
    }

    // A knob style is looked up by its Identifier (the styleID of ConnectionKnobAttribute).
    public abstract class ConnectionKnobStyle
    {
        public virtual string Identifier { get { return "Default"; } }
        public virtual Color Color { get { return Color.white; } }
    }

    public abstract class ValueConnectionType : ConnectionKnobStyle
    {
        public virtual Type Type { get { return typeof(object); } }
    }
}
