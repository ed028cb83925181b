/*
 * Runs every registered process once per frame and drops each one as soon as it reports finished.
 * The system stays busy while any process remains, and Init publishes it as Instance until Clear.
 */
using UnityEngine;
using Match3Framework.Processess;
using Match3Framework.Core;

namespace Match3Framework.Systems
{
  public class ProcessSystem : System<IProcess>
  {
    static public ProcessSystem Instance { get; private set; }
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
             
      activeComponents.RemoveAll( ( IProcess process ) =>
                                  {
                                    // Update runs before IsFinished is read, so a process that
                                    // finishes in this frame is removed in the same frame.
                                    process.Update();

                                    return process.IsFinished;
                                  } );

      IsBusy = activeComponents.Count != 0;
    }

    public void LateUpdate()
    {     
    }
  }
}
