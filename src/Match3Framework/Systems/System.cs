/*
 * Shared base for per-frame field systems. Each keeps a field reference and a list of active
 * components, which Init sets up and Clear drops. IsBusy turns true when a new component
 * registers, and false when the list empties or the system is cleared or reinitialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Match3Framework.Core;

namespace Match3Framework.Systems
{
  public abstract class System<T> : MonoBehaviour, ISystem
  {
    protected M3Field field;
    protected List<T> activeComponents;
    public bool IsBusy { get; protected set; }

    protected virtual void Awake()
    {
      // Awake creates the list, Clear sets it to null and Init makes it again after a Clear.
      activeComponents = new List<T>();
    }

    public virtual void Clear()
    {
      field = null;
      IsBusy = false;

      activeComponents = null;
    }

    public virtual void Enable()
    {
      enabled = true;
    }

    public virtual void Disable()
    {
      enabled = false;
    }

    public virtual void Init(M3Field field)
    {
      this.field = field;
      IsBusy = false;
      if (activeComponents == null)
      {
        activeComponents = new List<T>();
      }
    }

    public virtual void RegisterActiveComponent(T component)
    {
      // Duplicates are ignored and leave IsBusy unchanged.
      if (!activeComponents.Contains(component))
      {
        activeComponents.Add(component);
        IsBusy = true;
      }
    }

    public virtual void UnregisterActiveComponent(T component)
    {
      // Removing a component that is not in the list changes nothing; IsBusy drops only once the
      // list is empty.
      activeComponents.Remove(component);
      if (activeComponents.Count == 0)
      {
        IsBusy = false;
      }
    }
  } 
}
