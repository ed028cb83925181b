/*
 * Three context kinds, Node being the zero default, then Canvas and Toolbar.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;
using NodeEditorFramework.Utilities;

namespace NodeEditorFramework
{
    public enum ContextType { Node, Canvas, Toolbar }
}
