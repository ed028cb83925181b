/*
 * Stores one saved argument in serialized slots, one per supported type, and hands back the slot
 * that matches a parameter's type when a method is invoked.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace NodeBasedTutorial
{
	[Serializable]
	public class UnknownVariable 
	{
		[SerializeField]
		bool boolVar;
		[SerializeField]
		int intVar;
		[SerializeField]
		float floatVar;
		[SerializeField]
		string stringVar;
		[SerializeField]
		UnityEngine.Object objectVar;

		public object Get(Type variableType)
		{
			if (variableType == typeof(bool))
				return boolVar;
			
			if (variableType == typeof(int))
				return intVar;
			
			if (variableType == typeof(float))
				return floatVar;
			
			if (variableType == typeof(string))
				return stringVar;
			
			if (variableType == typeof(UnityEngine.Object) || variableType.IsSubclassOf(typeof(UnityEngine.Object)))
				return objectVar;
			
			// Any other type, such as double, gives null.
			return null;
		}
		
		public static bool IsTypeSupported(Type type)
		{
			// Support is read from the declared private fields, so adding a slot of a new type
			// makes IsTypeSupported accept it, while Get still needs its own branch for it.
			FieldInfo[] fields = typeof(UnknownVariable).GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			for (int i = 0; i < fields.Length; i++)
			{
				// Subclasses count too, so a Transform parameter is supported through the
				// UnityEngine.Object slot.
				if (fields[i].FieldType == type || type.IsSubclassOf(fields[i].FieldType))
				{
					return true;
				}
			}
			return false;
		}

		internal UnknownVariable Clone()
		{
			UnknownVariable clone = new UnknownVariable();
			
			clone.boolVar = this.boolVar;
			clone.floatVar = this.floatVar;
			clone.intVar = this.intVar;
			clone.objectVar = this.objectVar;
			clone.stringVar = this.stringVar;

			return clone;
		}
	}
}
