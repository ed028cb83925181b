/*
 * Calls a stored, named method on a given object by reflection with the saved arguments and
 * discards any return value. Each setup problem is logged and the call skipped, and the caller
 * goes on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Reflection;

namespace NodeBasedTutorial
{
	[Serializable]
	public class VoidMethodInvoker : MethodInvoker
	{
		protected override List<string> GetMethods(UnityEngine.Object referenceObject)
		{
			// Uses the same binding flags as the lookups in Invoke, but without the bool type
			// argument the other invoker passes.
			return MathOps.CompileMethods(referenceObject, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		}

		public void Invoke(UnityEngine.Object referenceObject)
		{
			if (referenceObject == null)
			{ 
				Debug.LogError("referenceObject is null!");
				return;
			}
			
			if (String.IsNullOrEmpty(method))
			{
				Debug.LogError(this + " method isn't set");
				return;
			}
			
			MethodInfo methodInfo = MathOps.GetMethodInfo(method, referenceObject, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			
			if (methodInfo == null)
			{
				Debug.LogError(this + " methodInfo is null");
				return;
			}
			
			ParameterInfo[] parameters = MathOps.GetMethodParameters(method, referenceObject, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			
			if (parameters == null)
			{
				Debug.LogError(this + " parameters are null");
				return;
			}

			// Arguments match by position, so a one-parameter method needs exactly one saved arg.
			if (parameters.Length != args.Count)
			{
				Debug.LogError(this + " parameters number doesn't match saved arguments number");
				return;
			}

			List<object> methodParameters = new List<object>();
			for (int i = 0; i < parameters.Length; i++)
			{
				methodParameters.Add(args[i].Get(parameters[i].ParameterType));
			}
			methodInfo.Invoke(referenceObject, methodParameters.ToArray());
		}

	}
}
