/*
 * Serializable wrapper holding one scene path as a string for Inspector editing.
 */
using System;

using UnityEngine;

[Serializable]
public class ScenePicker
{
	[SerializeField]
	public string scenePath;
}
