/*
 * Base for linked tutorial nodes, with helpers to create a named instance of a node type and to
 * destroy a node immediately.
 */
using UnityEngine;
using LandeLor;



public abstract class TutorialNode : ScriptableObject
{
	public TutorialNode		nextNode;

	public static TutorialNode Create<T>(string id) where T : ScriptableObject
	{
		TutorialNode node	= ScriptableObject.CreateInstance<T>() as TutorialNode;
		node.name	= id;

		return node;
	}

	public static void Delete( TutorialNode node )
	{
		DestroyImmediate( node );
	}
}
