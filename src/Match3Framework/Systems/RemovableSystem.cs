/*
 * Ticks each registered Removable once per frame and drops it when its UpdateMethod returns true.
 * IsBusy stays true while any are left, and Instance points to the initialized system until Clear.
 */
using UnityEngine;
using Match3Framework.Core;
using Match3Framework.Components;

namespace Match3Framework.Systems
{
  public class RemovableSystem : System<Removable>
  {
    static public RemovableSystem Instance { get; private set; }
    public override void Init( M3Field field )
    {
      base.Init(field);
      Instance = this;
    }

    public override void Clear()
    {
      base.Clear();
      Instance = null;
    }

    public void Update()
    {
      if ( activeComponents.Count == 0 )
      {
        return;
      }
      
      activeComponents.RemoveAll( component => component.UpdateMethod() );

      IsBusy = activeComponents.Count != 0;
    }
  }
}
