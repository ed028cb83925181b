/*
 * Adds Animator extensions that set parameters by name through a name-to-hash map cached per
 * controller, plus a GameObject Instantiate shortcut that hands the work to GameObjectFactory. The
 * first call for a controller reads all of its parameters and stores each name with its hash;
 * later calls for any animator that shares that controller reuse the map. Names that are not found
 * are ignored silently, as are null animators and animators without a controller.
 */
using UnityEngine;
using System.Collections.Generic;

public static class UnityExtensionMethods
{
    //Animator Extensions
    static private Dictionary<RuntimeAnimatorController, Dictionary<string, int>> controllerCache;
    /// <summary>
    /// Static scratch fields reused by every setter call to hold the map and hash just looked up.
    /// </summary>
    static Dictionary<string, int> cachedParameters;
    static int parameterID;

    static Dictionary<string, int> GetControllerCachedParameters(this Animator animator)
    {
        if (animator == null || animator.runtimeAnimatorController == null)
            return null;
        if(controllerCache == null)
        {
            controllerCache = new Dictionary<RuntimeAnimatorController, Dictionary<string, int>>();
        }
        if (!controllerCache.ContainsKey(animator.runtimeAnimatorController))
        {
            // The map is created and filled once per controller, so parameters added to it later
            // are never picked up.
            controllerCache.Add(animator.runtimeAnimatorController, new Dictionary<string, int>());
            int total = animator.parameterCount;
            AnimatorControllerParameter[] parameters = animator.parameters;
            for(int i = 0; i < total; i++)
            {
                controllerCache[animator.runtimeAnimatorController].Add(parameters[i].name, parameters[i].nameHash);
            }
        }
        return controllerCache[animator.runtimeAnimatorController];
    }

    public static void SetBoolCached(this Animator animator, string name, bool value)
    {
        cachedParameters = animator.GetControllerCachedParameters();
        // For example, asking for "Speed" when the controller defines no such parameter leaves the
        // animator unchanged, with no warning.
        if (cachedParameters != null && cachedParameters.TryGetValue(name, out parameterID))
        {
            animator.SetBool(parameterID, value);
        }
    }

    public static void SetIntegerCached(this Animator animator, string name, int value)
    {
        cachedParameters = animator.GetControllerCachedParameters();
        if (cachedParameters != null && cachedParameters.TryGetValue(name, out parameterID))
        {
            animator.SetInteger(parameterID, value);
        }
    }

    public static void SetFloatCached(this Animator animator, string name, float value)
    {
        cachedParameters = animator.GetControllerCachedParameters();
        if (cachedParameters != null && cachedParameters.TryGetValue(name, out parameterID))
        {
            animator.SetFloat(parameterID, value);
        }
    }

    public static void SetTriggerCached(this Animator animator, string name)
    {
        cachedParameters = animator.GetControllerCachedParameters();

        if(cachedParameters != null)
        {
            if (cachedParameters.TryGetValue(name, out parameterID))
            {
                animator.SetTrigger(parameterID);
            }
        }
    }

    //GameObject Extensions
    public static GameObject Instantiate(this GameObject prefab, bool bForcePooling = false)
    {
        // bForcePooling is passed through unchanged; how it is used is up to the factory.
        return LandeLor.GameObjectFactory.Instantiate(prefab, bForcePooling);
    }
}
