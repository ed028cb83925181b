/*
 * A marker attribute with no members, derived from Unity's PropertyAttribute so it can tag
 * serialized fields.
 */
using UnityEngine;

public class SortingLayerAttribute : PropertyAttribute { }
