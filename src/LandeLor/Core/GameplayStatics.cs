using UnityEngine;

namespace LandeLor.Core
{
  public static class GameplayStatics
  {
    /// <summary>
    /// The actor that owns the object: the CActor on it or on its nearest parent.
    /// </summary>
    public static CActor GetActorFromGameObject( GameObject gameObject )
    {
      return gameObject.GetComponentInParent<CActor>();
    }
  }
}
