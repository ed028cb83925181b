/*
 * Calls a parameterless method on a Unity object by name, turning each method it finds into a
 * cached Action delegate on first use and remembering names it did not find, so reflection runs at
 * most once per name.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class ActionsCache
{
    private Object source;
    private System.Type sourceClass;
    private System.Reflection.MethodInfo method;

    Dictionary<string, System.Action> cachedActions;
    List<string> missingMethodNames;

    public ActionsCache(Object source)
    {
        this.source = source;
        this.sourceClass = source.GetType();
        cachedActions = new Dictionary<string, System.Action>();
        missingMethodNames = new List<string>();
    }

    public void Invoke(string methodName)
    {
        if (cachedActions.ContainsKey(methodName))
        {
            cachedActions[methodName]();
        }
        else
        {
            // A name recorded as missing is ignored on every later call, with no further
            // reflection lookup and no error.
            if(!missingMethodNames.Contains(methodName))
            {
                method = sourceClass.GetMethod(methodName);
                if (method != null)
                {
                    // The delegate is bound to source, so later calls for this name skip
                    // reflection entirely.
                    System.Action action = (System.Action)System.Delegate.CreateDelegate(typeof(System.Action), source, methodName);
                    cachedActions.Add(methodName, action);
                    cachedActions[methodName]();
                }
                else
                {
                    missingMethodNames.Add(methodName);
                }
            }
        }
    }
}
