/*
 * Calls a stored, named bool method on a given object by reflection, feeds it the saved arguments
 * and returns the result as the outcome of a condition. Every setup problem is logged and yields
 * false, so a misconfigured condition reads as not met instead of throwing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace NodeBasedTutorial
{
	[Serializable]
	public class BooleanMethodInvoker : MethodInvoker
	{
		///////////////////////////////////////////////////////////////////////////////////////////////
		////////// METODS /////////////////////////////////////////////////////////////////////////////
		///////////////////////////////////////////////////////////////////////////////////////////////
		
		protected override List<string> GetMethods(UnityEngine.Object referenceObject)
		{
			// Uses the same binding flags as the lookups in Invoke, so the offered methods and the
			// one found later come from the same set.
			return MathOps.CompileMethods<bool>(referenceObject, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		}

		public bool Invoke(UnityEngine.Object referenceObject)
		{
			if (referenceObject == null)
			{ 
				Debug.LogError("referenceObject is null!");
				return false;
			}
			
			if (String.IsNullOrEmpty(method))
			{
				Debug.LogError(this + " method isn't set");
				return false;
			}
			
			MethodInfo methodInfo = MathOps.GetMethodInfo(method, referenceObject, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			
			if (methodInfo == null)
			{
				Debug.LogError(this + " methodInfo is null");
				return false;
			}
			
			ParameterInfo[] parameters = MathOps.GetMethodParameters(method, referenceObject, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			
			if (parameters == null)
			{
				Debug.LogError(this + " parameters are null");
				return false;
			}
			
			// Arguments are matched by position, so a method with two parameters needs exactly two
			// saved args.
			if (parameters.Length != args.Count)
			{
				Debug.LogError(this + " parameters number doesn't match saved arguments number");
				return false;
			}

			List<object> methodParameters = new List<object>();
			for (int i = 0; i < parameters.Length; i++)
			{
				// Each saved value is read out as the type the parameter declares; for example, an
				// int parameter gets intVar.
				methodParameters.Add(args[i].Get(parameters[i].ParameterType));
			}
			// Convert.ToBoolean turns a null result into false.
			return Convert.ToBoolean(methodInfo.Invoke(referenceObject, methodParameters.ToArray()));
		}
	}
}
