/*
 * Links a collider's GameObject to its owning actor, found once in Awake, and exposes the
 * controller only when that actor is a pawn.
 */
using UnityEngine;
namespace LandeLor.Core
{
  public class CCollider : MonoBehaviour {
    private CActor parentActor;
    private bool bPawn = false;
    
    public string id;
    public OcclusionType occlusionType;

    public CController controller {
      get {
        // Non-pawn actors, or no actor at all, yield null here.
        if (bPawn) {
          return ((CPawn) parentActor).GetController();
        }
        
        return null;
      }
    }

    public bool isPawn {
      get { return bPawn; }
    }

    public CActor actor {
      get { return parentActor; }
    }

    void Awake() {
      parentActor = GameplayStatics.GetActorFromGameObject( gameObject );
      if ( parentActor ) {
        bPawn = (parentActor is CPawn);
      }
    }
  }
}
