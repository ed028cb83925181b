/*
 * Holds shared state for a reflective method call set up in the editor: the method name and a list
 * of saved arguments, one per parameter in order. Subclasses supply the list of callable methods
 * and their own Invoke.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;


namespace NodeBasedTutorial
{
	public abstract class MethodInvoker 
	{
		public string method;
		private List<string> methods;

		//Arguments
		public List<UnknownVariable> args;
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// METODS /////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		//GetMethods base on UnityObject
		protected abstract List<string> GetMethods(UnityEngine.Object referenceObject);


		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// HELPER METODS //////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		bool CheckParameters(ParameterInfo[] parameters)
		{
			// An empty parameter list passes, and a single unsupported type, such as double, fails
			// the whole method.
			for (int i = 0; i < parameters.Length; i++)
			{
				if (UnknownVariable.IsTypeSupported(parameters[i].ParameterType) == false)
				{
					return false;
				}
			}
			return true;
		}

		public T Clone<T>() where T : MethodInvoker, new()
		{
			T result = new T();
			
			result.method = method;
			// Arguments are cloned one by one, so editing the copy's values leaves the source
			// untouched; args must not be null.
			result.args = new List<UnknownVariable>();
			
			for (int i = 0; i < args.Count; i++)
			{
				result.args.Add(args[i].Clone());
			}

			return result;
		}
	}
}
