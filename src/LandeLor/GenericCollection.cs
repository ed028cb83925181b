/*
 * Gives data assets a name-to-value dictionary of their public instance fields, which Init builds
 * by reflection.
 */
using UnityEngine;
using System.Reflection;
using System.Linq;
using System.Collections.Generic;

namespace LandeLor
{
	
	public abstract class GenericCollection : ScriptableObject
	{		
		public Dictionary<string, object> dictionary;
		public virtual void Init()
		{
			// Values are read once at this call, so later field changes do not appear until Init
			// runs again.
			dictionary = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).ToDictionary(field => field.Name, field => field.GetValue(this));
		}
		
	}
}
