namespace LandeLor.Core
{
  public class CPawn : CActor
  {
    CController controller;

    public CController GetController()
    {
      return controller;
    }

    /// <summary>
    /// Called by the controller on possession; null releases the pawn.
    /// </summary>
    public virtual void Possess( CController Controller )
    {
      controller = Controller;
    }
  }
}
